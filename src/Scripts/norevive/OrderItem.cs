/*
 * One slot in an order. While unfinished, it shows the icon and "owned/needed" count, colored by
 * whether storage has enough; the count is visible only while the order is active. Once finished,
 * the details are hidden and a cover is shown. InitUI must run before OnClickItem, because it
 * fetches the Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Farmland.Data;

public class OrderItem : MonoBehaviour
{
    public GameObject m_finishRoot;
    public Image m_imgRsc;
    public Text m_txtCnt;
    public Animator m_cover;
    private Animator m_animator;
    private OrderItemData m_itemData;
    private Action<OrderItem> m_callback;
    public Color m_clrEnough;
    public Color m_clrLess;
    public OrderItemData itemData { get { return m_itemData; } }
    public void InitUI(OrderItemData itemData, Action<OrderItem> callback)
    {
        m_itemData = itemData;
        m_callback = callback;
        if (itemData.m_rtData.m_finished)
        {
            m_finishRoot.SetActive(false);
        }
        else
        {
            int n = Singleton<StorageMgr>.Instance.GetItemCount(m_itemData.m_rtData.m_id);
            m_finishRoot.SetActive(true);
            m_txtCnt.text = n + "/" + m_itemData.m_rtData.m_count;
            m_txtCnt.gameObject.SetActive(Singleton<OrderDataMgr>.Instance.orderData.m_bActive);
            m_imgRsc.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_itemData.m_cfgData.icon);
            if (n >= m_itemData.m_rtData.m_count) m_txtCnt.color = m_clrEnough;
            else m_txtCnt.color = m_clrLess;
        }
        // The cover's animator stays off, so a finished item shows a still cover until
        // PlayFinishAnim turns it on.
        m_cover.enabled = false;
        m_cover.gameObject.SetActive(itemData.m_rtData.m_finished);
        m_animator = GetComponent<Animator>();
    }

    public void PlayFinishAnim()
    {
        m_finishRoot.SetActive(false);
        // The cover appears only if the runtime data is already marked finished.
        m_cover.gameObject.SetActive(itemData.m_rtData.m_finished);
        m_cover.enabled = true;
    }

    public void OnClickItem()
    {
        // Plays the selection animation, then hands this slot to the owner's callback.
        m_animator.SetTrigger("select");
        if (m_callback != null)
            m_callback(this);
    }
}
