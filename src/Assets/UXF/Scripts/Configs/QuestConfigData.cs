/*
 * Field-only record for the questList table, keyed by id, holding requirement ints, a list of
 * int-pair rewards and guide settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "questList")]
public class QuestConfigData
{
    [Key]
    public int id;
    public int classType;
    public string title;
    public string description;
    public int catigoryId;
    public int typeId;
    public int num;
    public int minLevel;
    public int targetType;
    public int targetLevel;
    public List<KeyValuePair<int, int>> reward;
    public string icon;
    public string showIcon;
    /// <summary>
    /// guideType, guidePara, guideBuildingID and guideBuildingIndex form the guide settings;
    /// guidePara is kept as a raw string.
    /// </summary>
    public int guideType;
    public string guidePara;
    public int guideBuildingID;
    public int guideBuildingIndex;
}
