/*
 * Field-only record for roamingAnimation, keyed by genus plus island, giving one animation string.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "roamingAnimation")]
public class RoamingAnimConfigData
{
    [Key]
    public int genus;

    [Key]
    public int island;

    public string roamingAnimation;
}
