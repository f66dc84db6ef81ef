/*
 * Field-only record for the mapGroup2 table, keyed by world plus worldIndex, both marked [Key];
 * the id field is not marked.
 */
using System.Collections.Generic;
using UnityEngine;
using DBExtension;

[Table(Table = "mapGroup2")]
public class MapGroupData
{
    [Key]
    public int world;

    [Key]
    public int worldIndex;

    public int id;
	public int unlockLevel;
	public int unlockStar;
	public string name;
	public int difficultyLevel;
	public int energyConsumption;
	public int isTutorial;
	public List<int> mapFilterList;
	public string previewPic;
	public string dinoIcon;
	/// <summary>
	/// starScore is a flat int list, while rewardStar, rewardXP and chestReward are lists of int
	/// pairs.
	/// </summary>
	public List<int> starScore;
	public List<KeyValuePair<int, int>> rewardStar;
	public List<KeyValuePair<int, int>> rewardXP;
	
	public List<KeyValuePair<int, int>> chestReward;

	public List<int> tagWeight;
	public List<int> tagPool;
	public int tagPermissionCount;
}
