/*
 * Loads island configs from the database into a dictionary keyed by id and tracks the current and
 * previous island. Init must run before the other lookups: it fills the dictionary and sets the
 * current island from World.Instance.IslandID. Other managers read CurrentIsland to scope
 * buildings, markets and stables to the island in view, and GetIslandsByType filters the loaded
 * configs by island type.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;

namespace Farmland
{
    public class IslandDataMgr : Singleton<IslandDataMgr>
    {
        Dictionary<int, IslandConfigData> m_dicIslandData = new Dictionary<int, IslandConfigData>();
        IslandConfigData m_currentIsland;
        public IslandConfigData CurrentIsland { get { return m_currentIsland; } }

        int m_preIsland;
        public int PreIsland { get { return m_preIsland; } }
        /// <summary>
        /// Records the current island's id; requires a current island to be set.
        /// </summary>
        public void SetPreIsland() { m_preIsland = m_currentIsland.id; }

        public static List<int> Islands = new List<int> { 1, 2, 101 };

        public void Init()
        {
            m_dicIslandData.Clear();

            // Dictionary.Add throws on a repeated id. With an empty or null result, the dictionary
            // stays empty and the current island is not changed.
            List<IslandConfigData> configList = DataMgr.Instance.GenericSelectAll<IslandConfigData>(DBQueryAction.select_island_list);
            if (configList != null && configList.Count > 0)
            {
                for (int i = 0; i < configList.Count; i++)
                {
                    m_dicIslandData.Add(configList[i].id, configList[i]);
                }

                SetCurrentIsland(World.Instance.IslandID);
            }
        }

        public void SetCurrentIsland(int id)
        {
            // An id not in the loaded configs sets the current island to null.
            m_currentIsland = GetIslandConfigData(id);
        }

        public Dictionary<int, IslandConfigData> GetAllIslandDatas()
        {
            // Returns the live dictionary, so changes by callers affect this manager.
            return m_dicIslandData;
        }

        public List<IslandConfigData> GetIslandsByType(IslandType type)
        {
            // Returns null rather than an empty list when no island matches.
            List<IslandConfigData> returnList = null;
            foreach (var iter in m_dicIslandData)
            {
                if (iter.Value.islandType == (int)type)
                {
                    if (returnList == null)
                    {
                        returnList = new List<IslandConfigData>();
                    }
                    returnList.Add(iter.Value);
                }
            }
            return returnList;
        }

        public IslandConfigData GetHugeHabitIsland()
        {
            List<IslandConfigData> list = GetIslandsByType(IslandType.HugeStable);
            if (list != null && list.Count > 0)
            {
                // The first match in dictionary order.
                return list[0];
            }
            return null;
        }

        public IslandConfigData GetIslandConfigData(int id)
        {
            IslandConfigData item = null;
            m_dicIslandData.TryGetValue(id, out item);
            return item;
        }
    }
}
