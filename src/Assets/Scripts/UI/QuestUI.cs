/*
 * Main quest window: it wires the type tabs and the detail panel together and handles the go,
 * claim and close buttons. OnEnter subscribes to SelectQuestType broadcasts and OnExit
 * unsubscribes. Each selection goes through SelectType, which updates both child views. A claim
 * grants the rewards, stamps the panel, and one second later reloads the quest of the same type
 * and selects again, closing the window if no quests remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using Farmland;

public class QuestUI : BaseUI {

    public QuestTopMenuUI m_topMenuUI;
    public QuestDetailUI m_detailUI;

    /// <summary>
    /// Currently shown quest. Go and claim act on it, and InitUI falls back to its type.
    /// </summary>
    QuestData m_selectQuest;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // Attach comes before InitUI and is undone in OnExit, so tab clicks are handled only while
        // the window is open.
        Singleton<MsgMgr>.Instance.Attach(MsgType.SelectQuestType, OnSelectQuestType);
        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();
        Singleton<MsgMgr>.Instance.Detach(MsgType.SelectQuestType, OnSelectQuestType);
    }

    /// <summary>
    /// Chooses which quest to open with, in this order: the first finished quest in type order from
    /// MainQuest to Currency; else the main quest; else the type of the last selected quest; else
    /// the first type that has any quest.
    /// </summary>
    void InitUI()
    {
        m_topMenuUI.InitUI();

        int finishedCnt = Farmland.Data.QuestMgr.Instance.GetFinishedQuestCount();
        if (finishedCnt > 0)
        {
            for (int i = (int)QuestType.MainQuest; i <= (int)QuestType.Currency; ++i)
            {
                QuestType qType = (QuestType)i;
                QuestData qData = Farmland.Data.QuestMgr.Instance.GetQuestByType(qType);
                if (qData != null && qData.m_rtData.m_bFinished)
                {
                    SelectType(qType);
                    break;
                }
            }
        }
        else if (Farmland.Data.QuestMgr.Instance.MainQuest != null)
        {
            SelectType(QuestType.MainQuest);
        }
        else if (m_selectQuest != null)
        {
            SelectType((QuestType)m_selectQuest.m_cfgData.typeId);
        }
        else
        {
            for (int i = (int)QuestType.MainQuest; i <= (int)QuestType.Currency; ++i)
            {
                QuestType qType = (QuestType)i;
                QuestData qData = Farmland.Data.QuestMgr.Instance.GetQuestByType(qType);
                if (qData != null)
                {
                    SelectType(qType);
                    break;
                }
            }
        }
        
        // Moves the window to the end of its parent's children so it draws over its siblings.
        transform.SetAsLastSibling();
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }

        gameObject.SetActive(show);
    }

    public void OnSelectQuestType(params object[] param)
    {
        // The payload is the quest type id sent by QuestTypeItem.OnClickItem.
        QuestType qType = (QuestType)param[0];
        // The click sound plays only if a quest exists for that type.
        if ( SelectType(qType) )
        {
            SoundMgr.instace.PlaySound(SoundType.ClickQuestType, false);
        }
    }

    /// <summary>
    /// Returns false and changes nothing when the type has no quest; otherwise updates the
    /// selection, the tab highlight and the detail panel.
    /// </summary>
    bool SelectType(QuestType qType)
    {
        QuestData qData = Singleton<Farmland.Data.QuestMgr>.Instance.GetQuestByType(qType);
        if(qData != null)
        {
            m_selectQuest = qData;
            m_topMenuUI.SetSelectType(qType);
            m_detailUI.InitUI(m_selectQuest);
            return true;
        }
        return false;
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
        // Runs the building guide check after the window closes.
        Singleton<BuildingGuideMgr>.Instance.CheckBuildingGuildeOnQuest();
    }

    public void OnBtnGo()
    {
        // guideType 1: guidePara holds "chapter_level", e.g. "2_4". The window closes before
        // checking, so any tip shows over the game view.
        if (m_selectQuest.m_cfgData.guideType == 1)
        {
            OnBtnClose();
            if (!string.IsNullOrEmpty(m_selectQuest.m_cfgData.guidePara))
            {
                string[] paras = m_selectQuest.m_cfgData.guidePara.Split('_');
                int chap = int.Parse(paras[0]);
                int level = int.Parse(paras[1]);
                // Level 1 is always open. For a later level, the previous level must have a score
                // record.
                if (level > 1)
                {
                    ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
                    ScoreRecord sRec = record.FindScoreRecord(chap, level - 1);
                    MapGroup group;
                    int index = level;
                    if (sRec == null)
                    {
                        // Walks back to find the earliest level not yet reached. For level 4 with
                        // no record for 3 but one for 2, index stops at 3 and the tip names level
                        // 3's group.
                        while (sRec == null)
                        {
                            index--;
                            // Reaching index 1 means not even level 1 has been passed, so the tip
                            // names level 1's group.
                            if (index == 1)
                            {
                                group = ChapterMgr.Instance.GetLevelGroup(chap, index);
                                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, string.Format("Pass {0} First.", group.name));
                                return;
                            }
                            else
                            {
                                sRec = record.FindScoreRecord(chap, index - 1);
                            }
                        }
                        if (index > 1 && index != level)
                        {
                            group = ChapterMgr.Instance.GetLevelGroup(chap, index);
                            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, string.Format("Pass {0} First.", group.name));
                            return;
                        }
                    }
                }
                // Reached when the previous level has a record, or when the level is 1.
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.OpenExplore, chap, level);
            }
        }
        else if (m_selectQuest.m_cfgData.guideType == 2)
        {
            // guideType 2: guidePara is a BuildingType number.
            int targetType = int.Parse(m_selectQuest.m_cfgData.guidePara);
            BuildingType type = (BuildingType)targetType;
            if (type == BuildingType.ORDER_BOARD)
            {
                OnBtnClose();
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.OpenOrderBoard);
            }
            else
            {
                List<BuildingData> listData = BuildingDataMgr.Instance.GetBuildingDataListByType(targetType);
                // Without a building of that type, the window stays open and nothing happens.
                if (listData == null || listData.Count == 0)
                {
                    return;
                }
                OnBtnClose();

                // Only the first building of the type is focused.
                BuildingData bdData = listData[0];
                Build build = BuildingMgr.Instance.GetBuildingByID(bdData.m_rtData.m_id);
                if (build != null)
                {
                    SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Picks a per-building action for a building type; types not listed do nothing.
    /// </summary>
    void OpenUIByBuildingType(BuildingType bldType)
    {
        switch (bldType)
        {
            case BuildingType.BreedingHouse:
                List<Build> freeHouses = BuildingMgr.Instance.GetFreeBreedHouse();
                if (freeHouses != null && freeHouses.Count > 0)
                {
                    BreedHouse breedHouse = freeHouses[0] as BreedHouse;
                    // A house at level 0 gets the tip formatted from "UI_Text_0022" instead of
                    // opening.
                    if (breedHouse != null && breedHouse.buildData.m_rtData.m_level > 0)
                    {
                        // The house opens only when it has no breeding data; otherwise the
                        // "UI_Text_0021" tip names it.
                        if (BreedingMgr.Instance.GetBreedingData(breedHouse.buildData.m_rtData.m_id) == null)
                        {
                            OnBtnClose();
                            SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(breedHouse.gameObject);
                            breedHouse.OpenBreedHouse();
                        }
                        else
                        {
                            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI,
                                string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0021")
                                , breedHouse.buildData.m_cfgData.name));
                        }
                    }
                    else
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI,
                            string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0022")
                            , breedHouse.buildData.m_cfgData.name));
                    }
                }
                break;
            case BuildingType.ORDER_BOARD:
                OnBtnClose();
                Singleton<UIMgr>.Instance.OpenUI(UIResource.OrderUI);
                break;
            case BuildingType.DOCK:
                {
                    List<Build> buildDocks = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.AUTO_EXPLORE);
                    if (buildDocks != null && buildDocks.Count > 0)
                    {
                        SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(buildDocks[0].gameObject);
                    }
                }
                break;
            case BuildingType.FarmCenter:
                {
                    List<Build> buildDocks = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.AUTO_EXPLORE);
                    if (buildDocks != null || buildDocks.Count > 0)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.FarmCenterUI);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Does nothing unless a finished quest is selected.
    /// </summary>
    public void OnBtnClaim()
    {
        if (m_selectQuest != null && m_selectQuest.m_rtData.m_bFinished)
        {
            QuestType finishQuestType = (QuestType)m_selectQuest.m_cfgData.typeId;
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.quest_claim_reward,
                   AnalyticsMgr.GetParam("id", m_selectQuest.m_rtData.m_id, "type", finishQuestType));
            // The reward is collected from QuestMgr first, and only then is each item granted with
            // a harvest effect at screen centre.
            Farmland.Data.QuestMgr.Instance.CollectQuestReward(m_selectQuest.m_rtData.m_id);

            for (int i = 0; i < m_selectQuest.m_cfgData.reward.Count; ++i)
            {
                PlayerMgr.Instance.GainItemReward(m_selectQuest.m_cfgData.reward[i].Key, m_selectQuest.m_cfgData.reward[i].Value);
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI,
                    Utility.Screen_Center, m_selectQuest.m_cfgData.reward[i].Key, m_selectQuest.m_cfgData.reward[i].Value);
            }
            m_detailUI.FinishQuest();
            // Started by name, so the coroutine runs on this window's MonoBehaviour; the stamp
            // stays visible during its delay.
            StartCoroutine("CreateNewQuest", finishQuestType);
            SoundMgr.instace.PlaySound(SoundType.ClaimQuest, false);
            SoundMgr.instace.PlaySound(SoundType.ClaimQuestAnimator, false);
        }
    }

    /// <summary>
    /// After one second, closes on a level-up and re-reads the quest of the claimed type before
    /// InitUI picks the selection again. The window closes once QuestMgr reports no quests at all.
    /// </summary>
    IEnumerator CreateNewQuest(QuestType qType)
    {
        yield return new WaitForSeconds(1.0f);
        if (PlayerMgr.Instance.playerInfo.IsLevelUp)
        {
            OnBtnClose();
        }
        // Set before InitUI so its fallback to the last selected type sees the new quest, or null
        // if none of that type is left.
        m_selectQuest = Farmland.Data.QuestMgr.Instance.GetQuestByType(qType);
        InitUI();
        if (Farmland.Data.QuestMgr.Instance.GetQuestCount() == 0)
        {
            OnBtnClose();
        }
    }
}
