/*
 * Field-only record for activityTalkingDino, keyed by id; dino level and player level each come as
 * a min/max pair, alongside a weight, a dino id, text, three answer and three react strings, and a
 * mood.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using DBExtension;

[Table(Table = "activityTalkingDino")]
public class TalkingDinoConfigData
{
    [Key]
    public int id;
    public int dinoLevelMin;
    public int dinoLevelMax;
    public int playerLevelMin;
    public int playerLevelMax;
    public int weight;
    public int dinoID;
    public string text;
    public string answer1;
    public string answer2;
    public string answer3;
    public string react1;
    public string react2;
    public string react3;
    public int mood;
}
