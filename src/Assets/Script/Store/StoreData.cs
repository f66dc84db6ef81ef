/*
 * Plain fields describing one store entry, with no logic of its own.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class StoreItemData
{
    public int id;
    public int type;
    public int buyType;
    public int subType;
    public string name;
    public string icon;
    public string productId;

    /// <summary>
    /// These three maps each pair string keys with integer amounts.
    /// </summary>
    public Dictionary<string, int> items;
    public Dictionary<string, int> firstPurchaseReward;
    public Dictionary<string, int> costs;

	public double price;
    public int discount;
    public int maxTimes;
    public int times;
    public long beginTime;
    public long endTime;
}
