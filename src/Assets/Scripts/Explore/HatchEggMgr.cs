/*
 * Manages egg hatching. Server hatch state is parsed into HatchEggData keyed by building id, and
 * hatch-record flags are kept per egg id. The egg resource config table is loaded from the
 * database on first use. Login data or a place or warm-up response goes through ParseHatchEggData
 * into the per-building map. The warm-up callback also refreshes the hatch cave and settles any
 * breeding house data. GetPossibleDino ranks an egg's possible children by how close the hatch
 * parameters are to each child's own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Farmland.Data;
using Farmland;

/// <summary>
/// Timers are stored as absolute local times, worked out from the remaining seconds the server
/// sends at parse time.
/// </summary>
public class HatchEggData
{
	//孵化信息赋值都不能在本类，在服务器数据返回给HatchCave.ParseData那里
	public int m_buildingID;
	public string m_eggID;
	public int m_targetDinoID;
	public DateTime m_nextRegulateTime;
	public DateTime m_endTime;

	/// <summary>
	/// Filled in the order t, h, i. Index 0, 1 and 2 are relied on by GetPossibleDino and
	/// SendRegulateHatchParam.
	/// </summary>
	public List<int> m_hatchParams = new List<int>();

	public DinosaurBaseConfigData targetDino
	{
		get
		{
			return Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(m_targetDinoID);
		}
	}

	/// <summary>
	/// Recomputed from the current clock on each read. It goes negative once the time has passed;
	/// for example, 5 seconds past it reads -5.
	/// </summary>
	public int m_leftRegulateTime
	{
		get
		{
			return (int)(m_nextRegulateTime-DateTime.Now).TotalSeconds;
		}
	}

	public int m_leftTime
	{
		get
		{
			return (int)(m_endTime-DateTime.Now).TotalSeconds;
		}
	}
}


//孵化蛋管理
public class HatchEggMgr : Singleton<HatchEggMgr>
{
	//----普通配置-----
	//蛋的孵化信息配置表
	private Dictionary<int, HatchEggResourceCfgData> m_dicEggHatchCfgDatas = new Dictionary<int, HatchEggResourceCfgData>();

	//----运营数据-----
	//服务器返回的蛋孵化相关信息
	private Dictionary<int, HatchEggData> m_dicHatchEggDatas = new Dictionary<int, HatchEggData>();
	//记录其他记录
	private Dictionary<int, int> m_dicHatchRecords = new Dictionary<int, int>();

	#region 公共方法--------------------------------------------------

	/// <summary>
	/// Also empties the config cache, which the config getters reload on their next call because
	/// they test for an empty map.
	/// </summary>
	private void _Clear()
    {
		m_dicEggHatchCfgDatas.Clear();
		m_dicHatchEggDatas.Clear();
		m_dicHatchRecords.Clear();
    }

	/// <summary>
	/// Returns early when there is no buildings array, which also skips the hatch records. Records
	/// are added after the clear, so each egg id in the JSON appears once.
	/// </summary>
	public void OnLoginSuc(JObject data)
	{
		_Clear();

		JToken islandInfo = data["islandInfo"];
		JArray buildingArray = islandInfo["buildings"] as JArray;
		if(buildingArray == null)
			return;
		foreach (var item in buildingArray)
		{
			JToken hatchInfo = item["hatchInfo"];
			if(hatchInfo!=null)
			{
				ParseHatchEggData(hatchInfo);
			}
		}

		//其他记录
		JObject showHatchRecords = islandInfo["hatchRecords"] as JObject;
		if(showHatchRecords == null)
			return;
		foreach(JProperty obj in showHatchRecords.Properties())
		{
			int hatchID = int.Parse(obj.Name);
			int bFirstTime = int.Parse(obj.Value.ToString());
			m_dicHatchRecords.Add(hatchID, bFirstTime);
		}
	}

	/// <summary>
	/// Returns null for a token whose text is empty. The seconds count is added to DateTime.Now at
	/// parse time, so any delay before this runs shortens the timer. It also stores the result in
	/// the per-building map.
	/// </summary>
	private HatchEggData ParseHatchEggData(JToken hatchInfo)
	{
		if(string.IsNullOrEmpty(hatchInfo.ToString()))
			return null;

		HatchEggData hatchEggData = new HatchEggData();

		hatchEggData.m_buildingID = int.Parse(hatchInfo["buildingID"].ToString());
		hatchEggData.m_eggID = hatchInfo["eggID"].ToString();
		hatchEggData.m_targetDinoID = int.Parse(hatchInfo["targetDinosaurTID"].ToString());
		int endTime = int.Parse(hatchInfo["remainTime"].ToString());
		hatchEggData.m_endTime = DateTime.Now.AddSeconds(endTime);
		int regulateSendTime = int.Parse(hatchInfo["regulateCDRemainTime"].ToString());
		hatchEggData.m_nextRegulateTime = DateTime.Now.AddSeconds(regulateSendTime);

		JToken hatchparamToken = hatchInfo["env"];

		hatchEggData.m_hatchParams.Add(int.Parse(hatchparamToken["t"].ToString()));
		hatchEggData.m_hatchParams.Add(int.Parse(hatchparamToken["h"].ToString()));
		hatchEggData.m_hatchParams.Add(int.Parse(hatchparamToken["i"].ToString()));

		AddHatchEggData(hatchEggData);

		return hatchEggData;
	}

	/// <summary>
	/// One hatch entry per building: a second parse for the same building replaces the first.
	/// </summary>
	public void AddHatchEggData(HatchEggData hatchData)
	{
		HatchEggData value = null;
		if(!m_dicHatchEggDatas.TryGetValue(hatchData.m_buildingID, out value))
		{
			m_dicHatchEggDatas.Add(hatchData.m_buildingID, hatchData);
		}
		else
		{
			m_dicHatchEggDatas[hatchData.m_buildingID] = hatchData;
		}
	}

	public void RemoveHatchEggData(int id)
	{
		m_dicHatchEggDatas.Remove(id);
	}

	public HatchEggData GetHatchEggData(int id)
	{
		HatchEggData data = null;
		m_dicHatchEggDatas.TryGetValue(id, out data);
		return data;
	}

	/// <summary>
	/// For an egg in the special list, a stored record of 0 or no record at all gives true. A
	/// missing record is stored as 0, so later calls keep returning true until the record holds
	/// another value. Eggs not in the list give false.
	/// </summary>
	public bool IsSpecialHatchEgg(int eggID)
	{
		for( int i=0; i< Singleton<UtilityDataMgr>.Instance.ConfigData.specialHatchEggs.Count; ++i)
		{
			if(eggID == Singleton<UtilityDataMgr>.Instance.ConfigData.specialHatchEggs[i])
			{
				if(m_dicHatchRecords.ContainsKey(eggID))
    				return m_dicHatchRecords[eggID] == 0;
				m_dicHatchRecords.Add(eggID, 0);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Loads the whole config table once, on the first call while the map is empty. Duplicate
	/// config ids would make Add throw. An unknown id returns null.
	/// </summary>
	public HatchEggResourceCfgData GetHatchEggResourceCfgData(int id)
	{
		HatchEggResourceCfgData data = null;
		if(m_dicEggHatchCfgDatas.Count == 0)
		{
			List<HatchEggResourceCfgData> eggDatas = Singleton<DataMgr>.Instance.GenericSelectAll<HatchEggResourceCfgData>(DBQueryAction.select_all_hatch_egg_resource);
        	for(int i = 0; i < eggDatas.Count; i++)
        	{
            	m_dicEggHatchCfgDatas.Add(eggDatas[i].id, eggDatas[i]);
        	}
		}
		m_dicEggHatchCfgDatas.TryGetValue(id, out data);
		return data;
	}

	public List<HatchEggResourceCfgData> GetGetHatchEggResourceCfgDataByQuality(int quality)
	{
		if(m_dicEggHatchCfgDatas.Count == 0)
		{
			List<HatchEggResourceCfgData> eggDatas = Singleton<DataMgr>.Instance.GenericSelectAll<HatchEggResourceCfgData>(DBQueryAction.select_all_hatch_egg_resource);
        	for(int i = 0; i < eggDatas.Count; i++)
        	{
            	m_dicEggHatchCfgDatas.Add(eggDatas[i].id, eggDatas[i]);
        	}
		}
		List<HatchEggResourceCfgData> result = new List<HatchEggResourceCfgData>();
		foreach(HatchEggResourceCfgData data in m_dicEggHatchCfgDatas.Values)
		{
			if(data.Quality == quality)
				result.Add(data);
		}
		return result;
	}

	/// <summary>
	/// add selects a positive effectNum and false a negative one, so configs with effectNum 0 never
	/// match. The first match in dictionary order is returned, or null when none fits.
	/// </summary>
	public HatchEggResourceCfgData GetHatchEggResourceCfgDataByTypeAndQuality(int type, int quality, bool add)
	{
		if(m_dicEggHatchCfgDatas.Count == 0)
		{
			List<HatchEggResourceCfgData> eggDatas = Singleton<DataMgr>.Instance.GenericSelectAll<HatchEggResourceCfgData>(DBQueryAction.select_all_hatch_egg_resource);
        	for(int i = 0; i < eggDatas.Count; i++)
        	{
            	m_dicEggHatchCfgDatas.Add(eggDatas[i].id, eggDatas[i]);
        	}
		}
		foreach(HatchEggResourceCfgData data in m_dicEggHatchCfgDatas.Values)
		{
			if(data.effectType == type && quality == data.Quality)
			{
				if(add)
				{
					if(data.effectNum > 0)
						return data;
				}
				else
				{
					if(data.effectNum < 0)
						return data;
				}
			}
		}
		return null;
	}
	#endregion

	#region 服务器通信
	//放入孵化器
	public void PlaceEggToHatchCave(int buildingID, string eggID)
	{
		// The place and warm-up requests both use WarmUpEggCallback, so both responses go through
		// the same handling.
		Singleton<NetworkingInterface>.Instance.SendPlaceEgg(buildingID, eggID, WarmUpEggCallback);
	}

	//开始暖蛋
	public void StartWarmUpEgg(int hatchCave, int breedHouse)
	{
		Singleton<NetworkingInterface>.Instance.SendEggWarmUp(hatchCave, breedHouse, WarmUpEggCallback);
	}

	/// <summary>
	/// Expects newEgg and hatchInfo in the response. The hatch info must name a building that is a
	/// HatchCave, because the cast result is used without a check. The breeding house is found by
	/// type. When it holds breeding data, both parents are freed, the breeding reward is granted
	/// and shown, and the data is removed. The quest message is sent either way.
	/// </summary>
	private void WarmUpEggCallback(string strResp)
    {
		JObject respData = JsonConvert.DeserializeObject(strResp) as JObject;
		
		JToken item = respData["newEgg"];
		Singleton<DinoEggMgr>.Instance.ParseEggData(item.ToString());

		JToken hatchInfoJt = respData["hatchInfo"];
		HatchEggData hatchData = ParseHatchEggData(hatchInfoJt);
		Build hatchCaveBuild = BuildingMgr.Instance.GetBuildingByID(hatchData.m_buildingID);
		HatchCave hatchCaveBuilding = hatchCaveBuild as HatchCave;

		//刷新孵化器模型和task
		hatchCaveBuilding.CreateModel();
		hatchCaveBuilding.InitProduceTasks();
		hatchCaveBuilding.CreateEggEffect();
		//查看繁殖屋是否有数据，如果有则删除,同时给恐龙解绑
		BuildingData hatchDataData = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType((int)BuildingType.BreedingHouse);
		// Uses the first building data of the breeding house type, so this step assumes a single
		// breeding house.
		BreedingData brgData = Singleton<BreedingMgr>.Instance.GetBreedingData(hatchDataData.m_rtData.m_id);
		if (brgData != null)
		{
			DinosaurData maleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(brgData.m_maleID);
			maleDino.SetAnimalStatus(AnimalStatus.Free);

			DinosaurData femaleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(brgData.m_femaleID);
			femaleDino.SetAnimalStatus(AnimalStatus.Free);

			BreedingConfigData breedCfgData = Singleton<BreedingMgr>.Instance.GetBreedCfgData(maleDino.m_cfgData.id, femaleDino.m_cfgData.id);
			Build breedingHouse = BuildingMgr.Instance.GetBuildingByID(brgData.m_id);
			//获得部分奖励 、打开获得UI
			PlayerMgr.Instance.GainItemReward(breedCfgData.reward.Key, breedCfgData.reward.Value, 0);
			// The reward pair is read as item key and amount, and the same values go to the
			// harvest UI anchored on the breeding house object.
			Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, breedingHouse.gameObject, breedCfgData.reward.Key, breedCfgData.reward.Value);

			Singleton<BreedingMgr>.Instance.RemoveBreedingData(hatchDataData.m_rtData.m_id);
		}
		//派发任务消息
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Finish_Breeding);
    }

	//选择目标恐龙
	public void SendSelectTargetDino(int buildingID, int dinoTID)
	{
		// Sends the request with no callback, so no local state changes here.
		Singleton<NetworkingInterface>.Instance.SendHatchEggTarget(buildingID, dinoTID);
	}

	//发送调整参数
	public void SendRegulateHatchParam(int buildingID, List<int> param, List<ItemData> listItems)
	{
		// param must hold the three hatch values in t, h, i order, as stored in m_hatchParams.
		Singleton<NetworkingInterface>.Instance.SendRegulateEggHatchParam(buildingID, param[0], param[1], param[2], Utility.ConvertItemListToNetItems(listItems));
	}
	#endregion

	//--------------------- 数值计算--------------------
	public List<DinosaurBaseConfigData> GetPossibleDino(HatchEggData hatchEggData)
	{
		// The egg must still be known to DinoEggMgr, because its config supplies the list of
		// possible children.
		DinoEggData dinoEggData = Singleton<DinoEggMgr>.Instance.GetDinoEggData(hatchEggData.m_eggID);
		return GetPossibleDino(dinoEggData.m_cfgData, hatchEggData.m_hatchParams);
	}

	public List<DinosaurBaseConfigData> GetPossibleDino(EggConfigData eggCfgData, List<int> hatchParams)
	{
		List<DinosaurBaseConfigData> allPosibleDino = new List<DinosaurBaseConfigData>();
		for(int i =0; i<eggCfgData.allChildren.Count; i++)
		{
			allPosibleDino.Add(Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(eggCfgData.allChildren[i]));
		}
		List<DinoHathcParam> posibleHatch = new List<DinoHathcParam>();
		for(int i = 0; i < allPosibleDino.Count; i++)
		{
			DinoHathcParam model = new DinoHathcParam();
			model.dinoID = allPosibleDino[i].id;
			// The score is the squared distance between the current t, h, i and the child's own
			// values. With params (50,30,20), a child at (40,30,25) scores 100+0+25 = 125 and one
			// at (60,10,20) scores 100+400+0 = 500, so the first ranks higher.
			model.hatchParam = QuadraticSum(hatchParams[0]-allPosibleDino[i].hatchPara[0],hatchParams[1]-allPosibleDino[i].hatchPara[1],hatchParams[2]-allPosibleDino[i].hatchPara[2]);   
			posibleHatch.Add(model);
		}
		//三位数平方升序排序
		posibleHatch.Sort(delegate(DinoHathcParam a,DinoHathcParam b) {
			// Ascending order by score, so closer matches come first. List.Sort is not stable, so
			// children with equal scores may come in either order.
			return a.hatchParam - b.hatchParam;
		});
		//三位数平方最少的3个恐龙
		List<DinosaurBaseConfigData> havePosibleDino = new List<DinosaurBaseConfigData>();
		// Returns up to three children, or fewer when the egg has fewer possible children.
		for(int j =0;j<Math.Min(3, posibleHatch.Count);j++)
		{
			havePosibleDino.Add(Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(posibleHatch[j].dinoID));
		}
		return havePosibleDino;
	}

	//根据参数计算3位数平方和
	private int QuadraticSum(params int [] param)
	{
		// Returns the sum of the squares, or 0 when no arguments are passed.
		if(param==null||param.Length==0)
		{
			return 0;
		}
		int sum = 0;
		for (int i = 0; i < param.Length; i++) {
			sum +=param[i]*param[i];
		}
		return sum;
	}
}
