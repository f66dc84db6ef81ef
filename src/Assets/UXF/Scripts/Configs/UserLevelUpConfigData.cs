/*
 * Field-only record for playerLevel, keyed by level, with the XP needed, int-pair rewards, an
 * energy reward and unlocked map ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "playerLevel")]
public class UserLevelUpConfigData
{
    [Key]
    public int level;
    public int xpToUpgrade;
    public List<KeyValuePair<int, int>> rewards;
    public int energyReward;
    public List<int> unlockMap;
}
