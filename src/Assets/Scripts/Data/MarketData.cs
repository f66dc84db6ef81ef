/*
 * Holds the market state received from the server and uses it to pick dinosaurs and to route a
 * newly bought egg or dinosaur to a building. The JSON classes mirror the response: RootObject
 * carries a Config with groups of MarketItem offers and Info records of purchase counts. MarketMgr
 * deserializes the response and hands it to RefreshMarketData, which stores the dataset and
 * indexes Info by offer id; GetRandomDinoId and GetDinoById then read that state. GetCurrentMarket
 * finds the market building on the current island, and both placement methods start from it and
 * return early when there is none.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Farmland
{
    public class RootObject
    {
        [JsonProperty("config")]

        public Config Config { get; set; }

        [JsonProperty("info")]

        public Info[] Info { get; set; }
    }

    public class Config
    {
        [JsonProperty("marketItemGroups")]

        public MarketItemGroup[] MarketItemGroups { get; set; }

        [JsonProperty("endTime")]

        public int EndTime { get; set; }

        [JsonProperty("startTime")]

        public int StartTime { get; set; }
    }

    public class MarketItemGroup
    {
        [JsonProperty("marketItems")]

        public MarketItem[] MarketItems { get; set; }
    }

    public class MarketItem
    {
        [JsonProperty("itemID")]

        public int ItemId { get; set; }

        [JsonProperty("purchaseLimit")]

        public int PurchaseLimit { get; set; }

        [JsonProperty("columnItemID")]

        public int[] ColumnItemId { get; set; }

        [JsonProperty("background")]

        public string Background { get; set; }  //返回的数据的key为background

        [JsonProperty("id")]

        public int Id { get; set; }

        [JsonProperty("desc")]

        public string Desc { get; set; }

        [JsonProperty("itemType")]

        public int ItemType { get; set; }

        [JsonProperty("itemLevel")]

        public int ItemLevel { get; set; }

        [JsonProperty("originalPrice")]

        public AlPrice OriginalPrice { get; set; }

        [JsonProperty("salePercent")]

        public double SalePercent { get; set; }

        [JsonProperty("realPrice")]

        public AlPrice RealPrice { get; set; }

        [JsonProperty("showLevel")]

        public int ShowLevel { get; set; }
    }

    
    /// <summary>
    /// Maps item id to the amount required; MarketMgr checks each key against the player's item
    /// count and sums or consumes the values.
    /// </summary>
    public class AlPrice : Dictionary<int, int> { }

    public class Info
    {
        [JsonProperty("buyTimes")]

        public int BuyTimes { get; set; }

        [JsonProperty("id")]

        public int Id { get; set; }
    }

    public class MarketData : Singleton<MarketData>
    {
        /// <summary>
        /// Info records keyed by offer id; an offer present here is skipped by GetDinoById.
        /// </summary>
        private readonly Dictionary<int, Info> _marketInfos = new Dictionary<int, Info>();

        private readonly List<MarketItemGroup> _marketItemGroups = new List<MarketItemGroup>();

        public List<MarketItemGroup> MarketItemGroups
        {
            get { return _marketItemGroups; }
        }

        public Dictionary<int, Info> MarketInfos
        {
            get { return _marketInfos; }
        }

        public RootObject Dataset { get; set; }

        public void RefreshMarketData(RootObject root)
        {
            Dataset = root;

            // Dataset is replaced before the Info check, so a response without Info still updates
            // the offers but leaves this index empty.
            _marketInfos.Clear();

            if (root.Info == null)
            {
                return;
            }

            foreach (var info in root.Info)
            {
                // Dictionary.Add throws on a repeated Id, leaving the index holding only the
                // records added before it.
                _marketInfos.Add(info.Id, info);
            }
        }

        public int GetRandomDinoId()
        {
            if (Dataset == null || Dataset.Config == null || Dataset.Config.MarketItemGroups == null)
            {
                return 0;
            }

            MarketItemGroup[] marketItems = Dataset.Config.MarketItemGroups;

            List<int> idList = new List<int>();

            // Collects the item ids of every ItemType 5 offer across all groups; an id listed in
            // several offers is added once per offer and so weighs more in the draw.
            foreach (var item in marketItems)
            {
                foreach (var i in item.MarketItems)
                {
                    if (i.ItemType == 5)
                    {
                        idList.Add(i.ItemId);
                    }
                }
            }

            if (idList.Count == 0)
            {
                return 0;
            }

            // The roll is treated as one-based: with 3 candidates, a roll of 3 selects idList[2].
            int rd = RandomTool.Roll(idList.Count);

            var idTemp = idList[rd - 1];

            var data = StorageMgr.Instance.GetItemConfigData(idTemp);

            // Returns the item config's own itemID rather than the offer's ItemId, and 0 when no
            // config exists.
            return data == null ? 0 : data.itemID;
        }

        /// <summary>
        /// Finds, within the group at index type, the first ItemType 5 offer not yet in MarketInfos
        /// whose item config's itemID equals id; null when the dataset is missing, the index is
        /// past the end, or nothing matches.
        /// </summary>
        public MarketItem GetDinoById(MarketUI.MarketType type, int id)
        {

            if (Dataset == null || Dataset.Config == null
               || Dataset.Config.MarketItemGroups == null)
            {
                return null;
            }
            if ((int)type >= Dataset.Config.MarketItemGroups.Length)
            {
                return null;
            }
            MarketItemGroup[] marketItems = Dataset.Config.MarketItemGroups;



            foreach (var mig in marketItems[(int)type].MarketItems)
            {
                if (mig.ItemType != 5)
                {
                    continue;
                }

                // Offers with a purchase Info record are skipped, so only offers absent from
                // MarketInfos can match.
                if (_marketInfos.ContainsKey(mig.Id))
                {
                    continue;
                }

                ItemConfigData itemConfig = StorageMgr.Instance.GetItemConfigData(mig.ItemId);
                if (itemConfig == null)
                {
                    continue;
                }
                if (itemConfig.itemID == id)
                {
                    return mig;
                }
            }

            return null;
        }

        public Build GetCurrentMarket()
        {
            // Returns the first market building whose island id equals the current island's id, or
            // null when there is none.
            List<Build> list = BuildingMgr.Instance.GetBuildingsByFunction(Data.BuildingFunction.Market);

            if (list == null)
            {
                return null;
            }
            int buildingIslandId = IslandDataMgr.Instance.CurrentIsland.id;
            foreach (Build build in list)
            {
                if (build.buildData.m_rtData.m_islandID == buildingIslandId)
                {
                    return build;
                }
            }

            return null;
        }

        public void AddEggToBreedHouse()
        {
            Build market = GetCurrentMarket();
            if (market == null)
            {
                return;
            }

            // With no free breed house, the player gets a tip and the camera moves to the market
            // instead.
            Data.BuildingData breedBuilding = Farmland.Data.BuildingDataMgr.Instance.GetFreeBreedHouse();

            if (breedBuilding == null)
            {
                Utility.Log("not have free bread house ... ");

                SimpleTipUI.Show("UI_Text_0046");

                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(market.gameObject);

                return;
            }

            var eggData =
                DinoEggMgr.Instance.GetBuilidngEggData(
                    market.buildData.m_rtData.m_id);

            // The egg is the one attached to the current market building; the request is sent
            // without a callback and the local egg record is moved to the breed house straight
            // away, without waiting for the server.
            Script.Farmland.Data.MarketMgr.Instance.SendDinosaurPlaceEgg(eggData.m_rtData.m_id, breedBuilding.m_rtData.m_id);

            eggData.m_rtData.m_buildingId = breedBuilding.m_rtData.m_id;

            // The camera only follows the egg when the breed house is on the current island.
            if (breedBuilding.m_rtData.m_islandID == IslandDataMgr.Instance.CurrentIsland.id)
            {
                Build build = BuildingMgr.Instance.GetBuildingByID(breedBuilding.m_rtData.m_id);

                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);

                Utility.Log("this island have free bread house");
            }
        }

        /// <summary>
        /// Closes the UI when the current island has a free stable; otherwise asks the player to
        /// switch to the first other island, in dictionary order, that has one, and falls back to
        /// closing the UI and focusing the market.
        /// </summary>
        public void AddDinoToStable(DinosaurData newDino)
        {

            Build market = GetCurrentMarket();
            if (market == null)
            {
                return;
            }

            List<Farmland.Data.BuildingData> list =
                Farmland.Data.BuildingDataMgr.Instance.GetIslandFreeStable(IslandDataMgr.Instance.CurrentIsland.id);

            if (list != null && list.Count > 0)
            {
                Singleton<UIMgr>.Instance.Exit();
                return;
            }
            else
            {
                var islandList = IslandDataMgr.Instance.GetAllIslandDatas();
                foreach (var kvp in islandList)
                {
                    if (kvp.Value.id == IslandDataMgr.Instance.CurrentIsland.id)
                    {
                        continue;
                    }
                    list = Farmland.Data.BuildingDataMgr.Instance.GetIslandFreeStable(kvp.Value.id);
                    if (list == null || list.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        // The confirm callback switches island and records the first free stable
                        // on that island as the building for the camera to focus.
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, () =>
                        {
                            SingletonMonoBehaviour<Core>.Instance.SwitchIsland();
                            IslandSwitcher.Instance.CameraFocusBuildingID = list[0].m_rtData.m_id;
                        }, null, LocalizationMgr.Instance.GetString("UI_Text_0055"), string.Empty, false);
                        return;
                    }
                }
                // Reached only when no other island has a free stable.
                Singleton<UIMgr>.Instance.Exit();
                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(market.gameObject);
            }
        }
    }
}
