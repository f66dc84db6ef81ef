/*
 * Manages the player's active quests, built from database quest configurations of class type 1
 * that are loaded lazily, grouped by type and sorted by id. On login every quest id in the payload
 * counts as a record, and the highest id per type is kept. UpdateQuestList then gives each of
 * types 1001 to 1005 a quest, choosing the config after the recorded one among those the player's
 * level allows. MsgMgr progress messages re-run AnalysisQuest on quests of the matching category.
 * Collecting a finished quest notifies the server, updates the record and creates its successor,
 * and QuestGoTo turns a quest's guide settings into UI or camera actions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Farmland.Data
{
    public class QuestMgr : Singleton<QuestMgr>
    {
        /// <summary>
        /// Config rows by id, limited to class type 1. It is null until InitQuestConfigDatas first
        /// runs, and every lookup triggers that load when it finds null.
        /// </summary>
        private Dictionary<int, QuestConfigData> m_dicQuestConfigDatas;
        /// <summary>
        /// Active quests keyed by their config id. CreateNewQuest adds with Add, so an id already
        /// present would throw.
        /// </summary>
        private Dictionary<int, QuestData> m_dicQuestDatas = new Dictionary<int, QuestData>();
        /// <summary>
        /// Per-type config lists kept in id order, which GetNextQuestConfigData relies on to step
        /// from one quest to the next.
        /// </summary>
        private Dictionary<QuestType, List<QuestConfigData>> m_dicQuestTypeCfgDatas;
        /// <summary>
        /// A missing key means the type has no record yet, so its next quest is the first one the
        /// player's level allows.
        /// </summary>
        private Dictionary<QuestType, int> m_dicQuestRecords = new Dictionary<QuestType, int>(); //每个类型的最后一个完成的任务ID

        public QuestMgr()
        {
            // Subscribing in the constructor means progress messages are handled from the moment
            // the singleton is first created.
            Singleton<MsgMgr>.Instance.Attach(MsgType.AnalysisQuest, OnAnalysisQuest);
        }

        public QuestData MainQuest
        {
            // The first active quest with type MainQuest, or null if none is active.
            get { return GetQuestByType(QuestType.MainQuest); }
        }

        /// <summary>
        ///     初始化任务配置数据
        /// </summary>
        private void InitQuestConfigDatas()
        {
            // Rows with a classType other than 1 are skipped below, so they can neither be looked
            // up by id nor become next quests.
            List<QuestConfigData> configs =
                Singleton<DataMgr>.Instance.GenericSelectAll<QuestConfigData>(DBQueryAction.select_quest_list);
            if (configs != null && configs.Count > 0)
            {
                if (m_dicQuestConfigDatas == null)
                {
                    m_dicQuestConfigDatas = new Dictionary<int, QuestConfigData>();
                }
                if (m_dicQuestTypeCfgDatas == null)
                {
                    m_dicQuestTypeCfgDatas = new Dictionary<QuestType, List<QuestConfigData>>();
                }
                for (int i = 0; i < configs.Count; i++)
                {
                    if (configs[i].classType != 1)
                    {
                        continue;
                    }
                    // Add throws on an id already present, which is why _Clear empties this
                    // dictionary before loading again.
                    m_dicQuestConfigDatas.Add(configs[i].id, configs[i]);
                    List<QuestConfigData> lstQues = null;
                    // Groups configs by typeId cast to QuestType, creating each list the first
                    // time its type appears.
                    if (!m_dicQuestTypeCfgDatas.TryGetValue((QuestType) (configs[i].typeId), out lstQues))
                    {
                        lstQues = new List<QuestConfigData>();
                        m_dicQuestTypeCfgDatas.Add((QuestType) (configs[i].typeId), lstQues);
                    }
                    lstQues.Add(configs[i]);
                }
                //按ID排序
                foreach (KeyValuePair<QuestType, List<QuestConfigData>> item in m_dicQuestTypeCfgDatas)
                {
                    // After sorting, list index order is id order, so the "next" quest is simply
                    // index + 1.
                    item.Value.Sort(new QuestIDCompare());
                }
            }
        }

        /// <summary>
        ///     根据任务ID获取数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private QuestConfigData GetQuestConfigDataByID(int id)
        {
            if (m_dicQuestConfigDatas == null)
            {
                InitQuestConfigDatas();
            }
            QuestConfigData cfgData = null;
            // Returns null for unknown ids and for ids whose config is not class type 1.
            m_dicQuestConfigDatas.TryGetValue(id, out cfgData);
            return cfgData;
        }

        public void CollectQuestReward(int id)
        {
            QuestData questData = null;
            // Only active quests are handled. An unfinished quest gets no server call and stays
            // active; only the UI refresh is sent.
            if (m_dicQuestDatas.TryGetValue(id, out questData))
            {
                if (questData.m_rtData.m_bFinished)
                {
                    //发送任务完成
                    Singleton<NetworkingInterface>.Instance.SendQuestComplete(id);
                    // The collected quest leaves the active set, so its type has no quest until
                    // CreateNewQuest finds a successor.
                    m_dicQuestDatas.Remove(id);
                    QuestType qType = (QuestType) (questData.m_cfgData.typeId);
                    //记录最后一个任务ID.
                    if (!m_dicQuestRecords.ContainsKey(qType))
                    {
                        m_dicQuestRecords.Add(qType, id);
                    }
                    else
                    {
                        m_dicQuestRecords[qType] = id;
                    }
                    // If no further config is eligible, the type stays empty; a later
                    // UpdateQuestList can fill it once a higher level admits more configs.
                    CreateNewQuest(qType);
                }
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
            }
        }

        private bool CreateNewQuest(QuestType qType)
        {
            // Null means there is no eligible successor, and the method then returns false without
            // changing anything.
            QuestConfigData cfgData = GetNextQuestConfigData(qType);
            if (cfgData != null)
            {
                QuestData qData = new QuestData();
                qData.m_cfgData = cfgData;
                qData.m_rtData = new QuestRuntimeData();
                qData.m_rtData.m_id = cfgData.id;
                m_dicQuestDatas.Add(qData.m_cfgData.id, qData);
                // The new quest is initialised and then given one AnalysisQuest pass with an empty
                // parameter before the caller continues.
                qData.InitQuest();
                qData.AnalysisQuest(string.Empty);
                return true;
            }
            return false;
        }

        public void UpdateQuestList()
        {
            bool bFlag = false;
            // Types 1001 to 1005 are walked as integers cast to QuestType.
            for (int i = 1001; i <= 1005; ++i)
            {
                QuestType qType = (QuestType) i;
                QuestData qData = GetQuestByType(qType);
                if (qData == null)
                {
                    CreateNewQuest(qType);
                    // The flag is set whenever a type had no quest, even if CreateNewQuest found
                    // no config, so the UI refresh can fire with no quest added.
                    bFlag = true;
                }
            }
            if (bFlag)
            {
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
            }
        }

        public string GetBreedQuestRedDot()
        {
            // Returns the showIcon of the first type-1001 quest that has a non-empty one, or null
            // if there is none.
            foreach (KeyValuePair<int, QuestData> kv in m_dicQuestDatas)
            {
                if (kv.Value.m_cfgData.typeId == 1001)
                {
                    if (!string.IsNullOrEmpty(kv.Value.m_cfgData.showIcon))
                    {
                        return kv.Value.m_cfgData.showIcon;
                    }
                }
            }
            return null;
        }

        public void OnAnalysisQuest(params object[] param)
        {
            // param[0] must be a QuestCatigory. The string is read only when exactly two arguments
            // arrive, and a non-string second argument makes the cast throw.
            QuestCatigory catigory = (QuestCatigory) param[0];
            string strParam = string.Empty;
            if (param.Length == 2)
            {
                strParam = (string) param[1];
            }
            _AnalysisQuest(catigory, strParam);
        }

        /// <summary>
        ///     任务分析
        /// </summary>
        /// <param name="catigory"></param>
        /// <param name="strParam"></param>
        private void _AnalysisQuest(QuestCatigory catigory, string strParam)
        {
            foreach (KeyValuePair<int, QuestData> kv in m_dicQuestDatas)
            {
                if (kv.Value.m_cfgData.catigoryId == (int) catigory)
                {
                    bool bFinished = kv.Value.m_rtData.m_bFinished;
                    kv.Value.AnalysisQuest(strParam);
                    // A broadcast goes out for each quest whose finished flag changed, in either
                    // direction, so one message can trigger several refreshes.
                    if (kv.Value.m_rtData.m_bFinished != bFinished)
                    {
                        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
                    }
                }
            }
        }

        public QuestData GetQuestByType(QuestType qType)
        {
            // Linear scan that returns the first quest whose typeId matches.
            foreach (KeyValuePair<int, QuestData> kv in m_dicQuestDatas)
            {
                if (kv.Value.m_cfgData.typeId == (int) qType)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        public int GetQuestCount()
        {
            return m_dicQuestDatas.Count;
        }

        public Dictionary<int, QuestData> GetAllQuestDatas()
        {
            // Returns the live dictionary itself, so callers' changes alter the manager's state.
            return m_dicQuestDatas;
        }

        public int GetFinishedQuestCount()
        {
            // Collected quests are removed on collection, so this counts only finished quests
            // whose reward is still waiting.
            int cnt = 0;
            foreach (KeyValuePair<int, QuestData> kv in m_dicQuestDatas)
            {
                if (kv.Value.m_rtData.m_bFinished)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        ///     获取任务配置数据.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private QuestConfigData GetFirstQuestConfigData(QuestType type)
        {
            List<QuestConfigData> lstQues = null;
            if (m_dicQuestTypeCfgDatas == null)
            {
                InitQuestConfigDatas();
            }
            // Returns the lowest-id config whose minLevel the player meets. For example, with
            // minLevels [5, 1, 3] at level 2, the second entry is returned.
            if (m_dicQuestTypeCfgDatas.TryGetValue(type, out lstQues))
            {
                for (int i = 0; i < lstQues.Count; i++)
                {
                    if (lstQues[i].minLevel <= PlayerMgr.Instance.playerInfo.m_level)
                    {
                        return lstQues[i];
                    }
                }
            }
            return null;
        }

        private QuestConfigData GetNextQuestConfigData(QuestType qType)
        {
            if (m_dicQuestTypeCfgDatas == null)
            {
                InitQuestConfigDatas();
            }
            List<QuestConfigData> lstQues = null;
            if (m_dicQuestTypeCfgDatas.TryGetValue(qType, out lstQues))
            {
                // Level-eligible configs, kept in the list's id order.
                List<QuestConfigData> newList = new List<QuestConfigData>();
                //获取任务配置数据
                for (int i = 0; i < lstQues.Count; i++)
                {
                    if (lstQues[i].minLevel <= PlayerMgr.Instance.playerInfo.m_level)
                    {
                        newList.Add(lstQues[i]);
                    }
                }
                int lastRecordQuestID = -1;
                if (m_dicQuestRecords.TryGetValue(qType, out lastRecordQuestID))
                {
                    // Example: with eligible ids [10, 11, 12] and a record of 11, the result is
                    // 12. A record of 12, or one not in the eligible list, gives null.
                    QuestConfigData lastRecord = GetQuestConfigDataByID(lastRecordQuestID);
                    if (lastRecord != null)
                    {
                        // lastRecord is the same instance held in the type list, so IndexOf finds
                        // it whenever its minLevel passes.
                        int idx = newList.IndexOf(lastRecord);
                        if (idx >= 0 && idx < newList.Count - 1)
                        {
                            return newList[idx + 1];
                        }
                        return null;
                    }
                }
                else
                {
                    // With no record, the first eligible config starts the chain.
                    return GetFirstQuestConfigData(qType);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取当前在任务中的建筑指引数据
        /// </summary>
        /// <returns></returns>
        public BuildingUpgradeData GetGuideBuildingOnQuest()
        {
            // For each active quest, looks up the level-1 upgrade data of its guide building and
            // type index; quests with none are skipped.
            if (m_dicQuestDatas != null && m_dicQuestDatas.Count > 0)
            {
                foreach (QuestData qd in m_dicQuestDatas.Values)
                {
                    BuildingUpgradeData upgradeData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(qd.m_cfgData.guideBuildingID, qd.m_cfgData.guideBuildingIndex, 1);
                    if (upgradeData == null)
                    {
                        continue;
                    }
                    //不存在指引中的建筑
                    if (Singleton<BuildingGuideMgr>.Instance.guideBuildData == null)
                    {
                        // With no guide active, the first unfinished quest whose building does not
                        // exist yet supplies the result.
                        if (qd.m_rtData.m_bFinished)
                        {
                            continue;
                        }
                        if (null == Singleton<BuildingDataMgr>.Instance.GetBuildingDataByTypeAndIndex(qd.m_cfgData.guideBuildingID, qd.m_cfgData.guideBuildingIndex))
                        {
                            return upgradeData;
                        }
                    }
                    else if (upgradeData == Singleton<BuildingGuideMgr>.Instance.guideBuildData)
                    {
                        // With a guide active, only the quest pointing at that same upgrade data
                        // is considered, and it yields null once finished.
                        if (qd.m_rtData.m_bFinished)
                        {
                            return null;
                        }
                        return upgradeData;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 任务跳转到指定建筑
        /// </summary>
        /// <param name="qData"></param>
        public void QuestGoTo(QuestData qData)
        {
            // guideType 1 opens exploration. guidePara has the form "curr_next", so "3_7"
            // broadcasts 3 and 7. A value with no underscore makes the second index throw, and
            // non-numeric parts make int.Parse throw.
            if (qData.m_cfgData.guideType == 1)
            {
                Singleton<UIMgr>.Instance.Exit();
                if (!string.IsNullOrEmpty(qData.m_cfgData.guidePara))
                {
                    string[] paraArray = qData.m_cfgData.guidePara.Split('_');
                    int curr = int.Parse(paraArray[0]);
                    int next = int.Parse(paraArray[1]);
                    Singleton<MsgMgr>.Instance.BroadCast(MsgType.OpenExplore, curr, next);
                }
            }
            else if (qData.m_cfgData.guideType == 2)
            {
                // guideType 2 stores a building type number in guidePara.
                int bldType = int.Parse(qData.m_cfgData.guidePara);
                BuildingType bType = (BuildingType)bldType;
                if (bType == BuildingType.ORDER_BOARD)
                {
                    Singleton<UIMgr>.Instance.Exit();
                    Singleton<MsgMgr>.Instance.BroadCast(MsgType.OpenOrderBoard);
                }
                else
                {
                    //根据建筑类型查找建筑
                    List<BuildingData> bldDatas = Singleton<BuildingDataMgr>.Instance.GetBuildingDataListByType(bldType);
                    // When no building of that type exists, the method returns without closing the
                    // current UI.
                    if (bldDatas == null || bldDatas.Count == 0)
                    {
                        return;
                    }
                    Singleton<UIMgr>.Instance.Exit();
                    // Only the first building of the type is used.
                    BuildingData bldData = bldDatas[0];
                    // A built building (level > 0) with upgrade stage 0 opens its own UI; any
                    // other case moves the camera to it instead.
                    if (bldData != null && bldData.m_rtData.m_level > 0 && (int)bldData.m_rtData.m_upgradeStage == 0)
                    {
                        OpenUIByBuildingType(bType);
                    }
                    else
                    {
                        // When no Build object is returned for the id, a message box is shown
                        // instead, and its close callback switches island.
                        Build build = BuildingMgr.Instance.GetBuildingByID(bldData.m_rtData.m_id);
                        if (build != null)
                        {
                            SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
                        }
                        else
                        {
                            #region 切换小岛结束自动UI相关
                            // Stores the building id so the camera can focus on it after the
                            // island switch.
                            IslandSwitcher.Instance.CameraFocusBuildingID = bldData.m_rtData.m_id;
                            System.Action closeCallback = SingletonMonoBehaviour<Core>.Instance.SwitchIsland;
                            // Message box contents: two localized strings and a false flag, passed
                            // alongside the callback.
                            object[] paras = new object[3] { 
                                             Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
                                              Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0051"),
                                              false
                                                };
                            object[] param = new object[3]
                                                {
                                                 closeCallback, null, paras
                                                };
                            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, param);
                            
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据建筑类型状态UI
        /// </summary>
        /// <param name="bldType"></param>
        private void OpenUIByBuildingType(BuildingType bldType)
        {
            // Only three building types are handled; any other type does nothing.
            switch (bldType)
            {
                case BuildingType.BreedingHouse:
                    //查找空闲可用的养殖房
                    List<Build> breedHouses = BuildingMgr.Instance.GetFreeBreedHouse();
                    if (breedHouses != null && breedHouses.Count > 0)
                    {
                        // The first free breed house is used. The as-cast yields null if that
                        // entry is not a BreedHouse.
                        BreedHouse freeBreedHouse = breedHouses[0] as BreedHouse;
                        if (freeBreedHouse != null && freeBreedHouse.buildData.m_rtData.m_level > 0)
                        {
                            //判断是否有空闲的培育舱
                            if (Singleton<BreedingMgr>.Instance.GetBreedingData(freeBreedHouse.buildData.m_rtData.m_id) == null)
                            {
                                Singleton<UIMgr>.Instance.Exit();
                                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(freeBreedHouse.gameObject);
                                freeBreedHouse.OpenBreedHouse();
                            }
                            else
                            {
                                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, 
                                    string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0021"),
                                                    freeBreedHouse.buildData.m_cfgData.name));
                            }
                        }
                        else
                        {
                            // A house at level 0 gets the UI_Text_0022 tip instead.
                            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, 
                                    string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0022"),
                                                    freeBreedHouse.buildData.m_cfgData.name));
                        }
                    }
                    break;
                case BuildingType.ORDER_BOARD:
                    Singleton<UIMgr>.Instance.Exit();
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.OrderUI);
                    break;
                case BuildingType.DOCK:
                    // For the dock, the camera moves to the first AUTO_EXPLORE building without
                    // closing the current UI.
                    List<Build> bldDatas = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.AUTO_EXPLORE);
                    if (bldDatas != null && bldDatas.Count > 0)
                    {
                        SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(bldDatas[0].gameObject);
                    }
                    break;
            }
        }

        private void _Clear()
        {
            // Creates any missing dictionary, then empties all four so a new login does not carry
            // over the previous session's quests or records.
            if (m_dicQuestConfigDatas == null)
            {
                m_dicQuestConfigDatas = new Dictionary<int, QuestConfigData>();
            }
            m_dicQuestConfigDatas.Clear();
            if (m_dicQuestTypeCfgDatas == null)
            {
                m_dicQuestTypeCfgDatas = new Dictionary<QuestType, List<QuestConfigData>>();
            }
            m_dicQuestTypeCfgDatas.Clear();
            m_dicQuestDatas.Clear();
            m_dicQuestRecords.Clear();
            // Reloads the configs into the emptied dictionaries; InitQuestConfigDatas uses Add,
            // which would throw on duplicates if they were not empty.
            InitQuestConfigDatas();
        }

        ///登录处理
        public void OnLoginSuc(JObject data)
        {
            // Clearing first means only this payload decides the records.
            _Clear();
            JToken jquest = data["questsInfo"];
            if (!string.IsNullOrEmpty(jquest.ToString()))
            {
                JArray questArray = jquest["quests"] as JArray;
                if (questArray != null)
                {
                    for (int i = 0; i < questArray.Count; i++)
                    {
                        // Each entry is parsed as a quest id; ids with no class-1 config are
                        // skipped.
                        int questID = int.Parse(questArray[i].ToString());
                        QuestConfigData cfgData = GetQuestConfigDataByID(questID);
                        if (cfgData == null)
                        {
                            continue;
                        }
                        QuestType qType = (QuestType) (cfgData.typeId);

                        // Keeps the highest id per type. For example, ids 101, 103 and 102 of one
                        // type leave the record at 103.
                        if (!m_dicQuestRecords.ContainsKey(qType))
                        {
                            m_dicQuestRecords[qType] = cfgData.id;
                        }
                        else if (m_dicQuestRecords[qType] < cfgData.id)
                        {
                            m_dicQuestRecords[qType] = cfgData.id;
                        }
                    }
                }
            }
            // Quests are created after the records are set, so each type resumes after its record
            // rather than from its first quest.
            UpdateQuestList();
            // The building guide check runs only once the active quests exist.
            Singleton<BuildingGuideMgr>.Instance.CheckBuildingGuildeOnQuest();
        }
    }
}
