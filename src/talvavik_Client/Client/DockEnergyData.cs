using System;
using UnityEngine;

/// <summary>
/// 恐龙坞能量配置数据
/// </summary>
public class DockEnergyConfigData
{
    /// <summary>
    /// 最大能量值
    /// </summary>
    public int m_maxEnergy;

    /// <summary>
    /// 恢复时间
    /// </summary>
    public int m_recoverTime;
}

/// <summary>
/// 恐龙坞能量运行时数据
/// </summary>
public class DockEnergyRunTimeData
{
    /// <summary>
    /// 服务器能量信息的唯一ID
    /// </summary>
    public int m_id;

    /// <summary>
    /// 下一次恢复的时刻
    /// </summary>
    public DateTime m_nextTime;

    public int m_curEnergy;
}

/// <summary>
/// Pairs config with runtime state. Both must be assigned before either property is read, because
/// they are dereferenced without checks.
/// </summary>
public class DockEnergyData
{
    public DockEnergyConfigData m_cfgData;

    public DockEnergyRunTimeData m_rtData;

    public int CurrentEnergy
    {
        get
        {
            return m_rtData.m_curEnergy;
        }
    }

    public int MaxEnergy
    {
        get
        {
            return m_cfgData.m_maxEnergy;
        }
    }
}
