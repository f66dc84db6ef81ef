/*
 * Caches the store's product list from the server and carries out purchases. QueryAllProducts
 * fetches and parses the list only while the cache is empty. Lookups by id or IAP id, and the
 * time-filtered store and gift lists, all read that cache. SendBuy asks the server to buy: an
 * empty cdata in the reply grants the items and deducts item-priced costs locally, while a
 * non-empty one goes to the caller. IAPSuccessCallback grants a product found by its IAP id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExtensionMethods;
using Farmland.Data;

public class StoreMgr : Singleton<StoreMgr>
{
    public enum GoodsBuyType
    {
        GoodsBuyTypeMin,
        /// <summary>
        /// receive product directly.
        /// </summary>
        GoodsBuyTypeItem,
        /// <summary>
        /// buy product with IAP.
        /// </summary>
        GoodsBuyTypeUSD,
    }

    /// <summary>
    /// Maps the reply's "goods" array onto Items for ParseProducts.
    /// </summary>
    private class _RawData
    {
        [JsonProperty("goods")]
        public StoreItemData[] Items { get; set; }
    }

    List<StoreItemData> itemList = new List<StoreItemData>();
    Dictionary<int, StoreItemData> itemDict = new Dictionary<int, StoreItemData>();

    public void QueryAllProducts(Action callback)
    {
        // The list is fetched only while the cache is empty; once it has products this method
        // never refreshes it and answers the callback at once.
        if (itemList.Count < 1)
        {
            Singleton<NetworkingInterface>.Instance.SendStoreQueryProductList(s =>
            {
                this.ParseProducts(s);

                callback.InvokeSafe();
            });
        }
        else
        {
            callback.InvokeSafe();
        }
    }


    public void SendBuy(int pid, Action<string> callback)
    {
        Singleton<NetworkingInterface>.Instance.SendStoreBuyProduct(pid, (s) =>
        {
            Utility.Log("buy callback: " + s);

            var obj = JsonConvert.DeserializeObject(s) as JObject;
            // A reply that is not a JSON object is logged and dropped, and the caller's callback
            // is not invoked.
            if (obj == null)
            {
                Utility.LogErrorFormat("buy product callback parse failed: {0}", s);
                return;
            }
            var cd = obj.SelectToken("cdata");
            // A missing or empty cdata means the purchase completes here, with no callback;
            // otherwise the cdata text is handed to the caller and nothing is granted.
            if (cd == null || string.IsNullOrEmpty(cd.ToString()))
            {
                ReceiveProduct(pid);

                ApplyProductCost(pid);
            }
            else
            {
                callback.InvokeSafe(cd.ToString());
            }
        });
    }

    public void IAPSuccessCallback(string iapProductId)
    {
        var pitem = this.GetProductByIapId(iapProductId);
        if (pitem != null)
        {
            this.ReceiveProduct(pitem.id);
        }
    }

    /// <summary>
    /// Grants a product: every entry in items is granted with a harvest effect, and
    /// firstPurchaseReward is added only while times is still 0. Then times is incremented and
    /// listeners are told. Example: first buy, times 0, grants both sets and times becomes 1; a
    /// second buy grants only items.
    /// </summary>
    void ReceiveProduct(int pid)
    { 
        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0162"));

        {
            int i_itemid = 0;
            var item = GetProductById(pid);

            foreach (var kvp in item.items)
            {
                // Item keys are strings holding integer item ids; int.Parse throws on any other
                // text.
                i_itemid = int.Parse(kvp.Key);

                PlayerMgr.Instance.GainItemReward( i_itemid, kvp.Value);

                Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, i_itemid, kvp.Value);
            }

            if ( item.times == 0)
            {
                foreach (var kvp in item.firstPurchaseReward)
                {
                    i_itemid = int.Parse(kvp.Key);

                    PlayerMgr.Instance.GainItemReward(i_itemid, kvp.Value);

                    Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, i_itemid, kvp.Value);
                }
            }

            item.times++;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateStoreProduct, pid);
        }
    }

    void ApplyProductCost(int pid)
    {
        var pitem = this.GetProductById(pid);

        // Only products bought with items have their costs deducted here; IAP-priced products
        // return without any local deduction.
        if(pitem.buyType != (int)GoodsBuyType.GoodsBuyTypeItem)
        {
            return;
        }

        foreach (var kvp in pitem.costs)
        {
            // Each cost key is an item config id; that config's itemID is used as the currency to
            // consume.
            var item = Singleton<StorageMgr>.Instance.GetItemConfigData(int.Parse(kvp.Key));
            PlayerMgr.Instance.ConsumeCurrency((Farmland.Data.Currency)item.itemID, kvp.Value);
        }
    }

    void ParseProducts(string str)
    {
        var products = JsonConvert.DeserializeObject<_RawData>(str);

        // Both collections are rebuilt from scratch. Dictionary.Add throws if the reply repeats a
        // product id.
        itemList.Clear();
        itemDict.Clear();
        for (var i = 0; i < products.Items.Length; i++)
        {
            itemList.Add(products.Items[i]);
            itemDict.Add(products.Items[i].id, products.Items[i]);
        }
    }

    public StoreItemData GetProductById(int pid)
    {
        if (itemDict.ContainsKey(pid))
        {
            return itemDict[pid];
        }

        return null;
    }

    /// <summary>
    /// Linear scan with ordinal string equality; returns the first match, or null when no product
    /// has that IAP id.
    /// </summary>
    public StoreItemData GetProductByIapId(string iapId)
    {
        StoreItemData retVal = null;
        for (int i = 0; i < itemList.Count; i++)
        {
            if (string.Equals(iapId, itemList[i].productId))
            {
                retVal = itemList[i];
                break;
            }
        }

        return retVal;
    }

    public List<StoreItemData> GetStoreProducts()
    {
        var now = Farmland.Data.PlayerMgr.Instance.ServerTime;
        return itemList.FindAll(X =>
        {
            // Type 1 marks regular store goods; GetGiftProducts uses type 2.
            return X.type == 1 && _CheckTimeAvailable(X.beginTime, X.endTime, now);
        });
    }

    public List<StoreItemData> GetGiftProducts()
    {
        var now = Farmland.Data.PlayerMgr.Instance.ServerTime;
        return itemList.FindAll(X =>
        {
            return X.type == 2 && _CheckTimeAvailable(X.beginTime, X.endTime, now);
        });
    }

    /// <summary>
    /// Any bound that is zero or negative is treated as open, and the window is half-open [begin,
    /// end). Example: begin 100 and end 200 accept now 100 but reject now 200; begin 0 and end 200
    /// accept now 50; both 0 always accept.
    /// </summary>
    bool _CheckTimeAvailable(long begin, long end, long now)
    {
        var retVal = false;

        if (begin > 0 && end > 0)
        {
            if (now >= begin && now < end)
            {
                retVal = true;
            }
        }
        else if (begin > 0)
        {
            if (now >= begin)
            {
                retVal = true;
            }
        }
        else if (end > 0)
        {
            if (now < end)
            {
                retVal = true;
            }
        }
        else
        {
            retVal = true;
        }
        
        return retVal;
    }
}
