/*
 * A building that accrues coins over time and lets the player collect them. The current coin count
 * is derived from the time elapsed since the first produce task started, plus banked cache income,
 * capped at capacity. Taps handle upgrade stages first. A tap then collects through the coin
 * bubble when enough coins have built up, and otherwise opens FarmCenterUI. CollectProduction
 * grants the coins and restarts the timer. FinishLevelUp banks coins earned so far into cache
 * income before levelling up, then restarts or creates the produce task.
 */
using System;
using UnityEngine;
using Farmland;
using Data = Farmland.Data;

public class FarmCenter : Build
{
    FarmCenterCoinUI m_farmCenterUI;

    /// <summary>
    /// The upgrade data's mainParams hold the produced item id at index 0, seconds per unit at
    /// index 1 and capacity at index 2.
    /// </summary>
    public int produceItemID
    {
        get
        {
            return buildData.m_upgradeData.mainParams[0];
        }
    }

    public float unitSpeed
    {
        get
        {
            return buildData.m_upgradeData.mainParams[1];
        }
    }

    public int capacity
    {
        get
        {
            return buildData.m_upgradeData.mainParams[2];
        }
    }

    /// <summary>
    /// Example: a task started 100 s ago with unitSpeed 10 gives 10 coins. Adding a cache income of
    /// 3 makes 13, and a capacity of 12 caps the result at 12. With no task the count is 0.
    /// </summary>
    public int CurrentCoin
    {
        get
        {
            if (m_listTasks == null || m_listTasks.Count == 0)
                return 0;
            var duration = DateTime.Now - m_listTasks[0].m_startTime;
            float tempCount = (float)duration.TotalSeconds / unitSpeed;
            int count = (int)tempCount;
            count += buildData.m_rtData.m_cacheIncome;
            if (count > capacity)
                count = capacity;
            return count;
        }
    }

    /// <summary>
    /// Collection needs a task, level 1 or higher, and a fill ratio of at least HarvestMinProp. For
    /// example, capacity 100 with HarvestMinProp 0.5 needs 50 coins.
    /// </summary>
    public bool CanCollect
    {
        get
        {
            if (m_listTasks == null || m_listTasks.Count == 0)
                return false;

            if (buildData.m_rtData.m_level < 1)
                return false;

            int currentCoin = CurrentCoin;
            return currentCoin >= capacity * Singleton<UtilityDataMgr>.Instance.ConfigData.HarvestMinProp;
        }
    }
    public override void On_SimpleTap()
    {
        SoundMgr.instace.PlaySound(SoundType.OpenUI);
        if (buildState == BuildState.Edit)
        {
            return;
        }
        if (Utility.IsPointerOverUIObject())
        {
            return;
        }
        if (!Singleton<Data.BuildingDataMgr>.Instance.CanClick)
        {
            return;
        }

        // The tap animation flag is set before the editor-mode return, so the animation plays in
        // editor mode too.
        if (!m_isTapAnimPlay)
        {
            m_isTapAnimPlay = true;
        }

        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }

        if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Start)
        {
            m_levelUpProgressUI.OnBtnStart();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Upgrading)
        {
            m_levelUpProgressUI.ShowFinishLevelUpUI();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Finish)
        {
            m_levelUpProgressUI.OnBtnFinish();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.End)
        {

        }
        else if ( buildData.m_cfgData.init && buildData.m_rtData.m_level == 0)
        {
            if(buildData.IsUnlock && m_levelUpProgressUI!=null)
            {
                m_levelUpProgressUI.OnBtnStart();
            }
            else if(IsLocationUnlock)
            {
                UIMgr.Instance.OpenUI(UIResource.BuildingDescUI, this);
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0158"));
            }
        }
        else if(CanCollect && m_farmCenterUI != null)
        {
            // When coins are collectible and the coin bubble exists, the tap collects through the
            // bubble instead of opening the building UI.
            m_farmCenterUI.OnClickCoin();
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.FarmCenterUI, this);
        }
    }

    /// <summary>
    /// CurrentCoin is read for analytics, the server, the reward and the effect. This all happens
    /// before the start time is reset and the cache is zeroed, because both feed into CurrentCoin's
    /// value.
    /// </summary>
    public override void CollectProduction(ProduceTaskData produce)
    {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.resource_farmcenter, AnalyticsMgr.GetParam("coin", CurrentCoin));
        Singleton<NetworkingInterface>.Instance.SendBuildingGainIncome(buildData.m_rtData.m_id, CurrentCoin);
        Data.PlayerMgr.Instance.GainItemReward(produceItemID, CurrentCoin, 0);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, new object[] { this.gameObject, produceItemID, CurrentCoin });

        // Restarting the timer and zeroing the cache together bring the next CurrentCoin back to
        // 0.
        produce.m_startTime = DateTime.Now;
        SoundMgr.instace.PlaySound(SoundType.FarmCenterCollectCoin);
        InitProduceTasks();
        this.buildData.m_rtData.m_cacheIncome = 0;
    }

    /// <summary>
    /// The coin bubble is shown only in the Free upgrade stage while collection is possible. It is
    /// created on first need and re-initialised only when hidden. When collection isn't possible, a
    /// visible bubble is hidden.
    /// </summary>
    protected override void UpdateProduceUI()
    {
        if (m_listTasks == null || m_listTasks.Count == 0)
        {
            return;
        }
        if (CanCollect)
        {
            if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Free)
            {
                if (this.m_farmCenterUI == null)
                {
                    m_farmCenterUI = FarmCenterCoinUI.Open(this);
                }
                else if(!m_farmCenterUI.IsShow())
                {
                    m_farmCenterUI.InitUI(this);
                }
            }
        }
        else
        {
            if (m_farmCenterUI != null && m_farmCenterUI.IsShow())
            {
                m_farmCenterUI.SetShow(false);
            }

        }
    }

    /// <summary>
    /// Coins earned so far are computed with the current unitSpeed and added to cache income before
    /// base.FinishLevelUp runs, so they survive the timer restart. For example, 95 s at 10 s per
    /// coin banks 9. This banked amount is not capped at capacity here.
    /// </summary>
    public override void FinishLevelUp()
    {
        int count = 0;
        if (m_listTasks != null && m_listTasks.Count > 0)
        {
            var duration = DateTime.Now - m_listTasks[0].m_startTime;
            float tempCount = (float)duration.TotalSeconds / unitSpeed;
            count = (int)tempCount;
        }
        buildData.m_rtData.m_cacheIncome += count;
        base.FinishLevelUp();

        // A building with no task gets a new Producing task registered with the task manager and
        // loaded through InitProduceTasks. Otherwise the first task is restarted from now.
        if (m_listTasks == null || m_listTasks.Count == 0)
        {
            ProduceTaskData produceData = new ProduceTaskData();
            produceData.m_buildingID = buildData.m_rtData.m_id;
            produceData.m_produceStatus = ProduceStatus.Producing;
            produceData.m_startTime = DateTime.Now;
            BuildingProduceTaskMgr.Instance.AddBuildingProduceTasks(produceData);
            InitProduceTasks();
        }
        else
        {
            var produce = m_listTasks[0];
            produce.m_produceStatus = ProduceStatus.Producing;
            produce.m_startTime = DateTime.Now;
        }

    }

    protected override void DestroySelf()
    {
        base.DestroySelf();
        if (m_farmCenterUI != null)
        {
            Destroy(m_farmCenterUI.gameObject);
            m_farmCenterUI = null;
        }
    }
}
