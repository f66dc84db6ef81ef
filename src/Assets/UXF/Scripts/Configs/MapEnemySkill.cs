/*
 * Field-only record for mapEnemySkill, keyed by id, holding min/max pairs for cooldown and
 * distance plus float parameter lists and durations.
 */
using System.Collections.Generic;
using UnityEngine;
using DBExtension;

[Table(Table = "mapEnemySkill")]
public class MapEnemySkillData
{
    [Key]
	public int id;
	public List<float> typePara;
	public float cdMin;
	public float cdMax;
	public float distanceMin;
	public float distanceMax;
	public List<float> areaPara;
	public float areaDuration;
	public float skillDuration;
	public float skillIdleTime;
}
