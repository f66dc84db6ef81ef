/*
 * Builds and tracks the daily mission list and its milestone reward tiers. On login InitData loads
 * quest configs, keeps the daily ones the player's level allows, wraps each in a QuestData with
 * fresh runtime state, and then keeps only reward tiers that the kept quests can reach. The
 * constructor subscribes to AnalysisQuest messages, and each message re-evaluates the quests of
 * one category, broadcasting UpdateMainUI when a quest's finished flag flips. finishedCnt and
 * UnClaimedCnt are recounted over the dictionary on every read.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;

//=================================
//任务数据管理器
//=================================
public class DailyMissionDataMgr : Singleton<DailyMissionDataMgr>
{
    /// <summary>
    /// Subscribes as soon as the singleton is built, so messages arriving before login run against
    /// the empty dictionary and change nothing.
    /// </summary>
    public DailyMissionDataMgr()
    {
        Singleton<MsgMgr>.Instance.Attach(MsgType.AnalysisQuest, OnAnalysisQuest);
    }

    //任务数据集
    Dictionary<int, QuestData> m_dicQuestDatas = new Dictionary<int, QuestData>();
    public Dictionary<int, QuestData> questDatas
    {
        get { return m_dicQuestDatas; }
    }

    /// <summary>
    /// Walks every quest on each read; DailyMissionRewardData.finished calls this once per tier it
    /// checks.
    /// </summary>
    public int finishedCnt
    {
        get
        {
            int cnt = 0;
            QuestData data;
            foreach (KeyValuePair<int, QuestData> item in m_dicQuestDatas)
            {
                data = item.Value;
                if (data.m_rtData.m_bFinished)
                {
                    cnt++;
                }
            }
            return cnt;
        }
    }

    /// <summary>
    /// Counts quests that are finished but whose reward is still unclaimed.
    /// </summary>
    public int UnClaimedCnt
    {
        get
        {
            int cnt = 0;
            QuestData data;
            foreach (KeyValuePair<int, QuestData> item in m_dicQuestDatas)
            {
                data = item.Value;
                if (data.m_rtData.m_bFinished && !data.m_rtData.m_claimed)
                {
                    cnt++;
                }
            }
            return cnt;
        }
    }

    Dictionary<int, DailyMissionRewardData> m_dicRewardDatas = new Dictionary<int, DailyMissionRewardData>();
    public Dictionary<int, DailyMissionRewardData> rewardDatas
    {
        get { return m_dicRewardDatas; }
    }

    /// <summary>
    /// Clearing both dictionaries first lets a second login rebuild them instead of throwing on
    /// duplicate keys; a config list with two equal ids still throws ArgumentException at Add.
    /// </summary>
    void InitData()
    {
        m_dicQuestDatas.Clear();
        m_dicRewardDatas.Clear();

        List<QuestConfigData> lstCfgDatas = DataMgr.Instance.GenericSelectAll<QuestConfigData>(DBQueryAction.select_quest_list);
        if (lstCfgDatas != null && lstCfgDatas.Count > 0)
        {
            for (int i = 0; i < lstCfgDatas.Count; i++)
            {
                // Keeps only classType 2 quests at or below the player's level, e.g. player level
                // 5 skips a quest whose minLevel is 8.
                if (lstCfgDatas[i].classType != 2 || PlayerMgr.Instance.playerInfo.m_level < lstCfgDatas[i].minLevel)
                    continue;
                QuestData data = new QuestData();
                data.m_cfgData = lstCfgDatas[i];
                data.m_rtData = new QuestRuntimeData();
                data.m_rtData.m_id = lstCfgDatas[i].id;
                // InitQuest first, then one AnalysisQuest with an empty parameter so each quest
                // starts with its current progress and finished state.
                data.InitQuest();
                data.AnalysisQuest(string.Empty);
                m_dicQuestDatas.Add(lstCfgDatas[i].id, data);
            }
        }

        List<DailyMissionRewardCfgData> lstDatas = DataMgr.Instance.GenericSelectAll<DailyMissionRewardCfgData>(DBQueryAction.select_daily_mission_reward_all);
        if (lstDatas != null && lstDatas.Count > 0)
        {
            for (int i = 0; i < lstDatas.Count; i++)
            {
                // A tier needing more finished quests than exist can never be met, e.g. with 4
                // quests kept a tier whose num is 5 is dropped.
                if (lstDatas[i].num > m_dicQuestDatas.Count)
                    continue;
                DailyMissionRewardData data = new DailyMissionRewardData();
                data.m_cfgData = lstDatas[i];
                data.m_rtData = new DailyMissionRewardRuntimeData();
                data.m_rtData.m_id = lstDatas[i].id;
                m_dicRewardDatas.Add(lstDatas[i].id, data);
            }
        }
    }

    //玩家登陆成功后，初始化数据
    public void OnLoginSuc(Newtonsoft.Json.Linq.JObject data)
    {
        InitData();
    }

    /// <summary>
    /// param[0] must be a QuestCatigory; a string is read only when exactly two arguments arrive,
    /// so with three the string is ignored, and with none param[0] throws.
    /// </summary>
    public void OnAnalysisQuest(params object[] param)
    {
        QuestCatigory catigory = (QuestCatigory)param[0];
        string strParam = string.Empty;
        if (param.Length == 2)
        {
            strParam = (string)param[1];
        }
        _AnalysisQuest(catigory, strParam);
    }

    /// <summary>
    /// Compares the finished flag before and after re-analysis, so a flip either way triggers a
    /// broadcast, and several flipping quests broadcast several times.
    /// </summary>
    void _AnalysisQuest(QuestCatigory catigory, string strParam)
    {
        foreach (var item in m_dicQuestDatas)
        {
            if (item.Value.m_cfgData.catigoryId == (int)catigory)
            {
                bool bFinished = item.Value.m_rtData.m_bFinished;
                item.Value.AnalysisQuest(strParam);
                if (item.Value.m_rtData.m_bFinished != bFinished)
                {
                    Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
                }
            }
        }
    }
}
