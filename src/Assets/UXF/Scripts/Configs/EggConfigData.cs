/*
 * Field-only record for the dinosaurEgg table, keyed by id; hatchTime and hatchCD are plain ints
 * with no unit stated.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "dinosaurEgg")]
public class EggConfigData
{
    [Key]
    public int id;
    public string name;
    public string rewardEggShell;
    public string icon;
    public string prefab;
    public string prefabBreak;
    public List<int> allChildren;
    public int marketShow;
    public string eggDescription;
    public int hatchTime;
    public int hatchCD;
    /// <summary>
    /// These are the same three story lists that DinosaurBaseConfigData carries.
    /// </summary>
    public List<string> unlockStory;
    public List<int> emotionIndex;
    public List<string> roleName;
}
