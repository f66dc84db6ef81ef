/*
 * Field-only record for the dinosaurMood table, keyed by id, holding display strings, two flags
 * and a crystal multiplier.
 */
using UnityEngine;
using Farmland.Data;
using Farmland;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using DBExtension;

[Table(Table = "dinosaurMood")]
public class DinoMoodConfigData
{
    [Key]
    public int id;
    public string name;
    public string icon;
    public bool active;
    public float crystalMultiplier;
    public bool interruptActivity;
}
