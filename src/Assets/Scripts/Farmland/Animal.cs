/*
 * Holds one dinosaur's config, upgrade and runtime records, and derives its status, growth stage
 * and stats from them. Twenty property objects, one per attribute type, are built in the
 * constructor; the CalcDino methods run them to fill a table of three layers by twenty attributes.
 * The stat getters read that table by summing chosen layers. Dreaming builds a second DinosaurData
 * for exploring and links this one back through DinosaurDataMgr until EndDreaming clears it. A
 * comparer sorts dinosaurs by level, then by rarity.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System;
using Farmland;
using Farmland.Data;

/// <summary>
/// Pairs a filter option with the value that option is matched against.
/// </summary>
public struct AnimalFilterData{
    public AnimalFilterOption m_filterOpt;
    public int m_filterVal;
	
	public AnimalFilterData(AnimalFilterOption opt,int val)
	{
		m_filterOpt = opt;
		m_filterVal = val;
	}
}

public class DinosaurData 
{
	
	public DinosaurBaseConfigData m_cfgData;
	public DinosaurUpgradeData m_upgradeData;
	public DinosaurRuntimeData m_rtData;
	
	/// <summary>
	/// Baby while the upgrade record's level is below the configured adult level, adult from that
	/// level on.
	/// </summary>
	public Farmland.Data.GrowthStage m_growthStage
	{
		get
		{
			if( m_upgradeData.level < Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Adult_Level )
			{
				return GrowthStage.Baby;
			}
			return GrowthStage.Adult;
		}
	}
	
	/// <summary>
	/// Breeding shows only when the runtime level reaches the breed level, the config allows
	/// breeding, the animal is free, it is not on the huge habit island, and it is not free
	/// roaming.
	/// </summary>
	public bool BreedVisibal
	{
		get
		{
			return m_rtData.m_level >= Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Breed_Level
				&& m_cfgData.canBreed == 1
				&& IsFree
				&& m_rtData.m_islandId != IslandDataMgr.Instance.GetHugeHabitIsland().id
				&& !IsFreeRoaming;
		}
	}
	
	/// <summary>
	/// An activity that is in its During time and has started makes the dinosaur busy, even when
	/// its status says Free.
	/// </summary>
	public bool IsFree
	{
		get
		{
			var activityItem = ActivityDataMgr.Instance.GetActivityByDinoID(m_rtData.m_id);
			if(activityItem != null && activityItem.m_actTimeType == ActivityTimeType.During && activityItem.m_start)
				return false;
			
			return m_rtData.m_animalStatus == AnimalStatus.Free;
		}
	}
	
	public bool IsFreeRoaming
	{
		get
		{
			// Free roaming means an activity exists for this dinosaur, its type is 6 and it has
			// started.
			var activityItem = ActivityDataMgr.Instance.GetActivityByDinoID(m_rtData.m_id);
			if(activityItem == null) return false;
			if(activityItem.m_actType != 6) return false;
			if(!activityItem.m_start) return false;
			return true;
		}
	}
	
	public string Icon
	{
		get
		{
			if( m_growthStage == GrowthStage.Adult )
			{
				return m_cfgData.iconAdult;
			}
			return m_cfgData.iconBaby;
		}
	}
	
	public bool IsActive
	{
		get
		{
			// Only a house whose building function is 3 can make a dinosaur inactive. With no
			// house, another function or no mood config, the result is true.
			var stablaData = BuildingDataMgr.Instance.GetBuildingData(m_rtData.m_curHouse);
			if(stablaData == null)
				return true;
			if(stablaData.m_cfgData.function != 3)
				return true;
			
			var daMood = DinoMoodMgr.Instance.GetDinoMoodConfigData(m_rtData.m_mood);
			if(daMood != null)
				return daMood.active;
			return true;
		}
	}
	
	
	
	public AnimalExploreEventData m_exploreEvtData = new AnimalExploreEventData();
	
	public bool m_isDreaming = false;
	
	/// <summary>
	/// Attribute values indexed [layer, attribute type]: three layers of twenty attributes, summed
	/// by the getters below.
	/// </summary>
	float[,] attribAll;
	
	public DinosaurData()
	{
		InitDinoProps();
	}
	
	void InitDinoProps()
	{
		// A new table is allocated on every init, so all earlier layer values are dropped.
		attribAll = new float[3,20];
		
		if(propList == null)
			propList = new List<DinoPropBase>();
		
		propList.Clear();
		
		int max = 20;
		// One holder per attribute index from 0 to 19, added in order, so the list position equals
		// the AttribType value that GetProp indexes with.
		for(int i = 0; i < max; i++)
		{
			propList.Add(CreateProbHolder(i));
		}
	}
	
	DinoPropBase CreateProbHolder(int type)
	{
		DinoPropBase prop = null;
		switch((AttribType)type)
		{
		case AttribType.bubble_per_min:
			prop = new DinoProp_BubblePerMin(this);
			break;
		case AttribType.move_speed:
			prop = new DinoProp_Speed(this);
			break;
		case AttribType.rot_speed:
			prop = new DinoProp_TurnSpeed(this);
			break;
		case AttribType.boost_speed:
			prop = new DinoProp_BoostSpeed(this);
			break;
		case AttribType.strength:
			prop = new DinoProp_Strength(this);
			break;
		case AttribType.boost_dist:
			prop = new DinoProp_BoostDist(this);
			break;
		case AttribType.max_boost:
			prop = new DinoProp_MaxBoost(this);
			break;
		case AttribType.boost_restore_still:
			prop = new DinoProp_BoostRestoreStill(this);
			break;
		case AttribType.boost_restore_move:
			prop = new DinoProp_BoostRestoreMove(this);
			break;
		case AttribType.max_stamina:
			prop = new DinoProp_MaxStamina(this);
			break;
		case AttribType.bubble_radius:
			prop = new DinoProp_BubbleRadius(this);
			break;
		case AttribType.influence_slip:
			prop = new DinoProp_InfluenceSlip(this);
			break;
		case AttribType.influence_speed:
			prop = new DinoProp_InfluenceSpeed(this);
			break;
		case AttribType.influence_force:
			prop = new DinoProp_InfluenceForce(this);
			break;
		case AttribType.revive_stamina:
			prop = new DinoProp_ReviveStamina(this);
			break;
		case AttribType.load:
			prop = new DinoProp_Load(this);
			break;
		case AttribType.special_dash_last:
			prop = new DinoProp_SpecialDashTime(this);
			break;
		case AttribType.special_dash_atk:
			prop = new DinoProp_SpecialDashATK(this);
			break;
		case AttribType.common_atk:
			prop = new DinoProp_CommonATK(this);
			break;
		case AttribType.qte_cd:
			prop = new DinoProp_QteCD(this);
			break;
		default:
			prop = null;
			break;
		}
		
		prop.Type = type;
		return prop;
	}
	
	List<DinoPropBase> propList;
	
	public DinoPropBase GetProp(AttribType type)
	{
		// Relies on propList being filled in AttribType order by InitDinoProps.
		return propList[(int)type];
	}
	
	public void CalcDinoBasic()
	{
		for(int i = 0; i < propList.Count; i++)
		{
			propList[i].CalcBasic();
		}
	}
	
	/// <summary>
	/// Talent effect data is rebuilt first, because each property's CalcTalent reads it. StartDream
	/// calls Basic, then Talent, then BattleOrig.
	/// </summary>
	public void CalcDinoTalent()
	{
		m_rtData.m_talentEffectData.InitData(this);
		for(int i = 0; i < propList.Count; i++)
		{
			propList[i].CalcTalent();
		}
	}
	
	public void CalcDinoBattleOrig()
	{
		for(int i = 0; i < propList.Count; i++)
		{
			propList[i].CalcBattleOrig();
		}
	}
	
	public void SetSingleAttrib(AttribLayer layer, AttribType type, float val)
	{
		attribAll[(int)layer,(int)type] = val;
	}
	
	public float GetSingleAttrib_Battle(AttribType type)
	{
		// Mask 4 has only bit 2 set, so this reads layer 2 alone.
		return _GetSingleAttrib(4,(int)type);
	}
	
	public float GetSingleAttrib_Default(AttribType type)
	{
		// Mask 3 has bits 0 and 1 set, so layers 0 and 1 are added. With 10 and 5 in them and 2 in
		// layer 2, the default value is 15 and the battle value is 2.
		return _GetSingleAttrib(3,(int)type);
	}

	public float[] GetAllAttrib_Default()
	{
		return _GetAllAttrib(3);
	}
	
	public float GetSingleAttrib(AttribLayer layer, AttribType type)
	{
		// One bit for the given layer, so only that layer's value comes back.
		return _GetSingleAttrib((int)(1 << (int)layer),(int)type);
	}
	
	/// <summary>
	/// Adds the given attribute across every layer whose bit is set in layerMask. Bits above 2 are
	/// ignored, and a mask of 0 returns 0.
	/// </summary>
	float _GetSingleAttrib(int layerMask, int type)
	{
		float sum = 0f;
		int max = 3;
		
		for(int i = 0; i < max; i++)
		{
			if ((layerMask & (1 << i)) == 0)
				continue;
			
			sum += attribAll[i,type];
		}
		
		return sum;
	}
	
	float[] _GetAllAttrib(int layerMask)
	{
		// A new array on each call, so callers get their own sums for all twenty attributes.
		float[] sum = new float[20];
		int max = 3;
		
		for(int i = 0; i < max; i++)
		{
			if ((layerMask & (1 << i)) == 0)
				continue;
			
			for(int j = 0;j < 20; j++)
			{
				sum[j] += attribAll[i,j];
			}
		}
		
		return sum;
	}
	
	public string GetName()
	{
		// A nickname that is null or empty falls back to the config name.
		if (!string.IsNullOrEmpty(m_rtData.m_strNickName))
		{
			return m_rtData.m_strNickName;
		}
		
		return m_cfgData.name;
	}
	
	public void SetAnimalStatus(AnimalStatus status)
	{
		if(m_rtData.m_animalStatus == status)
			return;
		
		// Only moves into or out of Free are allowed. Going from one non-Free status straight to
		// another is logged and refused.
		if(m_rtData.m_animalStatus != AnimalStatus.Free && status != AnimalStatus.Free)
		{
			Utility.LogError("animalstatus is wrong");
			return;
		}
		
		m_rtData.m_animalStatus = status;
		
		//find its house building and refresh
		Build build = BuildingMgr.Instance.GetBuildingByID(m_rtData.m_curHouse);
		if(build != null)
		{
			Stable stable = build as Stable;
			if(stable != null)
				stable.Init();
		}
	}
	
	public int GetIslandId()
	{
		return m_rtData.m_islandId;
	}
	
	/// <summary>
	/// Setting stamina restarts its timer at zero.
	/// </summary>
	public void SetStamina(int sta)
	{
		m_rtData.m_stamina = sta;
		ResetStaminaTime();
	}
	
	void ResetStaminaTime()
	{
		m_rtData.m_staminaTime = 0f;
	}
	
	//get attribute
	
    private float _GetAttrib(AttribType type)
    {
        return GetSingleAttrib_Default(type);
    }
	
	public float BubblePerMin
	{
		get
		{
			return GetSingleAttrib_Default(AttribType.bubble_per_min);
		}
	}
	
	public int RotatingBlend
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.rot_speed);
		}
	}
	
	public float BoostSpeed
	{
		get
		{
			// The int cast truncates before returning a float, so 7.9 becomes 7.
			return (int)GetSingleAttrib_Default(AttribType.boost_speed);
		}
	}
	
	public int BoostRestoreRateStill
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.boost_restore_still);
		}
	}
	
	public int BoostRestoreRateMove
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.boost_restore_move);
		}
	}
	
	public int CommonAtk
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.common_atk);
		}
	}

    public float QteCD
    {
        get
        {
            return GetSingleAttrib_Default(AttribType.qte_cd);
        }
    }
	public int speed
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.move_speed);
		}
	}
	
	public float speedInd
	{
		get
		{
			// A linear map from config: slope 0.5, speed 10 and intercept 2 give 7.
			return Singleton<UtilityDataMgr>.Instance.ConfigData.speedIndSlope * speed + Singleton<UtilityDataMgr>.Instance.ConfigData.speedIndIntercept;
		}
	}
	
	public int maxBoost
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.max_boost);
		}
	}
	
	public int boostDistance
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.boost_dist);
		}
	}
	
	public int boostInd
	{
		get
		{
			// The result is truncated to int after the linear map, like strengthInd.
			return (int)(Singleton<UtilityDataMgr>.Instance.ConfigData.boostIndSlope * boostDistance + Singleton<UtilityDataMgr>.Instance.ConfigData.boostIndIntercept);
		}
	}
	
	public int maxStamina
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.max_stamina);
		}
	}
	
	public int strength
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.strength);
		}
	}
	
	public int strengthInd
	{
		get
		{
			return (int)(Singleton<UtilityDataMgr>.Instance.ConfigData.strengthIndSlope * strength + Singleton<UtilityDataMgr>.Instance.ConfigData.strengthIndIntercept);
		}
	}
	
	public int load
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.load);
		}
	}
	
	public float influenceSlow
	{
		get
		{
			// Truncated to a whole number, as are influenceIce and influenceWind.
			return (int)GetSingleAttrib_Default(AttribType.influence_speed);
		}
	}
	
	public float influenceIce
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.influence_slip);
		}
	}
	
	public float influenceWind
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.influence_force);
		}
	}
	
	public int reviveStamina
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.revive_stamina);
		}
	}
	
	public int bubbleRadius
	{
		get
		{
			return (int)GetSingleAttrib_Default(AttribType.bubble_radius);
		}
	}
	
	public int staminaRecoverTime
	{
		get
		{
			// The talent bonus shortens the base time. A base of 100 with a bonus of 0.3 gives 100
			// / 1.3 = 76.9, rounded up to 77. A bonus of 0 keeps the base.
			float val = m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Stamina_Restore_RateUp);
			return Mathf.CeilToInt(ConfigDataMgr.Instance.staminaRecoverTime / (1f + val));
		}
	}

    public void StartDream()
    {
		var dream = DinosaurDataMgr.Instance.GetDinoDreamConfigData(m_rtData.m_dreamID);
		// With no dream config, nothing changes and no explore starts.
		if(dream == null)
			return;
		
		// Exploring uses a separate dinosaur built from the dream's dino type and level, not this
		// one's stats.
		ExploreMgr.Instance.CurrentDinosaurData = new DinosaurData();
		
		var cfg = DinosaurDataMgr.Instance.GetDinoBaseCfgData(dream.dreamDinoID);
		var upgrade = DinosaurDataMgr.Instance.GetDinoUpgradeData(dream.dreamDinoID,dream.dreamDinoLevel);
		var rt = new DinosaurRuntimeData();
		rt.m_dinoType = dream.dreamDinoID;
		rt.m_level = dream.dreamDinoLevel;
		rt.m_stamina = 98;
		
		ExploreMgr.Instance.CurrentDinosaurData.m_cfgData = cfg;
		ExploreMgr.Instance.CurrentDinosaurData.m_upgradeData = upgrade;
		ExploreMgr.Instance.CurrentDinosaurData.m_rtData = rt;
		
		ExploreMgr.Instance.CurrentDinosaurData.m_isDreaming = true;
		
		ExploreMgr.Instance.CurLevelGroup = ChapterMgr.Instance.GetLevelGroup(dream.world,dream.worldIndex);
		ExploreMgr.Instance.CurrentWorld = dream.world;
		ExploreMgr.Instance.CurrentIsland = dream.worldIndex;
		
		// The three calculations must finish before StartExplore so the layers hold values when
		// exploring begins.
		ExploreMgr.Instance.CurrentDinosaurData.CalcDinoBasic();
		ExploreMgr.Instance.CurrentDinosaurData.CalcDinoTalent();
		ExploreMgr.Instance.CurrentDinosaurData.CalcDinoBattleOrig();
		
		Core.Instance.StartExplore();
		
		// This dinosaur is recorded as the dreamer so EndDreaming can be called on it later.
		m_isDreaming = true;
		DinosaurDataMgr.Instance.currentDreamingDino = this;
		
		NetworkingInterface.Instance.SendGrayLog("startDream", "startDream");
    }

    public void EndDreaming()
    {
		// The analytics event is sent before m_dreamID is reset to 0, so it still carries the real
		// dream id and the buy-back count.
		AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.dream_end, AnalyticsMgr.GetParam("dream_id",m_rtData.m_dreamID,
																			"die_count",ExploreMgr.Instance.BuyBackCount));
		
		m_isDreaming = false;
        m_rtData.m_dreamID = 0;
		
		ExploreMgr.Instance.CurrentWorld = 0;
		ExploreMgr.Instance.CurrentIsland = 0;
		
		// The server is told about the finished dream by this dinosaur's runtime id.
		NetworkingInterface.Instance.SendCompleteDream(m_rtData.m_id);
		
		DinosaurDataMgr.Instance.currentDreamingDino = null;
    }
}

public class AnimalLevelCompareDown : IComparer<DinosaurData>
{
	/// <summary>
	/// Sorts higher levels first. The level gap is multiplied by 1000, and rarity, also higher
	/// first, decides only when levels tie. Levels 3 and 5 give 2000, so y, the level 5 dinosaur,
	/// comes first.
	/// </summary>
	public int Compare(DinosaurData x, DinosaurData y)
	{
		//if level in the same diff with rarity
		int val = (y.m_rtData.m_level - x.m_rtData.m_level) * 1000;
		if(val == 0)
			val = y.m_cfgData.rarity - x.m_cfgData.rarity;
		
		return val;
	}
}

/// <summary>
/// Links a dinosaur id to a hatch parameter, both 0 until set.
/// </summary>
public class DinoHathcParam {

	public int dinoID = 0;
	public int hatchParam = 0;
}
