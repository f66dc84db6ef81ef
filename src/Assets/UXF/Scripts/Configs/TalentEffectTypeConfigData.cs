/*
 * Field-only record for talentStoneEffectType, keyed by id, with a single overlayClient flag.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "talentStoneEffectType")]
public class TalentEffectTypeConfigData
{
    [Key]
    public int id;
    public bool overlayClient;
}
