/*
 * Field-only record for the dinosaurLevel table with a two-part key: dinosaurId and level are both
 * marked [Key], so the pair forms the row key.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;
using Farmland;
using SimpleJSON;
using DBExtension;

[Table(Table = "dinosaurLevel")]
public class DinosaurUpgradeData
{
    [Key]
    public int dinosaurId;
    /// <summary>
    /// Level của dino.
    /// </summary>
    [Key]
    public int level;
    public int avatar;
    /// <summary>
    /// XP cần để lên level kế tiếp của dino.
    /// </summary>
    public int xpToUpgrade;
    public KeyValuePair<int,int> sellPrice;
    /// <summary>
    /// speed, boostSpeed and the influence factors are floats, while the boost, stamina, strength
    /// and load figures are ints.
    /// </summary>
    public float produceBubbleMinute;
    public float speed;
    public int rotatingBlend;
    public float boostSpeed;
    public int strength;
    public int boostDistance;
    public int maxBoost;
    public int boostRestoreRateStill;
    public int boostRestoreRateMove;
    public int maxStamina;
    public int bubbleRadius;
    public float influenceIce;
    public float influenceSlow;
    public float influenceWind;
    public int reviveStamina;
    public int iceInd;
    public int windInd;
    public int load;
    /// <summary>
    /// foliageInteract is the only list among the stats.
    /// </summary>
    public List<int> foliageInteract;
    public float specialDashLastTime;
    public int specialDashAttack;
    public int commonAttack;
    /// <summary>
    /// QTECD.
    /// </summary>
    public float qteCD;
}
