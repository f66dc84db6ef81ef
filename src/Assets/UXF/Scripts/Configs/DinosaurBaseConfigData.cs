/*
 * Field-only record for the dinosaur table, keyed by id; it has no logic, so nothing here keeps
 * its lists consistent with each other.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "dinosaur")]
public class DinosaurBaseConfigData
{
    [Key]
    public int id;
    public string name;
    public int gender;
    public int rarity;
    /// <summary>
    /// Level tối đa của dino.
    /// </summary>
    public int maxLevel;
    public string description;
    /// <summary>
    /// IconAdult
    /// </summary>
    public string iconAdult;
    /// <summary>
    /// IconBaby
    /// </summary>
    public string iconBaby;
    public string picture;
    public List<string> unlockStory;
    public List<int> emotionIndex;
    public List<string> roleName;
    public List<int> tag;
    /// <summary>
    /// genus.
    /// </summary>
    public int genus;
    public string genusName;
    /// <summary>
    /// canBreed is an int, not a bool field.
    /// </summary>
    public int canBreed;
    public int pediaLabel;
    public int pediaSort;
    public string pediaDescription1;
    public string pediaDescription2;
    public string pediaIcon;
    /// <summary>
    /// collectionRewards holds one int pair, not a list of rewards.
    /// </summary>
    public KeyValuePair<int, int> collectionRewards;
    /// <summary>
    /// talent and talentUnlockLevel are separate lists, and nothing here ties their lengths
    /// together.
    /// </summary>
    public List<int> talent;
    public List<int> talentUnlockLevel;
    public List<int> hatchPara;
}
