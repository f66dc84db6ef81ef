/*
 * Keeps the Build components of the current island in a dictionary keyed by runtime building id,
 * and drives how buildings are placed, moved and removed. CreateAllBuilds rebuilds that dictionary
 * from BuildingDataMgr, one building per frame, and sets isLoaded when it is done. Shop, bag and
 * move placement all work on one selected building. That building is put into Edit state, then
 * ConfirmMoveBuilding or CancelMoveBuild ends the edit. Buy and unpack requests finish in server
 * callbacks, which register the building under the id the server returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Farmland.Data;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections;

namespace Farmland
{
    public class BuildingMgr : MonoBehaviour
    {
        /// <summary>
        /// Maps BuildingRuntimeData.m_id to its Build, with at most one Build per id; a later
        /// AddBuilding with the same id replaces the earlier entry.
        /// </summary>
        private Dictionary<int, Build> m_dicAllBuilding = new Dictionary<int, Build>();
        private bool m_isLoaded;
        /// <summary>
        /// False while CreateAllBuildings is still spawning buildings and true once every building
        /// for the island has been created; only this class sets it.
        /// </summary>
        public bool isLoaded
        {
            get {
                return m_isLoaded;
            }
            private set {
                m_isLoaded = value;
            }
        }


        /// <summary>
        /// Assigned in Awake, so Instance is null before this component has awoken, and it points
        /// to the most recently awoken BuildingMgr if there are several.
        /// </summary>
        private static BuildingMgr m_instance;
        public static BuildingMgr Instance
        {
            get
            {
                return m_instance;
            }
        }

        //root
        public Transform BuildingRoot
        {
            get { return SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_buildingRoot; }
        }


        /// <summary>
        /// Grid mesh shown under a building in Edit state: GenerateMesh runs when a shop building
        /// is spawned, and ClearMesh runs whenever an edit ends.
        /// </summary>
        public BuildCell m_buildCell;

        //current selected build
        private Build m_curSelBuiling;
        /// <summary>
        /// The building being placed or moved. The confirm, cancel and server callback methods all
        /// act on this one field, so it must stay set until the buy or unpack response arrives.
        /// </summary>
        public Build CurrentSelectBuilding
        {
            get
            {
                return m_curSelBuiling;
            }
            set
            {
                m_curSelBuiling = value;
            }
        }

        private void Awake()
        {
            m_instance = this;
        }

        /// <summary>
        /// Registers bld under its current runtime id, so buildData must already hold the final id;
        /// bought and unpacked buildings are added only after the server response has replaced
        /// their data.
        /// </summary>
        public void AddBuilding(Build bld)
        {
            if(m_dicAllBuilding.ContainsKey(bld.buildData.m_rtData.m_id))
            {
                m_dicAllBuilding[bld.buildData.m_rtData.m_id] = bld;
            }
            else
            {
                m_dicAllBuilding.Add(bld.buildData.m_rtData.m_id, bld);
            }
        }

        /// <summary>
        /// Drops the Build from the dictionary if it is present and always asks BuildingDataMgr to
        /// remove the matching data, even when no Build was registered; the GameObject is not
        /// destroyed here.
        /// </summary>
        public void RemoveBuilding(int id)
        {
            if (m_dicAllBuilding.ContainsKey(id))
            {
                m_dicAllBuilding.Remove(id);
            }

            Singleton<BuildingDataMgr>.Instance.RemoveBuildingData(id);
        }

        /// <summary>
        /// Linear scan that returns the first Build whose type and index both match, or null.
        /// Dictionary enumeration order is unspecified, so if two buildings share a type and index,
        /// either may be returned.
        /// </summary>
        public Build GetBuilding(int type, int index)
        {
            foreach(var itor in m_dicAllBuilding)
            {
                if(itor.Value.buildData.m_rtData.m_type == type && 
                    itor.Value.buildData.m_rtData.m_index == index
                    )
                {
                    return itor.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty list when no building has the given function, so
        /// callers must null-check; the list is created on the first match.
        /// </summary>
        public List<Build> GetBuildingsByFunction(BuildingFunction fun)
        {
            List<Build> blds = null;

            foreach (var itor in m_dicAllBuilding)
            {
                if (itor.Value.buildData.m_cfgData.function == (int)fun)
                {
                    if(blds == null)
                    {
                        blds = new List<Build>();
                    }

                    blds.Add(itor.Value);
                }
            }

            return blds;
        }

        public Build GetBuildingByID(int id)
        {
            Build bld = null;

            if(m_dicAllBuilding.TryGetValue(id,out bld))
            {
                return bld;
            }

            return null;
        }

        /// <summary>
        /// Returns the breed houses that are unlocked and have no breeding data for their id.
        /// Returns null when no breed house exists and also when every one is busy or locked.
        /// </summary>
        public List<Build> GetFreeBreedHouse()
        {
            List<Build> blds = GetBuildingsByFunction(BuildingFunction.BREED_HOUSE);

            if(blds == null || blds.Count == 0)
            {
                return null;
            }

            List<Build> builds = null;
            for (int i = 0; i < blds.Count; i++)
            {
                //提前判断是否有鸟了，然后再去获取状态
                if (BreedingMgr.Instance.GetBreedingData(blds[i].buildData.m_rtData.m_id) == null && blds[i].buildData.IsUnlock )
                {
                    if(builds == null)
                    {
                        builds = new List<Build>();
                    }
                    builds.Add(blds[i]);
                }
            }

            return builds;
        }

        /// <summary>
        /// Maps the free stables that BuildingDataMgr reports for the current island to their Build
        /// components. Returns null when that list is null or empty, but can return an empty list
        /// when none of those ids has a registered Build, for example while CreateAllBuildings is
        /// still running.
        /// </summary>
        public List<Build> GetFreeStables()
        {
            List<Build> builds = null;
            var stables = BuildingDataMgr.Instance.GetIslandFreeStable(IslandDataMgr.Instance.CurrentIsland.id);
            if(stables != null && stables.Count > 0)
            {
                builds = new List<Build>();
                for (int i = 0; i < stables.Count; i++)
                {
                    var bld = BuildingMgr.Instance.GetBuildingByID(stables[i].m_rtData.m_id);
                    if (bld != null)
                    {
                        builds.Add(bld);
                    }
                }
            }
            return builds;
        }

        /// <summary>
        /// Same mapping as GetFreeStables, here for stables that can be unlocked, ordered by
        /// ascending unlock level.
        /// </summary>
        public List<Build> GetCanUnlockStables()
        {
            List<Build> builds = null;
            var stables = BuildingDataMgr.Instance.GetIslandCanUnlockStable(IslandDataMgr.Instance.CurrentIsland.id);

            // Sorts the returned list in place, so unlock levels 5, 2, 8 become 2, 5, 8; List.Sort
            // is not stable, so stables with equal levels may come out in any order.
            if (stables != null) stables.Sort((X, Y) =>
            {
                int i = X.m_upgradeData.unlockLevel.CompareTo(Y.m_upgradeData.unlockLevel);
                return i;
            });

            if (stables != null && stables.Count > 0)
            {
                builds = new List<Build>();

                for (int i = 0; i < stables.Count; i++)
                {
                    var bld = BuildingMgr.Instance.GetBuildingByID(stables[i].m_rtData.m_id);
                    if (bld != null)
                    {
                        builds.Add(bld);
                    }
                }
            }
            return builds;
        }

        /// <summary>
        /// Delegates to BuildingDataMgr for the current island; the overload below takes an
        /// explicit island id instead.
        /// </summary>
        public bool CheckFullStable()
        {
            return BuildingDataMgr.Instance.CheckFullStable(IslandDataMgr.Instance.CurrentIsland.id);
            
        }

        public bool CheckFullStable(int islandId)
        {
            return BuildingDataMgr.Instance.CheckFullStable(islandId);
        }

        /// <summary>
        /// Appends matching buildings to the caller's list without clearing it first, so list must
        /// be non-null and may already hold entries.
        /// </summary>
        public void GetBuildingByType(int type, List<Build> list)
        {
            foreach (var itor in m_dicAllBuilding)
            {
                if (itor.Value.buildData.m_rtData.m_type == type)
                {
                    list.Add(itor.Value);
                }
            }
        }

        /// <summary>
        /// For each registered building, the level-up UI is refreshed before the building status.
        /// </summary>
        public void RefreshAllBuildings()
        {
            foreach (var itor in m_dicAllBuilding)
            {
                itor.Value.UpdateLevelUpUI();
                itor.Value.UpdateBuildingStatus();
            }
        }

        /// <summary>
        /// The max-level check comes first, so a field, hatch cave or farm center at maxLevel gets
        /// the max-level window, which receives only the building and not the callback. Any other
        /// function falls through to the common level-up window.
        /// </summary>
        public void OpenBuildingLevelUpUI(System.Action callback, Build building)
        {
            if (building.buildData.m_rtData.m_level == building.buildData.m_cfgData.maxLevel)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.BuildingMaxLevelUpUI, building);
            }
            else if (building.buildData.m_cfgData.function == (int)BuildingFunction.FIELD)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.FieldLevelUpUI, callback, null, building);
            }
            else if (building.buildData.m_cfgData.function == (int)BuildingFunction.HatchCave)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HatchCaveLevelUpUI, callback, null, building);
            }
            else if(building.buildData.m_cfgData.function == (int)BuildingFunction.FARM_CENTER)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.FarmcenterLevelUpUI, callback, null, building);
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.CommonBuildingLevelUpUI, callback, null, building);
            }
        }

        #region Create and Update Buildings

        /// <summary>
        /// Starts the coroutine by its name string, so renaming CreateAllBuildings without changing
        /// this string means no buildings are created.
        /// </summary>
        public void CreateAllBuilds()
        {
            StartCoroutine("CreateAllBuildings");
        }

        /// <summary>
        /// Rebuilds the dictionary from all building data, creating only buildings whose island is
        /// the current island or the configured AnyIslandID.
        /// </summary>
        IEnumerator CreateAllBuildings()
        {
            isLoaded = false;
            // Forgets previously registered Builds; their GameObjects are not touched here.
            m_dicAllBuilding.Clear();
            Dictionary<int, BuildingData> dicBuilds = Singleton<BuildingDataMgr>.Instance.GetAllBuildingDatas();

            if (dicBuilds != null)
            {
                foreach (var itor in dicBuilds)
                {
                    if (itor.Value.m_rtData.m_islandID == IslandDataMgr.Instance.CurrentIsland.id || itor.Value.m_rtData.m_islandID == Singleton<UtilityDataMgr>.Instance.ConfigData.AnyIslandID)
                    {
                        // Waits one frame before each creation, so spawning n matching buildings
                        // takes n frames, and isLoaded stays false throughout.
                        yield return null;
                        Build bld = BuildingUtility.CreateBuild(itor.Value);

                        if (bld != null)
                        {
                            AddBuilding(bld);
                        }
                    }
                }
            }

            // The camera move and the isLoaded flag happen only after the last building exists.
            IslandSwitcher.Instance.CameraMoveToBuilding();
            isLoaded = true;
        }


        //create new buildings from bag or shop
        public Build CreateNewBuildingFromShop(int type,int posX,int posZ)
        {
            // Spawns a shop building at grid position posX, posZ in Edit state and makes it the
            // current selection. It is not added to the dictionary or to BuildingDataMgr until
            // ConfirmMoveBuilding runs and, outside editor mode, the buy response arrives.
            GameObject bld = BuildingUtility.CreateBuildGameobject(posX, posZ);
            BuildingBaseConfigData baseCfgData = Singleton<BuildingDataMgr>.Instance.GetBuildingBaseCfgData(type);
            Build build = BuildingUtility.AddBuildComponent(bld,(BuildingFunction)baseCfgData.function);

            BuildingData data = new BuildingData();
            data.m_cfgData = baseCfgData;
            data.m_rtData = new BuildingRuntimeData();
            
            if(Core.Instance.m_editorMode)
            {
                // In editor mode the building gets a local id: the player's building counter is
                // decremented and the new value is used, so 10 becomes id 9. Otherwise m_id stays
                // 0 until BuyBuildingCallback replaces the data with the server's.
                data.m_rtData.m_id = --PlayerMgr.Instance.playerInfo.BuildingIdx;
            }

            data.m_rtData.m_type = type;
            // The index is the next free index for this type according to BuildingDataMgr;
            // together with the type it identifies the building for GetBuilding and for the guide
            // check.
            data.m_rtData.m_index = Singleton<BuildingDataMgr>.Instance.GetNewBuildingIndex(type);
            data.m_rtData.m_level = 0;
            data.m_rtData.m_posX = posX;
            data.m_rtData.m_posZ = posZ;
            data.m_rtData.m_islandID = IslandDataMgr.Instance.CurrentIsland.id;
            // Marks the building as placed from the shop, so CancelMoveBuild destroys it instead
            // of moving it back.
            data.m_rtData.m_dragFromShop = true;
            build.buildData = data;

            // The level-1 upgrade data supplies upgradeCost, which is the price charged when the
            // placement is confirmed.
            data.m_upgradeData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(type, data.m_rtData.m_index, 1);

            // The height comes from the building and is set only after build.buildData has been
            // assigned; the model is created after that.
            Vector3 pos = bld.transform.position;
            pos.y = build.GetHeight();
            bld.transform.position = pos;

            build.CreateModel();

            m_curSelBuiling = build;
            build.buildState = Build.BuildState.Edit;
            m_buildCell.GenerateMesh();
            bld.name = data.m_rtData.m_id.ToString();

            return build;
        }

        /// <summary>
        /// Unregisters the selection and its data, destroys its GameObject, hides the grid mesh and
        /// clears the selection; in editor mode it also re-enables editor operations.
        /// </summary>
        public void RemoveCurrentSelectedBuilding()
        {
            if (m_curSelBuiling != null)
            {
                if (Core.Instance.m_editorMode)
                {
                    WorldEditor.Instance.OperateEnable  = true;
                }

                RemoveBuilding(m_curSelBuiling.buildData.m_rtData.m_id);
                Destroy(m_curSelBuiling.gameObject);
                m_buildCell.ClearMesh();
                m_curSelBuiling = null;
            }
        }

        /// <summary>
        /// Ends an edit on the selected building by one of four paths. Editor mode registers it
        /// locally with no request. A new level-0 building not taken from the bag is paid for and
        /// bought. A bag building is unpacked. Anything else is sent as a move.
        /// </summary>
        public void ConfirmMoveBuilding()
        {
            if (m_curSelBuiling == null)
            {
                return;
            }

            if (Core.Instance.m_editorMode)
            {
                Instance.AddBuilding(m_curSelBuiling);
                BuildingDataMgr.Instance.AddBuildingData(m_curSelBuiling.buildData);

                m_curSelBuiling.buildState = Build.BuildState.Show;
                m_buildCell.ClearMesh();
            }
            else if (m_curSelBuiling.buildData.m_rtData.m_level == 0 && !m_curSelBuiling.buildData.m_rtData.m_dragFromBag)
            {
                //new build
                ItemData itemData = new ItemData(m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Key,m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Value);
                // When currency is short, the move UI is hidden and the gem conversion window
                // takes over, with ConfirmBuildNewBuilding and CancelBuildNewBuilding as its
                // callbacks. The method returns with the building still selected and in Edit
                // state.
                if (!PlayerMgr.Instance.IsCurrencyEnough((Currency)itemData.m_cfgData.itemID, itemData.m_rtData.m_cnt))
                {
                    BuildingMoveUI.SetShow(false);
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, new Action(ConfirmBuildNewBuilding), new Action(CancelBuildNewBuilding), itemData.m_cfgData.id, itemData.m_rtData.m_cnt);
                    return;
                }

                // The analytics id packs type and index as type * 100 + index, so type 12 with
                // index 3 gives 1203.
                AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.building_upgrade, AnalyticsMgr.GetParam("id", m_curSelBuiling.buildData.m_rtData.m_type * 100 + m_curSelBuiling.buildData.m_rtData.m_index));

                // Currency is deducted locally before the buy request is sent; the building is
                // registered only later, in BuyBuildingCallback.
                PlayerMgr.Instance.ConsumeCurrency((Currency)itemData.m_cfgData.itemID, itemData.m_rtData.m_cnt);
                SendBuyBuildingMsg();

                m_curSelBuiling.buildState = Build.BuildState.Show;
                m_buildCell.ClearMesh();
            }
            else if(m_curSelBuiling.buildData.m_rtData.m_dragFromBag)
            {
                // The bag item is consumed before the unpack request is sent; Show state and
                // clearing the mesh happen later, in UnpackBuildingCallback.
                BuildingBagMgr.Instance.ConsumeBuilding(m_curSelBuiling.buildData.m_cfgData.id);

                NetworkingInterface.Instance.SendBuildingUnpack(m_curSelBuiling.buildData.m_cfgData.id, IslandDataMgr.Instance.CurrentIsland.id,
                m_curSelBuiling.buildData.m_rtData.m_posX, m_curSelBuiling.buildData.m_rtData.m_posZ, m_curSelBuiling.buildData.m_rtData.m_rotate, this.UnpackBuildingCallback);

            }
            else
            {
                //move build
                SendMoveBuildingMsg();
                // A move sends the new grid position and rotation under the existing id, then ends
                // the edit at once without waiting for a response.
                m_curSelBuiling.buildState = Build.BuildState.Show;
                m_buildCell.ClearMesh();
            }
        }

        /// <summary>
        /// Replaces the selection's data with the newBuilding object parsed from the unpack
        /// response and registers the building under that id. An empty response returns early and
        /// leaves the building in Edit state with its mesh shown.
        /// </summary>
        private void UnpackBuildingCallback(string strResp)
        {
            if (string.IsNullOrEmpty(strResp))
            {
                return;
            }

            JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
            JToken newBuilding = jo["newBuilding"];
            BuildingData data = BuildingDataMgr.Instance.ParseBuildingData(newBuilding as JObject);
            m_curSelBuiling.buildData = data;

            Instance.AddBuilding(m_curSelBuiling);
            m_curSelBuiling.buildState = Build.BuildState.Show;
            m_buildCell.ClearMesh();

        }

        /// <summary>
        /// Both request senders read the selection's grid position and rotation, so they must be
        /// called while m_curSelBuiling is still set.
        /// </summary>
        void SendMoveBuildingMsg()
        {            
            NetworkingInterface.Instance.SendBuildingMove(m_curSelBuiling.buildData.m_rtData.m_id,
                m_curSelBuiling.buildData.m_rtData.m_posX, m_curSelBuiling.buildData.m_rtData.m_posZ, m_curSelBuiling.buildData.m_rtData.m_rotate);
        }

        void SendBuyBuildingMsg()
        {
            NetworkingInterface.Instance.SendBuildingBuy(m_curSelBuiling.buildData.m_cfgData.id, IslandDataMgr.Instance.CurrentIsland.id,
             m_curSelBuiling.buildData.m_rtData.m_posX, m_curSelBuiling.buildData.m_rtData.m_posZ, m_curSelBuiling.buildData.m_rtData.m_rotate, this.BuyBuildingCallback); 
        }

        /// <summary>
        /// The parsed newBuilding data replaces the selection's data, with level forced to 0 and
        /// stage to Free, before the building is registered under the server id.
        /// </summary>
        void BuyBuildingCallback(string strResp)
        {
            if (string.IsNullOrEmpty(strResp))
            {
                return;
            }

            JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
            JToken newBuilding = jo["newBuilding"];
            BuildingData data = BuildingDataMgr.Instance.ParseBuildingData(newBuilding as JObject);


            data.m_rtData.m_level = 0;
            data.m_rtData.m_upgradeStage = BuildingUpgradeStage.Free;

            m_curSelBuiling.buildData = data;
            Instance.AddBuilding(m_curSelBuiling);

            //检查引导触发
            if (BuildingGuideMgr.Instance.guideBuildData != null)
            {
                // Guide checks run only when the bought building matches the guide entry's
                // building id and index; the trigger type then selects either the player-level
                // check or the quest check.
                if (BuildingGuideMgr.Instance.guideBuildData.buildingID == m_curSelBuiling.buildData.m_cfgData.id &&
                    BuildingGuideMgr.Instance.guideBuildData.buildingIndex == m_curSelBuiling.buildData.m_rtData.m_index)
                {
                    if (BuildingGuideMgr.Instance.guideBuildData.unlockStoryBeforeTriggerType == (int)BuildingGuideType.PlayerLevelUp)
                    {
                        BuildingGuideMgr.Instance.CheckBuildingGuideOnPlayerLevelUp();
                    }
                    else if(BuildingGuideMgr.Instance.guideBuildData.unlockStoryBeforeTriggerType == (int)BuildingGuideType.Quest)
                    {
                        BuildingGuideMgr.Instance.CheckBuildingGuildeOnQuest();
                    }
                }

            }

            MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);

            // The level-up starts only after the building is registered and the main UI refresh
            // has been broadcast.
            m_curSelBuiling.StartLevelUp();
        }

        /// <summary>
        /// Confirm callback of the gem conversion window. The cost is converted to a diamond
        /// amount. If the player lacks those diamonds, the placement is cancelled and the store
        /// opens; otherwise the cost item is bought over the network and BuyCurrencyCallback
        /// continues the purchase.
        /// </summary>
        private void ConfirmBuildNewBuilding()
        {
            Singleton<UIMgr>.Instance.Exit();

            ItemData itemData = new ItemData(m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Key, m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Value);
            int gem = (int)Utility.CurrencyConvertToGem((Currency)itemData.m_cfgData.itemID, itemData.m_rtData.m_cnt);

            if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, gem))
            {
                BuildingMoveUI.Instance.OnBtnCancel();
                Core.Instance.OpenStoreUI();
                return;
            }

            //发送购买消息
            string str = Utility.ConvertItemToNetItem(itemData.m_cfgData.id, itemData.m_rtData.m_cnt);
            NetworkingInterface.Instance.SendItemBuy(str, BuyCurrencyCallback);
        }

        /// <summary>
        /// Clears m_dragFromShop so a later CancelMoveBuild no longer treats the building as new.
        /// It then sends the building buy, ends the edit and deducts the diamond amount, computed
        /// the same way as in ConfirmBuildNewBuilding.
        /// </summary>
        private void BuyCurrencyCallback(string strResp)
        {
            m_curSelBuiling.buildData.m_rtData.m_dragFromShop = false;

            SendBuyBuildingMsg();

            m_curSelBuiling.buildState = Build.BuildState.Show;
            m_buildCell.ClearMesh();
            
            ItemData itemData = new ItemData(m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Key, m_curSelBuiling.buildData.m_upgradeData.upgradeCost.Value);
            int gem = (int)Utility.CurrencyConvertToGem((Currency)itemData.m_cfgData.itemID, itemData.m_rtData.m_cnt);

            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, gem);
        }

        /// <summary>
        /// Shows the move UI again that was hidden when the conversion window opened; the building
        /// stays in Edit state.
        /// </summary>
        private void CancelBuildNewBuilding()
        {
            BuildingMoveUI.SetShow(true);
        }

        /// <summary>
        /// A building from the bag or shop is discarded and a UI reopens: HugeHabitatUI on island
        /// 101, MainUI on any other island. An existing building returns to the position it had
        /// when the drag started.
        /// </summary>
        public void CancelMoveBuild()
        {
            if(m_curSelBuiling != null)
            {
                if (m_curSelBuiling.buildData.m_rtData.m_dragFromBag || m_curSelBuiling.buildData.m_rtData.m_dragFromShop)
                {
                    RemoveCurrentSelectedBuilding();
                    if(IslandDataMgr.Instance.CurrentIsland.id == 101)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatUI);
                    }
                    else
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
                    }
                }
                else
                {
                    m_curSelBuiling.BackToStartDragPos();
                    m_curSelBuiling.buildState = Build.BuildState.Show;
                    m_buildCell.ClearMesh();
                }
            }
        }

        #endregion
    }
}
