/*
 * Unity singleton that prepares resource loading, chooses the entry server address and runs scene
 * transitions between homeland islands, explore, talent and stable scenes. A connect message
 * initializes the data modules, stores the UID and sends login. An island switch goes
 * SendIslandEntry, then SwitchIslandCallback updating building and island data, then GoToIsland,
 * then LoadScene with before/after callbacks, ending in OnEnterIsland building the world and UI.
 * The scene coroutines share IsLoading and wait for GameLoader's loading screen before doing work,
 * then call FinishLoading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using Farmland;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One choosable entry server; GetSelectEntryAddress uses the Address of the first entry whose Use
/// is true.
/// </summary>
[Serializable]
public class ServerAddress
{
	[UnityEngine.SerializeField]
	public string Address;
	[UnityEngine.SerializeField]
	public bool Use;
	[UnityEngine.SerializeField]
	public string Name;

	public ServerAddress(string address, bool use, string strName)
	{
		Address = address;
		Use = use;
		Name = strName;
	}
}

[Serializable]
public class Core : SingletonMonoBehaviour<Core>
{
	[UnityEngine.Header("使用正式服务器地址")]
	public bool UseProductionServer;

	public bool EnableCheatMenu;

	public int BuildVersionCode = 61;
	public int MainVersionCode = 0;

	/// <summary>
	/// Set by SwitchIsland(id, dino); after OnEnterIsland, PlaceAnimalCoroutine invokes it once
	/// buildings have loaded and then nulls it.
	/// </summary>
	public Action<DinosaurData> PlaceAnimalAction;
	/// <summary>
	/// The dinosaur handed to PlaceAnimalAction when it fires.
	/// </summary>
	DinosaurData dinoWaitToPlace;


	public bool enableIxnelixSdk;

    public bool enableFlurry;

	public bool m_payment;

    public bool useLog;

    public bool m_editorMode;

    GameLocation m_gameLocation;

    public ResourceCacheMgr.LoadSource ResourceLoadSource;
    public ResourceCacheMgr.LoadMode ResourceLoadMode;
    public ResourceCacheMgr.CacheMode ResourceCacheMode = ResourceCacheMgr.CacheMode.CacheNoFlush;

  	[UnityEngine.SerializeField]
    int UID;
    [UnityEngine.SerializeField]
    string m_deviceID = string.Empty;

    /// <summary>
    /// Read only when UseProductionServer is false; order matters because the first entry with Use
    /// set wins.
    /// </summary>
    [UnityEngine.SerializeField]
    public ServerAddress[] ServerAddresses = new ServerAddress[]
    {
        new ServerAddress("http://10.0.42.147:8084/status/server/query", false, "测试员甲服务器"),
        new ServerAddress("http://10.0.74.102:8084/status/server/query", true, "内网测试服务器"),
        new ServerAddress("http://203.0.113.10:8084/status/server/query", false, "外网测试服务器"),
        new ServerAddress("http://localhost:8084/status/server/query", false, "本机测试服务器")
    };

    public string ProductionUrl {
        get {
            return "http://203.0.113.20:8084/status/server/query";
        }
    }

    public Core()
    {
        // Stays true only while one of the scene coroutines below is running.
        IsLoading = false;
    }

    public string ServerUrl
    {
        get; set;
    }

    public RtmConfig RtmCfg {
        get; set;
    }

    public bool IxnelixSdkInstallSucceed
    {
        get; set;
    }

    public UnityEngine.Transform m_buildingUIRoot {
        get; set;
    }

    public UnityEngine.Transform m_canvasRoot {
        get; set;
    }

    public UnityEngine.Camera UICam {
        get; set;
    }

    /// <summary>
    /// The production flag overrides the list; if no list entry has Use set, the result is an empty
    /// string.
    /// </summary>
    public string GetSelectEntryAddress()
    {
        if (UseProductionServer)
        {
            return ProductionUrl;
        }

        foreach (var item in ServerAddresses)
        {
            if (item.Use)
            {
                return item.Address;
            }
        }
        return string.Empty;
    }

    public string GetSelectServerAddress()
    {
        return ServerUrl;
    }

    public RtmConfig GetSelectedRtmConfig() {
        return RtmCfg;
    }

    /// <summary>
    /// A value already in m_deviceID, such as one set in the inspector, is kept; otherwise the
    /// system identifier is cached on first read. Every read logs the system identifier.
    /// </summary>
    public string DeviceID
    {
        get
        {
            Utility.Log("deviceID: " + UnityEngine.SystemInfo.deviceUniqueIdentifier);
            if (string.IsNullOrEmpty(m_deviceID))
            {
                m_deviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            }
            return m_deviceID;
        }
    }
    public GameLocation gameLocation
    {
        set { m_gameLocation = value; }
        get { return m_gameLocation; }
    }

    public bool IsLoading { set; get; }

    public Farmland.Island CurrentIsland { set; get; }

    /// <summary>
    /// The inspector settings are copied into ResourceCacheMgr before Initialize, so the cache
    /// starts with these modes.
    /// </summary>
    private void Awake()
    {
        UnityEngine.Application.targetFrameRate = 60;

        Loom.Initialize();

        ResourceCacheMgr.Instance.LoadSourceSetting = ResourceLoadSource;
        ResourceCacheMgr.Instance.LoadModeSetting = ResourceLoadMode;
        ResourceCacheMgr.Instance.CacheModeSetting = ResourceCacheMode;
        ResourceCacheMgr.Instance.Initialize();
    }

    private void OnEnable()
    {
        // Handlers stay attached only while enabled; OnDestroy detaches the same pair again.
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnConnectServerSuc, OnConnectServerSuc);
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnReturnToTitle, GotoTitleScreen);
    }

    private void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnConnectServerSuc, OnConnectServerSuc);
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnReturnToTitle, GotoTitleScreen);
    }
    private void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnConnectServerSuc, OnConnectServerSuc);
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnReturnToTitle, GotoTitleScreen);
    }

    /// <summary>
    /// Message parameters are ignored; GameLoader reloads everything.
    /// </summary>
    void GotoTitleScreen(params object[] param)
    {
        GameLoader.Instance.ReloadAll();
    }

    private void GoToTitleEditor()
    {
        LoadScene("TitleEditor");
    }

    private void ClearData()
    {
    }

    /// <summary>
    /// Same as InitEditorCoreModules except that BuildingDataMgr is not initialized here.
    /// </summary>
    public void InitCoreModules()
    {
        Singleton<DataMgr>.Instance.Init();
        Singleton<IslandDataMgr>.Instance.Init();
        World.Instance.Init();
        UITouchPad.Instance.SetShow(false);
        gameLocation = GameLocation.Homeland;
    }

    public void InitEditorCoreModules() {
        Singleton<DataMgr>.Instance.Init();
        Singleton<IslandDataMgr>.Instance.Init();
        Singleton<BuildingDataMgr>.Instance.Init();
        World.Instance.Init();
        UITouchPad.Instance.SetShow(false);
        gameLocation = GameLocation.Homeland;
    }

    /// <summary>
    /// The modules are initialized before the login request goes out; param[0] must be a boxed int,
    /// or the cast throws.
    /// </summary>
    public void OnConnectServerSuc(params object[] param)
    {
        InitCoreModules();
        UID = (int)param[0];
        Singleton<NetworkingInterface>.Instance.SendLogin();
    }

    /// <summary>
    /// The fade-in handler detaches itself first, so each call runs it once.
    /// </summary>
    public void StartExplore()
    {
        GameLoader.Instance.BlackLoading();
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnLoadingFadeInEnd, StartExplore_WaitLoadingFadeInEnd);
    }

    public void StartExplore_WaitLoadingFadeInEnd(params object[] param)
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnLoadingFadeInEnd, StartExplore_WaitLoadingFadeInEnd);
        Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
        ExploreMgr.Instance.CreateExploreAnimal();
        ExploreMgr.Instance.StartExplore(false);
        CurrentIsland = null;
        PreHoldEffectMgr.instance.Clear();
    }

    /// <summary>
    /// BGKeeper is released in every case. From Homeland, ExitIsland runs before the load and
    /// OnEnterIsland after it; from Explore, ExploreMgr exits first and ExploreToHomeland runs
    /// after. Any other location loads nothing.
    /// </summary>
    public void GoToIsland()
    {
        BGKeeper.Instance.Release();
        var currentIsland = IslandDataMgr.Instance.CurrentIsland;

        if (gameLocation == GameLocation.Homeland)
        {
            LoadScene(currentIsland.scene, ExitIsland, OnEnterIsland);
        }
        else if (gameLocation == GameLocation.Explore)
        {
            LoadScene(currentIsland.scene, ExploreMgr.Instance.ExitExplore, ExploreToHomeland);
        }
    }

    public void GoToHugeHabitat()
    {
        var id = IslandDataMgr.Instance.GetHugeHabitIsland().id;
        NetworkingInterface.Instance.SendIslandEntry(0, id, SwitchIslandCallback);
    }

    /// <summary>
    /// The load is additive, so the island scene stays loaded while AfterGotoTalent opens TalentUI
    /// and calls CurrentIsland.Exit.
    /// </summary>
    public void GotoTalent()
    {
        GameLoader.Instance.BlackLoading();
        LoadSceneAddtive("Talent", null, AfterGotoTalent);
    }

    private void AfterGotoTalent()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.TalentUI);
        Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
        CurrentIsland.Exit();
    }

    public void GoToEleme()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.ElemeUI);
    }

    /// <summary>
    /// A tribe id of 0 opens TribeUI at once; otherwise the tribe is fetched first and the UI opens
    /// in the callback.
    /// </summary>
    public void GoToTribe()
    {
        if (PlayerMgr.Instance.playerInfo.m_tribeId != 0)
        {
            Singleton<TribeMgr>.Instance.SendToGetTribeMemberNum(PlayerMgr.Instance.playerInfo.m_tribeId, OpenTribeUICallBack);
        }
        else {
            Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeUI);
        }
    }

    public void OpenTribeUICallBack(string str)
    {
        // TribeUI opens only when the response contains a "tribe" object; MyTribe is rebuilt from
        // the full response string.
        JObject jobj = JsonConvert.DeserializeObject(str) as JObject;
        JToken jt = jobj["tribe"];
        if (jt != null)
        {
            JArray memberListJarr = jt["members"] as JArray;
            Singleton<TribeMgr>.Instance.MyTribe = Singleton<TribeMgr>.Instance.GetTribe(str, true);

            //player in my tribe
            Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeUI);
        }
        
        
    }

    void ExploreToHomeland()
    {
        StartCoroutine("_ExploreToHomeland");
    }

    /// <summary>
    /// After OnEnterIsland, a dock with level above 0 gives two cases: a dinosaur tied to the dock
    /// gets a camera focus and BornNewAnimalUI; otherwise an egg with unlock stories gets a focus
    /// and a story sequence. Both wait on BuildingMgr.isLoaded so that GetBuildingByID can find the
    /// dock's building object.
    /// </summary>
    IEnumerator _ExploreToHomeland() {
        OnEnterIsland();
        var dock = BuildingDataMgr.Instance.GetBuildingDataByType((int)BuildingType.DOCK);
        if (dock != null && dock.m_rtData.m_level > 0)
        {
            var egg = DinoEggMgr.Instance.GetBuilidngEggData(dock.m_rtData.m_id);
            var dino = DinosaurDataMgr.Instance.GetDinoByBuildingID(dock.m_rtData.m_id);

            if (dino != null)
            {
                while (!BuildingMgr.Instance.isLoaded)
                {
                    yield return null;
                }

                var dockBuild = BuildingMgr.Instance.GetBuildingByID(dock.m_rtData.m_id);
                Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(dockBuild.gameObject);
                BornNewAnimalUI.Open(dino, null);
            }
            else if (egg != null && egg.m_cfgData.unlockStory != null && egg.m_cfgData.unlockStory.Count > 0)
            {
                while (!BuildingMgr.Instance.isLoaded)
                {
                    yield return null;
                }
                var dockBuild = BuildingMgr.Instance.GetBuildingByID(dock.m_rtData.m_id);
                Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(dockBuild.gameObject);

                var stories = new List<StoryData>();
                // emotionIndex and roleName are read at the same index as unlockStory, so they
                // must be at least as long as it.
                for (int i = 0; i < egg.m_cfgData.unlockStory.Count; i++)
                {
                    var story = new StoryData(egg.m_cfgData.unlockStory[i], egg.m_cfgData.emotionIndex[i], egg.m_cfgData.roleName[i]);
                    stories.Add(story);
                }
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, null, null, stories);
            }
        }

    }


    /// <summary>
    /// Island 1 goes to 2, 2 to 1, and 101 to 1; any other current id sends 0.
    /// </summary>
    public void SwitchIsland()
    {
        int id = 0;
        if (IslandDataMgr.Instance.CurrentIsland.id == 1)
        {
            id = 2;
        }
        else if(IslandDataMgr.Instance.CurrentIsland.id == 2)
        {
            id = 1;
        }else if(IslandDataMgr.Instance.CurrentIsland.id == 101)
        {
            id = 1;
        }
        NetworkingInterface.Instance.SendIslandEntry(0, id, SwitchIslandCallback);
    }

    public void SwitchIsland(int id)
    {
        NetworkingInterface.Instance.SendIslandEntry(0, id, SwitchIslandCallback);
    }

    /// <summary>
    /// The dinosaur is stored and PlaceAnimal is attached before the new island loads, so
    /// OnEnterIsland can place it once buildings exist.
    /// </summary>
    public void SwitchIsland(int id, DinosaurData dino)
    {
        NetworkingInterface.Instance.SendIslandEntry(0, id, SwitchIslandCallback);
        dinoWaitToPlace = dino;
        PlaceAnimalAction += PlaceAnimal;
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.hugehabitat_out,
                                                AnalyticsMgr.GetParam("dinoId", dino.m_cfgData.id,
                                                                     "habitatCount", PlayerMgr.Instance.playerInfo.m_habitatCount)
                                               );
    }

    void PlaceAnimal(DinosaurData dino)
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.PlaceNewAnimalUI, null, null, dino);
    }

    /// <summary>
    /// The order matters: building data switches first, then the current island is set from
    /// islandInfo.tid, so GoToIsland reads the new island's scene.
    /// </summary>
    void SwitchIslandCallback(string strResp)
    {
        JObject jObj = JsonConvert.DeserializeObject(strResp) as JObject;
        Singleton<BuildingDataMgr>.Instance.SwitchIsland(jObj);
        var islandInfo = jObj["islandInfo"];
        int tid = int.Parse(islandInfo["tid"].ToString());
        Singleton<IslandDataMgr>.Instance.SetCurrentIsland(tid);
        GameLoader.Instance.WhiteLoading();
        GoToIsland();
    }

    void ExitIsland()
    {
        Singleton<UIMgr>.Instance.Clear();
        PreHoldEffectMgr.instance.Clear();
    }

    /// <summary>
    /// Marks the player as home, resumes timers and music, loads chunks and buildings, then chooses
    /// the UI: editor UI, the huge-stable habitat (grid data fed to topographic info and dinosaurs
    /// loaded by coroutine), or the regular top and main UI.
    /// </summary>
    public void OnEnterIsland()
    {
        gameLocation = GameLocation.Homeland;
        TimerMgr.Instance.Resume();
        SoundMgr.instace.PlayBgMusic();
        Farmland.ChunkMgr.Instance.LoadWorld();
        Farmland.BuildingMgr.Instance.CreateAllBuilds();

        if (m_editorMode)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.EditMainUI);

        }
        else if (IslandDataMgr.Instance.CurrentIsland.islandType == (int)IslandType.HugeStable)
        {
            int width, height;
            UnityEngine.Vector3 cellSize, offset;
            var cells = ChunkMgr.Instance.GetCellData(out width, out height, out cellSize, out offset);

            HugeHabitatTopographicInfo.Instance.Init(cells, width, height, cellSize, offset);
            StartCoroutine(HugeHabitatDinosaurMgr.Instance.LoadHugeHabitatDinosaur());
            StartCoroutine(OpenHugeHabitatUI());
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUIAsync(UIResource.PlayerInfoTopUI);
            Singleton<UIMgr>.Instance.OpenUIAsync(UIResource.MainUI);
        }

        // Level 1 with zero experience counts as a new player: story 1001 is shown and a level-up
        // analytics event is sent, except in editor mode.
        if (PlayerMgr.Instance.playerInfo.m_level == 1 && PlayerMgr.Instance.playerInfo.m_exp == 0 && !m_editorMode)
        {
            StoryConfigData data = Singleton<DataMgr>.Instance.GenericSelect<StoryConfigData>(DBQueryAction.select_story_data, new string[] { "1001" });
            Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, null, null, data.GetStoryDatas());
            AnalyticsMgr.OnLevelUpEvent();
        }

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnLoadHomelandFinish);

        if (PlaceAnimalAction != null)
        {
            StartCoroutine(this.PlaceAnimalCoroutine());
        }
    }

    /// <summary>
    /// Polls each frame until the object named "HugeHabitatCineCameraRoot_Tween" no longer exists,
    /// and only then opens the habitat UI and allows interaction.
    /// </summary>
    IEnumerator OpenHugeHabitatUI()
    {
        yield return new UnityEngine.WaitUntil(()=> {
            return UnityEngine.GameObject.Find("HugeHabitatCineCameraRoot_Tween") == null;
        });
        Singleton<UIMgr>.Instance.OpenUIAsync(UIResource.PlayerInfoTopUI);
        Singleton<UIMgr>.Instance.OpenUIAsync(UIResource.HugeHabitatUI);
        HugeHabitatDinosaurMgr.Instance.CanInteract = true;
    }

    IEnumerator PlaceAnimalCoroutine()
    {
        yield return new UnityEngine.WaitUntil(() =>
        {
            return BuildingMgr.Instance.isLoaded;
        });

        PlaceAnimalAction(dinoWaitToPlace);
        PlaceAnimalAction = null;
    }

    /// <summary>
    /// The cache is flushed only for single-mode loads; the additive variant keeps it.
    /// </summary>
    public void LoadScene(string sceneName, Action before = null, Action after = null)
    {
        ResourceCacheMgr.Instance.Flush(true);
        StartCoroutine(_LoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single, before, after));
    }

    public void LoadSceneAddtive(string sceneName, Action before = null, Action after = null)
    {
        StartCoroutine(_LoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive, before, after));
    }

    /// <summary>
    /// The before callback waits until GameLoader reports loading, so it runs behind the loading
    /// screen; after the scene loads through ResourceCacheMgr, the after callback runs, IsLoading
    /// clears and GameLoader is told to finish.
    /// </summary>
    IEnumerator _LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode mode, Action before = null, Action after = null)
    {
        Utility.LogWarningFormat("Core LoadScene {0}, {1}", sceneName, mode);

        IsLoading = true;

        while (!GameLoader.Instance.IsLoading()) {
            yield return null;
        }

        before.InvokeSafe();

        yield return ResourceCacheMgr.Instance.IteratorLoadSceneAsync(sceneName, mode);

        after.InvokeSafe();

        IsLoading = false;
        GameLoader.Instance.FinishLoading();
    }

    public void UnloadScene(string sceneName, Action before, Action after)
    {
        StartCoroutine(_unloadScene(sceneName, before, after));
    }

    /// <summary>
    /// Same pattern as _LoadScene, but with explicit null checks and SceneManager's unload.
    /// </summary>
    IEnumerator _unloadScene(string sceneName, Action before, Action after) {
        IsLoading = true;

        while (!GameLoader.Instance.IsLoading()) {
            yield return null;
        }

        if (before != null)
        {
            before();
        }

        var ao = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
        while (!ao.isDone) {
            yield return null;
        }

        if (after != null)
        {
            after();
        }

        IsLoading = false;
        GameLoader.Instance.FinishLoading();
    }


    public void ExploreToStable(string strScene)
    {
        GameLoader.Instance.BlackLoading();
        // Started by method name, with strScene as its one argument.
        StartCoroutine("_ExploreToStable", strScene);
    }

    /// <summary>
    /// Order: leave explore, load the island scene singly, run OnEnterIsland, add the stable scene,
    /// wait for buildings, then call AfterGoToStable on the building housing currentDreamingDino,
    /// which must be a Stable.
    /// </summary>
    IEnumerator _ExploreToStable(string strScene)
    {
        IsLoading = true;
        while (!GameLoader.Instance.IsLoading())
        {
            yield return null;
        }

        ExploreMgr.Instance.ExitExplore();

        UnityEngine.AsyncOperation ao = null;
        ao = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Singleton<IslandDataMgr>.Instance.CurrentIsland.scene, UnityEngine.SceneManagement.LoadSceneMode.Single);
        while (!ao.isDone)
        {
            yield return null;
        }

        Core.Instance.OnEnterIsland();

        UnityEngine.AsyncOperation aoStable = null;
        aoStable = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(strScene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        while (!aoStable.isDone)
        {
            yield return null;
        }

        while (!BuildingMgr.Instance.isLoaded)
        {
            yield return null;
        }

        var bld = BuildingMgr.Instance.GetBuildingByID(DinosaurDataMgr.Instance.currentDreamingDino.m_rtData.m_curHouse);
        var stable = bld as Stable;
        stable.AfterGoToStable();
        IsLoading = false;
        GameLoader.Instance.FinishLoading();
    }

    /// <summary>
    /// col is a hex colour without its leading '#', e.g. "FF8800"; if parsing fails, the colour
    /// keeps whatever TryParseHtmlString leaves in c.
    /// </summary>
    public void SetHomeLandFog(int near, string col)
    {
        UnityEngine.Color c = UnityEngine.Color.white;
        UnityEngine.ColorUtility.TryParseHtmlString("#" + col, out c);
        UnityEngine.RenderSettings.fogStartDistance = near;
        UnityEngine.RenderSettings.fogColor = c;
    }

    private void OnApplicationQuit()
    {
    }

    public void OpenStoreUI()
    {
        // When payments are off, a message box opens instead of the store, with two empty strings
        // and true as its arguments.
        if (m_payment)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.StoreUI);
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty, string.Empty, true);
        }
    }
}
