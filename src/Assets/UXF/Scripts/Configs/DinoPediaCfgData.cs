/*
 * Field-only record for dinopediaReward, keyed by genus rather than an id field, with a single
 * int-pair reward.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;
using Farmland;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using DBExtension;

[Table(Table = "dinopediaReward")]
public class DinoPediaRewardConfigData
{
    [Key]
    public int genus;
    public KeyValuePair<int,int> reward;
}
