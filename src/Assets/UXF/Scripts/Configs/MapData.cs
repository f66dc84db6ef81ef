/*
 * Field-only record for the mapList table, keyed by id; some list fields carry a Split attribute
 * naming '|' as a separator, and others are nested lists.
 */
using System.Collections.Generic;
using UnityEngine;
using DBExtension;

[Table(Table = "mapList")]
public class MapData
{
    [Key]
	public int id;
	public string scene;
    public string startTip;
    public string pauseTip;
	public int environmentType;
	public List<KeyValuePair<int, int>> bubbleScanerPara;
	public List<int> bubbleScanerRequireNum;

    /// <summary>
    /// bubblePattern1, bubblePattern2, timeSpawnGoiType and goiType are the only fields here tagged
    /// with the '|' separator.
    /// </summary>
    [Split(S1 = '|')]
	public List<string> bubblePattern1;

    [Split(S1 = '|')]
    public List<string> bubblePattern2;
	public int tag;
	public int intensityInit;
	public List<float> intensityMaxDuration;
	public List<float> intensityIncreaseSpeed;
	public List<int> intensityGoalDirection;
	public List<int> intensityGoalValue;
	public int candidateBubbleNum;
	public int bubbleNum;

    [Split(S1 = '|')]
    public List<int> timeSpawnGoiType;
	/// <summary>
	/// timeSpawnIntervalSection is nested three levels deep, and timeSpawnCount, goiMaxNum and
	/// goiMaxSpawner two levels, unlike the flat lists.
	/// </summary>
	public List<List<List<float>>> timeSpawnIntervalSection;
	public List<List<int>> timeSpawnCount;

    [Split(S1 = '|')]
    public List<int> goiType;

    public List<List<int>> goiMaxNum;
	public List<List<int>> goiMaxSpawner;
	public int mapGroupFilter;
	public int portalReward;
	public List<int> environmentValue;
}
