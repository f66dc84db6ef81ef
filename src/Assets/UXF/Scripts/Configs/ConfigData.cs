/*
 * Single record of tunable game constants, tagged with the config table name and holding no logic.
 * Fields with initializers keep those defaults until assigned; the rest start at C# defaults, 0
 * for numbers and null for strings and lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "config")]
public class ConfigData
{
    public int Animal_Adult_Level = 4;

    public int Animal_Breed_Level = 4;

    public string FanPage = "https://www.social.example/game-fanpage/";

    public string Girl_Name = "Emma";

    public int Dino_Meno_Reward = 1000;

    public int homeIsland;

    public int MaxPlayerLevel = 40;

    public int MaxWorldNum = 5;

    public int BreedingBirdCount = 5;

    public float exchangeRateCoin;

    public float exchangeRateBubble;

    public float Ind_Max_Spd;

    public float Ind_Max_Boost;

    public float Ind_Max_Stamina;

    public float Ind_Max_Load;

    public float Ind_Max_Strength;

    public float Ind_Min_Spd;

    public float Ind_Min_Boost;

    public float Ind_Min_Stamina;

    public float Ind_Min_Load;

    public float Ind_Min_Strength;

    public float StunMinTime;

    /// <summary>
    /// hatchParaMin, hatchParaMax and HatchParaInit stay null until assigned, so reading Count
    /// before then throws.
    /// </summary>
    public List<int> hatchParaMin;

    public List<int> hatchParaMax;

    public int HatchCaveResourceQualityBuildingUnlockLevel_1;

    public int HatchCaveResourceQualityBuildingUnlockLevel_2;

    public List<int> HatchParaInit;

    /// <summary>
    /// Defaults to -1 rather than 0, so an unassigned value differs from island id 0.
    /// </summary>
    public int AnyIslandID = -1;

    /// <summary>
    /// The slope and intercept fields below all default to 0 until the record is filled.
    /// </summary>
    public float dashStunTimeSlope = 0;

    public float dashStunTimeIntercept = 0;

    public float specialDashStunTimeSlope = 0;

    public float specialDashStunTimeIntercept = 0;

    public float Const_Load_SpeedDecrease = 0.15f;

    public float Const_Load_SpeedMin = 0.4f;

    public float qteAddSlope = 0;

    public float qteAddIntercept = 0;

    public float boostIndSlope = 0;

    public float boostIndIntercept = 0;

    public float speedIndSlope = 0;

    public float speedIndIntercept = 0;

    public float strengthIndSlope = 0;

    public float strengthIndIntercept = 0;

    public List<int> specialHatchEggs;

    public int HugeHabitatMaxShowNum;

    public float Spawn_Limit_Check_Interval = 5f;

    public float HarvestMinProp;

    public float HarvestMinPropField;

    public int DailyQuestUnlockLevel;
}
