/// <summary>
/// Mutable per-reward state, paired with a config inside DailyMissionRewardData.
/// </summary>
public class DailyMissionRewardRuntimeData
{
    public int m_id;
    public bool m_claimed;
}
