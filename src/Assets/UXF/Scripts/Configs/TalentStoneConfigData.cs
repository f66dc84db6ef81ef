/*
 * Field-only record for talentStone, keyed by id, with group, level, rarity and cost ints, display
 * strings, an effectID list and nextLevelID.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "talentStone")]
public class TalentStoneConfigData {
	[Key]
	public int id;
	public int group;
	public int level;
	public int rarity;
	public int upgradeCostPower;
	public int power;
	public string prefab;
	public string icon;
	public string name;
	public List<int> effectID;
	public string description;
	public List<int> highlight;
	public int adventureShow;
	public int nextLevelID;
	public int tag;
}
