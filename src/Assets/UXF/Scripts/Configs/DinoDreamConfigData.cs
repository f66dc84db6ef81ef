/*
 * Field-only record for the dinoDream table, keyed by id, linking a trigger dino and level to a
 * dream dino and level, with XP amounts, a world slot and a story id.
 */
using UnityEngine;
using Farmland.Data;
using Farmland;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using DBExtension;

[Table(Table = "dinoDream")]
public class DinoDreamConfigData
{
    [Key]
    public int id;
    public int triggerDinoID;
    public int triggerDinoLevel;
    public int dreamDinoID;
    public int dreamDinoLevel;
    public int playerXP;
    public int dinoXP;
    public int world;
    public int worldIndex;
    public int storyID;
}
