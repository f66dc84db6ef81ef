/*
 * Inactive-order panel. InitUI fills the slider, return time and speed-up price from the order's
 * remaining time, then builds one OrderUnActiveItem per distinct order config id in an
 * ArcLayOutGroup and shows the gather tip for the first. The arc layout calls OnItemChanged when
 * its selection moves. Update refreshes the time and price about twice a second, and Exit hides
 * the panel and clears the items.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class OrderUnActiveUI : MonoBehaviour
{
    #region Fields
    public Slider m_sliderTime;
    public Text m_txtReturnTime;
    public Text m_txtSpeedUpPrice;

    public ArcLayOutGroup m_grid;
    public OrderUnActiveItem m_itemPrefab;

    public OrderGatherTipUI m_tipUI;

    private float m_startTime;

    private List<OrderItemData> m_listItems = new List<OrderItemData>();
    #endregion

    #region Methods
    public void InitUI()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        TimeSpan timeSpan = orderData.m_endTime - DateTime.Now;

        m_sliderTime.maxValue = orderData.m_totalTime;
        // The slider shows elapsed time: with a total of 3600 and 600 seconds left, the value is
        // 3000.
        m_sliderTime.value = orderData.m_totalTime - (int)timeSpan.TotalSeconds;
        m_txtReturnTime.text = Utility.GetShortTimeString((int)timeSpan.TotalSeconds);
        m_txtSpeedUpPrice.text = Singleton<UtilityDataMgr>.Instance.TimeToGems((int)timeSpan.TotalSeconds).ToString();
        CreateOrderItems();
        OnItemChanged(0);
    }

    private void CreateOrderItems()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        for (int i = 0; i < m_grid.transform.childCount; ++i)
        {
            Destroy(m_grid.transform.GetChild(i).gameObject);
        }

        m_listItems.Clear();
        // Only the first order with each config id is kept, so m_listItems indexes line up with
        // the arc children created below.
        Dictionary<int, OrderItemData> dictTemp = new Dictionary<int, OrderItemData>();
        for (int i = 0; i < orderData.m_listOrders.Count; ++i)
        {
            if (!dictTemp.ContainsKey(orderData.m_listOrders[i].m_cfgData.id))
            {
                dictTemp.Add(orderData.m_listOrders[i].m_cfgData.id, orderData.m_listOrders[i]);
                m_listItems.Add(orderData.m_listOrders[i]);
            }
        }

        for (int i = 0; i < m_listItems.Count; ++i)
        {
            OrderUnActiveItem item = Instantiate(m_itemPrefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_grid.transform);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;
            item.InitUI(m_listItems[i]);
        }

        // The layout is initialised only after all children are parented, and then the selection
        // callback is attached.
        m_grid.InitUI();
        m_grid.m_arcValueChange = OnItemChanged;
    }

    private void UpdateTime()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        if (!orderData.m_bActive)
        {
            TimeSpan timeSpan = orderData.m_endTime - DateTime.Now;
            m_txtReturnTime.text = Utility.GetTimeBySeconds((int)timeSpan.TotalSeconds, true);
            m_txtSpeedUpPrice.text = Singleton<UtilityDataMgr>.Instance.TimeToGems((int)timeSpan.TotalSeconds).ToString();
        }
    }

    private void Update()
    {
        // Throttled with Time.time. m_startTime starts at 0, so the first refresh comes once half
        // a second of game time has passed.
        if (Time.time - m_startTime > 0.5f)
        {
            m_startTime = Time.time;
            UpdateTime();
        }
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
            return;

        gameObject.SetActive(show);
    }

    public void Exit()
    {
        SetShow(false);
        for (int i = 0; i < m_grid.transform.childCount; ++i)
        {
            Destroy(m_grid.transform.GetChild(i).gameObject);
        }
        // Resets the arc selection so the next InitUI starts at the first entry.
        m_grid.SelectIndex = 0;
    }

    public void OnItemChanged(int index)
    {
        // Indexes outside the entry list are ignored and leave the tip as it was.
        if (index < m_listItems.Count)
        {
            m_tipUI.SetShow(false);
            m_tipUI.InitUI(m_listItems[index]);
            m_tipUI.SetShow(true);
        }
    }
    #endregion
}
