/*
 * Field-only record for mapMode, keyed by id, with display strings and an unlock dock level.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapMode")]
public class MapModeData
{
    [Key]
    public int id;
    public string name;
    public string icon;
    public int unlockDockLevel;
    public string modeBG;
    public string modeTitleBG;
}
