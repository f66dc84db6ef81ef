/*
 * Field-only record for dinosaurHatchResource, keyed by id, with an int effect type, a float
 * effect amount, a max count and a quality.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "dinosaurHatchResource")]
public class HatchEggResourceCfgData
{
    [Key]
    public int id;
    public int effectType;
    public float effectNum;
    public int maxNum;
    public int Quality;
}
