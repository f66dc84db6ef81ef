/*
 * Keeps dock energy in one DockEnergyData built at login. Its config part holds the cap and the
 * seconds per point. Its runtime part holds the current energy and the absolute time the next
 * point is due. Spending and dock level-ups restart that clock when energy falls from full to
 * below the cap. UpdateDockEnergy catches up whole points against the clock and feeds
 * ShowEnergyTipsAction from GetRecoverTime and GetNextTime. Several energy methods (adding,
 * spending, the time queries and the level-up) dereference that data with no null check, so they
 * need a login that carried dockEnergyInfo. Purchase prices come from buyEnergy rows, cached in id
 * order and indexed by today's purchase count.
 */
using System;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 恐龙坞能量管理
/// 登录时读取 dockEnergyInfo；能量低于上限时每 m_recoverTime 秒恢复 1 点（TimerMgr 每秒调用 UpdateDockEnergy）。
/// 购买、升级奖励可以超过上限，超过上限时不再恢复。
/// </summary>
public class DockEnergyMgr : Singleton<DockEnergyMgr>
{
    /// <summary>
    /// Set to null at the start of every login, so a login without dockEnergyInfo also clears the
    /// previous player's energy.
    /// </summary>
    private DockEnergyData m_dockEnergyData;
    /// <summary>
    /// Filled on first use by GetBuyEnergyDatas and kept for the rest of the session.
    /// </summary>
    private List<BuyEnergyData> m_listBuyEnergy;

    /// <summary>
    /// 打开能量提示时每秒通知：(能量充满剩余秒数, 下一点能量剩余秒数)
    /// </summary>
    public event Action<int, int> ShowEnergyTipsAction;

    public DockEnergyData dockEnergyData
    {
        get { return m_dockEnergyData; }
    }

    public void OnLoginSuc(JObject data)
    {
        m_dockEnergyData = null;
        JToken info = data["dockEnergyInfo"];
        if (info == null)
        {
            return;
        }

        // A field missing from the JSON keeps its 0 default from this template.
        var obj = JsonConvert.DeserializeAnonymousType
        (
            info.ToString(),
            new { id = 0, curEnergy = 0, maxEnergy = 0, recoverTime = 0, nextTime = 0 }
        );
        if (obj == null)
        {
            return;
        }

        m_dockEnergyData = new DockEnergyData();
        m_dockEnergyData.m_cfgData = new DockEnergyConfigData();
        m_dockEnergyData.m_cfgData.m_maxEnergy = obj.maxEnergy;
        m_dockEnergyData.m_cfgData.m_recoverTime = obj.recoverTime;
        m_dockEnergyData.m_rtData = new DockEnergyRunTimeData();
        m_dockEnergyData.m_rtData.m_id = obj.id;
        m_dockEnergyData.m_rtData.m_curEnergy = obj.curEnergy;
        // nextTime：距离下一点能量恢复的剩余秒数
        m_dockEnergyData.m_rtData.m_nextTime = DateTime.Now.AddSeconds(obj.nextTime);
    }

    public void AddDockEnergy(int energy)
    {
        // Neither clamped to the cap nor touching m_nextTime. If energy was below the cap, the
        // running clock keeps its time.
        m_dockEnergyData.m_rtData.m_curEnergy += energy;
    }

    public void ConsumeDockEnergy(int energy)
    {
        DockEnergyRunTimeData rtData = m_dockEnergyData.m_rtData;
        // The >= makes energy above the cap count as full. With cap 10 and energy 12, spending 3
        // leaves 9 and restarts the clock at now + recoverTime. Spending 1 leaves 11 and leaves
        // the clock untouched.
        bool wasFull = rtData.m_curEnergy >= m_dockEnergyData.MaxEnergy;
        rtData.m_curEnergy -= energy;
        // 从满能量降下来，恢复计时从现在开始
        if (wasFull && rtData.m_curEnergy < m_dockEnergyData.MaxEnergy)
        {
            rtData.m_nextTime = DateTime.Now.AddSeconds(m_dockEnergyData.m_cfgData.m_recoverTime);
        }
    }

    /// <summary>
    /// 每秒调用：恢复到时的能量，并通知打开的提示
    /// </summary>
    public void UpdateDockEnergy()
    {
        if (m_dockEnergyData == null)
        {
            return;
        }

        DockEnergyRunTimeData rtData = m_dockEnergyData.m_rtData;
        DateTime now = DateTime.Now;
        // Catches up every elapsed interval. Each new time is advanced from the old one rather
        // than from now, so leftover seconds are kept. For example, with recoverTime 60, energy 3
        // of 10 and nextTime 150 s ago, three passes give energy 6 with the next point due in 30
        // s. At the cap the loop stops and leaves m_nextTime in the past.
        while (rtData.m_curEnergy < m_dockEnergyData.MaxEnergy && rtData.m_nextTime <= now)
        {
            rtData.m_curEnergy++;
            rtData.m_nextTime = rtData.m_nextTime.AddSeconds(m_dockEnergyData.m_cfgData.m_recoverTime);
        }

        if (ShowEnergyTipsAction != null)
        {
            int recoverTime;
            int allTime = GetRecoverTime(out recoverTime);
            int nextTime = GetNextTime();
            // The first value is the time until full, counting only what is left of the current
            // point. With cap 10, energy 7, recoverTime 60 and 25 s to the next point, it is 180 −
            // 60 + 25 = 145, and the second value is 25. At or above the cap both are 0.
            ShowEnergyTipsAction(allTime == 0 ? 0 : allTime - recoverTime + nextTime, nextTime);
        }
    }

    /// <summary>
    /// 恢复所缺全部能量所需的时间（按整点计算），满能量时为 0
    /// </summary>
    /// <param name="recoverTime">恢复 1 点能量的秒数</param>
    public int GetRecoverTime(out int recoverTime)
    {
        recoverTime = m_dockEnergyData.m_cfgData.m_recoverTime;
        int lack = m_dockEnergyData.MaxEnergy - m_dockEnergyData.CurrentEnergy;
        // The <= also covers energy above the cap from purchases or rewards.
        if (lack <= 0)
        {
            return 0;
        }
        return lack * recoverTime;
    }

    /// <summary>
    /// 距离下一点能量恢复的秒数，满能量时为 0
    /// </summary>
    public int GetNextTime()
    {
        if (m_dockEnergyData.CurrentEnergy >= m_dockEnergyData.MaxEnergy)
        {
            return 0;
        }
        // Ceiling shows 0.2 s left as 1. A time already past gives 0 until the next
        // UpdateDockEnergy adds the point.
        int seconds = (int)Math.Ceiling((m_dockEnergyData.m_rtData.m_nextTime - DateTime.Now).TotalSeconds);
        return seconds > 0 ? seconds : 0;
    }

    /// <summary>
    /// 今天还能否购买能量（buyEnergy 表每行是一次购买的价格）
    /// </summary>
    public bool CheckBuyEnergy()
    {
        // Each row allows one purchase a day, so with 5 rows a sixth purchase is refused.
        return GetBuyTimes() < GetBuyEnergyDatas().Count;
    }

    /// <summary>
    /// 打开购买能量界面，价格取今天第 (已购买次数 + 1) 次的
    /// </summary>
    public void ShowBuyEnergyUI(Action callback)
    {
        List<BuyEnergyData> list = GetBuyEnergyDatas();
        // The row index is today's purchase count, so after 2 purchases the third row's price is
        // offered. The index is clamped to the last row, so the UI still opens after the rows run
        // out.
        int index = Math.Min(GetBuyTimes(), list.Count - 1);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.EnergyBuyUI, callback, null, list[index]);
    }

    /// <summary>
    /// 码头升级完成：能量上限取新等级的容量
    /// </summary>
    public void DockFinishLevelUp()
    {
        // Only the first explore building in the list is used as the dock.
        List<BuildingData> dockDatas = Singleton<BuildingDataMgr>.Instance.GetIslandBuildingDatasByFun(BuildingFunction.EXPLORE, 1);
        BuildingData dock = dockDatas[0];
        // 有结束动画时等级在 EndLevelUpTime 才加 1
        int level = dock.m_rtData.m_upgradeStage == BuildingUpgradeStage.End ? dock.m_rtData.m_level + 1 : dock.m_rtData.m_level;
        bool wasFull = m_dockEnergyData.CurrentEnergy >= m_dockEnergyData.MaxEnergy;
        m_dockEnergyData.m_cfgData.m_maxEnergy = Singleton<BuildingDataMgr>.Instance.GetBuildingCapacity(dock.m_rtData.m_type, dock.m_rtData.m_index, level);
        // Without this restart, the stale m_nextTime left when the loop stopped at the old cap
        // would grant several points at once on the next update.
        if (wasFull && m_dockEnergyData.CurrentEnergy < m_dockEnergyData.MaxEnergy)
        {
            m_dockEnergyData.m_rtData.m_nextTime = DateTime.Now.AddSeconds(m_dockEnergyData.m_cfgData.m_recoverTime);
        }
    }

    private int GetBuyTimes()
    {
        long times = Singleton<DailyEventMgr>.Instance.GetDailyEventVal(DailyEventMgr.DailyEventType.DailyBuyEnergyTimes);
        // A zero or negative daily value counts as no purchases.
        return times > 0 ? (int)times : 0;
    }

    private List<BuyEnergyData> GetBuyEnergyDatas()
    {
        if (m_listBuyEnergy == null)
        {
            m_listBuyEnergy = Singleton<DataMgr>.Instance.GenericSelectAll<BuyEnergyData>(DBQueryAction.select_all_buy_energy);
            // Sorting by id puts the rows in purchase order for the index lookup in
            // ShowBuyEnergyUI.
            m_listBuyEnergy.Sort((x, y) => x.id.CompareTo(y.id));
        }
        return m_listBuyEnergy;
    }
}
