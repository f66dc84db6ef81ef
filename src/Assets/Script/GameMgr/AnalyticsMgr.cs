/*
 * Reports gameplay events through up to two paths, each chosen by a flag on Core. When
 * enableIxnelixSdk is set, the event name goes to IxnelixFacebook. On Android with enableFlurry
 * set, four values go to a static Java method: the name, a JSON parameter string, a JSON snapshot
 * of player state and the numeric event id. Callers use the OnEvent overloads directly, or the
 * level-up and first-dinosaur helpers, which pick an enum member from a number and also send a
 * tracking token through IxnelixAdjust. GetParam builds the parameter JSON, and _GetBasePack reads
 * PlayerMgr, BuildingDataMgr and DinosaurDataMgr at send time.
 */
using System;
using System.Collections.Generic;
using Ixnelix;
using Farmland.Data;
using System.Runtime.InteropServices;
using UnityEngine;

public class AnalyticsMgr : MonoBehaviour {

    /// <summary>
    /// Cached Java class handle, created on first use by AndroidInterface and reused by every later
    /// call.
    /// </summary>
    private static AndroidJavaClass m_androidInterface = null;
    /// <summary>
    /// Builds the class name from the app identifier plus ".SDKInterface", so identifier a.b gives
    /// a.b.SDKInterface.
    /// </summary>
    private static AndroidJavaClass AndroidInterface
    {
        get
        {
            if (m_androidInterface == null)
            {
                m_androidInterface = new AndroidJavaClass(Application.identifier + ".SDKInterface");
            }

            return m_androidInterface;
        }
    }

    // Use this for initialization
	void Awake () {
        Utility.Log("bundle ... " + Application.identifier);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
        }
	}

    public static void OnLaunch()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    /// <summary>
    /// OnEvent sends both the member name (through ToString) and its number (cast to int), so
    /// renaming or renumbering a member changes what is reported. Numbers are grouped in ranges by
    /// feature, for example 101 to 110 for the first ten level-ups.
    /// </summary>
    public enum AnalyticsEvent
    {
        launch = 1,

        level_start = 2,
        level_end = 3,
        level_end_full_bubble = 4,
        player_die = 5,
        player_continue = 6,


        level_up = 100,

        level_up_1 = 101,
        level_up_2 = 102,
        level_up_3 = 103,
        level_up_4 = 104,
        level_up_5 = 105,

        level_up_6 = 106,
        level_up_7 = 107,
        level_up_8 = 108,
        level_up_9 = 109,
        level_up_10 = 110,

        explore_finished = 500,
        explore_failed = 510,
        explore_start = 520,

        dream_a = 530,
        dream_b = 531,
        dream_end = 532,

        building_upgrade = 1001,
        building_unlock = 1002,
        building_lifting = 1004,

        planting_plant = 1101,
        planting_harvest = 1102,

        feedmill_produce = 1201,
        feedmill_harvest = 1202,

        resource_farmcenter = 1301,
        resource_habitat = 1302,
        resource_sell_barn = 1303,
        resource_sell_storage = 1304,

        activity_upgrade = 1401,
        activity_need = 1402,
        activity_feed = 1403,
        activity_sell = 1404,

        breeding_breed = 1501,

        diamond_buytime = 1601,
        diamond_buyitem_feed = 1602,
        diamond_buyitem_mill = 1603,
        diamond_buyitem_all = 1604,
        diamond_buyitem_stamina = 1606,
        diamond_buyitem_dec = 1607,

        ui_detail_info = 1701,
        ui_detail_boost = 1702,
        ui_explore_entry_dock = 1711,
        ui_explore_entry_icon = 1712,
        ui_tips_rarity = 1721,
        ui_tips_gender = 1722,
        ui_tips_bubble = 1723,
        ui_rename = 1731,

		altar_order_single = 1801,
		altar_order_group = 1802,

        quest_claim_reward = 1901,

        collect_a = 2001,       //初龙
        collect_b = 2002,       //异龙
        collect_c = 2003,       //牧龙
        collect_d = 2004,       //稀龙
        collect_e = 2005,       //奇龙
        collect_f = 2006,       //稀有龙
        collect_g = 2007,       //珍稀龙

        tribe_trade_finish_order = 2101,

        daily_login_reward = 2201,

        store_buy_diamond = 2301,
        store_buy_bubble = 2302,
        store_buy_coin = 2303,
        store_buy_gift = 2304,
        
        talent_identify = 2401,
        talent_upgrade = 2402,
        talent_apply = 2403,

        hugehabitat_in = 2501,
        hugehabitat_out = 2502,
        
        tribe_join = 2601,
        tribe_create = 2602,
        tribe_resource_ask = 2603,
        tribe_resource_donate = 2604,
    }

    public static void OnEvent(AnalyticsEvent evt)
    {
        OnEvent(evt, string.Empty);
    }

    /// <summary>
    /// Maps a dinosaur type id to one of the collect_* events and sends that case's tracking token.
    /// An id that matches no case still reports collect_a but sends no token. The parameter is the
    /// player's current level, so type 1013 at level 7 reports collect_b with player_lvl "7".
    /// </summary>
    public static void OnFirstTimeReceiveDinosaurEvent(int dino_type)
    {
        AnalyticsEvent evt = AnalyticsEvent.collect_a;
        switch(dino_type)
        {
            //初龙
            case 1075:
                evt = AnalyticsEvent.collect_a;
                _AdjustEvent("ita5t4");
                break;
            //异龙
            case 1013:
                evt = AnalyticsEvent.collect_b;
                _AdjustEvent("egmwq9");
                break;
            //牧龙
            case 1081:
                evt = AnalyticsEvent.collect_c;
                _AdjustEvent("6lgzc1");
                break;
            //稀龙
            case 1007:
                evt = AnalyticsEvent.collect_d;
                _AdjustEvent("fgxu4g");
                break;
            //奇龙
            case 1001:
                evt = AnalyticsEvent.collect_e;
                _AdjustEvent("qznp50");
                break;
            //稀有龙
            case 1087:
                evt = AnalyticsEvent.collect_f;
                _AdjustEvent("ojgxd2");
                break;
            //珍稀龙
            case 1016:
                evt = AnalyticsEvent.collect_g;
                _AdjustEvent("agduic");
                break;
        }
        OnEvent(evt, GetParam("player_lvl", PlayerMgr.Instance.playerInfo.m_level));
    }
	
	/// <summary>
	/// Levels 1 to 10 pick level_up_1 to level_up_10, levels 1 to 9 also send a tracking token, and
	/// any other level picks the generic level_up. The event is sent only if
	/// GetIslandBuildingDatasByFun returns a non-empty list for BREED_HOUSE. Its parameter carries
	/// the first breed house's level and the level of the building of type 1008, each -1 when that
	/// building is missing.
	/// </summary>
	public static void OnLevelUpEvent()
	{
		AnalyticsEvent evt = AnalyticsEvent.level_up_1;
		switch(PlayerMgr.Instance.playerInfo.m_level)
		{
        case 1:
                evt = AnalyticsEvent.level_up_1;
                _AdjustEvent("pajvul");
                break;
            case 2:
                evt = AnalyticsEvent.level_up_2;
                _AdjustEvent("og3o9t");
                break;
            case 3:
                evt = AnalyticsEvent.level_up_3;
                _AdjustEvent("6ghb1c");
                break;
            case 4:
                evt = AnalyticsEvent.level_up_4;
                _AdjustEvent("qanvro");
                break;
            case 5:
                evt = AnalyticsEvent.level_up_5;
                _AdjustEvent("kkjyi7");
                break;

		case 6:
			evt = AnalyticsEvent.level_up_6;
                _AdjustEvent("5ovduz");
                break;
		case 7:
			evt = AnalyticsEvent.level_up_7;
                _AdjustEvent("94b331");
                break;
		case 8:
			evt = AnalyticsEvent.level_up_8;
                _AdjustEvent("quw017");
                break;
		case 9:
			evt = AnalyticsEvent.level_up_9;
                _AdjustEvent("9ijf33");
                break;
		case 10:
			evt = AnalyticsEvent.level_up_10;
			break;
		
		default:
			evt = AnalyticsEvent.level_up;
			break;
		}
        int cfgBreedingID = -1;
        int cfgAlterID = -1;
        List<BuildingData> datas = Singleton<BuildingDataMgr>.Instance.GetIslandBuildingDatasByFun(BuildingFunction.BREED_HOUSE, 1);
        if (datas != null && datas.Count > 0)
        {
            BuildingData breedingBuilding = datas[0];
            BuildingData alterBuilding = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType(1008);
            if (breedingBuilding != null)
            {
            cfgBreedingID = breedingBuilding.m_rtData.m_level;
            }

            if (alterBuilding != null)
            {
                cfgAlterID = alterBuilding.m_rtData.m_level;
            }

            // Example: a breed house at level 3 and no type-1008 building give a parameter mapping
            // breedingHouse to "3" and altar to "-1".
            OnEvent(evt, GetParam("breedingHouse", cfgBreedingID, "altar", cfgAlterID));
        }
	}

    static void _AdjustEvent(string token)
    {
        Ixnelix.IxnelixAdjust.Instance.trackEvent(token);
    }

    /// <summary>
    /// The two paths are independent, so either, both or neither may fire depending on Core's
    /// flags. IxnelixFacebook receives only the event name. The Android call passes four arguments
    /// in a fixed order that the Java method must accept: name, param, the _GetBasePack JSON and
    /// the enum number, so level_up_3 sends "level_up_3" and 103.
    /// </summary>
    public static void OnEvent(AnalyticsEvent evt, string param)
    {
        if (Core.Instance.enableIxnelixSdk)
        {
            IxnelixFacebook.Instance.LogEvent(evt.ToString());
        }
        
        if (Core.Instance.enableFlurry)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                // _GetBasePack runs on every Android call, so each event carries a fresh snapshot
                // of player state.
                AndroidInterface.CallStatic("OnAnalyticsEvent", new object[4] { evt.ToString(), param, _GetBasePack(), (int)evt });
                
            }
        }

        
    }

    /// <summary>
    /// Builds a flat JSON object of up to three name/value pairs, turning each value into a string
    /// with ToString. The first pair is always added; each later pair is added only when its name
    /// is non-empty. valueA, and any value whose name is given, must be non-null because ToString
    /// is called on it, and reusing a name overwrites the earlier value.
    /// </summary>
    public static string GetParam(string nameA, object valueA, string nameB = null, object valueB = null, string nameC = null, object valueC = null)
    {
        var json = new SimpleJSON.JSONClass();
        json[nameA] = valueA.ToString();

        if (!string.IsNullOrEmpty(nameB))
        {
            json[nameB] = valueB.ToString();
        }

        if (!string.IsNullOrEmpty(nameC))
        {
            json[nameC] = valueC.ToString();
        }

        return json.ToString();
    }


    /// <summary>
    /// Snapshot sent with each Android event: player uid, local time as DateTime.ToString formats
    /// it in the current culture, the standard time zone name, and level, exp, coin, diamond and
    /// bubble counts as strings.
    /// </summary>
    public static string _GetBasePack()
    {
        var json = new SimpleJSON.JSONClass();
        json["uid"] = PlayerMgr.Instance.Uid;
        json["dt"] = DateTime.Now.ToString();
        json["zone"] = TimeZone.CurrentTimeZone.StandardName;
        json["level"] = PlayerMgr.Instance.playerInfo.m_level.ToString();
        json["exp"] = PlayerMgr.Instance.playerInfo.m_exp.ToString();
        json["coin"] = PlayerMgr.Instance.playerInfo.m_coin.ToString();
        json["diam"] = PlayerMgr.Instance.playerInfo.m_diamond.ToString();
        json["bubble"] = PlayerMgr.Instance.playerInfo.m_bubble.ToString();

        // habitat counts only STABLE buildings at level 1 or higher, so three stables at levels 0,
        // 1 and 2 give "2".
        var habitats = Singleton<BuildingDataMgr>.Instance.GetBuildingDatasByBldFun(BuildingFunction.STABLE);
        int habitatCount = 0;
        for (int i = 0; i < habitats.Count; ++i)
        {
            if (habitats[i].m_rtData.m_level >= 1)
            {
                habitatCount++;
            }
        }
        json["habitat"] = habitatCount.ToString();

		// Each dinosaur becomes an object with its config id under t and its level under lv; d_num
		// is the dictionary's count, so it equals the array length.
		var dinos = Singleton<DinosaurDataMgr>.Instance.GetAllDinos();

		var array = new SimpleJSON.JSONArray();
		
		foreach(var data in dinos.Values)
		{
			var single = new SimpleJSON.JSONClass();
			single["t"] = data.m_cfgData.id.ToString();
			single["lv"] = data.m_rtData.m_level.ToString();

			array.Add(single);
		}

        json["d_num"] = dinos.Count.ToString();
        json["d_info"] = array;

        return json.ToString();
    }

    [DllImport("__Internal")]
    private static extern void OnAnalyticsEvent_IOS(string type, string param, string common);
}
