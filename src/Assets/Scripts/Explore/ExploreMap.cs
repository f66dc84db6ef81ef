/*
 * Keeps the player's exploration records and caches the survival map groups. ExploreRecord keeps
 * one score list for each of the five fixed worlds, plus one list for each non-normal world, keyed
 * by world id. GetRecordList picks the list, and the find, add and complete methods all go through
 * it. ExploreSurvivalMgr fills its maps cache from the database on first use. SendSurvivalQuery
 * rebuilds that cache, and its server callback then overwrites each group's map list, remaining
 * time and tags in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Plain holder for one map mode's display and unlock data; nothing in this file reads it.
/// </summary>
public class MapMode{
	public Chart chart;
	public string icon;
	public string name;
	public int unlockDockLevel;
	public string modeBG;
	public string modeTitleBG;
}

/// <summary>
/// One result per island: best score and stars, the values those replaced, and a count of first
/// clears plus improvements.
/// </summary>
[System.Serializable]
public class ScoreRecord{
	public int m_idx;
	public int m_type;
	public int m_score;
	public int m_star;
	public int m_times;
	public int m_preScore;
	public int m_preStar;
}

[System.Serializable]
public class IslandProgress{
	public int m_progress;
}

[System.Serializable]
public class ExploreRecord{
	/// <summary>
	/// -1 means no world or island has been played yet; Init resets both to it.
	/// </summary>
	public int m_lastPlayedWorld = -1;
	public int m_lastPlayedIsland = -1;
	public List<IslandProgress> m_worldProgress;
	public List<ScoreRecord> m_recordListWorldA;
	public List<ScoreRecord> m_recordListWorldB;
	public List<ScoreRecord> m_recordListWorldC;
	public List<ScoreRecord> m_recordListWorldD;
	public List<ScoreRecord> m_recordListWorldE;
	/// <summary>
	/// Created by Init with one empty list for each world whose type is not Normal, keyed by world
	/// id; GetRecordList returns null for ids it lacks.
	/// </summary>
	Dictionary<int, List<ScoreRecord>> m_survivalRecordList;


	/// <summary>
	/// Must run before any lookup, because every list starts null. The progress list gets one entry
	/// per configured world number, and the survival lists follow ChapterMgr's current world list.
	/// </summary>
	public void Init(){
		m_lastPlayedWorld = -1;
		m_lastPlayedIsland = -1;
		m_worldProgress = new List<IslandProgress>();
		for( int i=0; i < Singleton<UtilityDataMgr>.Instance.ConfigData.MaxWorldNum; i++){
			m_worldProgress.Add(new IslandProgress());
		}
		m_recordListWorldA = new List<ScoreRecord>();
		m_recordListWorldB = new List<ScoreRecord>();
		m_recordListWorldC = new List<ScoreRecord>();
		m_recordListWorldD = new List<ScoreRecord>();
		m_recordListWorldE = new List<ScoreRecord>();
		m_survivalRecordList = new Dictionary<int, List<ScoreRecord>>();
		for( int i = 0; i < Singleton<ChapterMgr>.Instance.WorldList.Count; i ++){
			if(Singleton<ChapterMgr>.Instance.WorldList[i].type != (int)MapWorldType.Normal){
				m_survivalRecordList.Add(Singleton<ChapterMgr>.Instance.WorldList[i].id, new List<ScoreRecord>());
			}
		}
	}

	/// <summary>
	/// Index values 1 to 5 of WorldIndex select the fixed lists. Any other value is looked up in
	/// the survival dictionary, and null is returned when it is absent.
	/// </summary>
	public List<ScoreRecord> GetRecordList(int worldIdx){
		List<ScoreRecord> lmecList = null;
		switch(worldIdx){
			case (int)WorldIndex.INDEX_1:
				lmecList = m_recordListWorldA;
				break;
			case (int)WorldIndex.INDEX_2:
				lmecList = m_recordListWorldB;
				break;
			case (int)WorldIndex.INDEX_3:
				lmecList = m_recordListWorldC;
				break;
			case (int)WorldIndex.INDEX_4:
				lmecList = m_recordListWorldD;
				break;
			case (int)WorldIndex.INDEX_5:
				lmecList = m_recordListWorldE;
				break;
			default:
				if(m_survivalRecordList.ContainsKey(worldIdx)){
					lmecList = m_survivalRecordList[worldIdx];
				}
				break;
		}
		return lmecList;
	}

	/// <summary>
	/// worldIdx must resolve to a list, or the Add below dereferences null. A new island starts
	/// with m_times 1. An existing record changes only on a strictly higher score: with score 100
	/// and 2 stars, a 150 with 3 stars gives preScore 100, preStar 2, score 150 and m_times 2. An
	/// equal or lower score leaves the record untouched.
	/// </summary>
	public void AddOrUpdateRecord(int worldIdx, int islandIdx, int score, int star, int type){
		List<ScoreRecord> recordList = GetRecordList(worldIdx);
		int index = FindScoreRecordIdx(worldIdx, islandIdx);
		if(index<0){
			ScoreRecord record = new ScoreRecord();
			record.m_idx = islandIdx;
			record.m_score = score;
			record.m_type = type;
			record.m_star = star;
			record.m_times = 1;
			recordList.Add(record);
		}
		else{
			ScoreRecord beatingRecord = recordList[index];
			if(beatingRecord.m_score < score){
				beatingRecord.m_preStar = beatingRecord.m_star;
				beatingRecord.m_preScore = beatingRecord.m_score;
				beatingRecord.m_idx = islandIdx;
				beatingRecord.m_score = score;
				beatingRecord.m_star = star;
				beatingRecord.m_type = type;
				beatingRecord.m_times++;
			}
		}
	}

	/// <summary>
	/// Returns the position of the first record for the island, or -1 when the world has no list or
	/// no such record.
	/// </summary>
	public int FindScoreRecordIdx(int worldIdx, int islandIdx){
		List<ScoreRecord> recordList = GetRecordList(worldIdx);
		if(recordList == null){
			return -1;
		}
		for(int i=0; i<recordList.Count; i++){
			if(recordList[i].m_idx == islandIdx){
				return i;
			}
		}
		return -1;
	}

	public ScoreRecord FindScoreRecord(int worldIdx, int islandIdx){
		ScoreRecord record = null;
		List<ScoreRecord> recordList = GetRecordList(worldIdx);
		if(recordList == null || recordList.Count == 0){
			return record;
		}
		for(int i=0; i<recordList.Count; i++){
			if(recordList[i].m_idx == islandIdx){
				record = recordList[i];
				break;
			}
		}
		return record;
	}

	/// <summary>
	/// Records always start with m_times 1, so in practice this is true for any island with a
	/// stored record.
	/// </summary>
	public bool IsCompleteRecord(int worldIdx, int islandIdx){
		List<ScoreRecord> recordList = GetRecordList(worldIdx);
		if(recordList == null || recordList.Count == 0){
			return false;
		}
		for(int i=0; i<recordList.Count; i++){
			if(recordList[i].m_idx == islandIdx && recordList[i].m_times > 0){
				return true;
			}
		}
		return false;
	}
}

/// <summary>
/// Caches survival map groups keyed by world id. sortedMapId holds the same ids in ascending order.
/// </summary>
public class ExploreSurvivalMgr: Singleton<ExploreSurvivalMgr>
{
	public Dictionary<int, MapGroup> maps = new Dictionary<int, MapGroup>();
	private   List<int> 	sortedMapId = new List<int>();
	private   List<MapGroup> sortedMaps = new List<MapGroup>();

	//简单查询独立支线个数
	public int GetMapsCount(){
		return maps.Count;
	}
	//先简单查询独立支线
	public MapGroup GetFirstMap(){
		// Needs the cache already filled, either by one of the lazy getters or by
		// SendSurvivalQuery; otherwise indexing position 0 throws.
		return maps[sortedMapId[0]];
	}
	//获取支线关卡信息
	public List<int> GetTagsByWorldId(int id) {
		// Fills the cache lazily, only while it is empty. A repeated world id would make
		// Dictionary.Add throw, so each survival world must map to a distinct world value.
		if (maps.Count == 0) {   //从数据库中存入
			List<MapWorldData> survivalWorld = Singleton<ChapterMgr>.Instance.SurvivalWorldList;
			for (int it = 0; it<survivalWorld.Count; it++) {
				MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, survivalWorld[it].id.ToString());
				MapGroup map = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
				maps.Add(map.world, map);
				sortedMapId.Add(map.world);
			}
			//添加完后调用Sort
			sortedMapId.Sort();
		}
		// Scans the values by their world field, which matches the key, so this acts as a keyed
		// lookup. An unknown id gets a new empty list, not null.
		foreach(var it in maps){
			if(it.Value.world == id){
				return it.Value.tags;
			}
		}
		return new List<int>();
	}

	//获取支线关卡信息
	public MapGroup GetMapByWorldId(int id) {
		if(maps.Count == 0){   //从数据库中存入
			List<MapWorldData> survivalWorld = Singleton<ChapterMgr>.Instance.SurvivalWorldList;
			for(int it = 0; it<survivalWorld.Count; it++){
				MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, survivalWorld[it].id.ToString());
				MapGroup map = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
				maps.Add(map.world, map);
				sortedMapId.Add(map.world);
			}
			//添加完后调用Sort
			sortedMapId.Sort();
		}
		foreach(var it in maps){
			if(it.Value.world == id){
				return it.Value;
			}
		}
		// An unknown id returns a fresh default MapGroup rather than null.
		return new MapGroup();
	}

	public List<MapGroup> GetMaps() {
		if (maps.Count == 0) {   //从数据库中存入
			List<MapWorldData> survivalWorld = Singleton<ChapterMgr>.Instance.SurvivalWorldList;
			for (int it = 0; it<survivalWorld.Count; it++) {
				//单条查询
				MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, survivalWorld[it].id.ToString());
				MapGroup map = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
				maps.Add(map.world, map);
				sortedMapId.Add(map.world);
			}
			//添加完后调用Sort
			sortedMapId.Sort();
		}
		// Returned in dictionary enumeration order, not in the sorted id order.
		List<MapGroup> result = new List<MapGroup>();
		foreach(var it in maps){
			result.Add(it.Value);
		}
		return result;
	}

	/// <summary>
	/// True only when every tag of the world appears in tags. A world with no tags, or an unknown
	/// world, passes.
	/// </summary>
	public bool CheckTag(List<int> tags, int world, int island)
	{
		List<int> itemTags = GetTagsByWorldId(world);
		for (int it =0; it<itemTags.Count; it++)
		{
			if(!tags.Contains(itemTags[it])){
				return false;
			}
		}
		return true;
	}

	public void SendSurvivalQuery()
	{
		// Clears the cache first, so the reload below cannot hit duplicate keys.
		maps.Clear();
		sortedMapId.Clear();
		List<MapWorldData> survivalWorld = Singleton<ChapterMgr>.Instance.SurvivalWorldList;
		for(int it = 0; it<survivalWorld.Count; it++){
			MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, survivalWorld[it].id.ToString());
			MapGroup map = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
			maps.Add(map.world, map);
			sortedMapId.Add(map.world);
		}
		//添加完后调用Sort
		sortedMapId.Sort();
		// Uses the first survival world's type for the query, so the list must hold at least one
		// world.
		Singleton<NetworkingInterface>.Instance.SendSurvivalQuery(survivalWorld[0].type, SurvivalQueryCallBack);
	}

	/// <summary>
	/// Matches each returned group to cached maps by tid, not by world. Several cached groups with
	/// the same tid are all updated.
	/// </summary>
	void SurvivalQueryCallBack(string strResp)
	{
		JObject respData = JsonConvert.DeserializeObject(strResp) as JObject;
		JArray list = respData["mapGroups"] as JArray;
		if(list != null)
		{
			for(int i = 0; i < list.Count; ++i)
			{
				int tid = int.Parse(list[i]["groupID"].ToString());
				foreach (var it in maps) {
					if(it.Value.tid  == tid)
					{
						JArray array = list[i]["maps"] as JArray;
						// A missing maps array stops handling this group before the remaining time
						// and tags are touched; the later break likewise leaves tags as they were.
						if(array == null) {
							break;
						}
						// Replaces the cached list in place, so callers holding this list see the
						// new ids.
						it.Value.maps.Clear();
						for(int j = 0; j < array.Count; j++)
						{
							it.Value.maps.Add(int.Parse(array[j].ToString()));
						}
						it.Value.refreshRemainTime = int.Parse(list[i]["remainTime"].ToString());

						JArray tagsArr = list[i]["tags"] as JArray;
						if(tagsArr == null) {
							break;
						}
						it.Value.tags.Clear();
						for(int j = 0; j < tagsArr.Count; j++)
						{
							it.Value.tags.Add(int.Parse(tagsArr[j].ToString()));
						}
					}

				}
			}
		}
	}
}

public class MapGroup
{
	public int difficultyLevel;
	public int energy;
	public string name;
	public string previewPic;
	/// <summary>
	/// For example, 3600 means the group refreshes one hour from now.
	/// </summary>
	public int refreshRemainTime;//2周一刷新，服务器返回的是剩余时间
	public int tid;
	public int unlockLevel;
	public int unlockStarNum;
	public int world;
	public int worldIndex;
	public List<int> maps = new List<int>();
	public List<int> scores = new List<int>();
	public List<KeyValuePair<int, int>> starRewards = new List<KeyValuePair<int, int>>();
	public List<int> tags = new List<int>();
	public List<KeyValuePair<int, int>> rewardXP = new List<KeyValuePair<int, int>>();
	public List<KeyValuePair<int, int>> chestRewards = new List<KeyValuePair<int, int>>();

	public MapGroup()
	{}
}
