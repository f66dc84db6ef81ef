/*
 * Holds the player's building instances from every island, keyed by building id, and caches the
 * building and upgrade config tables. Login data (OnLoginSuc) and island switches (SwitchIsland)
 * feed server JSON through ParseBuildings and ParseBuildingData. That builds each BuildingData,
 * stores it and restores its produce tasks in BuildingProduceTaskMgr. Edit mode instead starts
 * with Init and reads or writes the same JSON shape from a builds file. The query methods scan the
 * instance dictionary, the config getters load their tables on first use, and
 * UpdateBuildingLevelUpRedDot compares player levels across calls to mark buildings whose next
 * level just became available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Farmland.Data
{
    /// <summary>
    /// 建筑数据管理：玩家所有岛上的建筑（登录和切岛时由服务器数据解析），以及 building / buildingEntityUpgrade 配置表
    /// </summary>
    public class BuildingDataMgr : Singleton<BuildingDataMgr>
    {
        //编辑模式下保存建筑摆放的文件（在世界数据目录下，所有岛的建筑放在一起）
        private const string BuildsFileName = "builds";

        //玩家的建筑实例（所有岛）
        private Dictionary<int, BuildingData> m_dicBuildingDatas = new Dictionary<int, BuildingData>();

        //缓存的建筑基础配置
        private Dictionary<int, BuildingBaseConfigData> m_dicBaseCfgDatas = new Dictionary<int, BuildingBaseConfigData>();

        //缓存的升级配置，按建筑类型分组
        private Dictionary<int, List<BuildingUpgradeData>> m_dicUpgradeDatas = new Dictionary<int, List<BuildingUpgradeData>>();

        //上次检查升级红点时的玩家等级
        private int m_redDotPlayerLevel;

        /// <summary>
        /// This is a plain flag; login, island switch and Init all reset it to true.
        /// </summary>
        private bool m_canClick = true;

        /// <summary> 场景中的建筑是否可以点击（列表、动画等界面打开时关闭） </summary>
        public bool CanClick
        {
            get { return m_canClick; }
            set { m_canClick = value; }
        }

        #region 登录 / 切岛 / 编辑模式

        public void OnLoginSuc(JObject data)
        {
            // Login starts from an empty building set. CanClick and the produce tasks are reset
            // before any building is parsed, so the tasks RestoreProduceTasks adds come after
            // InitData.
            m_dicBuildingDatas.Clear();
            CanClick = true;
            Singleton<BuildingProduceTaskMgr>.Instance.InitData();

            JToken islandInfo = data["islandInfo"];
            if (islandInfo != null && islandInfo.HasValues)
            {
                JToken tid = islandInfo["tid"];
                if (tid != null && tid.Type != JTokenType.Null)
                {
                    // The island from the server becomes current only when a config exists for
                    // that id; otherwise the current island stays as it was.
                    int islandId = tid.Value<int>();
                    if (IslandDataMgr.Instance.GetIslandConfigData(islandId) != null)
                    {
                        IslandDataMgr.Instance.SetCurrentIsland(islandId);
                    }
                }
                // Buildings are parsed even when tid is missing or unknown.
                ParseBuildings(islandInfo["buildings"] as JArray);
            }

            // The login level becomes the baseline, so the first red-dot check after login counts
            // only the levels gained since.
            m_redDotPlayerLevel = PlayerMgr.Instance.playerInfo.m_level;
        }

        /// <summary> 切岛：island_entry 返回的 islandInfo 中的建筑覆盖本地数据 </summary>
        public void SwitchIsland(JObject data)
        {
            CanClick = true;
            // Nothing is cleared here. Entries with the same id are replaced, buildings of other
            // islands stay, and buildings that already have produce tasks keep them.
            JToken islandInfo = data["islandInfo"];
            if (islandInfo == null || !islandInfo.HasValues)
            {
                return;
            }
            ParseBuildings(islandInfo["buildings"] as JArray);
        }

        /// <summary> 编辑模式初始化 </summary>
        public void Init()
        {
            // Edit mode loads both config tables at once instead of on first query.
            m_dicBuildingDatas.Clear();
            CanClick = true;
            LoadBaseCfgDatas();
            LoadUpgradeDatas();
        }

        /// <summary> 编辑模式：读取保存的建筑摆放 </summary>
        public void LoadBuilds()
        {
            string filename = BuildsFilePath;
            if (!File.Exists(filename))
            {
                // A missing file is logged and leaves the building set unchanged.
                Utility.Log("builds not found " + filename);
                return;
            }

            try
            {
                // Any exception while reading, parsing or adding is only logged; buildings added
                // before the failure stay.
                ParseBuildings(JArray.Parse(File.ReadAllText(filename)));
            }
            catch (Exception e)
            {
                Utility.LogError(e.Message);
            }
        }

        /// <summary> 编辑模式：保存所有建筑的摆放 </summary>
        public void SaveBuildFile()
        {
            List<BuildingJson> list = new List<BuildingJson>();
            // Buildings of every island go into one list, in dictionary order.
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                list.Add(data.m_rtData.ConvertToBuildJson());
            }

            string filename = BuildsFilePath;
            try
            {
                // The world folder is created first so the write can succeed when the folder does
                // not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                File.WriteAllText(filename, JsonConvert.SerializeObject(list, Formatting.Indented));
            }
            catch (Exception e)
            {
                Utility.LogError(e.Message);
            }
        }

        private string BuildsFilePath
        {
            get { return Path.Combine(Farmland.Platform.GetWorldStorageRoot(), BuildsFileName); }
        }

        private void ParseBuildings(JArray buildings)
        {
            // A missing or non-array buildings field does nothing. Entries that are not objects
            // reach ParseBuildingData as null and are skipped.
            if (buildings == null)
            {
                return;
            }
            foreach (JToken tk in buildings)
            {
                ParseBuildingData(tk as JObject);
            }
        }

        /// <summary>
        /// 解析服务器的建筑数据（字段名同 BuildingJson），加入（或替换）本地数据并恢复生产任务
        /// </summary>
        public BuildingData ParseBuildingData(JObject bld)
        {
            if (bld == null)
            {
                return null;
            }

            // The anonymous template gives every field a default of 0, so a field absent from the
            // JSON reads as 0.
            var b = JsonConvert.DeserializeAnonymousType(bld.ToString(), new
            {
                id = 0,
                tid = 0,
                index = 0,
                level = 0,
                gridX = 0,
                gridZ = 0,
                angle = 0,
                island = 0,
                cacheIncome = 0,
                bluePrintId = 0,
                incomeAt = 0,
            });

            BuildingData data = new BuildingData();
            data.m_rtData = new BuildingRuntimeData();
            data.m_rtData.m_id = b.id;
            data.m_rtData.m_type = b.tid;
            data.m_rtData.m_index = b.index;
            data.m_rtData.m_level = b.level;
            data.m_rtData.m_posX = b.gridX;
            data.m_rtData.m_posZ = b.gridZ;
            data.m_rtData.m_rotate = b.angle;
            data.m_rtData.m_islandID = b.island;
            data.m_rtData.m_cacheIncome = b.cacheIncome;
            data.m_rtData.m_bluePrintId = b.bluePrintId;
            // Every building starts as Free; only an upgradeInfo block below changes that.
            data.m_rtData.m_upgradeStage = BuildingUpgradeStage.Free;

            JArray decos = bld["internalDecos"] as JArray;
            // Internal decoration ids are copied into the runtime list only when the array is
            // present.
            if (decos != null)
            {
                foreach (JToken deco in decos)
                {
                    data.m_rtData.m_listInternalDecos.Add(deco.Value<int>());
                }
            }

            //升级中或升级完成还未领取奖励
            JToken upgradeInfo = bld["upgradeInfo"];
            // Example: remainTime 120 sets the finish time 120 s after the local clock's now and
            // the stage to Upgrading. A remainTime of 0, or none at all, means the upgrade is done
            // and waiting for its reward (Finish).
            if (upgradeInfo != null && upgradeInfo.HasValues)
            {
                JToken remainToken = upgradeInfo["remainTime"];
                int remainTime = remainToken == null ? 0 : remainToken.Value<int>();
                data.m_rtData.m_finalTime = DateTime.Now.AddSeconds(remainTime);
                data.m_rtData.m_upgradeStage = remainTime > 0 ? BuildingUpgradeStage.Upgrading : BuildingUpgradeStage.Finish;
            }

            data.m_cfgData = GetBuildingBaseCfgData(b.tid);
            //等级0的建筑使用1级的配置（价格、解锁等级、模型）
            data.m_upgradeData = GetBuildingUpgradeData(b.tid, b.index, b.level > 0 ? b.level : 1);

            // Without a base config the building is returned, but it is neither stored nor given
            // produce tasks.
            if (data.m_cfgData == null)
            {
                Utility.LogWarning("building config not found " + b.tid);
                return data;
            }

            AddBuildingData(data);
            RestoreProduceTasks(data, b.incomeAt, bld["produceInfo"] as JArray);
            return data;
        }

        /// <summary>
        /// 恢复农田、农场中心、饲料厂的生产任务（马厩的任务由恐龙数据恢复）
        /// </summary>
        private void RestoreProduceTasks(BuildingData data, int incomeAt, JArray produceInfo)
        {
            // Buildings at level 0, which are not built yet, produce nothing.
            if (data.m_rtData.m_level < 1)
            {
                return;
            }
            // A building that already has tasks keeps them, so parsing it again on an island
            // switch does not add duplicates.
            if (Singleton<BuildingProduceTaskMgr>.Instance.GetBuildingProduceTasks(data.m_rtData.m_id) != null)
            {
                return;
            }

            // incomeAt is a timestamp converted by Utility.TimestampToDateTime; 0 starts
            // production now.
            DateTime startTime = incomeAt > 0 ? Utility.TimestampToDateTime(incomeAt) : DateTime.Now;
            ProduceTaskData task = null;

            // Any function not listed here falls through without a task.
            switch ((BuildingFunction)data.m_cfgData.function)
            {
                case BuildingFunction.FARM_CENTER:
                    task = new ProduceTaskData();
                    task.m_buildingID = data.m_rtData.m_id;
                    task.m_startTime = startTime;
                    // A farm center task has a start time only, with no resource or finish time.
                    task.m_produceStatus = ProduceStatus.Producing;
                    Singleton<BuildingProduceTaskMgr>.Instance.AddBuildingProduceTasks(task);
                    break;

                case BuildingFunction.FIELD:
                    List<ResourceConfigData> rscs = ResourceMgr.Instance.GetBuildingResourceCfgData(data.m_cfgData.id);
                    // A field needs a resource config for its building type and an upgrade config;
                    // otherwise no task is made.
                    if (rscs == null || rscs.Count == 0 || data.m_upgradeData == null)
                    {
                        break;
                    }
                    task = new ProduceTaskData();
                    task.m_buildingID = data.m_rtData.m_id;
                    task.m_slotIndex = 0;
                    task.m_startTime = startTime;
                    // A field always grows the first resource listed for it, finishing
                    // baseHarvestTime seconds after the start.
                    task.m_finalTime = startTime.AddSeconds(data.baseHarvestTime);
                    task.m_resourceId = rscs[0].id;
                    task.m_rscData = rscs[0];
                    task.m_produceStatus = ProduceStatus.Producing;
                    Singleton<BuildingProduceTaskMgr>.Instance.AddBuildingProduceTasks(task);
                    break;

                case BuildingFunction.FEED_MILL:
                    if (produceInfo == null)
                    {
                        break;
                    }
                    for (int i = 0; i < produceInfo.Count; i++)
                    {
                        // Each produceInfo entry is one slot, numbered by its array position. An
                        // entry with an unknown resource is skipped, so its slot number stays
                        // unused.
                        var p = JsonConvert.DeserializeAnonymousType(produceInfo[i].ToString(), new { resourceID = 0, startAt = 0 });
                        ResourceConfigData rsc = ResourceMgr.Instance.GetResourceConfigData(p.resourceID);
                        if (rsc == null)
                        {
                            continue;
                        }
                        task = new ProduceTaskData();
                        task.m_buildingID = data.m_rtData.m_id;
                        task.m_slotIndex = i;
                        task.m_resourceId = rsc.id;
                        task.m_rscData = rsc;
                        task.m_startTime = Utility.TimestampToDateTime(p.startAt);
                        task.m_finalTime = task.m_startTime.AddSeconds(rsc.harvestDuration);
                        // Example: startAt t with harvestDuration 600 finishes at t + 600 s. If
                        // that time has already passed, the task is restored as Finish.
                        task.m_produceStatus = task.m_finalTime > DateTime.Now ? ProduceStatus.Producing : ProduceStatus.Finish;
                        Singleton<BuildingProduceTaskMgr>.Instance.AddBuildingProduceTasks(task);
                    }
                    break;
            }
        }

        public void AddBuildingData(BuildingData data)
        {
            // The indexer assignment means a building with an existing id replaces the old entry
            // instead of throwing.
            m_dicBuildingDatas[data.m_rtData.m_id] = data;
        }

        public void RemoveBuildingData(int id)
        {
            m_dicBuildingDatas.Remove(id);
            // Removing a building also clears its red dot.
            Singleton<RedDotMgr>.Instance.Undot_Building(id);
        }

        #endregion

        #region 建筑查询

        public Dictionary<int, BuildingData> GetAllBuildingDatas()
        {
            // Returns the live dictionary, not a copy. Adding or removing buildings while a caller
            // enumerates it throws InvalidOperationException.
            return m_dicBuildingDatas;
        }

        public BuildingData GetBuildingData(int id)
        {
            BuildingData data = null;
            m_dicBuildingDatas.TryGetValue(id, out data);
            return data;
        }

        /// <summary> 该类型中序号最小的建筑（所有岛） </summary>
        public BuildingData GetBuildingDataByType(int type)
        {
            BuildingData result = null;
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Example: buildings of the type with indexes 3 and 1 return the one with index 1.
                // Returns null when the type has none.
                if (data.m_rtData.m_type == type && (result == null || data.m_rtData.m_index < result.m_rtData.m_index))
                {
                    result = data;
                }
            }
            return result;
        }

        public BuildingData GetBuildingDataByType(BuildingType type)
        {
            return GetBuildingDataByType((int)type);
        }

        public BuildingData GetBuildingDataByTypeAndIndex(int type, int index)
        {
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Scans every island and returns the first match; null when no instance has that
                // type and index.
                if (data.m_rtData.m_type == type && data.m_rtData.m_index == index)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary> 该类型的所有建筑，没有时为空列表 </summary>
        public List<BuildingData> GetBuildingDataListByType(int type)
        {
            List<BuildingData> list = new List<BuildingData>();
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                if (data.m_rtData.m_type == type)
                {
                    list.Add(data);
                }
            }
            // Sorted by index, so callers get an order that does not depend on dictionary order.
            list.Sort((x, y) => x.m_rtData.m_index.CompareTo(y.m_rtData.m_index));
            return list;
        }

        /// <summary> 该功能的所有建筑（所有岛），没有时为 null </summary>
        public List<BuildingData> GetBuildingDatasByBldFun(BuildingFunction fun)
        {
            // The list is created only on the first match, so callers must handle null.
            List<BuildingData> list = null;
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                if (data.m_cfgData.function == (int)fun)
                {
                    if (list == null)
                    {
                        list = new List<BuildingData>();
                    }
                    list.Add(data);
                }
            }
            return list;
        }

        /// <summary> 某岛上该功能的建筑，没有时为 null </summary>
        public List<BuildingData> GetIslandBuildingDatasByFun(BuildingFunction fun, int island)
        {
            List<BuildingData> list = null;
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                if (data.m_cfgData.function == (int)fun && IsOnIsland(data, island))
                {
                    if (list == null)
                    {
                        list = new List<BuildingData>();
                    }
                    list.Add(data);
                }
            }
            return list;
        }

        private bool IsOnIsland(BuildingData data, int island)
        {
            // A building placed on the any-island id counts as being on every island.
            return data.m_rtData.m_islandID == island ||
                data.m_rtData.m_islandID == Singleton<UtilityDataMgr>.Instance.ConfigData.AnyIslandID;
        }

        #endregion

        #region 马厩 / 繁殖屋

        /// <summary> 岛上建好、空闲且没有恐龙的马厩 </summary>
        public List<BuildingData> GetIslandFreeStable(int island)
        {
            List<BuildingData> list = new List<BuildingData>();
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Free here means built (level above 0), neither upgrading nor waiting for an
                // upgrade reward, and with no dinosaur assigned.
                if (data.m_cfgData.function == (int)BuildingFunction.STABLE && IsOnIsland(data, island) &&
                    data.m_rtData.m_level > 0 &&
                    data.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free &&
                    DinosaurDataMgr.Instance.GetDinoByBuildingID(data.m_rtData.m_id) == null)
                {
                    list.Add(data);
                }
            }
            return list;
        }

        /// <summary> 岛上还未解锁、但玩家等级已够解锁的马厩 </summary>
        public List<BuildingData> GetIslandCanUnlockStable(int island)
        {
            List<BuildingData> list = new List<BuildingData>();
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Only unbuilt stables (level 0) that are not in an upgrade count, and only when
                // BuildingData.IsUnlock is true.
                if (data.m_cfgData.function == (int)BuildingFunction.STABLE && IsOnIsland(data, island) &&
                    data.m_rtData.m_level == 0 &&
                    data.m_rtData.m_upgradeStage != BuildingUpgradeStage.Upgrading &&
                    data.m_rtData.m_upgradeStage != BuildingUpgradeStage.Finish &&
                    data.IsUnlock)
                {
                    list.Add(data);
                }
            }
            return list;
        }

        /// <summary> 岛上的马厩都住满了恐龙 </summary>
        public bool CheckFullStable(int island)
        {
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Any stable on the island without a dinosaur makes this false, whatever its level
                // or stage. An island with no stables counts as full.
                if (data.m_cfgData.function == (int)BuildingFunction.STABLE && IsOnIsland(data, island) &&
                    DinosaurDataMgr.Instance.GetDinoByBuildingID(data.m_rtData.m_id) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary> 空闲的繁殖屋（没有繁殖也没有蛋），优先当前岛 </summary>
        public BuildingData GetFreeBreedHouse()
        {
            BuildingData result = null;
            // The current island is read first, so IslandDataMgr must already have one.
            int curIsland = IslandDataMgr.Instance.CurrentIsland.id;
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Skips other functions, unbuilt or locked houses, and houses with breeding data
                // or an egg.
                if (data.m_cfgData.function != (int)BuildingFunction.BREED_HOUSE ||
                    data.m_rtData.m_level == 0 || !data.IsUnlock ||
                    BreedingMgr.Instance.GetBreedingData(data.m_rtData.m_id) != null ||
                    DinoEggMgr.Instance.GetBuilidngEggData(data.m_rtData.m_id) != null)
                {
                    continue;
                }
                // A match on the current island returns at once. Otherwise the first match
                // elsewhere, in dictionary order, is kept as the fallback.
                if (IsOnIsland(data, curIsland))
                {
                    return data;
                }
                if (result == null)
                {
                    result = data;
                }
            }
            return result;
        }

        #endregion

        #region 配置

        private void LoadBaseCfgDatas()
        {
            // The table loads once. If the query returns no rows, the cache stays empty and the
            // next call queries again.
            if (m_dicBaseCfgDatas.Count > 0)
            {
                return;
            }
            List<BuildingBaseConfigData> list = DataMgr.Instance.GenericSelectAll<BuildingBaseConfigData>(DBQueryAction.select_building_list);
            for (int i = 0; i < list.Count; i++)
            {
                m_dicBaseCfgDatas[list[i].id] = list[i];
            }
        }

        private void LoadUpgradeDatas()
        {
            if (m_dicUpgradeDatas.Count > 0)
            {
                return;
            }
            List<BuildingUpgradeData> list = DataMgr.Instance.GenericSelectAll<BuildingUpgradeData>(DBQueryAction.select_building_upgrade);
            // Rows are grouped by buildingID, keeping table order within each type.
            for (int i = 0; i < list.Count; i++)
            {
                List<BuildingUpgradeData> typeList = null;
                if (!m_dicUpgradeDatas.TryGetValue(list[i].buildingID, out typeList))
                {
                    typeList = new List<BuildingUpgradeData>();
                    m_dicUpgradeDatas.Add(list[i].buildingID, typeList);
                }
                typeList.Add(list[i]);
            }
        }

        public BuildingBaseConfigData GetBuildingBaseCfgData(int id)
        {
            LoadBaseCfgDatas();
            BuildingBaseConfigData data = null;
            m_dicBaseCfgDatas.TryGetValue(id, out data);
            return data;
        }

        public Dictionary<int, BuildingBaseConfigData> GetAllBuildingBaseCfgDatas()
        {
            LoadBaseCfgDatas();
            return m_dicBaseCfgDatas;
        }

        /// <summary> 建筑某序号某等级的升级配置，没有时为 null（同一配置总是同一个对象） </summary>
        public BuildingUpgradeData GetBuildingUpgradeData(int type, int index, int level)
        {
            LoadUpgradeDatas();
            List<BuildingUpgradeData> typeList = null;
            if (m_dicUpgradeDatas.TryGetValue(type, out typeList))
            {
                // A linear scan of the type's rows that returns the cached object itself. The same
                // type, index and level therefore always give the same reference.
                for (int i = 0; i < typeList.Count; i++)
                {
                    if (typeList[i].buildingIndex == index && typeList[i].level == level)
                    {
                        return typeList[i];
                    }
                }
            }
            return null;
        }

        public BuildingUpgradeData GetBuildingUpgradeData(BuildingType type, int index, int level)
        {
            return GetBuildingUpgradeData((int)type, index, level);
        }

        /// <summary> 该类型所有序号在某等级的配置，按序号排列 </summary>
        public List<BuildingUpgradeData> GetBuildingUpgradeDatasByTypeAndLevel(int type, int level)
        {
            LoadUpgradeDatas();
            List<BuildingUpgradeData> result = new List<BuildingUpgradeData>();
            List<BuildingUpgradeData> typeList = null;
            if (m_dicUpgradeDatas.TryGetValue(type, out typeList))
            {
                for (int i = 0; i < typeList.Count; i++)
                {
                    if (typeList[i].level == level)
                    {
                        result.Add(typeList[i]);
                    }
                }
            }
            // Builds a new list on every call, sorted by buildingIndex.
            result.Sort((x, y) => x.buildingIndex.CompareTo(y.buildingIndex));
            return result;
        }

        /// <summary> 容量：农场中心为 mainParams[2]，其他建筑为 mainParams[0] </summary>
        public int GetBuildingCapacity(int type, int index, int level)
        {
            BuildingUpgradeData data = GetBuildingUpgradeData(type, index, level);
            if (data == null || data.mainParams == null)
            {
                return 0;
            }
            BuildingBaseConfigData cfg = GetBuildingBaseCfgData(type);
            // Example: mainParams [10, 20, 30] gives 30 for a farm center and 10 for any other
            // type. A list too short for the chosen position gives 0.
            int param = cfg != null && cfg.function == (int)BuildingFunction.FARM_CENTER ? 2 : 0;
            return data.mainParams.Count > param ? data.mainParams[param] : 0;
        }

        /// <summary> 该类型最多可拥有的数量（1级配置的序号数） </summary>
        public int GetMaxBuildingCount(int type)
        {
            // Each level-1 row is one index at which the type can be built.
            return GetBuildingUpgradeDatasByTypeAndLevel(type, 1).Count;
        }

        /// <summary> 新建筑的序号：最小的未使用序号；都已使用时沿用最后一个配置的序号 </summary>
        public int GetNewBuildingIndex(int type)
        {
            List<BuildingUpgradeData> datas = GetBuildingUpgradeDatasByTypeAndLevel(type, 1);
            // Example: with level-1 indexes 1, 2 and 3, and 1 and 3 built, the result is 2. When
            // all are built it is 3, and a type with no level-1 rows gives 1.
            for (int i = 0; i < datas.Count; i++)
            {
                if (GetBuildingDataByTypeAndIndex(type, datas[i].buildingIndex) == null)
                {
                    return datas[i].buildingIndex;
                }
            }
            return datas.Count > 0 ? datas[datas.Count - 1].buildingIndex : 1;
        }

        #endregion

        /// <summary>
        /// 玩家升级后：下一级升级要求在这次升级范围内达到的建筑标红点
        /// </summary>
        public void UpdateBuildingLevelUpRedDot()
        {
            int playerLevel = PlayerMgr.Instance.playerInfo.m_level;
            foreach (BuildingData data in m_dicBuildingDatas.Values)
            {
                // Unbuilt buildings, and buildings already at the config's maxLevel, have no next
                // level to mark.
                if (data.m_rtData.m_level <= 0 || data.m_rtData.m_level >= data.m_cfgData.maxLevel)
                {
                    continue;
                }
                BuildingUpgradeData next = GetBuildingUpgradeData(data.m_rtData.m_type, data.m_rtData.m_index, data.m_rtData.m_level + 1);
                // Example: last check at level 5, now at level 7. A next-level unlockLevel of 6 or
                // 7 gets a dot; 5 or 8 does not.
                if (next != null && next.unlockLevel > m_redDotPlayerLevel && next.unlockLevel <= playerLevel)
                {
                    Singleton<RedDotMgr>.Instance.Dot_Building(data.m_rtData.m_id);
                }
            }
            // The new level becomes the baseline, so the same unlock is not dotted twice.
            m_redDotPlayerLevel = playerLevel;
        }
    }
}
