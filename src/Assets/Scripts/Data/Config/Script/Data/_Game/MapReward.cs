/*
 * Row of the mapReward table, keyed by id, describing one reward and its scoring values.
 */
using Farmland.Data;
using DBExtension;

[Table(Table = "mapReward")]
public class MapRewardData {
    [Key] public int id;
    public int rewardType;
    public int rewardID;
    public int rewardNum;
    public int scorePerUnit;
    public int intensityIncrease;
}
