/*
 * A base for draggable building entries in a scrolling list, using a three-state drag. InPanel
 * passes drags to the ScrollRect, InScreen moves the icon under the drag root with the pointer,
 * and InWorld hands drags to subclasses. A mostly vertical drag that rises m_dragInScreen pixels
 * from its start lifts the icon out; reaching m_dragInWorld enters the world state, and OnEndDrag
 * puts the icon back. Pointer down and up tween the icon up and back with iTween and play scale
 * sequences in Update. InitUI must supply the ScrollRect and drag root before any drag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 建筑/家具 Item基类
/// </summary>
public class BuildingItemBase : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image m_imgItem;

    protected ScrollRect m_scrollRect;
    protected Transform m_dragRoot;
    protected Vector2 m_startPos;
    /// <summary>
    /// The state moves forward only, InPanel to InScreen to InWorld. OnEndDrag resets it to
    /// InPanel.
    /// </summary>
    public enum ItemDragState
    {
        InPanel,
        InScreen,
        InWorld,
    }

    /// <summary>
    /// Both thresholds are compared with the vertical distance from m_startPos, not with the
    /// per-frame delta.
    /// </summary>
    public float m_dragInScreen = 5.0f;   // 拖动建筑图标多高（像素）算是进入屏幕拖动状态
    public float m_dragInWorld = 40;    // 拖动建筑图标多高（像素）算是拖入世界了

    protected float m_time = 0.1f;     // 缩放时间
    protected float m_height = 5.0f;     // 按住后上浮高度
    protected float m_inScreenScale = 1.3f; // 在屏幕中拖动时缩放比例

    /// <summary>
    /// Multiplied by Time.deltaTime as the Lerp factor. At 60 fps that is about 0.5 per frame; once
    /// it reaches 1 the scale jumps straight to the target.
    /// </summary>
    protected float m_scaleDamp = 30;     // 放大缩小动画速度

    protected bool m_isPointDownAnimPlaying;
    protected bool m_isPointUpAnimPlaying;
    /// <summary>
    /// Filled in Start: two press steps, a pop to 1.25 that settles at 1.05, and five release steps
    /// ending at Vector3.one.
    /// </summary>
    protected List<Vector3> m_pointDownScale = new List<Vector3>();
    protected List<Vector3> m_pointUpScale = new List<Vector3>();

    protected RectTransform m_imgItemRtTrans;
    /// <summary>
    /// The icon's resting anchored position, captured in Start and used as the tween target on
    /// release.
    /// </summary>
    protected Vector3 m_imgItemPos;

    /// <summary>
    /// One index shared by both sequences. It is reset on each press and release, so switching
    /// sequences restarts from step 0.
    /// </summary>
    private int m_scaleIdx = 0;

    protected ItemDragState m_dragState;

    // Use this for initialization
    public virtual void Start()
    {
        // AngryBirds形状
        m_pointUpScale.Add(new Vector3(0.95f, 1.2f, 0.95f));
        m_pointUpScale.Add(new Vector3(1.00f, 0.8f, 1.00f));
        m_pointUpScale.Add(new Vector3(0.95f, 1.15f, 0.95f));
        m_pointUpScale.Add(new Vector3(1.00f, 0.95f, 1.00f));
        m_pointUpScale.Add(Vector3.one);

        m_pointDownScale.Add(Vector3.one * 1.25f);
        m_pointDownScale.Add(Vector3.one * 1.05f);

        m_imgItemRtTrans = m_imgItem.GetComponent<RectTransform>();
        m_imgItemPos = m_imgItemRtTrans.anchoredPosition;
    }

    public virtual void InitUI(ScrollRect scrollRect, Transform dragRoot)
    {
        m_scrollRect = scrollRect;
        m_dragRoot = dragRoot;
        m_dragState = ItemDragState.InPanel;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Hashtable args = new Hashtable();
        args.Add("easeType", iTween.EaseType.linear);
        args.Add("time", m_time);
        // Raises the icon m_height units in local space above its resting position.
        args.Add("position", m_imgItemPos + Vector3.up * m_height);
        args.Add("islocal", true);
        iTween.MoveTo(m_imgItem.gameObject, args);

        m_isPointUpAnimPlaying = false;
        m_isPointDownAnimPlaying = true;
        m_scaleIdx = 0;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        Hashtable args = new Hashtable();
        args.Add("easeType", iTween.EaseType.linear);
        args.Add("time", m_time);
        args.Add("position", m_imgItemPos);
        args.Add("islocal", true);
        iTween.MoveTo(m_imgItem.gameObject, args);

        m_isPointUpAnimPlaying = true;
        m_isPointDownAnimPlaying = false;
        m_scaleIdx = 0;
    }

    protected virtual void PlayPointUpScaleAnimation()
    {
        PlayScaleAnimation(m_imgItemRtTrans, m_pointUpScale, ref m_isPointUpAnimPlaying);
    }

    protected virtual void PlayPointDownScaleAnimation()
    {
        PlayScaleAnimation(m_imgItemRtTrans, m_pointDownScale, ref m_isPointDownAnimPlaying);
    }

    /// <summary>
    /// Eases the scale toward the current step and moves to the next step once the y component is
    /// within 0.01. After the last step it resets the index and clears the caller's flag through
    /// ref. For example, going from 1.0 toward 1.25 with a factor of 0.5 gives 1.125, then 1.1875,
    /// and so on. Only y is checked.
    /// </summary>
    protected virtual void PlayScaleAnimation(Transform tf, List<Vector3> scaleList, ref bool isAnimplay)
    {
        Vector3 currentScale = tf.localScale;
        currentScale = Vector3.Lerp(currentScale, scaleList[m_scaleIdx], m_scaleDamp * Time.deltaTime);
        if (Mathf.Abs(currentScale.y - scaleList[m_scaleIdx].y) < 0.01f)
        {
            m_scaleIdx++;
            if (m_scaleIdx == scaleList.Count)
            {
                m_scaleIdx = 0;
                isAnimplay = false;
            }
        }

        tf.localScale = currentScale;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // Forwards the event so the list can still scroll, and records the start point that the
        // drag thresholds measure from.
        m_scrollRect.OnBeginDrag(eventData);

        m_startPos = eventData.position;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        m_scrollRect.OnEndDrag(eventData);

        // 重置装饰物列表位置
        m_dragState = ItemDragState.InPanel;
        // Reparents the icon back from the drag root and restores its bottom pivot and unit scale.
        m_imgItemRtTrans.SetParent(transform);
        m_imgItemRtTrans.SetAsFirstSibling();
        m_imgItemRtTrans.pivot = new Vector2(0.5f, 0.0f);
        m_imgItemRtTrans.localScale = Vector3.one;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (m_dragState == ItemDragState.InWorld)
        {
            DealDragInWorld(eventData);
            return;
        }

        Vector2 delta = eventData.position - m_startPos;

        if (m_dragState == ItemDragState.InScreen)
        {
            DealDragInScreen(eventData);
            // The icon moves first; the world transition is tested afterwards on the same event.
            if(delta.y >= m_dragInWorld)
            {
                DealScreenToWorld(eventData);
            }
            return;
        }

        if (m_dragState == ItemDragState.InPanel)   // 在建筑类表中拖动
        {
            // A drag counts as horizontal when |dy| < 2|dx|. For example, a delta of (10, 15)
            // scrolls, since 15 < 20. A delta of (3, 10) does not scroll, and it lifts the icon
            // once the total rise reaches m_dragInScreen.
            if (Mathf.Abs(eventData.delta.y) < Mathf.Abs(eventData.delta.x) * 2)
            {
                DealDragInPanel(eventData);
            }
            else if (delta.y >= m_dragInScreen)
            {
                DealPanelToScreen(eventData);
            }
        }
    }

    /// <summary>
    /// Empty here; subclasses override it to move the placed object.
    /// </summary>
    protected virtual void DealDragInWorld(PointerEventData eventData)
    {
    }

    protected virtual void DealDragInScreen(PointerEventData eventData)
    {
        m_imgItemRtTrans.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    protected virtual void DealScreenToWorld(PointerEventData eventData)
    {
        m_dragState = ItemDragState.InWorld;
        m_imgItemRtTrans.SetParent(transform);
        m_imgItemRtTrans.SetAsFirstSibling();
        m_imgItemRtTrans.pivot = new Vector2(0.5f, 0.0f);
        m_imgItemRtTrans.localScale = Vector3.one;
    }

    protected virtual void DealDragInPanel(PointerEventData eventData)
    {
        m_scrollRect.OnDrag(eventData);
    }

    protected virtual void DealPanelToScreen(PointerEventData eventData)
    {
        m_dragState = ItemDragState.InScreen;
        m_imgItemRtTrans.pivot = Vector2.one * 0.5f;
        m_imgItemRtTrans.SetParent(m_dragRoot);
        m_imgItemRtTrans.localScale = Vector3.one * m_inScreenScale;
        m_imgItemRtTrans.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    /// <summary>
    /// The press animation takes priority; the two handlers set the flags so that only one is true
    /// at a time.
    /// </summary>
    protected virtual void Update()
    {
        // Item动画
        if (m_isPointDownAnimPlaying)
        {
            PlayPointDownScaleAnimation();
            return;
        }

        if (m_isPointUpAnimPlaying)
        {
            PlayPointUpScaleAnimation();
            return;
        }
    }
}
