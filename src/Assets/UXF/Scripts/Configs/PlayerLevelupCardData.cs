/*
 * Field-only record for levelUpCard, keyed by level alone, with an order field, text and image
 * strings, and two int colour lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "levelUpCard")]
public class PlayerLevelupCardData
{
    [Key]
    public int level;
    public int order;
    public int cardType;
    public string title;
    public string name;
    public string desc;
    public string icon;
    public string tipIcon;
    public string background;
    public List<int> titleColor;
    public List<int> contentColor;
}
