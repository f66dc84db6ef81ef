/*
 * Field-only record for the island table, keyed by id, with an unlock level, truncX and truncZ
 * ints, a scene name and a type.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "island")]
public class IslandConfigData
{
    [Key]
    public int id;
    public string name;
    public int unlocklevel;
    public int truncX;
    public int truncZ;
    public string scene;
    public int islandType;
}
