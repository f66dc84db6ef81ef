/*
 * Keeps the red-dot marks for worlds, islands within a world, and buildings as three sets. Dot
 * adds a mark, Undot removes it and IsDot checks it. The IsDot_Any methods report whether any
 * world or island is marked. Because these are sets, marking twice or removing an absent mark
 * changes nothing.
 */
using System.Collections.Generic;

/// <summary>
/// 红点管理：新解锁的探险世界、世界中的小岛，以及可以升级的建筑
/// </summary>
public class RedDotMgr : Singleton<RedDotMgr>
{
    private readonly HashSet<int> m_worlds = new HashSet<int>();
    private readonly HashSet<long> m_islands = new HashSet<long>();
    private readonly HashSet<int> m_buildings = new HashSet<int>();

    private static long IslandKey(int world, int island)
    {
        // Packs a world and island pair into one key, with the world in the high 32 bits and the
        // island in the low 32. The uint cast stops a negative island from filling the high bits.
        // For example, world 2 and island 5 give 8589934597.
        return ((long)world << 32) | (uint)island;
    }

    #region 世界

    public void Dot_UnlockWorld(int world)
    {
        m_worlds.Add(world);
    }

    public void Undot_World(int world)
    {
        m_worlds.Remove(world);
    }

    public bool IsDot_World(int world)
    {
        return m_worlds.Contains(world);
    }

    public bool IsDot_AnyWorld()
    {
        return m_worlds.Count > 0;
    }

    #endregion

    #region 小岛

    public void Dot_UnlockIsland(int world, int island)
    {
        m_islands.Add(IslandKey(world, island));
    }

    public void Undot_Island(int world, int island)
    {
        m_islands.Remove(IslandKey(world, island));
    }

    public bool IsDot_Island(int world, int island)
    {
        return m_islands.Contains(IslandKey(world, island));
    }

    public bool IsDot_AnyIsland()
    {
        return m_islands.Count > 0;
    }

    #endregion

    #region 建筑

    public void Dot_Building(int buildingId)
    {
        m_buildings.Add(buildingId);
    }

    public void Undot_Building(int buildingId)
    {
        m_buildings.Remove(buildingId);
    }

    public bool IsDot_Building(int buildingId)
    {
        return m_buildings.Contains(buildingId);
    }

    #endregion
}
