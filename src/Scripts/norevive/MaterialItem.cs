/*
 * Shows one required material: its icon and "owned/required" count, colored green when storage
 * holds enough and red otherwise. It forwards drag begin, drag and end pointer events to optional
 * callbacks that the owner assigns.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MaterialItem : MonoBehaviour , IBeginDragHandler , IDragHandler, IEndDragHandler
{
    public delegate void OnDragCallback(PointerEventData eventData);

    public OnDragCallback m_onDragBeginCallback;
    public OnDragCallback m_onDragCallback;
    public OnDragCallback m_onDragEndCallback;

    public Image m_imgMat;
    public Text m_txtCnt;
    private bool m_isDraging;
    /// <summary>
    /// A green text color is used when the stored amount meets the requirement.
    /// </summary>
    private Color m_clrNormal = new Color(33 / 255.0f, 142 / 255.0f, 49.0f / 255.0f);

    private int m_current;
    private ItemData m_itemData;

    public void InitUI(ItemData item)
    {
        m_itemData = item;
        // The owned amount is read from storage by the config id; the required amount comes from
        // the runtime data.
        m_current = Singleton<StorageMgr>.Instance.GetItemCount(m_itemData.m_cfgData.id);
        m_txtCnt.text = m_current + "/" + m_itemData.m_rtData.m_cnt;
        m_imgMat.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_itemData.m_cfgData.icon);
        m_imgMat.SetNativeSize();
        // Equal counts already count as enough; for example, 5/5 is green and 4/5 is red.
        if (m_current >= m_itemData.m_rtData.m_cnt)
            m_txtCnt.color = m_clrNormal;
        else
            m_txtCnt.color = Color.red;
    }

    /// <summary>
    /// Puts the icon back to unit scale, centered anchors and zero offset, so it sits in the middle
    /// of its parent again.
    /// </summary>
    public void Refresh()
    {
        m_imgMat.transform.localScale = Vector3.one;
        RectTransform rt = m_imgMat.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.one * 0.5f;
        rt.anchorMax = Vector2.one * 0.5f;
        rt.anchoredPosition = Vector3.zero;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_isDraging = true;
        if (m_onDragBeginCallback != null)
            m_onDragBeginCallback(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag updates are forwarded only between a begin and an end.
        if (!m_isDraging)
            return;

        if (m_onDragCallback != null)
            m_onDragCallback(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_isDraging = false;
        if (m_onDragEndCallback != null)
            m_onDragEndCallback(eventData);
    }
}
