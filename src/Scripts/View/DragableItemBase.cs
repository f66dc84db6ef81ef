/*
 * Base for UI items that can be dragged and that bounce when pressed. The drag events are
 * forwarded to the callbacks set in InitUI. Pointer down and up each start a keyframed scale
 * animation that Update plays; a press grows the item, and a release squashes and stretches it
 * back to normal size. Start must run before a pointer event is animated, because it fills the
 * keyframe lists and caches the RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DragableItemBase : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler,
    IPointerDownHandler, IPointerUpHandler
{
    public delegate void DragCallback(PointerEventData eventData);
    protected bool m_isPointDownAnimPlaying;
    protected bool m_isPointUpAnimPlaying;
    protected bool m_isDraging;

    protected RectTransform m_imgItemRtTrans;
    protected Vector3 m_imgItemPos;

    protected float m_time = 0.1f;
    protected float m_height = 20;
    protected float m_scaleDamp = 30;
    /// <summary>
    /// Index of the keyframe the current animation is heading toward. The down and up animations
    /// share this index, and each pointer event resets it to 0.
    /// </summary>
    int m_scaleIdx;
    protected List<Vector3> m_pointDownScale = new List<Vector3>();
    protected List<Vector3> m_pointUpScale = new List<Vector3>();

    Animator m_anim;

    DragCallback m_beginDrag;
    DragCallback m_drag;
    DragCallback m_endDrag;

    /// <summary>
    /// Any of the three callbacks may be null. A null callback is simply skipped when its event
    /// fires.
    /// </summary>
    public virtual void InitUI(DragCallback begin, DragCallback drag, DragCallback endDrag)
    {
        m_beginDrag = begin;
        m_drag = drag;
        m_endDrag = endDrag;
    }

    void Start()
    {
        // Release keyframes: stretch tall, squash, stretch a little, settle, and end at normal
        // scale (1, 1, 1).
        m_pointUpScale.Add(new Vector3(0.95f, 1.2f, 0.95f));
        m_pointUpScale.Add(new Vector3(1f, 0.8f, 1f));
        m_pointUpScale.Add(new Vector3(0.95f, 1.15f, 0.95f));
        m_pointUpScale.Add(new Vector3(1f, 0.95f, 1f));
        m_pointUpScale.Add(new Vector3(1f, 1f, 1f));

        // Press keyframes: grow to 1.25 and then settle at 1.05, so the item stays slightly
        // enlarged while held.
        m_pointDownScale.Add(Vector3.one * 1.25f);
        m_pointDownScale.Add(Vector3.one * 1.05f);
        m_imgItemRtTrans = transform.GetComponent<RectTransform>();
        m_imgItemPos = m_imgItemRtTrans.anchoredPosition;

        m_anim = GetComponentInChildren<Animator>();
    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (m_anim != null)
        {
            // Sets the "touch" parameter on the first Animator found on this object or its
            // children, if there is one.
            m_anim.SetBool("touch", true);
        }
        // The press animation takes over from any release animation still playing, restarting from
        // its first keyframe.
        m_isPointUpAnimPlaying = false;
        m_isPointDownAnimPlaying = true;
        m_scaleIdx = 0;        
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (m_anim != null)
        {
            m_anim.SetBool("touch", false);
        }
        m_isPointUpAnimPlaying = true;
        m_isPointDownAnimPlaying = false;
        m_scaleIdx = 0;        
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        m_isDraging = true;
        if (m_beginDrag != null)
        {
            m_beginDrag(eventData);
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (m_drag != null)
        {
            m_drag(eventData);
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        m_isDraging = false;
        if (m_endDrag != null)
        {
            m_endDrag(eventData);
        }
    }

    protected void PlayPointUpScaleAnimation()
    {
        PlayScaleAnimation(m_imgItemRtTrans, m_pointUpScale, ref m_isPointUpAnimPlaying);
    }

    protected void PlayPointDownScaleAnimation()
    {
        PlayScaleAnimation(m_imgItemRtTrans, m_pointDownScale, ref m_isPointDownAnimPlaying);
    }

    /// <summary>
    /// Each frame moves the scale toward the current keyframe by m_scaleDamp × deltaTime. At 30 and
    /// 60 fps that is 0.5 of the remaining gap. Only the y axis decides when a keyframe counts as
    /// reached, within 0.01.
    /// </summary>
    protected void PlayScaleAnimation(Transform tf, List<Vector3> scaleList, ref bool isAnimplay)
    {
        Vector3 scale = tf.localScale;
        scale = Vector3.Lerp(scale, scaleList[m_scaleIdx], m_scaleDamp * Time.deltaTime);

        if (Mathf.Abs(scale.y - scaleList[m_scaleIdx].y) < 0.01f)
        {
            m_scaleIdx++;
            if (m_scaleIdx == scaleList.Count)
            {
                m_scaleIdx = 0;
                // Passed by ref so that reaching the last keyframe clears the caller's flag and
                // Update stops calling this method.
                isAnimplay = false;
            }
        }
        tf.localScale = scale;
    }

    void Update()
    {
        // If both flags are ever set, the press animation takes priority.
        if (m_isPointDownAnimPlaying)
        {
            PlayPointDownScaleAnimation();
        }
        else if (m_isPointUpAnimPlaying)
        {
            PlayPointUpScaleAnimation();
        }
    }
}
