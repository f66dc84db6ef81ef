/*
 * Field-only record for talentStoneGroup, keyed by id, with two numbered sets of effect id,
 * minimum level and description.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "talentStoneGroup")]
public class TalentStoneGroupCfgData
{
    [Key]
    public int id;
    public int effectID2;
    public int minLevel2;
    public string description2;
    public int effectID3;
    public int minLevel3;
    public string description3;
}
