/*
 * Record for the resource table, keyed by id, with computed properties that resolve its cost pairs
 * through StorageMgr. produceCost.Key is an item config id whose itemID is cast to Currency, and
 * produceCost.Value is the price. Each property repeats its lookup on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "resource")]
public class ResourceConfigData
{
    [Key]
    public int id;
    public string name;
    public string prefab;
    public string icon;
    public int unlockLevel;
    public int buildingType;
    public int buildingLevel;//有资源时建筑的等级
    public int harvestDuration;
    public int harvestUnit;
    public int harvestExp;
    public KeyValuePair<int, int> produceCost;
    public List<KeyValuePair<int, int>> ingredients;//原料
    public int clanRequestNum;//部落请求的数量
    public KeyValuePair<int, int> clanRequestReward;//请求的奖励

    public Currency  m_currency
    {
        get
        {
            ItemConfigData consumeItemData = Singleton<StorageMgr>.Instance.GetItemConfigData(produceCost.Key);
            return (Currency)consumeItemData.itemID;
        }
    }
    public int m_price
    {
        get
        {
            return  produceCost.Value;

        }
    }
    public List<ItemData> m_listMaterials
    {
        get
        {
            // Null and empty ingredients both give null rather than an empty list; otherwise each
            // read builds a new list with one ItemData per pair, so [(101,2)] becomes
            // ItemData(101, 2).
            if (ingredients == null||ingredients.Count == 0)
            {
                return null;
            }
            List<ItemData> temp = new List<ItemData>();
            for (int i = 0; i < ingredients.Count; i++)
            {
                temp.Add(new ItemData(ingredients[i].Key, ingredients[i].Value));
            }
            return temp;
        }
    }
    /// <summary>
    /// 资源每单位价格的钻石价值
    /// </summary>
    public float m_diamondPerUnit
    {
        get
        {
            // Finds the item of type Resource whose itemID equals this resource id, then the
            // currency item named by its buyPrice.Key, and converts buyPrice.Value to gems.
            ItemConfigData item = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, id);
            ItemConfigData buyCurrency = Singleton<StorageMgr>.Instance.GetItemConfigData(item.buyPrice.Key);
            return Utility.CurrencyConvertToGem((Currency)buyCurrency.itemID, item.buyPrice.Value);
        }
    }
}
