/*
 * Handles taps on a breeding building and the diamond purchase that ends breeding early. A tap
 * first passes guards (edit state, click lock, editor mode), then the building's upgrade stage,
 * then the unbuilt initial building case, and only then reaches breeding: an existing breeding
 * record drives the breeding progress UI, otherwise OpenBreedHouse loads the "BreedHouse" scene
 * through LoadSceneAddtive. FinishBreeding stores the gem cost in m_totalGems, which
 * CompleteBreedingCallback later charges. The breeding progress UI is opened on first need,
 * reinitialised after that, and destroyed with the building.
 */
using System;
using UnityEngine;
using Farmland;
using UnityEngine.SceneManagement;
using Farmland.Data;

public class BreedHouse : Build
{
    public BreedingProgressUI m_breedingProgressUI;
    /// <summary>
    /// Gem cost from the latest FinishBreeding call; CompleteBreedingCallback charges this value.
    /// </summary>
    int m_totalGems;
    public BreedingData breedingData
    {
        get
        {
            // Fetched from BreedingMgr by building id on every access; null means there is no
            // breeding record for this building.
            return BreedingMgr.Instance.GetBreedingData(buildData.m_rtData.m_id);
        }
    }

    public override void On_SimpleTap()
    {
        // The sound plays before any guard, so it is heard even when the tap is then ignored.
        SoundMgr.instace.PlaySound(SoundType.OpenUI, false);
        if (buildState == BuildState.Edit)
        {
            return;
        }
        if (!Farmland.Data.BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        if (!m_isTapAnimPlay)
        {
            m_isTapAnimPlay = true;
        }

        if (Core.Instance.m_editorMode)
            return;
        // A stage other than these four falls through to the build and breeding checks, while End
        // swallows the tap.
        if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Start)
        {
            m_levelUpProgressUI.OnBtnStart();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
        {
            m_levelUpProgressUI.ShowFinishLevelUpUI();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish)
        {
            m_levelUpProgressUI.OnBtnFinish();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.End)
        {
            return;
        }
        if (buildData.m_cfgData.init && buildData.m_rtData.m_level == 0)
        {
            // 初始建筑物没造，直接引导建造
            if (buildData.IsUnlock && m_levelUpProgressUI != null)
            {
                m_levelUpProgressUI.OnBtnStart();
            }
            else
            {
                if (IsLocationUnlock)
                {
                    UIMgr.Instance.OpenUI(UIResource.BuildingDescUI, this);
                }
                else
                {
                    UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0158"));
                }
            }
            return;
        }
        if (breedingData != null)
        {
            // Zero counts as still running: m_leftTime 0 takes the first branch, and only a
            // negative value calls OnBtnFinishBreeding.
            if (breedingData.m_leftTime >= 0)
            {
                m_breedingProgressUI.ShowFinishLevelUpUI();
            }
            else
            {
                m_breedingProgressUI.OnBtnFinishBreeding();
            }
        }
        else
        {
            OpenBreedHouse();
        }

    }

    public void OpenBreedHouse()
    {
        GameLoader.Instance.BlackLoading();
        Core.Instance.LoadSceneAddtive("BreedHouse", BeforeGotoBreedHouse, AfterGoToBreedHouse);
    }

    void BeforeGotoBreedHouse()
    {
        Core.Instance.CurrentIsland.Exit();
        UIMgr.Instance.Exit(UIResource.PlayerInfoTopUI);
        UIMgr.Instance.Exit(UIResource.MainUI);

    }

    void AfterGoToBreedHouse()
    {
        UIMgr.Instance.OpenUI(UIResource.BreedHouseUI, this);
    }

    public override void InitProduceTasks()
    {
        base.InitProduceTasks();
        // Level 0 buildings get no breeding UI here; FinishLevelUp opens or refreshes it with no
        // level check.
        if (buildData.m_rtData.m_level > 0)
        {
            if (m_breedingProgressUI == null)
            {
                m_breedingProgressUI = BreedingProgressUI.Open(this);
            }
            else
            {
                m_breedingProgressUI.InitUI(this);
            }
        }
    }
    public override void FinishLevelUp()
    {
        base.FinishLevelUp();
        if (m_breedingProgressUI == null)
        {
            m_breedingProgressUI = BreedingProgressUI.Open(this);
        }
        else
        {
            m_breedingProgressUI.InitUI(this);
        }
    }

    public void FinishBreeding()
    {
        // The cost comes from the remaining breeding time and is kept in the field so the callback
        // charges the same figure, unless another call replaces it first.
        m_totalGems = UtilityDataMgr.Instance.TimeToGems(this.breedingData.m_leftTime);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_totalGems))
        {
            Core.Instance.OpenStoreUI();
            return;
        }
        NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteBreedDinosaur, this.buildData.m_rtData.m_id, this.breedingData.m_leftTime, m_totalGems, CompleteBreedingCallback);
    }

    void CompleteBreedingCallback(string strResp)
    {
        // The response string is not read; the end time is set from the local clock and the
        // diamonds are deducted on the client when the callback runs.
        this.breedingData.m_endTime = System.DateTime.Now;
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_totalGems);
        m_breedingProgressUI.InitUI(this);
        AnalyticsMgr.OnEvent(
            AnalyticsMgr.AnalyticsEvent.diamond_buytime,
            AnalyticsMgr.GetParam("breed", string.Empty, "diamond", m_totalGems));
    }

    protected override void DestroySelf()
    {
        base.DestroySelf();
        if (m_breedingProgressUI != null)
        {
            GameObject.Destroy(m_breedingProgressUI.gameObject);
            m_breedingProgressUI = null;
        }
    }
}
