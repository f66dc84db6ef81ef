/*
 * Field-only record for mapLevel, keyed by difficultyLevel, a field MapGroupData also carries; it
 * holds revive, stamina, weight and loot settings.
 */
using System.Collections.Generic;
using UnityEngine;
using DBExtension;

[Table(Table = "mapLevel")]
public class MapLevelData
{
    [Key]
    public int difficultyLevel;
    public int reviveCostItemID;
    public int reviveCostNumFirst;
    public int reviveCostNumAdd;
    public int reviveTimesMax;
    public float staminaConsumption;
    public int staminaConsumptionAdd;
    public List<int> bubblePatternWeight;
    public int foliageDamage;
    public int destructibleLootID;
    public int dashDizzyLootID;
}
