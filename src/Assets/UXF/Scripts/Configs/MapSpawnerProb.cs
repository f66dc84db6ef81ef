/*
 * Field-only record for mapSpawnerProb holding one float weight per id.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapSpawnerProb")]
public class MapSpawnerProbData
{
    [Key]
    public int id;
    public float weight;
}
