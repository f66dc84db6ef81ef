/*
 * Field-only record for mapEnemyGroup, keyed by id, with prefab strings and a per-unit score.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapEnemyGroup")]
public class MapEnemyGroupData
{
    [Key]
    public int id;
    public string icon;
    public string qtePrefab;
    public int scorePerUnit;
    public string rangedAttackPrefab;
}
