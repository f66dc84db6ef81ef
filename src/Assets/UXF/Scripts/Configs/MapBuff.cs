/*
 * Field-only record for mapBuff, keyed by id, with no logic.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapBuff")]
public class MapBuffData
{
    [Key]
	public int id;
	public int attribute;
	public int changeType;
	public float para;
	public string model;
}
