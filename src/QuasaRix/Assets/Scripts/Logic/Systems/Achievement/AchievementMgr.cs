/*
 * Holds every configured achievement and tracks its claimed and reachable stars. OnLoginSuc runs
 * the needed order: it rebuilds entries from config, applies claimed stars from the login data,
 * then recomputes reachable stars. That order matters because parsing only updates existing
 * entries and the analysis starts from the claimed star. An achievement has a reward waiting when
 * its reachable star exceeds its claimed star.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Farmland.Data;

/// <summary>
/// 成就管理器
/// </summary>
public class AchievementMgr : Singleton<AchievementMgr>
{
    private Dictionary<int, AchievementData> m_dicAchievementDatas = new Dictionary<int, AchievementData>();
    public Dictionary<int, AchievementData> achievementDatas
    {
        get { return m_dicAchievementDatas; }
    }

    private void Init()
    {
        // Rebuilt on each login, dropping the previous runtime stars; a duplicate config id would
        // make Dictionary.Add throw.
        m_dicAchievementDatas.Clear();
        List<AchievementConfigData> listCfgData = Singleton<DataMgr>.Instance.GenericSelectAll<AchievementConfigData>(DBQueryAction.select_achievement_all);
        if (listCfgData != null && listCfgData.Count > 0)
        {
            for (int i = 0; i < listCfgData.Count; i++)
            {
                AchievementData achieveData = new AchievementData();
                achieveData.m_cfgData = listCfgData[i];
                achieveData.m_rtData = new AchievementRuntimeData();
                achieveData.m_rtData.m_id = listCfgData[i].id;
                m_dicAchievementDatas.Add(achieveData.m_cfgData.id, achieveData);
            }
        }
    }

    public void OnLoginSuc(JObject data)
    {
        Init();
        ParseAchievementData(data);
        AnalysisAchievement();
    }

    /// <summary>
    /// 解析成就数据
    /// </summary>
    private void ParseAchievementData(JObject data)
    {
        JToken achieveInfo = data["achievementInfo"];
        if (achieveInfo == null)
        {
            return;
        }
        // Each property name is an achievement ID, and its value holds the claimed count under
        // "Star". int.Parse throws on non-numeric text, and IDs without config are only logged.
        foreach (JProperty jp in achieveInfo)
        {
            int achieveID = int.Parse(jp.Name);
            int gainStar = int.Parse(jp.Value["Star"].ToString());

            AchievementData achieveData = null;
            m_dicAchievementDatas.TryGetValue(achieveID, out achieveData);
            if (achieveData != null)
            {
                achieveData.m_rtData.m_gainStar = gainStar;
            }
            else
            {
                Utility.LogError("not find achievement data :: " + achieveID);
            }
        }
    }

    public void AnalysisAchievement()
    {
        bool isAnlyzed = false;
        foreach (AchievementData achieveData in m_dicAchievementDatas.Values)
        {
            achieveData.AnalysisAchievement();
            if(achieveData.m_rtData.m_star > achieveData.m_rtData.m_gainStar)
            {
                isAnlyzed = true;
            }
        }

        // UpdateMainUI is broadcast only when at least one achievement has a reward waiting.
        if (isAnlyzed)
        {
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
        }
    }

    public bool CanGetReward()
    {
        // Reads the stars as last computed; it does not rerun the analysis.
        foreach (KeyValuePair<int, AchievementData> kvAchieve in m_dicAchievementDatas)
        {
            if (kvAchieve.Value.m_rtData.m_star > kvAchieve.Value.m_rtData.m_gainStar)
            {
                return true;
            }
        }
        return false;
    }
}
