/*
 * Field-only record for mapPowerUp, keyed by id; buffDuration, buffFixedTime and buffID are
 * separate lists with no length check here.
 */
using System.Collections.Generic;
using UnityEngine;
using DBExtension;

[Table(Table = "mapPowerUp")]
public class MapPowerUpData
{
    [Key]
	public int id;
	public float duration;
	public List<float> buffDuration;
	public List<int> buffFixedTime;
	public List<int> buffID;
	public int reachExitExit;
	public int attackExit;
	public string enterEffect;
	public string exitEffect;
	public string icon;
}
