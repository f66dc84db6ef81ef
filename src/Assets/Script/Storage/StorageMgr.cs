/*
 * Tracks the player's item counts by item id and the storage capacity, and caches item config rows
 * loaded from DataMgr. OnLoginSuc rebuilds the state from login JSON and feeds each pair through
 * AddItem. After that, AddItem and ConsumeItem change counts, and TotalCapacity and IsFull are
 * worked out from those counts on each read.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class StorageMgr : Singleton<StorageMgr>
{
    private int m_maxCapacity;
    public int MaxCapacity
    {
        get
        {
            return m_maxCapacity;
        }
        set
        {
            m_maxCapacity = value;
        }
    }

    /// <summary>
    /// Summed again on every read from all stored counts; for example, counts of 3 and 5 give 8.
    /// </summary>
    public int TotalCapacity
    {
        get
        {
            int total = 0;
            foreach (var item in m_dicItems)
            {
                total += item.Value.m_rtData.m_cnt;
            }
            return total;
        }
    }

    /// <summary>
    /// Full once the sum reaches capacity; for example, 8 of 8 counts as full.
    /// </summary>
    public bool IsFull
    {
        get
        {
            return TotalCapacity >= MaxCapacity;
        }
    }

    private Dictionary<int, ItemData> m_dicItems = new Dictionary<int, ItemData>();
    /// <summary>
    /// Cache of item config rows keyed by id; only non-null rows are stored.
    /// </summary>
    private Dictionary<int, ItemConfigData> m_dicItemCofnigData = new Dictionary<int, ItemConfigData>();

    private void _Clear()
    {
        m_dicItems.Clear();
        m_dicItemCofnigData.Clear();
    }

    /// <summary>
    /// Both dictionaries are emptied first. Capacity is set before the items are read, so if
    /// allItems deserializes to null, capacity stays set with an empty inventory.
    /// </summary>
    public void OnLoginSuc(JObject data)
    {
        _Clear();

        var itemInfo = data["itemsInfo"];
        m_maxCapacity = int.Parse(itemInfo["capacity"].ToString());
        var items = JsonConvert.DeserializeObject<Dictionary<int, int>>(itemInfo["allItems"].ToString());
        if (items == null)
        {
            return;
        }

        foreach (var item in items)
        {
            AddItem(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Counts are not checked against capacity or for negative values.
    /// </summary>
    public void AddItem(int type, int cnt)
    {
        ItemData itemData = null;
        if (m_dicItems.TryGetValue(type, out itemData))
        {
            itemData.m_rtData.m_cnt += cnt;
        }
        else
        {
            itemData = new ItemData(type, cnt);
            m_dicItems.Add(type, itemData);
        }
    }

    /// <summary>
    /// An entry whose count drops to zero or below is removed; for example, 3 minus 5 removes it.
    /// An unknown type does nothing.
    /// </summary>
    public void ConsumeItem(int type, int cnt)
    {
        ItemData itemData = null;
        if (m_dicItems.TryGetValue(type, out itemData))
        {
            itemData.m_rtData.m_cnt -= cnt;
            if (itemData.m_rtData.m_cnt <= 0)
            {
                m_dicItems.Remove(type);
            }
        }
    }

    public ItemData GetItemData(int id)
    {
        ItemData itemData = null;
        m_dicItems.TryGetValue(id, out itemData);
        return itemData;
    }

    /// <summary>
    /// Returns the live dictionary, so any change a caller makes alters the stored items.
    /// </summary>
    public Dictionary<int, ItemData> GetAllItemDatas()
    {
        return m_dicItems;
    }

    /// <summary>
    /// Empties only the items; capacity and the config cache stay, unlike _Clear.
    /// </summary>
    public void Clear()
    {
        m_dicItems.Clear();
    }

    public ItemConfigData GetItemConfigData(int id)
    {
        ItemConfigData itemData = null;
        if (m_dicItemCofnigData.TryGetValue(id, out itemData))
        {
            return itemData;
        }
        itemData = DataMgr.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, new object[] { id.ToString() });
        if (itemData != null)
        {
            m_dicItemCofnigData.Add(id, itemData);
        }
        return itemData;
    }

    /// <summary>
    /// Queries DataMgr on every call; nothing is cached.
    /// </summary>
    public ItemConfigData GetItemCfgDataByTypeIdAndItemId(ItemType type, int itemId)
    {
        return DataMgr.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_sp_item_by_typeId_and_itemId, new object[] { ((int)type).ToString(), itemId.ToString() });
    }

    public int GetItemCount(int type)
    {
        var data = GetItemData(type);
        if (data != null)
        {
            return data.m_rtData.m_cnt;
        }
        return 0;
    }

    /// <summary>
    /// Scans every item and returns the first count whose type and item id both match, or 0 if none
    /// match.
    /// </summary>
    public int GetItemCountByTypeAndItemId(ItemType type, int itemId)
    {
        foreach (var data in m_dicItems)
        {
            if (data.Value.m_cfgData.typeId == (int)type && data.Value.m_cfgData.itemID == itemId)
                return data.Value.m_rtData.m_cnt;
        }

        return 0;
    }

	public void ParseStorageUpgradeCapacity(JObject data)
	{
		// The "data" field is turned back into a string and parsed again as a JObject.
		JObject dataJobj = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;
		this.MaxCapacity = int.Parse(dataJobj["capacity"].ToString());
	}
		
	/// <summary>
	/// Returns null, not an empty list, when no item has the type.
	/// </summary>
	public List<ItemData> GetItemList(ItemType itemType)
	{
		List<ItemData> itemList = null;
		foreach (var data in m_dicItems.Values)
		{
			if (data.m_cfgData.typeId == (int)itemType)
			{
				if (itemList == null)
				{
					itemList = new List<ItemData>();
				}

				itemList.Add(data);
			}
		}
		return itemList;
	}
}
