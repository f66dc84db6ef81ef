/*
 * Field-only record for mapWorld, keyed by id, with display strings, a level count and an int
 * type.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapWorld")]
public class MapWorldData 
{
    [Key]
    public int id;
    public string name;
    public string description;
    public string icon;
    public int numberOfLevels;
    public string mapTitleBackground;
    public string backgroundIcon;
    public string buttonIcon;
    public int type;
}
