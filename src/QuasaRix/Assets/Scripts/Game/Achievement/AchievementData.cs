/*
 * Derives an achievement's reachable star from the pokedex count for its type and first parameter.
 */
using Farmland.Data;

/// <summary>
/// 成就数据
/// </summary>
public class AchievementData
{
    public AchievementConfigData m_cfgData;
    public AchievementRuntimeData m_rtData;

    /// <summary>
    /// 分析星级成就
    /// </summary>
    public void AnalysisAchievement()
    {
        AchievementType type = (AchievementType)m_cfgData.type;
        int num = Singleton<Script.Farmland.Data.PokedexMgr>.Instance.GetDinoPediaCntByAchivmentType(type, m_cfgData.para[0]);
        m_rtData.m_star = m_rtData.m_gainStar;
        // Scanning starts at the claimed star and stops at the first threshold met, so at most one
        // star above gainStar is granted. Example: thresholds [10, 50, 100], gainStar 0 and count
        // 60 give m_star 1.
        for (int i = m_rtData.m_gainStar; i < m_cfgData.num.Count; i++)
        {
            if (num >= m_cfgData.num[i])
            {
                m_rtData.m_star = i + 1;
                break;
            }
        }
    }
}
