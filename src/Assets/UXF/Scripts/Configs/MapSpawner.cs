/*
 * Field-only record for mapSpawner, keyed by id, with counts, a float radius and interval, and a
 * loot id.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapSpawner")]
public class MapSpawnerData
{
    [Key]
    public int id;
    public int goiType;
    public int goiWeight;
    public int initNumber;
    public int maxNumber;
    public float radius;
    public float interval;
    public int lootID;
}
