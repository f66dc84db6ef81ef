/*
 * Record for the orderResource table, keyed by id, with two derived properties that parse
 * gatherMap as "<world>_<island>".
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using DBExtension;

[Table(Table="orderResource")]
public class OrderItemConfigData
{
    [Key]
    public int id;
    public int itemType;
    public int gotoType;
    public string itemName;
    public int amount;
    public List<KeyValuePair<int, int>> reward;
    public string desc;

    public string gatherMap;

    public int worldID
    {
        get
        {
            if (!string.IsNullOrEmpty(gatherMap))
            {
                // For example, "3_2" gives worldID 3; null or empty gives 0, and a non-numeric
                // first part makes int.Parse throw FormatException.
                var tmp = gatherMap.Split('_');
                return int.Parse (tmp [0]);
            }
            else
            {
                return 0;
            }
        }
    }

    public int islandID
    {
        get
        {
            if (!string.IsNullOrEmpty(gatherMap))
            {
                var tmp = gatherMap.Split('_');
                // Needs an underscore: "3_2" gives 2, while a value without '_' has no tmp[1] and
                // throws IndexOutOfRangeException.
                return int.Parse(tmp[1]);
            }
            return 0;
        }
    }
}
