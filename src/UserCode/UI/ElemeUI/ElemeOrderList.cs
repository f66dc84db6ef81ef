/*
 * Builds the convoy list from ElemeMgr's sorted orders and keeps a map from each order index to
 * the row showing it, so calls that carry an index reach the right ElemeOrderItem. The map is
 * filled through OrderView.SetContent as the list view fills rows, and a call for an index without
 * a row does nothing. Calls that cover the whole list loop over every row.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using UnityEngine;

/// <summary>
/// 运输队界面的订单列表：每条订单一个 ElemeOrderItem，ElemeUI 的操作按订单序号转到对应条目
/// （ElemeOrderListUI.cs 文件里的是 ElemeTipUI）
/// </summary>
public class ElemeOrderListUI : MonoBehaviour
{
    public ElemeTipUI m_skipTipUI;      // 跳过冷却的确认框

    private ListView m_listView;
    private readonly Dictionary<int, ElemeOrderItem> m_items = new Dictionary<int, ElemeOrderItem>();

    /// <summary>
    /// 按 ElemeMgr 的订单建列表
    /// </summary>
    public void Init()
    {
        // The ListView is built once and reused on later Init calls.
        if (m_listView == null)
        {
            Transform content = transform.Find("Content");
            m_listView = new ListView(content, content.Find("Item"));
        }

        // Cleared before redisplay so that rows from the old list are no longer reached by index.
        m_items.Clear();
        List<BaseViewItem> views = new List<BaseViewItem>();
        foreach (ElemeData data in Singleton<ElemeMgr>.Instance.GetConvoyDatas())
        {
            views.Add(new OrderView(this, data));
        }
        m_listView.Display(views);
        m_skipTipUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// 从别的界面回来：刷新全部订单，重新显示运送中的恐龙
    /// </summary>
    public void UpdateUI()
    {
        foreach (var item in m_items.Values)
        {
            item.Refresh();
            item.ShowDinos();
        }
    }

    public void HideFinishTipUI(bool showDino)
    {
        foreach (var item in m_items.Values)
        {
            item.HideFinishTipUI(showDino);
        }
        m_skipTipUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭界面：放回所有挑好还没派遣的恐龙
    /// </summary>
    public void SetDinosFree()
    {
        foreach (var item in m_items.Values)
        {
            item.ReleasePreDinos();
        }
        // Closing ends any picking, so the shared marker goes back to -1.
        ElemeMgr.curPreSendingIndex = -1;
    }

    /// <summary>
    /// 订单 index 运送结束：放回它的恐龙
    /// </summary>
    public void SetDinosFree(int index)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.FreeSentDinos();
        }
    }

    public void SwitchToClose(int index)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.SwitchToClose();
        }
    }

    public void AddDinoToConvoy(int index, int idMod, int id)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.AddDino(idMod, id);
        }
    }

    public List<int> GetPreSendingDinos(int index)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        return item != null ? item.GetPreSendingDinos() : new List<int>();
    }

    public ElemeOrderItem GetItemDataByIndex(int index)
    {
        ElemeOrderItem item;
        m_items.TryGetValue(index, out item);
        return item;
    }

    public void SwitchToReward(int index)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.SwitchToReward();
        }
    }

    public void HideDinos()
    {
        foreach (var item in m_items.Values)
        {
            item.HideDinos();
        }
    }

    public void ShowDinos()
    {
        foreach (var item in m_items.Values)
        {
            item.ShowDinos();
        }
    }

    /// <summary>
    /// 领奖：放回恐龙，弹出奖励界面
    /// </summary>
    public void GainReward(int index, ElemeSendingRewardData reward)
    {
        // Dinosaurs are freed before the reward window opens, and the row is refreshed afterward.
        SetDinosFree(index);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.ElemeRewardUI, reward);
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.Refresh();
        }
    }

    /// <summary>
    /// 设置冷却剩余时间，到 0 时订单可以再派遣
    /// </summary>
    public void SetSkipTime(int index, int time)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item == null)
        {
            return;
        }
        // Writes straight into the shared ElemeData. Only a Cooling order becomes Idle at 0; for
        // example, SetSkipTime(i, 0) on a Sending order only zeroes its time.
        item.Data.m_leftTime = time;
        if (time <= 0 && item.Data.m_state == ElemeData.ElemeState.Cooling)
        {
            item.Data.m_state = ElemeData.ElemeState.Idle;
        }
        item.Refresh();
    }

    /// <summary>
    /// 还没派遣就去点了别的订单：这条退回，放回挑好的恐龙
    /// </summary>
    public void GoBack(int index)
    {
        ElemeOrderItem item = GetItemDataByIndex(index);
        if (item != null)
        {
            item.ReleasePreDinos();
            item.Refresh();
        }
        // The marker is cleared only if this order held it.
        if (ElemeMgr.curPreSendingIndex == index)
        {
            ElemeMgr.curPreSendingIndex = -1;
        }
    }

    /// <summary>
    /// 仓库变化后重算各订单的货物是否足够
    /// </summary>
    public void CaculateCrops()
    {
        foreach (var item in m_items.Values)
        {
            // Only Idle rows show crops, so only they are refreshed.
            if (item.Data.m_state == ElemeData.ElemeState.Idle)
            {
                item.Refresh();
            }
        }
    }

    /// <summary>
    /// 冷却中的订单：弹出花钻石跳过的确认框
    /// </summary>
    public void ShowSkipTip(int index)
    {
        m_skipTipUI.InitUI(index);
        m_skipTipUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// 列表中的一条订单
    /// </summary>
    private class OrderView : BaseViewItem
    {
        private readonly ElemeOrderListUI m_listUI;
        private readonly ElemeData m_data;

        public OrderView(ElemeOrderListUI listUI, ElemeData data)
        {
            m_listUI = listUI;
            m_data = data;
        }

        public override void SetContent(Transform tran)
        {
            ElemeOrderItem item = tran.GetComponent<ElemeOrderItem>();
            item.Init(m_listUI, m_data);
            // Keyed by order index, so a later row for the same index replaces the earlier one.
            m_listUI.m_items[m_data.m_index] = item;
        }
    }
}
