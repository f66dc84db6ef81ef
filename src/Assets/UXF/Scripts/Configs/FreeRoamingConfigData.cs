/*
 * Field-only record for activityRoaming, keyed by playerLevel, with min/max pairs for the interval
 * and the reward count.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "activityRoaming")]
public class FreeRoamingConfigData
{
    [Key]
    public int playerLevel;
    public int totalTime;
    public int intervalMin;
    public int intervalMax;

    public int rewardID;
    public int rewardNumberMin;
    public int rewardNumberMax;
}
