/*
 * Keeps an in-memory list of building production tasks, each identified by the pair of building
 * entity ID and slot index. AddBuildingProduceTasks refuses a second task for an occupied slot.
 * FinishTask stamps the matching entry as finished. UpdateProduceTask moves Producing tasks whose
 * live remaining time has run out to Finish. InitData empties the list, and every lookup is a
 * linear scan.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;

public class BuildingProduceTaskMgr : Singleton<BuildingProduceTaskMgr>
{
    private List<ProduceTaskData> m_listTasks = new List<ProduceTaskData>();

    public BuildingProduceTaskMgr()
    {
    }

    public void InitData()
    {
        m_listTasks.Clear();
    }

    /// <summary>
    /// 获取建筑物的生产任务
    /// </summary>
    public List<ProduceTaskData> GetBuildingProduceTasks(int entityID)
    {
        // Stays null unless a task matches, so callers get null rather than an empty list for a
        // building with no tasks.
        List<ProduceTaskData> listData = null;
        for (int i = 0; i < m_listTasks.Count; i++)
        {
            if (m_listTasks[i].m_buildingID == entityID)
            {
                if (listData == null)
                {
                    listData = new List<ProduceTaskData>();
                }

                listData.Add(m_listTasks[i]);
            }
        }
        return listData;
    }

    public void FinishTask(ProduceTaskData task)
    {
        // Matches by building and slot rather than by reference, so a separate copy of the task
        // still finds the stored entry; only the first match is updated, and no match does
        // nothing.
        for (int i = 0; i < m_listTasks.Count; i++)
        {
            if (m_listTasks[i].m_buildingID == task.m_buildingID &&
                m_listTasks[i].m_slotIndex == task.m_slotIndex)
            {
                m_listTasks[i].m_finalTime = DateTime.Now;
                m_listTasks[i].m_produceStatus = ProduceStatus.Finish;
                break;
            }
        }
    }

    /// <summary>
    /// 添加建筑的生产任务
    /// </summary>
    public void AddBuildingProduceTasks(ProduceTaskData taskData)
    {
        List<ProduceTaskData> listData = GetBuildingProduceTasks(taskData.m_buildingID);
        // An occupied slot is not replaced; the new task is dropped after the warning.
        bool isAddDatas = true;
        if (listData != null)
        {
            for (int i = 0; i < listData.Count; i++)
            {
                if (listData[i].m_slotIndex == taskData.m_slotIndex)
                {
                    Utility.LogWarning(taskData.m_buildingID + " AddBuildingProduceTasks error in the slot" + taskData.m_slotIndex);
                    isAddDatas = false;
                }
            }
        }

        if (isAddDatas)
        {
            m_listTasks.Add(taskData);
        }
    }

    /// <summary>
    /// 移除生产任务列表
    /// </summary>
    public void RemoveBuildingProduceTasks(int buildingEntityID)
    {
        // The break ends the scan at the first entry with this building ID, which also stops
        // iteration once Remove has shifted the list.
        for (int i = 0; i < m_listTasks.Count; i++)
        {
            if (m_listTasks[i].m_buildingID == buildingEntityID)
            {
                m_listTasks.Remove(m_listTasks[i]);

                break;
            }
        }
    }


    /// <summary>
    /// 更新生产任务
    /// </summary>
    public void UpdateProduceTask()
    {
        for (int i = 0; i < m_listTasks.Count; i++)
        {
            // Only Producing tasks are checked, so finished or other states are never revisited.
            if (m_listTasks[i].m_produceStatus != ProduceStatus.Producing)
                continue;

            // m_leftTime is computed from the current clock on each read, so a task becomes due as
            // soon as its end time passes.
            if (m_listTasks[i].m_leftTime <= 0)
            {
                m_listTasks[i].m_produceStatus = ProduceStatus.Finish;
            }
        }
    }
}
