/*
 * Field-only record for mapLoot; none of its fields is marked [Key].
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapLoot")]
public class MapLootData
{
    public int lootID;
	public int itemID;
	public int num;
	public int weight;
	public int lootTypeID;
}
