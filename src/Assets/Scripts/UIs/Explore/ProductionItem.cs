/*
 * Handles dragging and clicking one production icon inside an arc layout. The first move of a drag
 * sets its type to horizontal or vertical by the larger delta component. Horizontal drags go to
 * the parent ArcLayOutGroup, except while the produce UI's drag-end animation plays. A vertical
 * drag that has risen m_dragInScreen above its start fires the begin callback once, and after that
 * every move goes to m_onDragCallback. Ending a drag tells the layout, fires the end callback only
 * when the begin callback fired, and resets the drag state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProductionItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public delegate void OnDragCallback(PointerEventData eventData, ProductionItem item);

    public enum DragType
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
    }

    public OnDragCallback m_onDragBeginCallback;
    public OnDragCallback m_onDragCallback;
    public OnDragCallback m_onDragEndCallback;

    public Image m_imgProduction;
    public Image m_imgLock;
    public float m_dragInScreen;

    ResourceConfigData m_resourceData;
    bool m_isDraging;
    ArcLayOutGroup m_layOut;
    bool m_dragFlag;
    Vector2 m_startPos;
    DragType m_dragType;
    ProduceUI m_produceui;
    public ResourceConfigData resourceData { get { return m_resourceData; } }

    public DragType dragType
    {
        get
        {
            return m_dragType;
        }
        private set
        {
            m_dragType = value;
        }
    }

    void Start()
    {
        // The parent must carry an ArcLayOutGroup, because every drag and click handler forwards
        // to it.
        m_layOut = transform.parent.GetComponent<ArcLayOutGroup>();
    }

    public void InitUI(ResourceConfigData rscData, bool unlock, ProduceUI produceUI)
    {
        m_resourceData = rscData;


        m_imgProduction.sprite = ResourceCacheMgr.Instance.LoadSprite(rscData.icon);
        m_imgLock.gameObject.SetActive(!unlock);
        m_produceui = produceUI;
    }

    public void RefreshUI()
    {
        RectTransform rt = m_imgProduction.GetComponent<RectTransform>();
        // Returns the icon to its anchor at unit scale, undoing any offset or scale applied to it.
        rt.anchoredPosition = Vector3.zero;
        rt.transform.localScale = Vector3.one;
    }

    public void OnBeginDrag(PointerEventData pData)
    {
        m_isDraging = true;
        m_dragType = DragType.None;
        m_startPos = pData.position;
        // The layout is always told a drag began, even if the drag later turns vertical.
        m_layOut.OnBeginDrag(pData);
    }

    public void OnDrag(PointerEventData pData)
    {
        if (m_isDraging == false)
        {
            return;
        }

        // This offset from the drag start drives the vertical threshold: with m_dragInScreen 50
        // and a start at y 200, the begin callback fires once the pointer reaches y 250.
        Vector2 pos = pData.position - m_startPos;

        // After a vertical drag has fired its begin callback, each later move goes only to
        // m_onDragCallback.
        if (m_dragFlag && m_dragType == DragType.Vertical)
        {
            if (m_onDragCallback != null)
            {
                m_onDragCallback(pData, this);
            }
            return;
        }

        switch (m_dragType)
        {
            case DragType.None:
                {
                    // Equal deltas, including zero, count as vertical.
                    if (Mathf.Abs(pData.delta.y) < Mathf.Abs(pData.delta.x))
                    {
                        m_dragType = DragType.Horizontal;

                        if (m_produceui.isDragEndAnimPlay == false)
                            m_layOut.OnDrag(pData);
                    }
                    else
                    {
                        m_dragType = DragType.Vertical;

                        if (pos.y >= m_dragInScreen)
                        {
                            if (m_onDragBeginCallback != null)
                            {
                                m_onDragBeginCallback(pData, this);
                            }
                            m_dragFlag = true;
                        }
                    }
                }
                break;
            case DragType.Horizontal:
                if (m_produceui.isDragEndAnimPlay == false)
                    m_layOut.OnDrag(pData);
                break;
            case DragType.Vertical:
                {
                    // A vertical drag that started below the threshold can still fire the begin
                    // callback later, but only once.
                    if (pos.y >= m_dragInScreen && m_dragFlag == false)
                    {
                        if (m_onDragBeginCallback != null)
                        {
                            m_onDragBeginCallback(pData, this);
                        }
                        m_dragFlag = true;
                    }
                }
                break;
        }
    }

    public void OnEndDrag(PointerEventData pData)
    {
        m_isDraging = false;
        m_layOut.OnEndDrag(pData);
        // The end callback pairs with the begin callback, so it fires only when m_dragFlag was
        // set.
        if (m_dragFlag && m_onDragEndCallback != null)
        {
            m_onDragEndCallback(pData, this);
        }
        m_dragType = DragType.None;
        m_dragFlag = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while a drag is in progress; otherwise the item's object goes to the
        // layout's OnClickItem.
        if (m_isDraging)
        {
            return;
        }
        m_layOut.OnClickItem(gameObject);
    }
}
