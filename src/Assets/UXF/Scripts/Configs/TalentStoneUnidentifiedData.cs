/*
 * Field-only record for talentStoneUnidentified, keyed by id, with display strings, an int-pair
 * authenticateCost and a loot id.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "talentStoneUnidentified")]
public class TalentStoneUnidentifiedCfgData
{
    [Key]
    public int id;
    public string name;
    public string prefab;
    public string icon;
    public KeyValuePair<int,int> authenticateCost;
    public int lootID;
}
