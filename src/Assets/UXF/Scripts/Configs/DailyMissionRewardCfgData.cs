/*
 * Field-only record for the dailyRewardExtra table that pairs an id and a count with one int-pair
 * reward; no field is marked [Key].
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;
using Farmland;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using DBExtension;

[Table(Table = "dailyRewardExtra")]
public class DailyMissionRewardCfgData
{
    public int id;
    public int num;
    public KeyValuePair<int,int> reward;
}
