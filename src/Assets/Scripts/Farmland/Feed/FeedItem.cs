/*
 * Forwards Unity drag events on a clickable item to the begin, drag and end callbacks that
 * InitDrag stored, so the owner handles the drag logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FeedItem : ClickAnimItem, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public delegate void DragCallback(PointerEventData eventData);

    DragCallback m_beginDragCallback;
    DragCallback m_endDragCallback;
    DragCallback m_dragCallback;

    /// <summary>
    /// Parameter order is begin, drag, end; passing null for any of them leaves that event ignored.
    /// </summary>
    public void InitDrag(DragCallback beginDrag, DragCallback drag, DragCallback endDrag)
    {
        m_beginDragCallback = beginDrag;
        m_dragCallback = drag;
        m_endDragCallback = endDrag;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (m_beginDragCallback != null)
        {
            m_beginDragCallback(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_endDragCallback != null)
        {
            m_endDragCallback(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_dragCallback != null)
        {
            m_dragCallback(eventData);
        }
    }
}
