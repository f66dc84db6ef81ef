/*
 * Sends market requests to the server and handles market prices. A query response is parsed and
 * passed to MarketData.RefreshMarketData before the caller's callback runs. Buying goes through
 * the market building on the current island, and egg placement posts the egg and target building
 * ids. Prices are RealPrice maps of item id to amount: IsPriceEnough checks them against the
 * player's holdings, ConsumePrice deducts them, and ConvertPriceToDiamond converts them to a
 * diamond total by item type.
 */
using System;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Script.Farmland.Data
{
    public class MarketMgr : Singleton<MarketMgr>
    {
        /// <summary>
        /// The response is stored in MarketData before the optional callback runs; block is passed
        /// on unchanged to the networking call.
        /// </summary>
        public void SendQuery(Action callback, bool block)
        {
            Dictionary<string, string> reqData = new Dictionary<string, string>
            {
                {"uid", PlayerMgr.Instance.Uid}
            };

            NetworkingService.Instance.SendData(RemotePostRoute.market_query,
                reqData,
                s =>
                {
                    SendQueryCallback(s);
                    if (callback != null)
                    {
                        callback();
                    }
                }, block);
        }

        /// <summary>
        /// The response body is ignored; the optional callback only signals that a reply arrived.
        /// </summary>
        public void SendDinosaurPlaceEgg(string eggID, int buildingID,Action callback = null)
        {
            var reqData = new Dictionary<string, string>
            {
                {"uid", PlayerMgr.Instance.Uid},
                {"eggID", eggID.ToString()},
                {"buildingID",buildingID.ToString()}
            };

            NetworkingService.Instance.SendData(RemotePostRoute.dino_place_egg,
                reqData, s =>
                {
                    if (callback != null)
                        callback();
                }, false);
        }

        private void SendQueryCallback(string strResp)
        {
            var data = JsonConvert.DeserializeObject(strResp) as JObject;
            if (data == null)
            {
                Utility.LogErrorFormat("SendGainPediaRewardCallback parse failed: {0}", strResp);
                return;
            }

            Utility.LogWarning(data.ToString());

            // A response without config.marketItemGroups leaves MarketData unchanged.
            var token = data.SelectToken("config.marketItemGroups");
            if (token == null)
            {
                return;
            }

            // Maps the whole response onto RootObject through its JsonProperty names.
            var root = data.ToObject<global::Farmland.RootObject>();
            MarketData.Instance.RefreshMarketData(root);
        }

        public void SendBuy(int marketItemId, Action<string> callback)
        {
            var dataList = BuildingDataMgr.Instance.GetIslandBuildingDatasByFun(BuildingFunction.Market, IslandDataMgr.Instance.CurrentIsland.id);

            if (dataList == null || dataList.Count == 0)
            {
                Utility.LogErrorFormat("Market not found.");
                return;
            }

            // With several market buildings on the island an error is logged, but the buy still
            // goes through the first one.
            if (dataList.Count > 1)
            {
                Utility.LogErrorFormat("Market found more than one: {0}", dataList.Count);
            }

            var data = dataList[0];

            NetworkingInterface.Instance.SendMarketBuy(data.m_rtData.m_id, marketItemId, callback);
        }

        public bool IsPriceEnough(MarketItem data)
        {
            // Every price entry must be covered; an empty price counts as affordable.
            foreach (KeyValuePair<int, int> kvp in data.RealPrice)
            {
                int count = PlayerMgr.Instance.GetItemCount(kvp.Key);
                if (count < kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public bool ConsumePrice(MarketItem data)
        {
            // Checking the full price before consuming anything means a shortfall deducts nothing.
            if (!IsPriceEnough(data))
            {
                return false;
            }

            foreach (KeyValuePair<int, int> kvp in data.RealPrice)
            {
                Consume(kvp.Key, kvp.Value);
            }
            return true;
        }

        private static void Consume(int id, int num)
        {
            ItemConfigData cfg = StorageMgr.Instance.GetItemConfigData(id);
            // Currency items are deducted through the currency whose value is the config's itemID,
            // resources by item id; other types are only logged, and ConsumePrice still returns
            // true.
            switch ((ItemType)cfg.typeId)
            {
                case ItemType.Currency:
                    PlayerMgr.Instance.ConsumeCurrency((Currency)cfg.itemID, num);
                    break;
                case ItemType.Resource:
                    StorageMgr.Instance.ConsumeItem(id, num);
                    break;
                default:
                    Utility.LogWarningFormat("Not support. id: {0}", id);
                    break;
            }
        }

        public int ConvertPriceToDiamond(MarketItem data)
        {
            // Sums the diamond value of each price entry; entries that cannot be converted add 0.
            int diamond = 0;
            foreach (KeyValuePair<int, int> kvp in data.RealPrice)
            {
                diamond += Convert(kvp.Key, kvp.Value);
            }
            return diamond;
        }

        private static int Convert(int id, int num)
        {
            int diamond = 0;
            ItemConfigData cfg = StorageMgr.Instance.GetItemConfigData(id);
            if (cfg == null)
            {
                Utility.LogWarningFormat("Item convert not support. id: {0}", id);
                return diamond;
            }
            switch ((ItemType)cfg.typeId)
            {
                case ItemType.Currency:
                    diamond = Utility.CurrencyConvertToGem((Currency)cfg.itemID, num);
                    break;
                case ItemType.Resource:
                    ResourceConfigData resource = ResourceMgr.Instance.GetResourceConfigData(cfg.itemID);
                    // The product is truncated: 10 units at 0.25 per unit give 2.
                    diamond = (int)(num * resource.m_diamondPerUnit);
                    break;
                default:
                    Utility.LogWarningFormat("Item convert not support. id: {0}", id);
                    break;
            }
            return diamond;
        }
    }
}
