/*
 * Pairs one egg's config row with its runtime state.
 */
using Farmland.Data;
using UnityEngine;

/// <summary>
/// 恐龙蛋实时数据
/// </summary>
public class DinoEggData
{
    public EggConfigData m_cfgData;
    public EggRuntimeData m_rtData;
}
