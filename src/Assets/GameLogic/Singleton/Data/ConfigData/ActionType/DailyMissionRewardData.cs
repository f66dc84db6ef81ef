public class DailyMissionRewardData
{
    public DailyMissionRewardCfgData m_cfgData;
    public DailyMissionRewardRuntimeData m_rtData;

    public bool finished
    {
        // Computed on each read, e.g. 3 finished missions with num 3 counts as finished; m_cfgData
        // must be set first.
        get { return Singleton<DailyMissionDataMgr>.Instance.finishedCnt >= m_cfgData.num; }
    }
}
