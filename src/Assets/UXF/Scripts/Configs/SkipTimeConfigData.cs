/*
 * Field-only record for skipTime with a time and an int-pair cost; no field is marked [Key].
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "skipTime")]
public class SkipTimeConfigData
{
    public int id;
    public int  time;
    public KeyValuePair<int, int> cost;
}
