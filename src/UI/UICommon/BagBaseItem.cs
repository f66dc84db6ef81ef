/*
 * A bag cell that shows an item's icon and count and, when clicked, passes itself to the callback
 * given to Init. This override does not call the ClickAnimItem click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using UnityEngine.EventSystems;

public class BagBaseItem : ClickAnimItem {

    public delegate void OnClickCallback( BagBaseItem item );

    protected OnClickCallback m_onClickCallback;
    public Image m_imgResource;
    public Text m_txtCnt;

    protected ItemData m_itemData;

    public ItemData itemData
    {
        get
        {
            return m_itemData;
        }
    }

    public virtual void Init( ItemData item, OnClickCallback clickCallback )
    {
        m_itemData = item;
        m_imgResource.sprite = ResourceCacheMgr.Instance.LoadSprite( m_itemData.m_cfgData.icon );
        m_txtCnt.text = item.m_rtData.m_cnt.ToString();
        m_onClickCallback = clickCallback;
    }

    /// <summary>
    /// Refreshes only the count, read again from the item's runtime data.
    /// </summary>
    public virtual void ResetUI()
    {
        m_txtCnt.text = m_itemData.m_rtData.m_cnt.ToString();
    }

    public override void OnPointerClick( PointerEventData eventData )
    {
        if ( m_onClickCallback != null )
        {
            m_onClickCallback( this );
        }
    }
}
