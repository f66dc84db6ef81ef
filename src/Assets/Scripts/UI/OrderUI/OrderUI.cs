/*
 * Top-level order screen. On entry, and on every UpdateOrderBoardAnimStates message, it shows
 * OrderListUI when the shared order is active and OrderUnActiveUI otherwise. Claiming the whole
 * order goes through OrderDataMgr.GainOrderReward; the server response is parsed into item rewards
 * and the order is then switched to inactive locally. Speeding up the cooldown prices the
 * remaining time in gems, asks for confirmation, pays once the server answers, and re-queries the
 * order list.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class OrderUI : BaseUI
{
    #region Fields
    public OrderListUI m_orderListUI;
    public OrderUnActiveUI m_unActiveUI;

    /// <summary>
    /// Set in ConfirmSpeedUp and read in CompleteOrderCDCallback, so the amount deducted equals the
    /// amount sent to the server.
    /// </summary>
    private int m_totalGems;
    #endregion

    #region Methods
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        InitUI();
    }

    private void OnEnable()
    {
        // InitUI doubles as the message handler, which is why it takes params object[].
        Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateOrderBoardAnimStates, InitUI);
    }

    private void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateOrderBoardAnimStates, InitUI);
    }

    private void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateOrderBoardAnimStates, InitUI);
    }

    /// <summary>
    /// Exit on the inactive panel hides it and destroys its items, while the list panel is only
    /// hidden.
    /// </summary>
    private void InitUI(params object[] objs)
    {
        if (OrderDataMgr.Instance.orderData.m_bActive)
        {
            m_orderListUI.InitUI();
            m_orderListUI.SetShow(true);
            m_unActiveUI.Exit();
        }
        else
        {
            m_unActiveUI.InitUI();
            m_unActiveUI.SetShow(true);
            m_orderListUI.SetShow(false);
        }
        gameObject.SetActive(true);
    }

    // --------- Events ---------
    public void OnBtnFillOrder()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        if (!orderData.m_bActive)
        {
            return;
        }
        bool finishedAll = true;
        for (int i = 0; i < orderData.m_listOrders.Count; i++)
        {
            if (!orderData.m_listOrders[i].m_rtData.m_finished)
            {
                finishedAll = false;
                break;
            }
        }

        if (finishedAll)
        {
            SendGainOrderRewardMsg();
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, (Action)SendGainOrderRewardMsg, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0077"), false);
        }
    }

    /// <summary>
    /// The selected dinosaur's stamina is reduced by altarStaminaCost locally right after the
    /// request is sent, not in the callback.
    /// </summary>
    private void SendGainOrderRewardMsg()
    {
        OrderDataMgr.Instance.GainOrderReward(GainOrderRewardCallback);
        DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(OrderDataMgr.Instance.orderData.m_selectDinoID);
        if (dinoData != null)
        {
            dinoData.m_rtData.m_stamina -= ConfigDataMgr.Instance.altarStaminaCost;
        }
    }

    /// <summary>
    /// The optional "gains" object maps item id names to counts. For example, {"gains":{"12":3}}
    /// grants item 12 three times, each with a harvest effect at screen centre. Without gains the
    /// order is still closed.
    /// </summary>
    private void GainOrderRewardCallback(string strResp)
    {
        JObject joData = JsonConvert.DeserializeObject(strResp) as JObject;
        Dictionary<int, int> rewards = new Dictionary<int, int>();

        JToken jtoGains = joData.SelectToken("gains");
        if (jtoGains != null)
        {
            foreach (JProperty jp in jtoGains)
            {
                int id = Int32.Parse(jp.Name);
                int count = Int32.Parse(jp.Value.ToString());
                rewards.Add(id, count);
            }
        }

        if (rewards.Count > 0)
        {
            foreach (var kvp in rewards)
            {
                PlayerMgr.Instance.GainItemReward(kvp.Key, kvp.Value, 0);
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, kvp.Key, kvp.Value);
            }
        }

        // Change to InActive
        OrderData orderData = OrderDataMgr.Instance.orderData;
        orderData.m_endTime = DateTime.Now;
        orderData.m_updateTime = true;
        orderData.m_bActive = false;
        SoundMgr.instace.PlaySound(SoundType.FinishOrder, false);
        // Item counts are updated and both order quest categories are re-evaluated after the order
        // goes inactive.
        OrderDataMgr.Instance.UpdateOrderItemCount();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Order_all);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Order_all_daily);
    }

    /// <summary>
    /// The remaining seconds are converted to gems with TimeToGems, and the price is shown in a
    /// currency confirmation together with the currency item looked up with id 3.
    /// </summary>
    public void OnBtnSpeedUp()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        TimeSpan timeSpan = orderData.m_endTime - DateTime.Now;

        m_totalGems = Singleton<UtilityDataMgr>.Instance.TimeToGems((int)timeSpan.TotalSeconds);
        ItemConfigData itemCfgData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Currency, 3);

        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, (Action)ConfirmSpeedUp, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0120"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0121"), CurrencyConfirmType.CurrencyConfirmItem, itemCfgData.id, m_totalGems);
    }

    private void ConfirmSpeedUp()
    {
        Singleton<UIMgr>.Instance.Exit();

        OrderData orderData = OrderDataMgr.Instance.orderData;
        TimeSpan timeSpan = orderData.m_endTime - DateTime.Now;

        // Recomputed at confirmation because the remaining time shrank while the dialog was open.
        // The server receives these same seconds and gems.
        m_totalGems = Singleton<UtilityDataMgr>.Instance.TimeToGems((int)timeSpan.TotalSeconds);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Farmland.Data.Currency.Diamond, m_totalGems))
        {
            Core.Instance.OpenStoreUI();
            return;
        }

        // Send speed up
        BuildingData bldData = BuildingDataMgr.Instance.GetBuildingDataByType(1008);
        NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteOrderCoolTime, bldData.m_rtData.m_id, (int)timeSpan.TotalSeconds, m_totalGems, CompleteOrderCDCallback);
    }

    private void CompleteOrderCDCallback(string strResp)
    {
        // Diamonds are deducted locally only after the server answers, and the order list is then
        // queried again to pick up the new state.
        PlayerMgr.Instance.ConsumeCurrency(Farmland.Data.Currency.Diamond, m_totalGems);
        OrderDataMgr.Instance.SendQueryOrderList();
    }

    public void OnBtnBird()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0049"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0050"), false);
    }

    public void CloseUI()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
    #endregion
}
