/*
 * Gives access to world map data and decides which worlds and islands are unlocked. WorldList
 * loads all worlds from the database on first read and caches them; the Common, Survival and
 * TeamSurvival lists filter it by a stored type equal to the Chart value plus one. Unlock checks
 * compare the player's level and stars with map groups, queried from the database for common
 * worlds and taken from ExploreSurvivalMgr or TribeTeamExploreMgr for the survival kinds.
 * GetLevelGroup caches MapGroup lists per world, built row by row with ChangeToMapGroup, and
 * GetMapEnvironment caches environment rows per id; none of these caches is cleared in this class.
 */
using System.Collections.Generic;
using Farmland.Data;

public class ChapterMgr : Singleton<ChapterMgr>
{
    /// <summary>
    /// Filled on the first WorldList read; the filtered lists below are built from it and are
    /// cached separately.
    /// </summary>
    private List<MapWorldData> m_worldList;
    public List<MapWorldData> WorldList
    {
        get
        {
            if (m_worldList == null)
            {
                m_worldList = DataMgr.Instance.GenericSelectAll<MapWorldData>(DBQueryAction.select_sp_all_worlds);
            }
            return m_worldList;
        }
    }

    /// <summary>
    /// Ids come back in WorldList order.
    /// </summary>
    public List<int> GetWorldIds()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < WorldList.Count; i++)
        {
            ids.Add(WorldList[i].id);
        }
        return ids;
    }

    /// <summary>
    /// Linear search; an unknown id returns a new default MapWorldData rather than null, so callers
    /// get an object either way and must tell it from a real record by its fields.
    /// </summary>
    public MapWorldData GetWorldById(int id)
    {
        var list = WorldList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id)
            {
                return list[i];
            }
        }
        return new MapWorldData();
    }

    private List<MapWorldData> m_commonWorldList;
    /// <summary>
    /// Stored world types run one higher than Chart values, so a world is common when its type
    /// equals (int)Chart.Common + 1; CheckUnlockIsland subtracts one to go the other way.
    /// </summary>
    public List<MapWorldData> CommonWorldList
    {
        get
        {
            if (m_commonWorldList == null)
            {
                m_commonWorldList = new List<MapWorldData>();
                var list = WorldList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].type == (int)Chart.Common + 1)
                    {
                        m_commonWorldList.Add(list[i]);
                    }
                }
            }
            return m_commonWorldList;
        }
    }

    private List<MapWorldData> m_survivalWorldList;
    /// <summary>
    /// Same filter as CommonWorldList with Chart.Survival, built once and cached.
    /// </summary>
    public List<MapWorldData> SurvivalWorldList
    {
        get
        {
            if (m_survivalWorldList == null)
            {
                m_survivalWorldList = new List<MapWorldData>();
                var list = WorldList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].type == (int)Chart.Survival + 1)
                    {
                        m_survivalWorldList.Add(list[i]);
                    }
                }
            }
            return m_survivalWorldList;
        }
    }

    private List<MapWorldData> m_teamSurvivalWorldList;
    /// <summary>
    /// Same filter with Chart.TeamSurvival, built once and cached.
    /// </summary>
    public List<MapWorldData> TeamSurvivalWorldList
    {
        get
        {
            if (m_teamSurvivalWorldList == null)
            {
                m_teamSurvivalWorldList = new List<MapWorldData>();
                var list = WorldList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].type == (int)Chart.TeamSurvival + 1)
                    {
                        m_teamSurvivalWorldList.Add(list[i]);
                    }
                }
            }
            return m_teamSurvivalWorldList;
        }
    }

    /// <summary>
    /// A common world counts as unlocked when any of its map groups has unlockLevel at or below the
    /// player level; stars are not checked. Example: groups needing levels 3 and 10, player level
    /// 5, returns true. A null or empty query result returns false.
    /// </summary>
    public bool CheckUnlockCommon(int id)
    {
        var mapGroups = DataMgr.Instance.GenericSelectAll<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, id.ToString());
        if (mapGroups == null || mapGroups.Count == 0)
            return false;
        foreach (var item in mapGroups)
        {
            if (item.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs one database query per common world on every call, through CheckUnlockCommon.
    /// </summary>
    public int GetCommonUnlockNum()
    {
        int num = 0;
        for (int i = 0; i < CommonWorldList.Count; i++)
        {
            if (CheckUnlockCommon(CommonWorldList[i].id))
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Needs both thresholds: a group needing level 10 and 30 stars stays locked for a level 12
    /// player with 25 stars.
    /// </summary>
    public bool CheckUnlockSurvival(int id)
    {
        MapGroup mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(id);
        if (mapGroup == null)
            return false;
        if (mapGroup.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level
            && mapGroup.unlockStarNum <= PlayerMgr.Instance.playerInfo.m_stars)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Island variant of the survival check: level only, stars ignored.
    /// </summary>
    public bool CheckUnlockSurvivalIsland(int id)
    {
        MapGroup mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(id);
        if (mapGroup == null)
            return false;
        if (mapGroup.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts every map the survival manager returns by level alone, not by star count; a null list
    /// gives 0.
    /// </summary>
    public int GetSurvivalUnlockNum()
    {
        List<MapGroup> mapGroups = ExploreSurvivalMgr.Instance.GetMaps();
        if (mapGroups == null)
            return 0;
        int num = 0;
        for (int i = 0; i < mapGroups.Count; i++)
        {
            if (mapGroups[i].unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Same level and star rule as CheckUnlockSurvival, but against TribeTeamExploreMgr's maps.
    /// </summary>
    public bool CheckUnlockTeamSurvivals(int id)
    {
        MapGroup mapGroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(id);
        if (mapGroup == null)
            return false;
        if (mapGroup.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level
            && mapGroup.unlockStarNum <= PlayerMgr.Instance.playerInfo.m_stars)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Level-only island check against TribeTeamExploreMgr.
    /// </summary>
    public bool CheckUnlockTeamSurvivalsIsland(int id)
    {
        MapGroup mapGroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(id);
        if (mapGroup == null)
            return false;
        if (mapGroup.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same counting rule as GetSurvivalUnlockNum over TribeTeamExploreMgr's maps.
    /// </summary>
    public int GetTeamSurvivalUnlockNum()
    {
        List<MapGroup> mapGroups = TribeTeamExploreMgr.Instance.GetMaps();
        if (mapGroups == null)
            return 0;
        int num = 0;
        for (int i = 0; i < mapGroups.Count; i++)
        {
            if (mapGroups[i].unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// True when RedDotMgr.IsDot_Island reports true for the world and a map group index. Common
    /// worlds test every group from the database, survival kinds only the single group their
    /// manager returns. An unknown id, a missing group or a type outside the three charts gives
    /// false.
    /// </summary>
    public bool CheckUnlockIsland(int worldId)
    {
        for (int i = 0; i < WorldList.Count; i++)
        {
            if (WorldList[i].id == worldId)
            {
                switch ((Chart)(WorldList[i].type - 1))
                {
                    case Chart.Common:
                        var mapGroups = DataMgr.Instance.GenericSelectAll<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worldId.ToString());
                        if (mapGroups == null || mapGroups.Count == 0)
                            return false;
                        foreach (var item in mapGroups)
                        {
                            if (RedDotMgr.Instance.IsDot_Island(worldId, item.worldIndex))
                            {
                                return true;
                            }
                        }
                        return false;
                    case Chart.Survival:
                        MapGroup mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(worldId);
                        if (mapGroup == null)
                            return false;
                        if (RedDotMgr.Instance.IsDot_Island(worldId, mapGroup.worldIndex))
                        {
                            return true;
                        }
                        return false;
                    case Chart.TeamSurvival:
                        MapGroup mapGroup2 = TribeTeamExploreMgr.Instance.GetMapByWorldId(worldId);
                        if (mapGroup2 == null)
                            return false;
                        if (RedDotMgr.Instance.IsDot_Island(worldId, mapGroup2.worldIndex))
                        {
                            return true;
                        }
                        return false;
                    default:
                        break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only Survival and TeamSurvival look up a group; any other chart, or no group, returns an
    /// empty string. A level shortfall is reported first and its message also names the star need;
    /// e.g. a level 6 player on a map needing level 8 gets the level message, while a level-ready
    /// player with 20 of 30 stars gets the star message. Both thresholds met returns empty.
    /// </summary>
    public string FormatLock(Chart chart, int wid)
    {
        MapGroup mapGroup = null;
        if (chart == Chart.Survival)
        {
            mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(wid);
        }
        else if (chart == Chart.TeamSurvival)
        {
            mapGroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(wid);
        }
        if (mapGroup == null)
            return string.Empty;
        if (mapGroup.unlockLevel > PlayerMgr.Instance.playerInfo.m_level)
        {
            return "You need to upgrade to " + mapGroup.unlockLevel + ", and get more than " + mapGroup.unlockStarNum + " stars to unlock this map.";
        }
        else if (mapGroup.unlockStarNum > PlayerMgr.Instance.playerInfo.m_stars)
        {
            return "You need to get more than " + mapGroup.unlockStarNum + " stars to unlock this map.";
        }

        return string.Empty;
    }

    //根据worldIdx，mapIdx拿到该地图
    public MapGroup GetLevelGroup(int worldIdx, int islandIdx)
    {
        int world = worldIdx;
        if (!m_worldLevelDict.ContainsKey(world))
        {
            CacheWorldLevelList(world);
        }

        List<MapGroup> mapGroups = m_worldLevelDict[world];
        return mapGroups[islandIdx - 1];
    }

    private Dictionary<int, MapEnvironmentData> m_environmentDict = new Dictionary<int, MapEnvironmentData>();
    /// <summary>
    /// Each id is queried once and whatever the query returns is stored and reused on later calls.
    /// </summary>
    public MapEnvironmentData GetMapEnvironment(int id)
    {
        if (!m_environmentDict.ContainsKey(id))
        {
            var env = DataMgr.Instance.GenericSelect<MapEnvironmentData>(DBQueryAction.select_map_environment, id.ToString());
            m_environmentDict.Add(id, env);
        }
        return m_environmentDict[id];
    }

    /// <summary>
    /// Queries with both indexes, then returns the first row whose worldIndex equals islandIdx; no
    /// rows or no match gives a new default MapGroupData.
    /// </summary>
    public MapGroupData GetLevelGroupFirst(int worldIdx, int islandIdx)
    {
        var list = DataMgr.Instance.GenericSelectAll<MapGroupData>(DBQueryAction.select_sp_get_first_time_map, worldIdx.ToString(), islandIdx.ToString());

        if (list == null || list.Count == 0)
            return new MapGroupData();
        foreach (MapGroupData item in list)
        {
            if (item.worldIndex == islandIdx)
            {
                return item;
            }
        }
        return new MapGroupData();
    }

    /// <summary>
    /// Removing an existing entry first lets Add succeed when a world is rebuilt; the new list
    /// keeps the query's row order, which GetLevelGroup's index relies on.
    /// </summary>
    private void CacheWorldLevelList(int world_id)
    {
        if (m_worldLevelDict.ContainsKey(world_id))
        {
            m_worldLevelDict.Remove(world_id);
        }
        List<MapGroupData> list = DataMgr.Instance.GenericSelectAll<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, world_id.ToString());
        List<MapGroup> mapGroups = new List<MapGroup>();
        for (int i = 0; i < list.Count; i++)
        {
            mapGroups.Add(ChangeToMapGroup(list[i]));
        }
        m_worldLevelDict.Add(world_id, mapGroups);
    }

    /// <summary>
    /// World id to its converted map groups, in query order.
    /// </summary>
    private Dictionary<int, List<MapGroup>> m_worldLevelDict = new Dictionary<int, List<MapGroup>>();

    /// <summary>
    /// Copies the row field by field into a new MapGroup, with refreshRemainTime reset to 0.
    /// rewardXP is appended with AddRange, so the MapGroup's list must already exist.
    /// </summary>
    public MapGroup ChangeToMapGroup(MapGroupData group)
    {
        MapGroup mapGroup = new MapGroup();
        mapGroup.difficultyLevel = group.difficultyLevel;
        mapGroup.energy = group.energyConsumption;
        // Runs a full map-list query for each group converted.
        mapGroup.maps = GetMapsByFilter(group.mapFilterList);
        mapGroup.name = group.name;
        mapGroup.previewPic = group.previewPic;
        mapGroup.refreshRemainTime = 0;
        mapGroup.scores = group.starScore;
        mapGroup.starRewards = group.rewardStar;
        mapGroup.rewardXP.AddRange(group.rewardXP);
        mapGroup.tid = group.id;
        mapGroup.unlockLevel = group.unlockLevel;
        mapGroup.unlockStarNum = group.unlockStar;
        mapGroup.world = group.world;
        mapGroup.worldIndex = group.worldIndex;
        mapGroup.chestRewards = group.chestReward;
        return mapGroup;
    }

    //精确匹配筛选器
    private List<int> GetMapsByFilter(List<int> filter)
    {
        List<int> maps = new List<int>();
        List<MapData> list = DataMgr.Instance.GenericSelectAll<MapData>(DBQueryAction.select_maplist_all);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].mapGroupFilter == filter[0])
            {
                maps.Add(list[i].id);
                break;
            }
        }
        return maps;
    }

    /// <summary>
    /// Weighted picks without repeats: weights [2,1,3] expand to [0,0,1,2,2,2], a random slot picks
    /// a pool index, then all copies of that index are removed. It stops after max picks or when
    /// nothing is left, and a zero weight is never picked. Random.Range with ints excludes the
    /// upper bound.
    /// </summary>
    private List<int> GetMapTags(int max, List<int> pool, List<int> weight)
    {
        List<int> result = new List<int>();
        List<int> weight_instance = new List<int>();
        for (int i = 0; i < weight.Count; i++)
        {
            for (int j = 0; j < weight[i]; j++)
            {
                weight_instance.Add(i);
            }
        }
        while (max > 0)
        {
            if (weight_instance.Count == 0)
                break;
            int index = UnityEngine.Random.Range(0, weight_instance.Count);
            int picked = weight_instance[index];
            result.Add(pool[picked]);
            weight_instance.RemoveAll(item => item == picked);
            max--;
        }
        return result;
    }
}
