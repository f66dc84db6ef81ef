/*
 * Field-only record for the item table, keyed by id; ResourceConfigData also finds items by typeId
 * together with itemID.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "item")]
public class ItemConfigData
{
    [Key]
    public int id;
    public int typeId;
    public int itemID;
    public string name;
    public string icon;
    public string desc;
    public string itemPrefab;
    public int packageSort;
    public KeyValuePair<int, int> sellPrice;
    /// <summary>
    /// ResourceConfigData reads buyPrice.Key as the config id of a currency item and buyPrice.Value
    /// as the amount.
    /// </summary>
    public KeyValuePair<int, int> buyPrice;
}
