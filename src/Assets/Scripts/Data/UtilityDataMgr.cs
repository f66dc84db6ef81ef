/*
 * Lazily loads and keeps the global config row and the skip-time table. It turns a remaining time
 * into a gem cost by linear interpolation between the two table rows whose times bracket it.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;

/// <summary>
/// 游戏常用数据表管理器
/// </summary>
public class UtilityDataMgr : Singleton<UtilityDataMgr>
{
    public ConfigData ConfigData
    {
        get
        {
            if (m_cfgData == null)
            {
                m_cfgData = Singleton<DataMgr>.Instance.GenericSelect<ConfigData>(DBQueryAction.select_config);
            }

            return m_cfgData;
        }
    }

    /// <summary>
    /// 根据时间计算宝石数量
    /// </summary>
    public int TimeToGems(int seconds)
    {
        if (m_listSkipTime == null)
        {
            m_listSkipTime = Singleton<DataMgr>.Instance.GenericSelectAll<SkipTimeConfigData>(DBQueryAction.select_skip_time);
        }

        // Rows must be in ascending time order. A time at or below the first row's time or above
        // the last row's gives 0, as does a table with fewer than two rows. Example with rows (0s,
        // 0 gems) and (100s, 10 gems): the rate is 0.1 and b is 0, so 55s costs ceil(5.5) = 6.
        for (int i = 0; i < m_listSkipTime.Count - 1; i++)         // 遍历跳过CD消耗宝石的配置表
        {
            if (seconds > m_listSkipTime[i].time && seconds <= m_listSkipTime[i + 1].time)
            {
                float subCost = m_listSkipTime[i + 1].cost.Value - m_listSkipTime[i].cost.Value;
                float subTime = m_listSkipTime[i + 1].time - m_listSkipTime[i].time;
                float rate = subCost / subTime;
                float b = m_listSkipTime[i + 1].cost.Value - rate * m_listSkipTime[i + 1].time;

                return Mathf.CeilToInt(seconds * rate + b);
            }
        }

        return 0;
    }

    List<SkipTimeConfigData> m_listSkipTime;
    ConfigData m_cfgData;
}
