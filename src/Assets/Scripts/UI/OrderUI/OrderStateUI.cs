/*
 * Shows an open or closed indicator for the shared order and, while the order is active and timed,
 * a countdown refreshed every frame. The indicator is set only by InitUI; Update changes only the
 * text.
 */
using System;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class OrderStateUI : MonoBehaviour
{
    public Image m_imgOpen;
    public Image m_imgClose;
    public Text m_txtLeftTime;

    public OrderStateUI() {

    }

    public void InitUI() {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        // A missing order is shown as closed.
        if (orderData == null) {
            m_imgOpen.gameObject.SetActive(false);
            m_imgClose.gameObject.SetActive(true);
            return;
        }
        m_imgOpen.gameObject.SetActive(orderData.m_bActive);
        m_imgClose.gameObject.SetActive(!orderData.m_bActive);
    }

    private void UpdateTime()
    {
        OrderData activeOrder = OrderDataMgr.Instance.orderData;
        if (activeOrder == null) { return; }
        if (activeOrder.m_bActive && activeOrder.m_updateTime)
        {
            TimeSpan timeSpan = activeOrder.m_endTime - DateTime.Now;
            // Once the end time has passed, the text keeps its last value instead of showing a
            // negative time.
            if (timeSpan.TotalSeconds >= 0d)
            {
                m_txtLeftTime.text = Utility.GetTimeBySeconds((int)timeSpan.TotalSeconds, true);
            }
        }
        else
        {
            m_txtLeftTime.text = string.Empty;
        }
    }

    // --------- UI Related ---------
    private void Update()
    {
        UpdateTime();
    }
}
