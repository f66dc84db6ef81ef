/*
 * Runs one exploration of a dinosaur through the maps of a map group, keeping the run's score,
 * coins, bubbles, gatherings, defeats and revives, and paying out rewards and star awards when the
 * run finishes or the dinosaur runs out of stamina. StartExplore or StartExplore_Local calls
 * InitExploreRecord, OnStartExploreEvent and LoadLevel in that order. Each loaded scene then calls
 * back into InitAfterLevelLoaded. OnPortalActive moves ExploreProgress on to the next map, or to
 * FinishExplore after the last one. Static events and message-bus handlers carry UI updates,
 * camera yaw areas and an additive QTE scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Farmland.Data;
using DinosaurControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ExploreMgr : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so Instance is null until an ExploreMgr has woken, and a later ExploreMgr
	/// replaces an earlier one.
	/// </summary>
	static private ExploreMgr m_instance = null;
	public Sprite m_startExploreLogo;
	public Sprite m_exitExploreLogo;
	
	/// <summary>
	/// Stars already saved for CurrentWorld and CurrentIsland before this run; StartExplore fills
	/// it in, and it stays 0 when no record exists.
	/// </summary>
	private	int 		m_preStarNum;
	private bool m_blockInput;
    /// <summary>
    /// CurrentWorld and CurrentIsland together key the saved score record read at the start of a
    /// run and written at its end.
    /// </summary>
    private int m_currentWorld;

	private int m_score;
	private int m_hurtedCnt;
	private int m_star;
	private Chart m_chart;
    private bool m_quit;

    private int m_currentIsland;
    private int m_totalCoin;
    private int m_curIslandCoin;
    private int m_totalBubble;
    private int m_curIslandBubble;

    private int m_treasureBoxCount;

    /// <summary>
    /// InitAfterLevelLoaded clears it; _ExploreFailCo skips draining stamina while it is set.
    /// </summary>
    private bool m_isPreparingTeleport = false;
    /// <summary>
    /// Species id to the number defeated this run, filled by DefeatAnimal and cleared by
    /// InitExploreRecord.
    /// </summary>
    Dictionary<int, int> m_defeatRecordDict;
    /// <summary>
    /// Item id to the count gathered this run; FinishExplore and the survival branch pay it out,
    /// and GetRewards reports it to the server.
    /// </summary>
    Dictionary<int, int> m_commonGatheringDict;
    /// <summary>
    /// Egg item id to count. It is only reported to the server through GetRewards and is never
    /// added to the player locally here.
    /// </summary>
    Dictionary<int, int> m_dinosaurEggGatheringDict;
    /// <summary>
    /// Camera yaw areas the explorer is inside, in the order they were entered; the first entry
    /// sets the camera.
    /// </summary>
    List<CameraYawArea> m_cameraYawList;

    private int m_item;

    /// <summary>
    /// Taken from unscaled time, so ExploreTime keeps counting while PauseExplore holds timeScale
    /// at 0.
    /// </summary>
    private float m_exploreStartTime;

    /// <summary>
    /// Revives bought during this run, compared against CurDifLevel.reviveTimesMax in
    /// _ExploreFailCo.
    /// </summary>
    private int m_buyBackCount = 0;
    private float m_exploreCamYaw = 0;
    private float m_exploreCamFixedYaw = 0;

    public static 	event Action    OnPauseExplore = null;
    public static 	event Action 	OnResumeExplore = null;
    public static 	event Action 	OnTimeTick = null;
    public static 	event Action	OnStartExplore = null;
    public static 	event Action 	OnExitExplore = null;

    public static 	event Action 	OnScoreChange = null;
    public static 	event Action    OnBubbleChange = null;
    public static 	event Action 	OnCoinChange = null;
    public static 	event Action    OnGatheringChange = null;
    public static event Action<int, int>	OnShowFloatingBoard = null;
    public static event Action<int>	OnDreamLandTutorialTriggered = null;
    
    /// <summary>
    /// The map group being played; its maps list gives the level order, indexed by ExploreProgress.
    /// </summary>
    MapGroup m_curLevelGroup;
    MapData m_curLevel;
    MapLevelData m_curDifLevel;
    /// <summary>
    /// Index into CurLevelGroup.maps of the current level, starting at 0. OnPortalActive raises it
    /// before the next level loads.
    /// </summary>
    private int m_exploreProgress;

    private void Awake()
	{
		m_instance = this;
        // The ExplorerCtrl component on this object starts disabled.
        GetComponent<ExplorerCtrl>().enabled = false;
        // The dictionaries are created once here so that InitExploreRecord can Clear them for
        // every run.
        m_defeatRecordDict = new Dictionary<int, int>();
        m_commonGatheringDict = new Dictionary<int, int>();
        m_dinosaurEggGatheringDict = new Dictionary<int, int>();
        m_cameraYawList = new List<CameraYawArea>();
    }


    public static ExploreMgr Instance
    {
        get
        {
            return m_instance;
        }
    }

    public int PreStarNum
    {
        get
        {
            return m_preStarNum;
        }

        set
        {
            m_preStarNum = value;
        }
    }

	public bool BlockInput 
		{
		get {
			return m_blockInput;
			}
		}

    public int CurrentWorld
    {
        get
        {
            return m_currentWorld;
        }
        set
        {
            m_currentWorld = value;
        }
    }

    public int Score
    {
        get
        {
            return m_score;
        }
    }

    public int HurtedCnt
    {
        get { return m_hurtedCnt; }
    }

    public int Star
    {
        get
        {
            return m_star;
        }
    }

    public Chart CurChart
    {
        get { return m_chart; }
        set { m_chart = value; }
    }

    public bool Quit
    {
        get { return m_quit; }
        set { m_quit = value; }
    }

    public int CurrentIsland
    {
        get { return m_currentIsland; }
        set { 
            m_currentIsland = value;
            // Broadcasts on every assignment, even when the value does not change.
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.ExploreIslandChange);
        }
    }

    public int TotalCoin
    {
        get { return m_totalCoin; }
    }

    public int CurrentIslandCoin
    {
        get { return m_curIslandCoin; }
    }

    public int TotalBubble
    {
        get { return m_totalBubble; }
    }

    public int RewardBubble
    {
        get {
            // Adds the dinosaur's Map_BubbleUp talent bonus, rounded up; for example 10 bubbles
            // with a parameter of 0.25 give 10 + ceil(2.5) = 13. CurrentDinosaurData must be set.
            return m_totalBubble + Mathf.CeilToInt(m_totalBubble * CurrentDinosaurData.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Map_BubbleUp));
        }
    }

    public int CurrentIslandBubble
    {
        get { return m_curIslandBubble; }
    }

    public int TreasureBoxCount
    {
        get { return m_treasureBoxCount; }
    }

    public bool IsPreparingTeleport
    {
        get { return m_isPreparingTeleport; }
        set { m_isPreparingTeleport = value; }
    }

    public int Item
    {
        get { return m_item; }
    }

    public float ExploreTime
    {
        // Seconds since InitExploreRecord last ran.
        get { return Time.unscaledTime - m_exploreStartTime; }
    }

    public int BuyBackCount
    {
        get { return m_buyBackCount; }
    }

    public float CameraYawByTrigger
    {
        get { return m_exploreCamYaw; }
        set { m_exploreCamYaw = value; }
    }

    public float CameraFixedYaw
    {
        get { return m_exploreCamFixedYaw; }
        set { m_exploreCamFixedYaw = value; }
    }

    public MapGroup CurLevelGroup
    {
        get { return m_curLevelGroup; }
        set { m_curLevelGroup = value; }
    }

    public MapData CurLevel
    {
        get { return m_curLevel; }
        set { m_curLevel = value; }
    }

    public MapLevelData CurDifLevel
    {
        get { return m_curDifLevel; }
        set { m_curDifLevel = value; }
    }

    public int ExploreProgress
    {
        get { return m_exploreProgress; }
        set { m_exploreProgress = value; }
    }

    List<MapMode> m_mapMode = new List<MapMode>();
    public List<MapMode> MapMode
    {
        get
        {
            // Loads the list from the mapMode table on first use and keeps it. If the table yields
            // no rows, the query runs again on every access.
            if (m_mapMode.Count == 0)
            {
                List<MapModeData> mapModeData = Singleton<DataMgr>.Instance.GenericSelectAll<MapModeData>(DBQueryAction.select_mapMode_all);
                List<MapMode> mapMode = new List<MapMode>();
                for (int i = 0; i < mapModeData.Count; i++)
                {
                    MapMode mode = new MapMode();
                    // The cast binds tighter than the subtraction, so the numeric Chart value is
                    // the row id minus 1; id 1 gives Chart value 0.
                    mode.chart = (Chart)mapModeData[i].id-1;
                    mode.icon = mapModeData[i].icon;
                    mode.name = mapModeData[i].name;
                    mode.unlockDockLevel = mapModeData[i].unlockDockLevel;
                    mode.modeBG = mapModeData[i].modeBG;
                    mode.modeTitleBG = mapModeData[i].modeTitleBG;
                    mapMode.Add(mode);
                }

                // Ascending by unlockDockLevel. List.Sort is not stable, so modes with equal
                // levels may appear in any order.
                mapMode.Sort((x, y) =>
                {
                    int res = x.unlockDockLevel.CompareTo(y.unlockDockLevel);
                    return res;
                });
                m_mapMode = mapMode;
            }
            
            return m_mapMode;
        }

        set
        {
            m_mapMode = value;
        }
    }

    public string GetChartName(Chart chart)
    {
        for (int i = 0; i < MapMode.Count; i++)
        {
            if (MapMode[i].chart == chart)
            {
                return MapMode[i].name;
            }
        }
        // Returns an empty string when no mode has this chart.
        return string.Empty; 
    }

    public bool CheckModUnlock(Chart chart)
    {
        // The first mode whose chart matches decides the result. It is unlocked when its
        // unlockDockLevel is no higher than the dock building's level; for example a mode needing
        // level 3 is unlocked with a level 3 dock. A chart with no mode returns false.
        BuildingData dock = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType((int)BuildingType.DOCK);
        for (int i = 0; i < MapMode.Count; i++)
        {
            if(MapMode[i].chart == chart)
            {
                if(MapMode[i].unlockDockLevel <= dock.m_rtData.m_level)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    public MapMode GetMapMode(Chart chart)
    {
        for(int i = 0; i < MapMode.Count; i++)
        {
            if(MapMode[i].chart == chart)
            {
                return MapMode[i];
            }
        }
        // Returns null when no mode has this chart.
        return null;
    }

    public void UpdateSurvivalTime()
    {
        // Counts down refreshRemainTime on every survival map group by one per call, then notifies
        // OnTimeTick listeners.
        Dictionary<int, MapGroup> dic = ExploreSurvivalMgr.Instance.maps;
        if(dic != null && dic.Count > 0)
        {
            foreach(KeyValuePair<int, MapGroup> kv in dic)
            {
                kv.Value.refreshRemainTime--;
            }
        }

        if(OnTimeTick != null)
        {
            OnTimeTick();
        }
    }

    /// <summary>
    /// 样本开始探险
    /// </summary>
    public void StartExplore(bool isTeam=false)
    {
        // The previous star count comes from the saved record for this world and island, or 0 when
        // there is none.
        ExploreRecord arRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;

        ScoreRecord sr = arRecord.FindScoreRecord(CurrentWorld, CurrentIsland);
        PreStarNum = 0;
        if (sr != null)
        {
            PreStarNum = sr.m_star;
        }
        Quit = false;

        // A request to the server is sent only for a solo run of a dinosaur that is not dreaming.
        // The local start follows at once, without waiting for StartExploreCallBack.
        if (!Instance.CurrentDinosaurData.m_isDreaming && !isTeam)
        {
            BuildingData dock = BuildingDataMgr.Instance.GetBuildingDataByType((int) BuildingType.DOCK);
            Singleton<NetworkingInterface>.Instance.SendExploreStart(
                CurLevelGroup.tid, CurrentDinosaurData.m_rtData.m_id, StartExploreCallBack);

            StartExploreSelf();
        }
        else
        {
            // Dreaming and team runs skip the server request and the stat recalculation and go
            // straight to resetting the run and loading the first level.
            InitExploreRecord();
            OnStartExploreEvent();
            LoadLevel();
        }
    }

    private void StartExploreSelf()
    {
        DinosaurData dinoData = CurrentDinosaurData;
        // Recalculates base and talent stats before the run is reset and the first level loads.
        dinoData.CalcDinoBasic();
        dinoData.CalcDinoTalent();

        InitExploreRecord();
        OnStartExploreEvent();
        LoadLevel();
    }

    private void StartExploreCallBack(string strResp)
    {
        // Reads dinosaursInfo.dinosaurs. Each entry is handed to DinosaurDataMgr.ParseDinoData and
        // is also rebuilt here into a new DinosaurData for the team list.
        JObject jBaseObj = JsonConvert.DeserializeObject(strResp) as JObject;
        JToken dinosaursInfo = jBaseObj["dinosaursInfo"];
        JArray dinoArray = dinosaursInfo["dinosaurs"] as JArray;
        List<DinosaurData> teamList = new List<DinosaurData>();
        if (dinoArray != null)
        {
            foreach (JToken jDino in dinoArray)
            {
                Singleton<DinosaurDataMgr>.Instance.ParseDinoData(jDino);
                // The anonymous template tells DeserializeAnonymousType which fields to read and
                // that each one is an int.
                var anonDefinition = new
                {
                    id = 0,
                    level = 0,
                    exp = 0,
                    tid = 0,
                    bid = 0,
                    moodId = 0,
                    stamina = 0,
                    island = 0,
                    lastRecoveredAt = 0,
                    groupLastTickAt = 0,
                    guardBId = 0,
                };
                var dino = JsonConvert.DeserializeAnonymousType(jDino.ToString(), anonDefinition);
                if (dino != null)
                {
                    DinosaurData dinoData = new DinosaurData();
                    dinoData.m_cfgData = Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(dino.tid);
                    dinoData.m_upgradeData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(dino.tid, dino.level);

                    dinoData.m_rtData = new DinosaurRuntimeData();
                    dinoData.m_rtData.m_curExp = dino.exp;
                    dinoData.m_rtData.m_curHouse = dino.bid;
                    dinoData.m_rtData.m_dinoType = dino.tid;
                    dinoData.m_rtData.m_id = dino.id;
                    dinoData.m_rtData.m_level = dino.level;
                    dinoData.m_rtData.m_mood = (DinoMood)dino.moodId;
                    dinoData.m_rtData.m_stamina = dino.stamina;
                    // Keeps only the remainder of lastRecoveredAt divided by the recovery period;
                    // for example 1000 with a period of 300 gives 100.
                    dinoData.m_rtData.m_staminaTime = dino.lastRecoveredAt % ConfigDataMgr.Instance.staminaRecoverTime;
                    dinoData.m_rtData.m_islandId = dino.island;
                    dinoData.m_rtData.m_guardBuildingID = dino.guardBId;
                    dinoData.m_rtData.m_groupLastTick = Utility.TimestampToDateTime(dino.groupLastTickAt);
                    // Builds one slot per configured talent, unlocked once the level reaches the
                    // slot's unlock level; at level 5 a slot needing level 6 stays locked.
                    for(int j = 0; j < dinoData.m_cfgData.talent.Count; j++)
                    {
                        TalentSlotData slot = new TalentSlotData();
                        slot.m_tag = (DinoTag)dinoData.m_cfgData.talent[j];
                        slot.m_unlockLevel = dinoData.m_cfgData.talentUnlockLevel[j];
                        slot.m_bUnlock = dinoData.m_rtData.m_level >= slot.m_unlockLevel;
                        slot.m_index = j;
                        if(dinoData.m_rtData.m_talentSlot == null)
                            dinoData.m_rtData.m_talentSlot = new List<TalentSlotData>();
                        dinoData.m_rtData.m_talentSlot.Add(slot);
                    }

                    // Server slots are matched by position to the configured talent slots built
                    // above. Each one supplies its stone id and its last tick timestamp.
                    JArray dinoSlots = jDino["slots"] as JArray;
                    if (dinoSlots != null)
                    {
                        for (int j = 0; j < dinoSlots.Count; j++)
                        {
                            TalentSlotData runtimeData = dinoData.m_rtData.m_talentSlot[j];
                            runtimeData.m_stoneId = dinoSlots[j]["stoneId"].ToString();
                            TalentStoneData stoneData = Singleton<TalentDataMgr>.Instance.GetTalentStoneData(runtimeData.m_stoneId);
                            // When the stone is known, it is marked as held by this dinosaur.
                            if (stoneData != null)
                            {
                                stoneData.m_rtData.m_dinoId = dinoData.m_rtData.m_id;
                            }
                            int timeStamp = int.Parse(dinoSlots[j]["lastTickAt"].ToString());
                            runtimeData.m_lastTick = Utility.TimestampToDateTime(timeStamp);
                        }
                    }

                    teamList.Add(dinoData);
                    dinoData.CalcDinoBasic();
                    dinoData.CalcDinoTalent();
                }
            }
        }

        // A list of exactly one dinosaur counts as a solo run, so nothing more happens. Any other
        // count registers each dinosaur by id with ExploreTeamMgr and starts the team exploration.
        if (teamList.Count == 1)
            return;

        for (int i = 0; i < teamList.Count; i++)
        {
            Singleton<ExploreTeamMgr>.Instance.AddDinoData(teamList[i].m_rtData.m_id, teamList[i]);
        }
        Singleton<TribeTeamExploreMgr>.Instance.StartTeamExplore();
    }

    public void OnStartExploreEvent()
    {

        // Notifies listeners, pauses TimerMgr and attaches the camera yaw handlers. ExitExplore
        // detaches those handlers, so the two calls must stay paired.
        if (OnStartExplore != null)
        {
            OnStartExplore();
        }
        TimerMgr.Instance.Pause();
        RegisterCamYawEvent();
    }

    public void InitExploreRecord()
    {
        // Resets every per-run counter. ExploreProgress must be 0 before LoadLevel so that the
        // first map is chosen and the black loading screen is used.
        ExploreProgress = 0;
        m_buyBackCount = 0;
        m_score = 0;
        m_star = 0;
        m_hurtedCnt = 0;

        // ExploreTime is measured from this moment.
        m_exploreStartTime = Time.unscaledTime;

        m_curIslandCoin = 0;
        m_totalCoin = 0;
        m_curIslandBubble = 0;
        m_totalBubble = 0;

        m_treasureBoxCount = 0;

        m_defeatRecordDict.Clear();
        m_commonGatheringDict.Clear();
        m_dinosaurEggGatheringDict.Clear();

        m_item = 0;

        // Closes the top player bar, clears the open UI and opens the exploration HUD.
        Singleton<UIMgr>.Instance.Exit(UIResource.PlayerInfoTopUI);
        Singleton<UIMgr>.Instance.Clear();
        Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreMainUI);
    }


    // 真正川资完成的地方
    public void InitAfterLevelLoaded()
    {
        // LoadLevel passes this method to Core.LoadScene as its second callback. It needs
        // CurrentDinosaurGO and DinoCtrller, which CreateExploreAnimal sets up.
        IsPreparingTeleport = false;

        // The per-island coin and bubble counts start again for every level, while the totals
        // carry across the whole run.
        m_curIslandCoin = 0;
        m_curIslandBubble = 0;

        
        // The explorer is placed at the scene's spawn point before the camera is aimed at it.
        InitExplorerPos();
        InitCameraPos();

        UITouchPad.Instance.SetShow(true);

        GOISys.Instance.EnterLevel();

        SingletonMonoBehaviour<Core>.Instance.gameLocation = GameLocation.Explore;

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnLoadExploreLevelFinish);

        SoundMgr.instace.PlayBgMusic();
    }

    public void OnLoadingFadeOutEnd()
    {
    }
    
    public void SetDinoStamina()
    {
        // Copies the controller's current stamina both into DinosaurDataMgr's record of this
        // dinosaur and into CurrentDinosaurData. It returns without changing either when the
        // manager has no dinosaur with this id.
        DinosaurData dinosaurData = DinosaurDataMgr.Instance.GetDinoByID(CurrentDinosaurData.m_rtData.m_id);
        if (dinosaurData == null)
            return;
        dinosaurData.SetStamina(DinoCtrller.CurStamina);
        CurrentDinosaurData.SetStamina(DinoCtrller.CurStamina);
    }

    public void ExitExplore()
    {
        // Tears down in order: hides the touch pad, destroys the explorer object, frees the
        // dinosaur, notifies listeners and detaches the camera yaw handlers.
        UITouchPad.Instance.SetShow(false);
        if (CurrentDinosaurGO != null)
        {
            GameObject.Destroy(CurrentDinosaurGO);
            CurrentDinosaurGO = null;
        }

        Instance.CurrentDinosaurData.SetAnimalStatus(AnimalStatus.Free);

        if (OnExitExplore != null)
        {
            OnExitExplore();
        }
        UnregisterCamYawEvent();

        Singleton<UIMgr>.Instance.Clear();
        PreHoldEffectMgr.instance.Clear();

        // Cleared last because the lines above still read it; the setter broadcasts
        // ExploreAnimalDataChange.
        Instance.CurrentDinosaurData = null;
    }

    /// <summary>
    /// 加载样本
    /// </summary>
    public void LoadLevel()
    {
        // Does nothing once ExploreProgress is past the last map of the group, because
        // GetNextLevel then returns -1.
        int nextLevel = GetNextLevel(ExploreProgress);
        if (nextLevel < 0) return;

        CurLevel = Singleton<DataMgr>.Instance.GenericSelect<MapData>(DBQueryAction.select_map, nextLevel.ToString());

        // The difficulty data comes from the group's difficultyLevel, not from the map row.
        int dif = CurLevelGroup.difficultyLevel;
        CurDifLevel = Singleton<DataMgr>.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_mapLevel, dif.ToString());
        
        // The first map of a run uses the black loading screen, and every later map uses the white
        // one.
        if (ExploreProgress == 0)
        {
            SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        }
        else
        {
            SingletonMonoBehaviour<GameLoader>.Instance.WhiteLoading();
        }
        // The first callback broadcasts OnChangeSceneManuallyReleaseRsc, and InitAfterLevelLoaded
        // is passed as the second.
        SingletonMonoBehaviour<Core>.Instance.LoadScene(CurLevel.scene, () =>
        {
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnChangeSceneManuallyReleaseRsc);
        }, InitAfterLevelLoaded);
    }

    public void BackToHomeland()
    {
        // A dreaming dinosaur returns to the "Stable" scene, while any other dinosaur goes back to
        // the island behind the black loading screen.
        if (CurrentDinosaurData.m_isDreaming)
        {
            SingletonMonoBehaviour<Core>.Instance.ExploreToStable("Stable");
            return;
        }
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.GoToIsland();
    }

    int GetNextLevel(int progress)
    {
        // Returns the map id at this position, or -1 past the end; for maps [101, 102, 103],
        // progress 2 gives 103 and progress 3 gives -1.
        int retLevel = -1;

        if (progress < CurLevelGroup.maps.Count)
            retLevel = CurLevelGroup.maps[progress];

        return retLevel;
    }

    int _GetRandomLevel(List<int> list)
    {
        return list[RandomTool.Range(0, list.Count - 1)];
    }

    /// <summary>
    /// 结束探险
    /// </summary>
    public void FinishExplore()
    {

        // Pays bubbles with their talent bonus, then coins, then every gathered item, into the
        // player's stores.
        PlayerMgr.Instance.AddCurrency(Currency.Bubble, RewardBubble);
        PlayerMgr.Instance.AddCurrency(Currency.Coin, TotalCoin);
        foreach (KeyValuePair<int, int> kv in m_commonGatheringDict)
        {
            PlayerMgr.Instance.GainItemReward(kv.Key, kv.Value);
        }
        // OnPortalActive has already raised ExploreProgress before calling this method, so the
        // last map's XP sits at ExploreProgress - 1; with 3 maps, progress is 3 and rewardXP[2] is
        // paid.
        PlayerMgr.Instance.AddExp(CurLevelGroup.rewardXP[ExploreProgress - 1].Value);

        // One star for each of the three score thresholds reached; with thresholds 100, 200 and
        // 300, a score of 250 earns 2 stars.
        int star = 0;
        if (m_score >= CurLevelGroup.scores[0])
            star++;
        if (m_score >= CurLevelGroup.scores[1])
            star++;
        if (m_score >= CurLevelGroup.scores[2])
            star++;

        m_star = star;

        ExploreRecord arRecord = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        ScoreRecord sr = arRecord.FindScoreRecord(CurrentWorld, CurrentIsland);
        int preStarNum = 0;
        // Earlier stars count only when CurChart is 0. For any other chart, preStarNum stays 0, so
        // every star reached pays its reward again.
        if (sr != null && CurChart == 0)
        {
            preStarNum = sr.m_star;
        }
        for (int i = 0; i < CurLevelGroup.starRewards.Count; i++)
        {
            // Pays only stars newly earned this run; with 1 star before and 3 now, rewards 1 and 2
            // are paid, which are the second and third stars.
            if (i + 1 > preStarNum && i < Star)
            {
                PlayerMgr.Instance.GainItemReward(CurLevelGroup.starRewards[i].Key, CurLevelGroup.starRewards[i].Value);
            }
        }

        // The score record is saved only when the dinosaur is not dreaming.
        if (!Instance.CurrentDinosaurData.m_isDreaming)
        {
            arRecord.AddOrUpdateRecord(CurrentWorld, CurrentIsland, m_score, star, Instance.CurrentDinosaurData.m_cfgData.id);
        }

        int chartIdx = (int)CurChart;
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Finish_map_mode, chartIdx.ToString());
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_level);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_score_all);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_score_new);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_star);

        Singleton<UIMgr>.Instance.OpenUI(UIResource.EndBattleUI);

        // Reports the completed run to the server with final flag 1, and SendExploreFinishCallback
        // handles the response.
        SendExploreFinish();
    }
    
    private void SendSurvivalDie()
    {
        // Sends the controller's live stamina and leaves CurrentDinosaurData's stamina unchanged.
        Dictionary<int, int> rewardDict = GetRewards();
        BuildingData dock = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType((int)BuildingType.DOCK);
        Singleton<NetworkingInterface>.Instance.SendExploreComplete(dock.m_rtData.m_id, m_score, m_hurtedCnt, DinoCtrller.CurStamina, Utility.ConvertItemDicToNetItems(rewardDict), 1, SendExploreFinishCallback);
    }

    private void SendExploreFinish()
    {
        Dictionary<int, int> rewardDict = GetRewards();
        // Stores the controller's stamina into CurrentDinosaurData first, so the value sent to the
        // server matches the local record.
        CurrentDinosaurData.SetStamina(DinoCtrller.CurStamina);
        BuildingData dock = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType((int)BuildingType.DOCK);
        Singleton<NetworkingInterface>.Instance.SendExploreComplete(dock.m_rtData.m_id, m_score, m_hurtedCnt, CurrentDinosaurData.m_rtData.m_stamina, Utility.ConvertItemDicToNetItems(rewardDict), 1, SendExploreFinishCallback);
        
    }

    private void SendMapComplete()
    {
        Dictionary<int, int> rewardDict = GetRewards();
        BuildingData dock = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType((int)BuildingType.DOCK);
        // Sent between maps with flag 0 and no callback. It uses the stamina stored in
        // CurrentDinosaurData, which this method does not refresh from the controller.
        Singleton<NetworkingInterface>.Instance.SendExploreComplete(dock.m_rtData.m_id, m_score, m_hurtedCnt, CurrentDinosaurData.m_rtData.m_stamina, Utility.ConvertItemDicToNetItems(rewardDict), 0, null);
    }

    public Dictionary<int, int> GetRewards()
    {
        // Merges common items, eggs, bubbles with their talent bonus, and coins into one item-id
        // map. Dictionary.Add throws on a repeated key, so the ids from these sources must not
        // overlap.
        Dictionary<int, int> rewardDict = new Dictionary<int, int>();
        foreach (KeyValuePair<int, int> kv in m_commonGatheringDict)
        {
            rewardDict.Add(kv.Key, kv.Value);
        }
        foreach (KeyValuePair<int, int> kv in m_dinosaurEggGatheringDict)
        {
            rewardDict.Add(kv.Key, kv.Value);
        }

        // Bubbles and coins are listed under their currency item config ids, and only when they
        // are positive.
        if (RewardBubble > 0)
        {
            ItemConfigData itemData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Currency, (int)Currency.Bubble);
            rewardDict.Add(itemData.id, RewardBubble);
        }
        if (TotalCoin > 0)
        {
            ItemConfigData itemData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Currency, (int)Currency.Coin);
            rewardDict.Add(itemData.id, TotalCoin);
        }

        return rewardDict;        
    }

    private void SendExploreFinishCallback(string strResp)
    {
        // An empty response, or one that is not a JSON object, is ignored.
        if (string.IsNullOrEmpty(strResp))
            return;

        JObject jBase = JsonConvert.DeserializeObject(strResp) as JObject;
        if (jBase == null)
            return;

        // dinosaurInfo and newDinosaur each go to both the dinosaur manager and the activity
        // manager; newEgg is passed on as JSON text.
        JToken dinosaurToken = jBase["dinosaurInfo"];
        if (dinosaurToken != null)
        {
            Singleton<DinosaurDataMgr>.Instance.ParseDinoData(dinosaurToken);
            Singleton<ActivityDataMgr>.Instance.ParseActivityData(dinosaurToken);
        }

        JToken newDinoToken = jBase["newDinosaur"];
        if (newDinoToken != null)
        {
            Singleton<DinosaurDataMgr>.Instance.ParseDinoData(newDinoToken);
            Singleton<ActivityDataMgr>.Instance.ParseActivityData(newDinoToken);
        }

        JToken newEggToken = jBase["newEgg"];
        if (newEggToken != null)
        {
            Singleton<DinoEggMgr>.Instance.ParseEggData(newEggToken.ToString());
        }
    }


    /// <summary>
    /// 恐龙陨落，结束探险
    /// </summary>
    public void QuitExplore()
    {
        // Pays only bubbles, with their bonus, and coins; gathered items, XP and stars are not
        // paid on this path.
        PlayerMgr.Instance.AddCurrency(Currency.Bubble, RewardBubble);
        PlayerMgr.Instance.AddCurrency(Currency.Coin, TotalCoin);
        Instance.BackToHomeland();
    }

    public int GetEndLevelTreasureList()
    {
        // Returns 0 in every case.
        int ret = 0;
        return ret;
    }

    public GameObject CurrentDinosaurGO { get; set; }


    public void InitCameraPos()
    {
        // Needs a main camera that carries SmoothFollowEx.
        var cameraFollow = Camera.main.GetComponent<SmoothFollowEx>();
        cameraFollow.target = CurrentDinosaurGO.transform;
        cameraFollow.InitCamera();
    }

    // 初始化探险者在样本中的位置
    void InitExplorerPos()
    {
        // Moves the explorer to the object tagged "Respawn" in the loaded scene. With no such
        // object, the explorer keeps its current position and heading.
        Transform explorerTransform = CurrentDinosaurGO.transform;

        var respawn = GameObject.FindGameObjectWithTag("Respawn");
        if (respawn != null)
        {
            explorerTransform.position = respawn.transform.position;
            explorerTransform.eulerAngles = respawn.transform.eulerAngles;

            var ctrller= DinoCtrller;
            // Faces the controller along the spawn point's heading and stops any movement carried
            // over from before the load.
            ctrller.SetTargetDir(explorerTransform.forward);
            ctrller.StopMoving();
        }
    }

    public void OnPortalActive()
    {
        // Ignored while a scene is loading, so a portal that fires again during the load cannot
        // advance the run twice.
        if (SingletonMonoBehaviour<Core>.Instance.IsLoading) return;

        // Progress advances before the check, so reaching the last map's portal ends the run,
        // while an earlier portal reports the map as complete and loads the next one.
        ExploreProgress++;
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnAboutToLeaveExploreLevel);
        if (GetNextLevel(ExploreProgress) < 0)
        {
            FinishExplore();
        }
        else
        {
            SendMapComplete();
            LoadLevel();
        }
    }

    public bool IsLastLevel()
    {
        // Chart.None and Chart value 0 always count as the last level; otherwise the map after the
        // current one is looked up.
        if (m_chart == Chart.None || m_chart == 0)
            return true;

        return GetNextLevel(ExploreProgress + 1) < 0;
    }

    /// <summary>
    /// 获取当前关卡
    /// </summary>
    /// <returns></returns>
    public int GetCurMapId()
    {
        return CurLevelGroup.maps[ExploreProgress];
    }

    /// <summary>
    /// Counts down in Update; while it is positive, OnHit_Player ignores new hits.
    /// </summary>
    float m_playerOnHitInvincibleTimer = 0;
    public float m_flashTime = 0;
    public float m_invincibleTime = 0;
    public Material m_green;
    public Material m_red;
    public Material m_yellow;
    public Color m_hitColor = Color.yellow;

    public void OnHit_Player(int damage)
    {
        if (m_playerOnHitInvincibleTimer > 0)
            return;

        if (Instance.DinoCtrller.IsInvincible())
            return;

        // The timer starts before the unavailable check, so a hit taken while unavailable still
        // opens the window. With m_invincibleTime at 1.5, hits are ignored for 1.5 seconds of
        // scaled time.
        m_playerOnHitInvincibleTimer = m_invincibleTime;
        
        if (Instance.DinoCtrller.IsUnavailable())
            return;

        Instance.DamageConsumeStamina(damage);

        // The injury animation is skipped while the dinosaur is dashing; stamina is still lost and
        // the hit is still counted.
        if (!Instance.DinoCtrller.IsDash())
        {
            Instance.DinoCtrller.RequestStateChange(DinosaurCtrl.State.animating, false, "injury", "injury", true, true);
        }

        // The hit count is sent to the server when the run completes.
        m_hurtedCnt++;
    }

    public void PauseExplore()
    {
        // Freezes scaled time, which also stops the invincibility countdown; ExploreTime keeps
        // counting because it uses unscaled time.
        Time.timeScale = 0;
        if (OnPauseExplore != null)
        {
            OnPauseExplore();
        }
    }

    public void ResumeExplore()
    {
        Time.timeScale = 1;
        if (OnResumeExplore != null)
        {
            OnResumeExplore();
        }
    }

    public void AddCoin(int add)
    {
        // Counts into both the per-island total and the run total; InitAfterLevelLoaded resets the
        // per-island value on every level.
        m_curIslandCoin += add;
        m_totalCoin += add;

        if (OnCoinChange != null)
        {
            OnCoinChange();
        }
    }

    public void AddBubble(int add)
    {
        m_curIslandBubble += add;
        m_totalBubble += add;

        if (OnBubbleChange != null)
        {
            OnBubbleChange();
        }
    }

    public void AddStamina(int add)
    {
        DinoCtrller.AddStamina(add);
        if(OnShowFloatingBoard != null)
        {
            // Kind 0 on the floating board is stamina, while AddScore uses kind 1 for score.
            OnShowFloatingBoard(0, add);
        }
    }

    public void DamageConsumeStamina(int d)
    {
        DinoCtrller.ConsumeStamina(d);
        if (OnShowFloatingBoard != null)
        {
            // Shown as a negative change on the floating board.
            OnShowFloatingBoard(0, -d);
        }
    }

    public void ConsumeStamina(float d)
    {
        // Unlike DamageConsumeStamina, this drain shows nothing on the floating board.
        DinoCtrller.ConsumeStamina(d);
    }

    public void AddTreasureBox(int num)
    {
        m_treasureBoxCount += num;
    }

    public void DefeatAnimal(int species)
    {
        // Counts the defeat, adds the species' scorePerUnit and reports two quest events: one for
        // the species, for example "7_1" for species 7, and "-1_1" for any defeat.
        if(m_defeatRecordDict.ContainsKey(species))
        {
            m_defeatRecordDict[species] = m_defeatRecordDict[species] + 1;
        }
        else
        {
            m_defeatRecordDict.Add(species, 1);
        }

        AddScore(GetEnemyGroup(species).scorePerUnit);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Defeat_ai, species+"_1");
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Defeat_ai, "-1_1");
    }

    public Dictionary<int, int> GetDefeatRecord()
    {
        // Returns the live dictionary rather than a copy, so callers see later changes and their
        // edits affect this run.
        return m_defeatRecordDict;
    }

    public void GatherResource(int id, int num)
    {
        if (m_commonGatheringDict.ContainsKey(id))
        {
            m_commonGatheringDict[id] = m_commonGatheringDict[id] + num;
        }
        else
        {
            m_commonGatheringDict.Add(id, num);
        }

        if (OnGatheringChange != null)
        {
            OnGatheringChange();
        }
    }

    public void ConsumeGathering(int id, int num)
    {
        // An entry that would reach zero or below is removed; holding 3 and consuming 5 removes
        // the id. An unknown id changes nothing, but OnGatheringChange is still raised.
        if (m_commonGatheringDict.ContainsKey(id))
        {
            if(m_commonGatheringDict[id] - num <= 0)
            {
                m_commonGatheringDict.Remove(id);
            }
            else
            {
                m_commonGatheringDict[id] = m_commonGatheringDict[id] - num;
            }
        }

        if (OnGatheringChange != null)
        {
            OnGatheringChange();
        }
    }

    public Dictionary<int, int> GetGatheringRecord()
    {
        return m_commonGatheringDict;
    }

    public void GatherDinosaurEgg(int id, int num)
    {
        // No change event is raised for eggs.
        if (m_dinosaurEggGatheringDict.ContainsKey(id))
        {
            m_dinosaurEggGatheringDict[id] = m_dinosaurEggGatheringDict[id] + num;
        }
        else
        {
            m_dinosaurEggGatheringDict.Add(id, num);
        }
    }

    public Dictionary<int, int> GetDinosaurEggRecord()
    {
        return m_dinosaurEggGatheringDict;
    }

    

    public void OutOfStaminaLoseAllGathering(bool quitOnpurpose)
    {
        // Losing all stamina in Survival counts as finishing. Everything gathered is paid and
        // stars are scored, with no earlier stars subtracted and no Finish_map_mode quest, and the
        // run is reported through SendSurvivalDie.
        if (CurChart == Chart.Survival)
        {

            PlayerMgr.Instance.AddCurrency(Currency.Bubble, RewardBubble);
            PlayerMgr.Instance.AddCurrency(Currency.Coin, TotalCoin);
            foreach (KeyValuePair<int, int> kv in m_commonGatheringDict)
            {
                PlayerMgr.Instance.GainItemReward(kv.Key, kv.Value);
            }
            // The guard skips XP when the run ends on the first map, where the index would be -1.
            if (ExploreProgress - 1 >= 0)
            {
                PlayerMgr.Instance.AddExp(CurLevelGroup.rewardXP[ExploreProgress - 1].Value);
            }

            int star = 0;
            if (m_score >= CurLevelGroup.scores[0])
                star++;
            if (m_score >= CurLevelGroup.scores[1])
                star++;
            if (m_score >= CurLevelGroup.scores[2])
                star++;
            m_star = star;


            for (int i = 0; i < CurLevelGroup.starRewards.Count; i++)
            {
                if (i < m_star)
                {
                    PlayerMgr.Instance.GainItemReward(CurLevelGroup.starRewards[i].Key, CurLevelGroup.starRewards[i].Value);
                }
            }

            if (!Instance.CurrentDinosaurData.m_isDreaming)
            {
                PlayerMgr.Instance.playerInfo.m_exploreRecord.AddOrUpdateRecord(CurrentWorld, CurrentIsland, m_score, star, Instance.CurrentDinosaurData.m_cfgData.id);
            }

            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_level);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_score_all);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_score_new);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Clearance_star);

            Singleton<UIMgr>.Instance.OpenUI(UIResource.EndBattleUI);

            SendSurvivalDie();
        }
        else if(CurChart == 0)
        {
            // Chart value 0 goes to the fail sequence; any other chart does nothing here.
            StartCoroutine(_ExploreFailCo(quitOnpurpose));
        }
    }

    public void QuitExploreLoseAllGathering()
    {
        // Quit stops _ExploreFailCo from draining stamina again. The stamina is saved to the
        // manager's record unless the dinosaur is dreaming, and then the die state is requested.
        Quit = true;
        if (!CurrentDinosaurData.m_isDreaming)
        {
            DinosaurDataMgr.Instance.GetDinoByID(CurrentDinosaurData.m_rtData.m_id).m_rtData.m_stamina = DinoCtrller.CurStamina;
        }
        DinoCtrller.RequestStateChange(DinosaurCtrl.State.die, true, true);
    }

    IEnumerator _ExploreFailCo(bool param)
    {
        if (!IsPreparingTeleport && !Quit)
        {
            // Drains 10 more than what is left, so stamina ends at zero or below; 30 left means 40
            // consumed.
            ConsumeStamina(DinoCtrller.CurStamina + 10);
        }
        
        SoundMgr.instace.PlaySound(SoundType.ExploreLose);
        GameObject obj = PreHoldEffectMgr.instance.m_objGatheringPopRoot;
        // The gathering pop effect is created as a child of the explorer; PlayerRevive later finds
        // it with GetComponentInChildren.
        obj = GameObject.Instantiate(obj);
        obj.transform.SetParent(CurrentDinosaurGO.transform);
        obj.transform.localPosition = Vector3.zero;

        LoseGathering lg = obj.GetComponent<LoseGathering>();
        lg.BeginPopOutGathering();
        float waitTime = 0;
        // Waits until the pop-out finishes or about one second of scaled time has passed, then
        // waits two more seconds.
        while (!lg.IsPopOutFinish() && waitTime < 1f)
        {
            yield return null;
            waitTime += Time.deltaTime;
        }
        yield return new WaitForSeconds(2f);

        // A reviveTimesMax of -1 means revives are unlimited. With a cap of 2 and 2 revives
        // already bought, a message box opens, and both of its buttons call FaildExplore.
        if (CurDifLevel.reviveTimesMax != -1 && BuyBackCount >= CurDifLevel.reviveTimesMax)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, new Action(FaildExplore), new Action(FaildExplore), 
                string.Empty, LocalizationMgr.Instance.GetString("UI_Text_0130"), false);
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreFailUI, param);
        }

    }

    void FaildExplore()
    {
        // Returns home and then clears Quit so the next run starts fresh.
        Instance.BackToHomeland();
        Quit = false;
    }

    public void PlayerRevive()
    {
        // Counts the revive, takes back items dropped by the fail effect, restores revive stamina
        // and grants a fresh invincibility window.
        m_buyBackCount++;
        LoseGathering lg = CurrentDinosaurGO.GetComponentInChildren<LoseGathering>();
        if (lg != null)
        {
            lg.RecollectAllGathering();
        }
        DinoCtrller.AddStamina(CurrentDinosaurData.reviveStamina);
        DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.normal, true);
        // The server hears of the revive only for Chart value 0 with a dinosaur that is not
        // dreaming.
        if (!CurrentDinosaurData.m_isDreaming && CurChart == 0)
        {
            Singleton<NetworkingInterface>.Instance.SendExploreRevive();
        }
        m_playerOnHitInvincibleTimer = m_invincibleTime;
    }

    public void PassLevel()
    {
        // Follows the level's portalReward through the spawnable data, then the reward data, then
        // the item config, and records one of that item as gathered.
        int itemDataId = Instance.CurLevel.portalReward;
        MapSpawnableData spawnableData = GOISys.Instance.GetSpawnableData(CurLevel.portalReward);
        MapRewardData mapReward = RewardMgr.Instance.GetRewardData(spawnableData.para);
        ItemConfigData itemData = Singleton<StorageMgr>.Instance.GetItemConfigData(mapReward.rewardID);

        GatherResource(itemData.id, 1);
    }

    public void ConsumeCoin(int ad)
    {
        // Unlike AddCoin, this raises no OnCoinChange event.
        m_totalCoin -= ad;
        m_curIslandCoin -= ad;		
	}

	public void AddItem(int ad)
	{
		m_item += ad;
	}

    public MapEnemyData GetQteAnimalData()
    {
        // Returns null when no QTE animal has been set.
        if (m_qteBattleAnimal != null)
        {
            return m_qteBattleAnimal.GetConfig();            
        }
        else
        {
            return null;
        }        
    }

    private void Update()
	{
		// Uses scaled delta time, so the window does not run down while the game is paused.
		if( m_playerOnHitInvincibleTimer > 0 )
			m_playerOnHitInvincibleTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Caches enemy group rows by species across runs; a null query result is cached as well.
    /// </summary>
    Dictionary<int, MapEnemyGroupData> m_enemyScoreDict = new Dictionary<int, MapEnemyGroupData>();
    public MapEnemyGroupData GetEnemyGroup(int species)
    {
        if (m_enemyScoreDict.ContainsKey(species))
        {
            return m_enemyScoreDict[species];
        }
        else
        {
            MapEnemyGroupData enemyData = Singleton<DataMgr>.Instance.GenericSelect<MapEnemyGroupData>(DBQueryAction.select_enemy_group, species.ToString());
            m_enemyScoreDict.Add(species, enemyData);
            return enemyData;
        }
    }

    public void AddScore(int score)
    {
        m_score += score;
        if(OnScoreChange != null)
        {
            OnScoreChange();
        }
        if(OnShowFloatingBoard != null)
        {
            OnShowFloatingBoard(1, score);
        }
    }

    public void DreamLandActivateTutorial(int param)
    {
        if(OnDreamLandTutorialTriggered != null)
        {
            OnDreamLandTutorialTriggered(param);
        }
    }

    DinosaurData m_currentDinosaurData;
    public DinosaurData CurrentDinosaurData
    {
        get
        {
            return m_currentDinosaurData;
        }
        set
        {
            // Broadcasts ExploreAnimalDataChange on every assignment, including null.
            m_currentDinosaurData = value;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.ExploreAnimalDataChange);
        }
    }

    public DinosaurCtrl DinoCtrller { get; set; }

    public bool CreateExploreAnimal()
    {
        // Any earlier explorer object is destroyed before the new one is built from the avatar of
        // the dinosaur's upgrade data.
        if(CurrentDinosaurGO != null)
        {
            GameObject.Destroy(CurrentDinosaurGO);
        }
        CurrentDinosaurGO = DinoUtility.CreateDinosaur_Out(DinosaurDataMgr.Instance.GetDinoAvatar(CurrentDinosaurData.m_upgradeData.avatar));
        RigidMovementCtrl rigidCtrl = CurrentDinosaurGO.GetComponent<RigidMovementCtrl>();
        if (rigidCtrl == null)
        {
            rigidCtrl = CurrentDinosaurGO.AddComponent<RigidMovementCtrl>();
        }
        CurrentDinosaurGO.AddComponent<DontDestroyOnLoad>();
        BubblePicker bubble = CurrentDinosaurGO.GetComponentInChildren<BubblePicker>();

        // Copies the dinosaur's movement stats and bubble pickup radius; ChangeDinoData repeats
        // these same assignments and must stay in step. A BubblePicker with a SphereCollider must
        // exist among the children.
        rigidCtrl.m_movementSpeed = CurrentDinosaurData.speed;
        rigidCtrl.m_dashSpeed = CurrentDinosaurData.BoostSpeed;
        rigidCtrl.m_rotBlendSpeed = CurrentDinosaurData.RotatingBlend;
        rigidCtrl.m_slipInfluence = CurrentDinosaurData.influenceIce;
        rigidCtrl.m_speedInfluence = CurrentDinosaurData.influenceSlow;
        rigidCtrl.m_externalForceInfluence = CurrentDinosaurData.influenceWind;

        SphereCollider bubbleColider = bubble.GetComponent<SphereCollider>();
        bubbleColider.radius = (float)Instance.CurrentDinosaurData.bubbleRadius;

        // The new controller becomes DinoCtrller, which the hit, stamina and revive methods use.
        DinosaurCtrl dinoCtrl = CurrentDinosaurGO.AddComponent<DinosaurCtrl>();
        dinoCtrl.Init(CurrentDinosaurGO);
        Instance.DinoCtrller = dinoCtrl;

        CurrentDinosaurGO.AddComponent<OcclusionTrigger>();


        // Returns true in every case.
        return true;
    }

    public GameObject CreateTeamExploreAnimal(int index, DinosaurData dino)
    {
        GameObject dinoObj = DinoUtility.CreateDinosaur_Out(DinosaurDataMgr.Instance.GetDinoAvatar(dino.m_upgradeData.avatar));
        RigidMovementCtrl rigidCtrl = dinoObj.GetComponent<RigidMovementCtrl>();
        if (rigidCtrl == null)
        {
            rigidCtrl = dinoObj.AddComponent<RigidMovementCtrl>();
        }
        dinoObj.AddComponent<DontDestroyOnLoad>();

        DinosaurCtrl dinoCtrl = dinoObj.AddComponent<DinosaurCtrl>();
        // The second Init argument is true for every index except 0. The team object gets neither
        // movement stats nor bubble setup, and DinoCtrller is left unchanged.
        dinoCtrl.Init(dinoObj, index != 0);

        dinoObj.AddComponent<OcclusionTrigger>();

        return dinoObj;
    }

    public void ChangeDinoData()
    {
        // Reapplies movement stats and bubble radius to the existing explorer after its data
        // changes; CurrentDinosaurGO must already exist.
        BubblePicker bubble = CurrentDinosaurGO.GetComponentInChildren<BubblePicker>();
        RigidMovementCtrl rigidCtrl = CurrentDinosaurGO.GetComponent<RigidMovementCtrl>();
        
        rigidCtrl.m_movementSpeed = CurrentDinosaurData.speed;
        rigidCtrl.m_dashSpeed = CurrentDinosaurData.BoostSpeed;
        rigidCtrl.m_rotBlendSpeed = CurrentDinosaurData.RotatingBlend;
        rigidCtrl.m_slipInfluence = CurrentDinosaurData.influenceIce;
        rigidCtrl.m_speedInfluence = CurrentDinosaurData.influenceSlow;
        rigidCtrl.m_externalForceInfluence = CurrentDinosaurData.influenceWind;

        SphereCollider bubbleColider = bubble.GetComponent<SphereCollider>();
        bubbleColider.radius = (float)Instance.CurrentDinosaurData.bubbleRadius;
    }

	void RegisterCamYawEvent()
	{
		Singleton<MsgMgr>.Instance.Attach(MsgType.OnEnterCamYawArea, OnCameraYawTriggerEnter);
		Singleton<MsgMgr>.Instance.Attach(MsgType.OnLeaveCamYawArea, OnCameraYawTriggerExit);
	}

	void UnregisterCamYawEvent()
	{
		Singleton<MsgMgr>.Instance.Detach(MsgType.OnEnterCamYawArea, OnCameraYawTriggerEnter);
		Singleton<MsgMgr>.Instance.Detach(MsgType.OnLeaveCamYawArea, OnCameraYawTriggerExit);
	}

	void OnCameraYawTriggerEnter(params object[] param)
	{
		// Adds the area and applies the first area in the list, so entering a second area while
		// still inside the first keeps the first area's settings.
		CameraYawArea area = param[0] as CameraYawArea;
        m_cameraYawList.Add(area);
        if(m_cameraYawList.Count > 0)
        {
            CameraYawArea showCameraYawArea = m_cameraYawList[0];
            Instance.CameraYawByTrigger = showCameraYawArea.m_cameraYaw;

            var cameraFollow = Camera.main.GetComponent<SmoothFollowEx>();
            cameraFollow.m_distanceMin = showCameraYawArea.m_distanceMin;
            cameraFollow.m_distanceMax = showCameraYawArea.m_distanceMax;
            cameraFollow.m_heightMin = showCameraYawArea.m_heightMin;
            cameraFollow.m_heightMax = showCameraYawArea.m_heightMax;
        }
	}

	void OnCameraYawTriggerExit(params object[] param)
	{
        CameraYawArea area = param[0] as CameraYawArea;
        // After leaving an area, the earliest remaining area is applied. When none remain, the
        // camera keeps the values it last had.
        m_cameraYawList.Remove(area);
        if (m_cameraYawList.Count > 0)
        {
            CameraYawArea showCameraYawArea = m_cameraYawList[0];
            Instance.CameraYawByTrigger = showCameraYawArea.m_cameraYaw;

            var cameraFollow = Camera.main.GetComponent<SmoothFollowEx>();
            cameraFollow.m_distanceMin = showCameraYawArea.m_distanceMin;
            cameraFollow.m_distanceMax = showCameraYawArea.m_distanceMax;
            cameraFollow.m_heightMin = showCameraYawArea.m_heightMin;
            cameraFollow.m_heightMax = showCameraYawArea.m_heightMax;
        }
    }

    public void StartExplore_Local()
    {
        Quit = false;

        // Starts without the server. It gives the dinosaur fresh runtime data with stamina 99 and
        // its upgrade level, builds the explorer and loads CurLevel.scene directly, so CurLevel
        // must already be set.
        CurrentDinosaurData.m_rtData = new DinosaurRuntimeData();
        CurrentDinosaurData.m_rtData.m_stamina = 99;
        CurrentDinosaurData.m_rtData.m_level = CurrentDinosaurData.m_upgradeData.level;
        CreateExploreAnimal();
        InitExploreRecord();
        OnStartExploreEvent();
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.LoadScene(CurLevel.scene, null, InitAfterLevelLoaded);
    }


    private SpawnableAnimal m_qteBattleAnimal;

    /// <summary>
    /// 进入时间暂停模式
    /// </summary>
    public void EnterQTEBattleMode(SpawnableAnimal animal)
    {
        // Saves the animal, freezes time and loads the "QTE" scene additively. The first callback
        // pauses the animal's animator, restores time, makes the dinosaur unavailable and hides
        // the main canvas.
        m_qteBattleAnimal = animal;

        SingletonMonoBehaviour<GameLoader>.Instance.WhiteLoading();

        Time.timeScale = 0;
        SingletonMonoBehaviour<Core>.Instance.LoadSceneAddtive("QTE", () =>
        {
            animal.AnimController.animator.enabled = false;
            Time.timeScale = 1;
            DinoCtrller.ManuallySetUnavailable();
            SingletonMonoBehaviour<Core>.Instance.m_canvasRoot.gameObject.SetActive(false);
        }, null);
    }

    public void QuitQTEBattleMode(bool win)
    {
        SingletonMonoBehaviour<GameLoader>.Instance.WhiteLoading();
        // After the QTE scene unloads, the dinosaur's availability and the canvas are restored,
        // but time is frozen again until the loading fade-out ends.
        SingletonMonoBehaviour<Core>.Instance.UnloadScene("QTE", null,
            () =>
            {
                Instance.DinoCtrller.SetQteBattleTime();
                DinoCtrller.ManuallyRestoreAvailable();
                SingletonMonoBehaviour<Core>.Instance.m_canvasRoot.gameObject.SetActive(true);
                Time.timeScale = 0;

                // The handler is declared before it is assigned so the lambda can detach itself;
                // it runs once and then shows the result.
                MsgMgr.OnEvent onEvent = null;
                onEvent = (foo) =>
                {
                    Singleton<MsgMgr>.Instance.Detach(MsgType.OnLoadingFadeOutEnd, onEvent);
                    OnLoadingFadeOutEnd_ShowQteResult(win);
                };
                Singleton<MsgMgr>.Instance.Attach(MsgType.OnLoadingFadeOutEnd, onEvent);
            });
    }

    void OnLoadingFadeOutEnd_ShowQteResult(bool win)
    {
        // Restarts time and the animal's animator, then opens the result UI. A win makes the
        // animal lose and sends the dinosaur into a special dash toward it; a loss calls the
        // animal's player-lose handler.
        Time.timeScale = 1;
        if (m_qteBattleAnimal != null)
        {
            m_qteBattleAnimal.AnimController.animator.enabled = true;

            Singleton<UIMgr>.Instance.OpenUI(UIResource.QteResultUI, win);

            if (win)
            {
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnSpecialDashReady);
                m_qteBattleAnimal.LoseQteBattle();
                Instance.DinoCtrller.RequestStateChange(DinosaurCtrl.State.special_dash, true, m_qteBattleAnimal.transform);
            }
            else
            {
                m_qteBattleAnimal.QteBattlePlayerLose();
            }
        }
    }
}
