/*
 * Runtime state of one egg: string id, type number and building id.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 恐龙蛋实时
/// </summary>
public class EggRuntimeData
{
    public string m_id;
    public int m_type;
    public int m_buildingId;
}
