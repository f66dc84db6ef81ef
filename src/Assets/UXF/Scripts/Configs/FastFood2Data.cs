/*
 * Field-only record for activityFastFood, keyed by minPlayerLevel rather than an id; every field
 * starts at 0 until assigned.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "activityFastFood")]
public class FastFoodConfigData
{
    [Key]
    public int minPlayerLevel = 0;
    public int probabilityCombo1 = 0;
    public int probabilityCombo2 = 0;
    public int probabilityCombo3 = 0;
    public int xpForDino = 0;
    public int xpForPlayer = 0;
    public int xpFailureDino = 0;
    public int xpFailurePlayer = 0;
}
