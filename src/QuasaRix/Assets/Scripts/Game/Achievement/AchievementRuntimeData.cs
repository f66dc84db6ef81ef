/// <summary>
/// 成就运行时数据
/// </summary>
public class AchievementRuntimeData
{
    public int m_id;                // 成就ID
    /// <summary>
    /// A star above m_gainStar means a reward can be claimed.
    /// </summary>
    public int m_star;              // 星级
    public int m_gainStar;          // 已领取星级
}
