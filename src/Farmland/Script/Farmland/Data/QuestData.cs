/*
 * Decides whether a quest is complete. QuestRuntimeData holds the mutable progress and QuestData
 * pairs it with the quest's config. InitQuest snapshots a baseline score for new-score quests so
 * that later checks measure only the gain. AnalysisQuest sends Common quests to a check that
 * recomputes completion from current game state (exploration records, buildings, dinos, open
 * areas, storage), and every other class to a daily path that counts reported events.
 * QuestIDCompare orders quest configs by id.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;

public class QuestRuntimeData
{
    public int m_id;
    public int m_curProgress;
    /// <summary>
    /// Score recorded by InitQuest and subtracted by the Clearance_score_new check.
    /// </summary>
    public int m_baseValue;
    public bool m_bFinished;
    public bool m_claimed;
}

public class QuestData
{
    public QuestConfigData m_cfgData;
    public QuestRuntimeData m_rtData;

    public void InitQuest()
    {
        // Only Clearance_score_new needs a baseline; without a matching score record the baseline
        // keeps its previous value (0 by default).
        QuestCatigory catigory = (QuestCatigory)m_cfgData.catigoryId;
        if (catigory==QuestCatigory.Clearance_score_new)
        {
            ExploreRecord exploreRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
            if (exploreRecord != null)
            {
                ScoreRecord scoreRecord = exploreRecord.FindScoreRecord(m_cfgData.targetType, m_cfgData.targetLevel);
                if (scoreRecord != null)
                {
                    m_rtData.m_baseValue = scoreRecord.m_score;
                }
            }
        }
    }

    public void AnalysisQuest(string strParam)
    {
        // Any classType other than Common takes the daily, event-counting path.
        if (m_cfgData.classType == (int)EQuestClassType.Common)
        {
            AnalysisCommonQuest();
        }
        else
        {
            AnalysisDailyQuest(strParam);
        }
    }

    /// <summary>
    /// Reads current state instead of counting events, so a case that assigns m_bFinished can also
    /// set it back to false. Cases that assign nothing, or that find no record, leave it unchanged.
    /// </summary>
    void AnalysisCommonQuest()
    {
        int legnethType = -1;
        int lengthLevel = -1;
        ExploreRecord explortRecord = null;
        ScoreRecord sRecord = null;
        switch ((QuestCatigory)m_cfgData.catigoryId)
        {
        case QuestCatigory.Clearance_level:
            legnethType = m_cfgData.targetType;
            lengthLevel = m_cfgData.targetLevel;
                explortRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
                if (explortRecord != null)
                {
                    sRecord = explortRecord.FindScoreRecord(legnethType, lengthLevel);
                    // Any existing record for that target counts as cleared.
                    m_rtData.m_bFinished = sRecord != null;
                }
            break;
        case QuestCatigory.Clearance_star:
            legnethType = m_cfgData.targetType;
            // Requires a positive targetType; otherwise completion is left untouched.
            if (legnethType>0)
            {
                    lengthLevel = m_cfgData.targetLevel;
                explortRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
                if (explortRecord != null)
                {
                    sRecord = explortRecord.FindScoreRecord(legnethType,lengthLevel);
                    // !(star < num) is star >= num; with num 3, a record of 3 stars finishes the
                    // quest.
                    m_rtData.m_bFinished = sRecord != null && !(sRecord.m_star < m_cfgData.num);
                }
            }
            break;
        case QuestCatigory.Clearance_score_all:
            legnethType = m_cfgData.targetType;
            lengthLevel = m_cfgData.targetLevel;
            explortRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
            if (explortRecord != null)
            {
                sRecord = explortRecord.FindScoreRecord(legnethType, lengthLevel);
                m_rtData.m_bFinished = sRecord != null && !(sRecord.m_score < m_cfgData.num);
            }
            break;
        case QuestCatigory.Clearance_score_new:
            legnethType = m_cfgData.targetType;
            lengthLevel = m_cfgData.targetLevel;
            explortRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
            if (explortRecord != null)
            {
                sRecord = explortRecord.FindScoreRecord(legnethType, lengthLevel);
                if (sRecord != null)
                {
                    // For example, baseline 1200, current best 1500 and num 300 give a gain of
                    // 300, which finishes the quest.
                    int score = sRecord.m_score - m_rtData.m_baseValue;
                    m_rtData.m_bFinished = score >= m_cfgData.num;
                }
            }
            break;
        // This and the other empty cases leave m_bFinished as it was.
        case QuestCatigory.Defeat_ai:
            break;
        case QuestCatigory.Own_building:
            List<BuildingData> listBItem = BuildingDataMgr.Instance.GetBuildingDataListByType(m_cfgData.targetType);
            BuildingBaseConfigData bBCfg = BuildingDataMgr.Instance.GetBuildingBaseCfgData(m_cfgData.targetType);
            int cnt = 0;
                int level = m_cfgData.targetLevel;
                // When the building config's init is false and the target level is 1, the
                // threshold drops to 0, so level-0 buildings also count.
                if (!bBCfg.init && level == 1) {
                    level = 0;
                }
            for (int i = 0; i < listBItem.Count; i++)
            {
                if (listBItem[i].m_rtData.m_level >= level)
                {
                    cnt++;
                }
            }
            m_rtData.m_bFinished = cnt >= m_cfgData.num;
            break;
        case QuestCatigory.Own_dino:
            int count = 0;
            List<DinosaurData> dinoList = null;
            // A negative targetType counts dinos of every type.
            if (m_cfgData.targetType<0)
            {
                Dictionary<int, DinosaurData> dic = DinosaurDataMgr.Instance.GetAllDinos();
                if (dic!=null)
                {
                    dinoList = new List<DinosaurData>();
                    foreach (var item in dic)
                    {
                        dinoList.Add(item.Value);
                    }
                }
            }
            else
            {
                dinoList = DinosaurDataMgr.Instance.GetDinosByType(m_cfgData.targetType);
            }
            
            if (dinoList!=null && dinoList.Count>0)
            {
                for (int i = 0; i < dinoList.Count; i++)
                {
                    if (dinoList[i].m_rtData.m_level>=m_cfgData.targetLevel)
                    {
                        count++;
                    }
                }
            }
            m_rtData.m_bFinished = count >= m_cfgData.num;
            break;
        case QuestCatigory.Sell_dino:
            break;
        case QuestCatigory.Order_all:
            break;
        case QuestCatigory.Identify_stone:
            break;
        case QuestCatigory.TalentStone_levelUp:
            break;
        case QuestCatigory.Complete_eleme:
            break;
        case QuestCatigory.Unlock_Area:
            // Counts open areas on the current island only.
            List<int> openAreaList = AreaMgr.Instance.GetIslandOpenAreas(Singleton<IslandDataMgr>.Instance.CurrentIsland.id);
            m_rtData.m_bFinished = openAreaList!=null && !(openAreaList.Count < m_cfgData.num);
            break;
        case QuestCatigory.Own_Item:
                int itemCount = Singleton<StorageMgr>.Instance.GetItemCount(m_cfgData.targetType);
                m_rtData.m_bFinished = itemCount >= m_cfgData.num;
            break;
        default:
            break;
        }
    }

    void AnalysisDailyQuest(string strParam)
    {
        switch ((QuestCatigory)m_cfgData.catigoryId)
        {
        case QuestCatigory.Complete_Eeme_Daily:
        case QuestCatigory.Dino_levelUp:
        case QuestCatigory.TalentStone_levelUp_Daily:
        case QuestCatigory.Finish_Breeding:
        case QuestCatigory.Finish_HatchEgg:
        case QuestCatigory.Harvest_Field:
        case QuestCatigory.Regulate_HatchParam:
        case QuestCatigory.Equip_talent_stone:
        case QuestCatigory.Equip_blue_print:
        case QuestCatigory.Order_all_daily:
        case QuestCatigory.Dino_activity:
                    // Each call counts one event regardless of strParam.
                    this.m_rtData.m_curProgress++;
                    this.m_rtData.m_bFinished = m_rtData.m_curProgress >= m_cfgData.num;
                    break;
        case QuestCatigory.Tribe_Donate:
        case QuestCatigory.Finish_map_mode:
        case QuestCatigory.Identify_stone_daily:
                    // A targetType of -1 counts every event; otherwise strParam must parse as an
                    // int (int.Parse throws on null or non-numeric text) and equal targetType. For
                    // example, with targetType 5, "5" counts and "3" does not.
                    if (m_cfgData.targetType == -1)
                    {
                        this.m_rtData.m_curProgress++;
                    }
                    else
                    {
                        int nValue = int.Parse(strParam);
                        if (nValue == m_cfgData.targetType)
                        {
                            this.m_rtData.m_curProgress++;
                        }
                    }
                    // Progress keeps rising past num; completion is recomputed on each call.
                    this.m_rtData.m_bFinished = m_rtData.m_curProgress >= m_cfgData.num;
                    break;
        default: break;
        }
    }

}

public class QuestIDCompare : IComparer<QuestConfigData>
{
    public int Compare(QuestConfigData x, QuestConfigData y)
    {
        // Gives ascending id order; for ids 3 and 7 the result is -4, so 3 sorts first.
        return x.id - y.id;
    }
}
