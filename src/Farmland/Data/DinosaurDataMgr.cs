/*
 * Keeps the player's dinosaurs in memory and loads their static settings from the game database,
 * caching each kind of lookup on first use. After login, or after a reply to the idle-dinosaur
 * report, the server's JSON is parsed into DinosaurData objects through ParseDinoData, which fills
 * runtime fields from cached settings and registers each dinosaur through UpdateDino. Gameplay
 * code then queries, filters, levels up, moves guards and spends stamina on the entries in
 * m_dicDinos. _Clear empties the dinosaur table and all caches at each login, so settings are
 * fetched again on next use.
 */
using UnityEngine;
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
using System;
using Farmland;

//恐龙配置数据接口
public class DinosaurDataMgr : Singleton<DinosaurDataMgr>
{
    //游戏中的恐龙实例
    private Dictionary<int, DinosaurData> m_dicDinos = new Dictionary<int, DinosaurData>();

    //当前睡觉的恐龙
    private DinosaurData m_curDreamingDino;

    public DinosaurData currentDreamingDino
    {
        get
        {
            return m_curDreamingDino;
        }
        set
        {
            m_curDreamingDino = value;
        }
    }

    public const int StartAnimalID = 1;

    //缓存的恐龙base配置，里面没有频繁修改的字段
    private Dictionary<int, DinosaurBaseConfigData> m_dicBaseCfgDatas = new Dictionary<int, DinosaurBaseConfigData>();

    //缓存的升级配置
    private Dictionary<int, Dictionary<int, DinosaurUpgradeData>> m_dicUpgradeDatas = new Dictionary<int, Dictionary<int, DinosaurUpgradeData>>();

    //缓存的DinoAvatar
    private Dictionary<int, DinoAvatar> m_dicDinoAvatarCache = new Dictionary<int, DinoAvatar>();

    //缓存的恐龙组件预制件路径
    private Dictionary<int, List<DinoGuardBuildingConfigData>> m_dicDinoGuardPrefabCache = new Dictionary<int, List<DinoGuardBuildingConfigData>>();

    public DinosaurDataMgr() { }

    //获取恐龙基础配置，恐龙类型相关的配置数据
    public DinosaurBaseConfigData GetDinoBaseCfgData(int type)
    {
        DinosaurBaseConfigData configData = null;
        if (m_dicBaseCfgDatas.TryGetValue(type, out configData))
        {
            return configData;
        }
        configData = DataMgr.Instance.GenericSelect<DinosaurBaseConfigData>(DBQueryAction.select_dinobase, type.ToString());
        if (configData != null)
        {
            m_dicBaseCfgDatas.Add(type, configData);
        }
        return configData;
    }

    //获取恐龙升级数据配置
    public DinosaurUpgradeData GetDinoUpgradeData(int dinoType, int level)
    {
        DinosaurUpgradeData retData = null;
        Dictionary<int, DinosaurUpgradeData> levelRef = null;
        if (m_dicUpgradeDatas.TryGetValue(dinoType, out levelRef))
        {
            if (levelRef.TryGetValue(level, out retData))
            {
                return retData;
            }
            else
            {
                retData = DataMgr.Instance.GenericSelect<DinosaurUpgradeData>(DBQueryAction.select_dinolevel, dinoType.ToString(), level.ToString());
                if (retData != null)
                {
                    levelRef.Add(level, retData);
                }
            }
        }
        else
        {
            retData = DataMgr.Instance.GenericSelect<DinosaurUpgradeData>(DBQueryAction.select_dinolevel, dinoType.ToString(), level.ToString());
            if (retData != null)
            {
                levelRef = new Dictionary<int, DinosaurUpgradeData>();
                levelRef.Add(level, retData);
                m_dicUpgradeDatas.Add(dinoType, levelRef);
            }
        }

        return retData;
    }

    //获取恐龙模组配置
    public DinoAvatar GetDinoAvatar(int avatar_id)
    {
        if (m_dicDinoAvatarCache.ContainsKey(avatar_id))
        {
            return m_dicDinoAvatarCache[avatar_id];
        }

        DinosaurAvatarData raw = DataMgr.Instance.GenericSelect<DinosaurAvatarData>(DBQueryAction.select_dinosaur_avatar, avatar_id.ToString());
        if (raw != null)
        {
            DinoAvatar newAvatar = new DinoAvatar();
            newAvatar.ReadFromRawData(raw);
            m_dicDinoAvatarCache.Add(avatar_id, newAvatar);
            return newAvatar;
        }
        return null;
    }

    /// <summary>
    /// The avatar is the shared cached instance from GetDinoAvatar, so setting prefab_guardBuilding
    /// here also changes what later callers of GetDinoAvatar with the same id receive. The prefab
    /// is string.Empty when no row matches this dinosaur and building.
    /// </summary>
    public DinoAvatar GetDinoGuardBuildingAvatar(DinosaurData dinoData, int buildingID)
    {
        DinoAvatar result = GetDinoAvatar(dinoData.m_upgradeData.avatar);
        result.prefab_guardBuilding = GetGuardBuildingDinoPrefab(dinoData.m_cfgData.id, buildingID);
        return result;
    }

    private string GetGuardBuildingDinoPrefab(int dinoID, int buildingID)
    {
        // An empty cache triggers a full load; if the query returns no rows the cache stays empty
        // and the load repeats on the next call.
        if (m_dicDinoGuardPrefabCache.Count < 1)
        {
            List<DinoGuardBuildingConfigData> rawDatas = DataMgr.Instance.GenericSelectAll<DinoGuardBuildingConfigData>(DBQueryAction.select_dino_guard_prefab_all);
            if (rawDatas != null && rawDatas.Count > 0)
            {
                // Groups rows by dinoID, creating the list for a dinosaur the first time one of
                // its rows appears.
                for (int i = 0; i < rawDatas.Count; i++)
                {
                    List<DinoGuardBuildingConfigData> dinoGuardCom = null;
                    if (!m_dicDinoGuardPrefabCache.TryGetValue(rawDatas[i].dinoID, out dinoGuardCom))
                    {
                        dinoGuardCom = new List<DinoGuardBuildingConfigData>();
                        m_dicDinoGuardPrefabCache.Add(rawDatas[i].dinoID, dinoGuardCom);
                    }
                    dinoGuardCom.Add(rawDatas[i]);
                }
            }
        }
        List<DinoGuardBuildingConfigData> ret = null;
        m_dicDinoGuardPrefabCache.TryGetValue(dinoID, out ret);
        if (ret != null)
        {
            // Scans that dinosaur's rows in order and returns the prefab of the first row whose
            // guardBuildingID list contains the building; later matching rows are never reached.
            for (int i = 0; i < ret.Count; i++)
            {
                for (int cmp = 0; cmp < ret[i].guardBuildingID.Count; cmp++)
                {
                    if (ret[i].guardBuildingID[cmp] == buildingID)
                    {
                        return ret[i].guardBuildingDinoPrefab;
                    }
                }

            }
        }
        return string.Empty;
    }

    //获取恐龙的Dream的配置数据
    public DinoDreamConfigData GetDinoDreamConfigData(int id)
    {
        // Not cached, unlike the other settings lookups: every call queries select_dino_dream
        // again.
        DinoDreamConfigData cfg = DataMgr.Instance.GenericSelect<DinoDreamConfigData>(DBQueryAction.select_dino_dream, id.ToString());
        return cfg;
    }


    /// <summary>
    /// Clears the live dinosaur table together with every settings cache.
    /// </summary>
    private void _Clear()
    {
        m_dicDinos.Clear();
        m_dicBaseCfgDatas.Clear();
        m_dicUpgradeDatas.Clear();
        m_dicDinoAvatarCache.Clear();
        m_dicDinoGuardPrefabCache.Clear();
    }

    public void OnLoginSuc(JObject data)
    {
        // The order matters: the table is cleared first so dinosaurs from a previous session do
        // not survive, and activity data is initialised before ParseDinoDatas, because each parsed
        // dinosaur is also passed to ParseActivityData.
        _Clear();
        ActivityDataMgr.Instance.InitData();
        ParseDinoDatas(data);
    }

    private void ParseDinoDatas(JObject data)
    {
        // Expects the dinosaur list under dinosaursInfo.dinosaurs; if that token is not a JSON
        // array nothing is parsed.
        JToken dinoInfo = data["dinosaursInfo"];
        JArray dinos = dinoInfo["dinosaurs"] as JArray;
        if (dinos == null)
            return;

        // Each entry is parsed into the table first, then read again for its activity fields.
        foreach (JToken dino in dinos)
        {
            ParseDinoData(dino);

            ActivityDataMgr.Instance.ParseActivityData(dino);
        }
    }

    public DinosaurData ParseDinoData(JToken dino)
    {
        // Field template for DeserializeAnonymousType: the property names must match the server
        // JSON keys, and the initial values fix each field's type (int or bool).
        var template = new
        {
            tid = 0,
            level = 0,
            exp = 0,
            stamina = 0,
            bid = 0,
            moodId = 0,
            id = 0,
            canSell = false,
            incomeAt = 0,
            guardBId = 0,
            dream = 0,
            lastRecoveredAt = 0,
            convoyRemainTime = 0,
            island = 0,
            hasRetired = true,
            groupLastTickAt = 0,
        };
        // The token is turned back into text and deserialised into the anonymous type; a null
        // result means no dinosaur is built and null is returned.
        var anonymous = JsonConvert.DeserializeAnonymousType(dino.ToString(), template);
        if (anonymous != null)
        {
            DinosaurData data = new DinosaurData();
            // Settings come from the caches by type id (tid) and by type plus level.
            data.m_cfgData = Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(anonymous.tid);
            data.m_upgradeData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(anonymous.tid, anonymous.level);
            data.m_rtData = new DinosaurRuntimeData();
            data.m_rtData.m_curExp = anonymous.exp;
            data.m_rtData.m_curHouse = anonymous.bid;
            data.m_rtData.m_dinoType = anonymous.tid;
            data.m_rtData.m_id = anonymous.id;
            data.m_rtData.m_level = anonymous.level;
            data.m_rtData.m_mood = (DinoMood)anonymous.moodId;
            data.m_rtData.m_stamina = anonymous.stamina;
            data.m_rtData.m_canSell = anonymous.canSell;
            data.m_rtData.m_dreamID = anonymous.dream;
            // Keeps only the part of the last recovery time inside one recovery period, using the
            // global staminaRecoverTime. For example, lastRecoveredAt 1000 with a period of 300
            // gives 1000 % 300 = 100, so UpdateStamina starts counting from 100.
            data.m_rtData.m_staminaTime = anonymous.lastRecoveredAt%Singleton<ConfigDataMgr>.Instance.staminaRecoverTime;
            if (anonymous.convoyRemainTime > 0)
            {
                // The server sends remaining seconds; they are stored as an absolute point on
                // Unity's realtimeSinceStartup clock, and 0 marks no convoy.
                data.m_rtData.m_convoyTime = Time.realtimeSinceStartup + anonymous.convoyRemainTime;
            }
            else
            {
                data.m_rtData.m_convoyTime = 0;
            }
            // Retired dinosaurs get island 101; an active dinosaur with island 0 is placed on the
            // current island; otherwise the server's island is used.
            if (anonymous.hasRetired)
            {
                data.m_rtData.m_islandId = 101;
            }
            else if (!anonymous.hasRetired && anonymous.island == 0)
            {
                data.m_rtData.m_islandId = Singleton<IslandDataMgr>.Instance.CurrentIsland.id;
            }
            else
            {
                data.m_rtData.m_islandId = anonymous.island;
            }
            data.m_rtData.m_guardBuildingID = anonymous.guardBId;
            data.m_rtData.m_groupLastTick = Utility.TimestampToDateTime(anonymous.groupLastTickAt);
            BuildingData bData = Singleton<BuildingDataMgr>.Instance.GetBuildingData(anonymous.bid);
            // A production task is restored only when the dinosaur's house has function 3 and
            // incomeAt is positive, with its start time taken from incomeAt.
            if (bData != null && bData.m_cfgData.function == 3 && anonymous.incomeAt > 0)
            {
                ProduceTaskData task = new ProduceTaskData();
                task.m_buildingID = anonymous.bid;
                task.m_startTime = Utility.TimestampToDateTime(anonymous.incomeAt);
                task.m_produceStatus = ProduceStatus.Producing;
                BuildingProduceTaskMgr.Instance.AddBuildingProduceTasks(task);
            }

            // Builds one talent slot for each entry in the settings' talent list, paired by index
            // with talentUnlockLevel; a slot is unlocked when the current level is at least its
            // unlock level. With no talents, m_talentSlot stays null.
            for (int i = 0; i < data.m_cfgData.talent.Count; i++)
            {
                TalentSlotData talentData = new TalentSlotData();
                talentData.m_tag = (DinoTag)data.m_cfgData.talent[i];
                talentData.m_unlockLevel = data.m_cfgData.talentUnlockLevel[i];
                talentData.m_bUnlock = data.m_rtData.m_level >= talentData.m_unlockLevel;
                talentData.m_index = i;
                if (data.m_rtData.m_talentSlot == null)
                {
                    data.m_rtData.m_talentSlot = new List<TalentSlotData>();
                }
                data.m_rtData.m_talentSlot.Add(talentData);
            }

            // Server slots are matched to talent slots by index, so slots[i] fills
            // m_talentSlot[i]; this needs no more server slots than talents. Each listed stone is
            // linked back to this dinosaur, and lastTickAt must parse as an int timestamp.
            JArray slots = dino["slots"] as JArray;
            if (slots != null)
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    TalentSlotData talentData = data.m_rtData.m_talentSlot[i];
                    talentData.m_stoneId = slots[i]["stoneId"].ToString();
                    TalentStoneData stoneData = Singleton<TalentDataMgr>.Instance.GetTalentStoneData(talentData.m_stoneId);
                    if (stoneData != null)
                    {
                        stoneData.m_rtData.m_dinoId = data.m_rtData.m_id;
                    }
                    int lastTime = int.Parse(slots[i]["lastTickAt"].ToString());
                    talentData.m_lastTick =Utility.TimestampToDateTime(lastTime);
                }
            }

            // Derived values are computed after level, settings and slots are filled in, since
            // they depend on those fields.
            data.CalcDinoBasic();
            data.CalcDinoTalent();

            // A guard building id that resolves to a building marks the dinosaur as guarding. A
            // running convoy is checked next, so Sending replaces Guarding when both apply.
            BuildingData guardBed = BuildingDataMgr.Instance.GetBuildingData(data.m_rtData.m_guardBuildingID);
            if (guardBed != null)
            {
                data.SetAnimalStatus(AnimalStatus.Guarding);
            }
            if (anonymous.convoyRemainTime>0)
            {
                data.SetAnimalStatus(AnimalStatus.Sending);
            }
            
            // Registering through UpdateDino keeps the dreaming flag and, when needed, the island
            // of an existing entry with the same id.
            UpdateDino(data);
            return data;
        }
        return null;
    }

    /// <summary>
    /// Reused by UpdateBoringDinos and emptied at the start of each call.
    /// </summary>
    StringBuilder m_strBld = new StringBuilder();
    //休闲的龙
    public void UpdateBoringDinos()
    {
        // Collects, as a comma-separated list, the ids of dinosaurs that have a mood setting, are
        // free, are below max level, live in a building with function 3, and whose mood does not
        // interrupt activity. index counts every dinosaur visited, skipped ones included, and is
        // compared to the table size to decide on the separator.
        m_strBld.Remove(0, m_strBld.Length);
        int index = 0;
        foreach (KeyValuePair<int, DinosaurData> kv in m_dicDinos)
        {
            index++;
            DinoMoodConfigData moodData = DinoMoodMgr.Instance.GetDinoMoodConfigData(kv.Value.m_rtData.m_mood);
            if (moodData == null)
            {
                continue;
            }
            if (!kv.Value.IsFree)
            {
                continue;
            }
            if (kv.Value.m_rtData.m_level == kv.Value.m_cfgData.maxLevel)
            {
                continue;
            }
            BuildingData bldData = BuildingDataMgr.Instance.GetBuildingData(kv.Value.m_rtData.m_curHouse);
            if (bldData == null)
            {
                continue;
            }
            if (bldData.m_cfgData.function != 3)
            {
                continue;
            }
            if (!moodData.interruptActivity)
            {
                m_strBld.Append(kv.Key);
                if (index < m_dicDinos.Count)
                {
                    m_strBld.Append(",");
                }
            }
        }

        if (m_strBld.Length > 0)
        {
            // Nothing is sent when no dinosaur qualifies; the reply is handled by
            // OnBoringCallback.
            NetworkingInterface.Instance.SendDinoBoring(m_strBld.ToString(), OnBoringCallback);
        }
    }

    public void UpdateStamina()
    {
        // Each call advances every eligible dinosaur's recovery timer by one unit. Dinosaurs at
        // full stamina, or exploring, sending or in an order, are skipped. With staminaRecoverTime
        // 300 and a timer of 299, the timer reaches 300, drops back to 0, and stamina rises by
        // one.
        foreach (KeyValuePair<int, DinosaurData> kv in m_dicDinos)
        {
            if (kv.Value.m_rtData.m_stamina == kv.Value.maxStamina)
            {
                continue;
            }
            if (kv.Value.m_rtData.m_animalStatus != AnimalStatus.Explore &&
                kv.Value.m_rtData.m_animalStatus != AnimalStatus.Sending &&
                kv.Value.m_rtData.m_animalStatus != AnimalStatus.InOrder &&
                kv.Value.m_rtData.m_stamina < kv.Value.maxStamina)
            {
                kv.Value.m_rtData.m_staminaTime += 1;
                if (kv.Value.m_rtData.m_staminaTime >= kv.Value.staminaRecoverTime)
                {
                    kv.Value.m_rtData.m_staminaTime -= kv.Value.staminaRecoverTime;
                    kv.Value.m_rtData.m_stamina++;
                }
            }
        }
    }

    public void OnBoringCallback(string strResp)
    {
        // The reply has the same shape as the login data, so it goes through ParseDinoDatas, and
        // each dinosaur in it replaces its table entry through UpdateDino.
        JObject jd = JsonConvert.DeserializeObject(strResp) as JObject;
        ParseDinoDatas(jd);
    }

    //移除动物
    public void RemoveDino(int id)
    {
        // An unknown id does nothing. Otherwise each slot that holds a stone has that stone
        // consumed, the sell quest event is sent, the entry is removed, and the sale is reported
        // to the server.
        DinosaurData dino = null;
        if (m_dicDinos.TryGetValue(id, out dino))
        {
            if (dino.m_rtData.m_talentSlot != null && dino.m_rtData.m_talentSlot.Count > 0)
            {
                for (int i = 0; i < dino.m_rtData.m_talentSlot.Count; i++)
                {
                    if (dino.m_rtData.m_talentSlot[i].stoneData != null)
                    {
                        Singleton<TalentDataMgr>.Instance.ConsumeTalentStone(dino.m_rtData.m_talentSlot[i].m_stoneId);
                    }
                }
            }
            MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Sell_dino, id.ToString());
            m_dicDinos.Remove(id);
            NetworkingInterface.Instance.SendDinoSell(id);
        }
    }

    public DinosaurData GetDinoByID(int id)
    {
        // Returns null for an unknown id.
        DinosaurData dino = null;
        m_dicDinos.TryGetValue(id, out dino);
        return dino;
    }

    /// <summary>
    /// Returns null rather than an empty list when no dinosaur has the type, so callers must check
    /// for null.
    /// </summary>
    public List<DinosaurData> GetDinosByType(int type)
    {
        List<DinosaurData> dinos = null;
        foreach (var v in m_dicDinos)
        {
            if (v.Value.m_rtData.m_dinoType == type)
            {
                if (dinos == null)
                {
                    dinos = new List<DinosaurData>();
                }
                dinos.Add(v.Value);
            }
        }
        return dinos;
    }

    public DinosaurData GetGuardingDinoDataByBuildingID(int buildingID)
    {
        // Returns the first dinosaur whose guard building id matches. CancelDinoGuardBuilding sets
        // that id to 0, so asking for 0 can return a dinosaur that is not guarding.
        foreach (DinosaurData item in m_dicDinos.Values)
        {
            if (item.m_rtData.m_guardBuildingID == buildingID)
            {
                return item;
            }
        }
        return null;
    }


    //根据床ID获取动物数据
    public DinosaurData GetDinoByBuildingID(int id)
    {
        // Returns the first dinosaur whose current house matches the id, in dictionary order.
        foreach (KeyValuePair<int, DinosaurData> kv in m_dicDinos)
        {
            if (kv.Value.m_rtData.m_curHouse == id)
            {
                return kv.Value;
            }
        }
        return null;
    }

    public void UpdateDino(DinosaurData dino)
    {
        // On replace, an island of -1 in the new object is taken from the old entry, and the old
        // dreaming flag is always copied over, since the incoming object is newly built. The old
        // object is dropped from the table, so other holders of it no longer see updates.
        if (m_dicDinos.ContainsKey(dino.m_rtData.m_id))
        {
            if (dino.m_rtData.m_islandId == -1)
            {
                dino.m_rtData.m_islandId = m_dicDinos[dino.m_rtData.m_id].m_rtData.m_islandId;
            }
            dino.m_isDreaming = m_dicDinos[dino.m_rtData.m_id].m_isDreaming;
            m_dicDinos[dino.m_rtData.m_id] = dino;
        }
        else
        {
            m_dicDinos.Add(dino.m_rtData.m_id, dino);
        }
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_dino);
    }



    //添加恐龙经验
    public bool AddDinoExp(DinosaurData dino, int exp)
    {
        // Quest and main UI messages are sent only when _AddExp reports a level-up; experience
        // gained without a level-up is stored but nothing is broadcast.
        bool res = _AddExp(dino, exp);
        if (res)
        {
            MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_dino);
            MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Dino_levelUp);
            MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        }
        return res;
    }

    bool _AddExp(DinosaurData dino, int exp)
    {
        // Zero or negative experience changes nothing and returns false.
        if (exp <= 0)
        {
            return false;
        }
        int curLev = dino.m_rtData.m_level;
        int lev = curLev;
        int xp = dino.m_rtData.m_curExp;

        DinosaurUpgradeData curLevCfg = GetDinoUpgradeData(dino.m_cfgData.id, lev);

        //如果还能升级
        while (curLevCfg != null && lev < dino.m_cfgData.maxLevel)
        {
            if (xp + exp >= curLevCfg.xpToUpgrade)
            {
                lev++;
                exp = xp + exp - curLevCfg.xpToUpgrade;
                xp = 0;
                curLevCfg = GetDinoUpgradeData(dino.m_cfgData.id, lev);
            }
            else
            {
                xp += exp;
                break;
            }
        }
        dino.m_rtData.m_curExp = xp;
        // A dinosaur at max level keeps 0 experience.
        if (lev >= dino.m_cfgData.maxLevel)
        {
            dino.m_rtData.m_curExp = 0;
        }
        dino.m_rtData.m_level = lev;

        // On a level-up the upgrade settings are reloaded for the new level, stamina is refilled
        // to maxStamina, and each talent slot's unlock state is recomputed. Only then is true
        // returned.
        if (lev > curLev)
        {
            //新手活动打点数据
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.activity_upgrade,
                    AnalyticsMgr.GetParam("id", dino.m_rtData.m_dinoType, "level", dino.m_rtData.m_level));

            dino.m_upgradeData = GetDinoUpgradeData(dino.m_rtData.m_dinoType, dino.m_rtData.m_level);
            dino.m_rtData.m_stamina = dino.maxStamina;
            if (dino.m_rtData.m_talentSlot != null)
            {
                for (int i = 0; i < dino.m_rtData.m_talentSlot.Count; i++)
                {
                    dino.m_rtData.m_talentSlot[i].m_bUnlock = dino.m_rtData.m_level >= dino.m_rtData.m_talentSlot[i].m_unlockLevel;
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Appends to destList without clearing it, and only considers dinosaurs housed in a building
    /// with function 3. A null filter list adds all of them; every filter must pass. Growth stage
    /// uses at-least, so filter value 1 accepts stages 1 and above; the other options require an
    /// exact match, and CanBreed compares against 1 or 0.
    /// </summary>
    public void GetDinosByFilter(List<DinosaurData> destList, params AnimalFilterData[] filterList)
    {
        foreach (KeyValuePair<int, DinosaurData> kv in m_dicDinos)
        {
            BuildingData bldData = BuildingDataMgr.Instance.GetBuildingData(kv.Value.m_rtData.m_curHouse);
            if (bldData == null || bldData.m_cfgData.function != 3)
            {
                continue;
            }
            if (filterList == null)
            {
                destList.Add(kv.Value);
                continue;
            }
            bool bInFilter = true;
            for (int i = 0; i < filterList.Length; i++)
            {
                int value = 0;
                AnimalFilterData itr = filterList[i];
                switch (itr.m_filterOpt)
                {
                    case AnimalFilterOption.Gender:
                        value = kv.Value.m_cfgData.gender;
                        if (value != itr.m_filterVal)
                        {
                            bInFilter = false;
                        }
                        break;
                    case AnimalFilterOption.Rarity:
                        value = kv.Value.m_cfgData.rarity;
                        if (value != itr.m_filterVal)
                        {
                            bInFilter = false;
                        }
                        break;
                    case AnimalFilterOption.GrowthStage:
                        value = (int)kv.Value.m_growthStage;
                        if (value < itr.m_filterVal)
                        {
                            bInFilter = false;
                        }
                        break;
                    case AnimalFilterOption.AnimalStatus:
                        value = (int)kv.Value.m_rtData.m_animalStatus;
                        if (value != itr.m_filterVal)
                        {
                            bInFilter = false;
                        }
                        break;
                    case AnimalFilterOption.CanBreed:
                        value = kv.Value.BreedVisibal && kv.Value.IsActive ? 1 : 0;
                        if (value != itr.m_filterVal)
                        {
                            bInFilter = false;
                        }
                        break;
                }
                // Stops checking filters for this dinosaur at the first one it fails.
                if (!bInFilter)
                {
                    break;
                }
            }
            if (bInFilter)
            {
                destList.Add(kv.Value);
            }
        }
    }

    public Dictionary<int, DinosaurData> GetAllDinos()
    {
        // Returns the live table itself, so changes made by callers act on the manager's data.
        return m_dicDinos;
    }

    public int GetDinoCount()
    {
        return m_dicDinos.Count;
    }

    public int GetDinoCountByGrowStage(GrowthStage stage)
    {
        int count = 0;
        foreach (KeyValuePair<int, DinosaurData> kv in m_dicDinos)
        {
            if (kv.Value.m_growthStage == stage)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Matches by GetIslandId() rather than reading m_islandId directly; returns an empty list when
    /// none match.
    /// </summary>
    public List<DinosaurData> GetAnimalsByIsland(int islandID)
    {
        List<DinosaurData> animalList = new List<DinosaurData>();
        foreach (var item in m_dicDinos)
        {
            if (item.Value.GetIslandId() == islandID)
            {
                animalList.Add(item.Value);
            }
        }
        return animalList;
    }

    // 动物守卫房子
    public void DinoGuardBuilding(DinosaurData dinoData, BuildingData bldData)
    {
        // Records the building as guarded, restarts the talent stone timers for slots that hold a
        // stone, restarts the group timer when a group effect exists, then asks the placed
        // building to refresh its guard if it is a GuardBuilding.
        dinoData.m_rtData.m_guardBuildingID = bldData.m_rtData.m_id;
        dinoData.SetAnimalStatus(AnimalStatus.Guarding);
        //开始计算碎片时间
        if (dinoData.m_rtData.m_talentSlot != null)
        {
            for (int i = 0; i < dinoData.m_rtData.m_talentSlot.Count; i++)
            {
                TalentSlotData talent = dinoData.m_rtData.m_talentSlot[i];
                if (talent != null && talent.stoneData != null)
                {
                    talent.m_lastTick = DateTime.Now;
                }
            }
            // This is inside the talent slot null check, so a dinosaur without talent slots never
            // has its group timer reset here.
            if (dinoData.m_rtData.talentGroupEffectData != null)
            {
                dinoData.m_rtData.m_groupLastTick = DateTime.Now;
            }
        }
        Build buildingObj = BuildingMgr.Instance.GetBuildingByID(bldData.m_rtData.m_id);
        if (buildingObj != null)
        {
            GuardBuilding guardBuilding = buildingObj as GuardBuilding;
            if (guardBuilding != null)
            {
                guardBuilding.UpdateGuardDino();
            }
        }
    }

    // 取消动物守卫该栋房子
    public void CancelDinoGuardBuilding(DinosaurData dinoData, BuildingData bldData)
    {
        // Clearing the guard id to 0 and setting the status to Free undoes DinoGuardBuilding; the
        // talent timers are left as they are, and only the building's guard display is refreshed.
        dinoData.m_rtData.m_guardBuildingID = 0;
        dinoData.SetAnimalStatus(AnimalStatus.Free);

        Build buildingObj = BuildingMgr.Instance.GetBuildingByID(bldData.m_rtData.m_id);
        if (buildingObj != null)
        {
            GuardBuilding guardBuilding = buildingObj as GuardBuilding;
            if (guardBuilding != null)
            {
                guardBuilding.UpdateGuardDino();
            }
        }
    }

    //重置碎片时间戳
    public void ResetTalentStoneTime(DinosaurData dino)
    {
        // Expects m_talentSlot to be non-null. Restarts the tick time of every slot that holds a
        // stone, plus the group timer when a group effect exists.
        for (int i = 0; i < dino.m_rtData.m_talentSlot.Count; i++)
        {
            TalentSlotData talret = dino.m_rtData.m_talentSlot[i];
            if (talret == null)
            {
                continue;
            }
            if (talret.stoneData == null)
            {
                continue;
            }
            talret.m_lastTick = DateTime.Now;
        }
        if (dino.m_rtData.talentGroupEffectData != null)
        {
            dino.m_rtData.m_groupLastTick = DateTime.Now;
        }
    }

    public void ConsumeStamina(int rt_id,int costSta)
    {
        // An unknown id is ignored; otherwise the cost is subtracted as given.
        DinosaurData dino = GetDinoByID(rt_id);
        if (dino != null){
            dino.m_rtData.m_stamina -= costSta;
        }

    }
}
