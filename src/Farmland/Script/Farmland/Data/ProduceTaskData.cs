/*
 * Describes one production task in a building slot; m_leftTime gives the whole seconds left
 * against the current clock. For a feed mill the end time is rebuilt from start time, the
 * resource's harvest duration and the building's produceTimeDown. Other buildings use the stored
 * m_finalTime.
 */
using System;
using Farmland.Data;

public class ProduceTaskData
{
    public int m_buildingID;
    public int m_slotIndex;
    public DateTime m_startTime;
    public DateTime m_finalTime;
    public int m_resourceId;
    public ProduceStatus m_produceStatus;
    public ResourceConfigData m_rscData = new ResourceConfigData();

    public int m_leftTime
    {
        get
        {
            DateTime currentTime = m_finalTime;
            BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingData(m_buildingID);
            if (buildingData.m_cfgData.function == (int)BuildingFunction.FEED_MILL)
            {
                ResourceConfigData rscCfgData = ResourceMgr.Instance.GetResourceConfigData(m_resourceId);
                int produceTime = rscCfgData.harvestDuration;
                // For example, harvestDuration 60 with produceTimeDown 15 puts the end 75 seconds
                // after m_startTime.
                double time = produceTime + buildingData.produceTimeDown;
                currentTime = m_startTime.AddSeconds(time);
            }
            else
            {
                currentTime = m_finalTime;
            }

            // Goes negative once the end time has passed; the cast truncates toward zero, so 0.9
            // seconds left reads as 0.
            return (int)(currentTime - DateTime.Now).TotalSeconds;
        }
    }
}
