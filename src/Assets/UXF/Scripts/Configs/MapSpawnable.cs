/*
 * Field-only record for mapSpawnable, keyed by itemID rather than an id field.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapSpawnable")]
public class MapSpawnableData
{
    [Key]
    public int itemID;
	public int spawnableType;
	public int goiType;
	public string name;
	public string path;
	public int para;
}
