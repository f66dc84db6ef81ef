// The rest of the start screen, each from the program's start: switch island, settings, rename, quit, GM console,
// sound, analytics, SDK sign-in, BootLoader and the debug components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts a fresh Game inside a using block and then drives it like a player. It checks
/// what the harness records: server requests, played audio clips, GUI draws, Java calls and
/// analytics events.
/// </summary>
public class CoreTests
{
    /// <summary>Starts the game and steps it to the island with its HUD; setUp runs on the Boot scene before Start,
    /// as inspector values would be set.</summary>
    static Game OnIsland(Action<Core> setUp = null)
    {
        // With start: false, Boot is loaded only below, after the sceneLoaded handler is attached.
        // Unity raises sceneLoaded after Awake and before Start, so setUp can change Core fields
        // before Core's Start reads them.
        var game = new Game(start: false);
        // The name filter limits setUp to the Boot scene, so later loads such as Island1 do not
        // invoke it again. A null setUp invokes nothing.
        void SetUp(Scene s, LoadSceneMode m) { if (s.name == "Boot") setUp?.Invoke(Game.Find<Core>()); }
        SceneManager.sceneLoaded += SetUp;
        try
        {
            SceneManager.LoadScene("Boot");
            // The island counts as ready only once both the main window and the top player bar are
            // open, not just one of them.
            game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<PlayerInfoTopUI>(), what: "MainUI and PlayerInfoTopUI");
        }
        finally { SceneManager.sceneLoaded -= SetUp; }
        return game;
    }

    /// <summary>
    /// Calls onClick directly, with no raycast or interactable check. A wrong path makes
    /// Transform.Find return null, and the call then throws NullReferenceException.
    /// </summary>
    static void Press(Component ui, string path) { ui.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void IslandButtonGoesToTheOtherIslandAndBack()
    {
        using (var game = OnIsland())
        {
            // The same button toggles between islands: from home island 1 this call goes to island
            // 2, and the call below on island 2 goes back.
            Game.Find<MainUI>().OnBtnChangeIsland();
            game.Until(() => IslandDataMgr.Instance.CurrentIsland.id == 2 && SceneManager.GetActiveScene().name == "Island2" && Game.IsOpen<MainUI>(), what: "Island2");
            // Last picks the newest entry request, so the check reads this switch's islandTID
            // rather than the one from the first login.
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/island/entry").Form["islandTID"]);

            Game.Find<MainUI>().OnBtnChangeIsland();
            // BuildingMgr.isLoaded is also awaited, because the building lookup below needs the
            // home island's buildings reloaded, not just the scene active.
            game.Until(() => IslandDataMgr.Instance.CurrentIsland.id == 1 && SceneManager.GetActiveScene().name == "Island1" && Game.IsOpen<MainUI>() && BuildingMgr.Instance.isLoaded, what: "back on Island1");
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/island/entry").Form["islandTID"]);
            Assert.NotNull(BuildingMgr.Instance.GetBuilding(1012, 1)); // the home island's buildings stand again
        }
    }

    [Fact]
    public void SettingsShowTheUidAndCopyItToTheClipboard()
    {
        using (var game = OnIsland())
        {
            // Emptying the clipboard first means the equality below can only hold if the copy
            // button wrote the uid.
            GUIUtility.systemCopyBuffer = "";
            Game.Find<MainUI>().OnBtnSetting();
            var settings = Game.Find<SettingPanelUI>();
            Assert.True(Game.IsOpen<SettingPanelUI>());
            string uid = PlayerMgr.Instance.Uid;
            // The uid sent with the login request is the one the player manager holds, and it is
            // also the text shown in the settings field.
            Assert.Equal(game.Server.Received.Last(r => r.Path == "/player/login").Form["uid"], uid);
            Assert.Equal(uid, settings.transform.Find("panel/uid/content").GetComponent<InputField>().text);

            Press(settings, "panel/uid/copy");
            Assert.Equal(uid, GUIUtility.systemCopyBuffer);
            Press(settings, "close");
            // Two frames pass before the check, so a close that takes effect after onClick returns
            // is still observed.
            game.Frames(2);
            Assert.False(Game.IsOpen<SettingPanelUI>());
        }
    }

    /// <summary>The clan hall still at level 0 asks for the player's name when its unlock reward is taken (LevelUpProgressUI's finish button).</summary>
    static PlayerNameUI OpenPlayerName(Game game)
    {
        // GetBuilding(1012, 1) is only meaningful after the buildings have loaded, so the wait
        // comes first.
        game.Until(() => BuildingMgr.Instance.isLoaded, what: "buildings");
        // The name window is asserted open with no frames in between, so taking the reward must
        // open it within this call.
        BuildingMgr.Instance.GetBuilding(1012, 1).SendGainUpgradeReward();
        Assert.True(Game.IsOpen<PlayerNameUI>());
        return Game.Find<PlayerNameUI>();
    }

    static void Name(PlayerNameUI ui, string name)
    {
        // Assigning text sets the field's value in one step, without simulating keystrokes.
        ui.transform.Find("imgBg/InputField").GetComponent<InputField>().text = name;
        Press(ui, "imgBg/btnOK");
    }

    [Fact]
    public void RenamingThePlayerShowsTheNewName()
    {
        using (var game = OnIsland())
        {
            var ui = OpenPlayerName(game);
            Assert.Equal("Up to 12 characters", ui.transform.Find("imgBg/Text").GetComponent<Text>().text);
            Name(ui, "Rexford");
            game.Until(() => Game.IsOpen<PlayerNameCompleteUI>(), what: "PlayerNameCompleteUI");
            // Single also asserts that exactly one rename request was sent for this one
            // confirmation.
            Assert.Equal("Rexford", game.Server.Received.Single(r => r.Path == "/player/rename").Form["name"]);
            var done = Game.Find<PlayerNameCompleteUI>();
            Assert.Equal("Rexford", done.transform.Find("imgBg/name").GetComponent<Text>().text);
            Assert.Equal("Rexford", PlayerMgr.Instance.playerInfo.m_strName);
            Assert.False(Game.IsOpen<PlayerNameUI>());

            Press(done, "imgBg/btnOK"); // the clan hall's unlock reward follows the name
            // The reward request is counted with an exact value of 1, so pressing OK once must
            // send it once.
            game.Until(() => game.Requests("/building/gainUpgradeRewards") == 1, what: "the clan hall's reward");
            Assert.False(Game.IsOpen<PlayerNameCompleteUI>());
        }
    }

    [Fact]
    public void NamesAreCutToTheLimitSymbolsRefusedAndATakenNameShowsItsMessage()
    {
        using (var game = OnIsland())
        using (var http = new HttpClient())
        {
            // another player already holds the name "Taken"
            var entry = http.PostAsync(game.Server.BaseUrl + "/account/entry", new FormUrlEncodedContent(new Dictionary<string, string> { { "pid", "other-device" } })).Result.Content.ReadAsStringAsync().Result;
            // The reply's data.uid identifies the second account that the HttpClient just created
            // under the pid "other-device".
            string other = (string)Newtonsoft.Json.Linq.JObject.Parse(entry)["data"]["uid"];
            // Renaming that second account to "Taken" through the server directly makes the name
            // already held when the game's player asks for it.
            http.PostAsync(game.Server.BaseUrl + "/player/rename", new FormUrlEncodedContent(new Dictionary<string, string> { { "uid", other }, { "name", "Taken" } })).Wait();

            var ui = OpenPlayerName(game);
            // Symbols, a space and digits with no letters: the refusal happens in the client,
            // shown as a message box with no server call.
            Name(ui, "!!! 123");
            Assert.True(Game.IsOpen<MessageBoxUI>(), "a name of symbols only is refused");
            Assert.Equal("This name is not allowed.", Game.Find<MessageBoxUI>().m_txtContent.text); // UI_Text_0137
            // The one counted rename is the HttpClient request above, which proves the refused
            // name never reached the server.
            Assert.Equal(1, game.Requests("/player/rename")); // only the other player's

            Name(ui, "Taken");
            // All MessageBoxUI objects are searched for an active one with this text, so the box
            // left from the earlier refusal cannot satisfy or block the wait.
            game.Until(() => UnityEngine.Object.FindObjectsOfType<MessageBoxUI>().Any(m => m.isActiveAndEnabled && m.m_txtContent.text == "This name is already taken."), what: "the taken-name message (UI_Text_0156)");
            Assert.Equal("Taken", game.Server.Received.Last(r => r.Path == "/player/rename").Form["name"]);
            Assert.True(Game.IsOpen<PlayerNameUI>());
            // Ten frames give a possible drop back to the title time to send a new entry request
            // before the count is checked.
            game.Frames(10);
            // The two entries are the game's own start and the HttpClient account above; a third
            // would mean the taken name sent the player back to title.
            Assert.Equal(2, game.Requests("/account/entry")); // no return to title

            Name(ui, "Tyrannosaurus Rex!");
            game.Until(() => Game.IsOpen<PlayerNameCompleteUI>(), what: "PlayerNameCompleteUI");
            // "Tyrannosaurus Rex!" has 18 characters, and its first 12 are "Tyrannosauru". The
            // space and "!" are kept in the input because letters are present, and the cut happens
            // before the request is sent.
            Assert.Equal("Tyrannosauru", game.Server.Received.Last(r => r.Path == "/player/rename").Form["name"]);
            Assert.Equal("Tyrannosauru", PlayerMgr.Instance.playerInfo.m_strName);
        }
    }

    [Fact]
    public void EscapeAsksToQuitCancelClosesAndConfirmQuits()
    {
        using (var game = OnIsland())
        {
            var exit = Game.Find<GameExitUI>();
            Transform root = exit.transform.Find("root");
            // The quit dialog's root starts inactive; Escape is what shows it.
            Assert.False(root.gameObject.activeSelf);
            // The key is tapped and then two frames are stepped, so the dialog's input handling
            // sees the press in its update.
            Input.TapKey(KeyCode.Escape);
            game.Frames(2);
            Assert.True(root.gameObject.activeSelf);
            Press(exit, "root/close");
            // Only the clip name after the last "/" is compared, so the folder part of the played
            // path does not matter.
            Assert.Equal("click_common", AudioSource.Played.Last().Split('/').Last());
            Assert.False(root.gameObject.activeSelf);
            // Cancel only hides the dialog; no quit has been requested yet.
            Assert.False(Engine.QuitRequested);

            Input.TapKey(KeyCode.Escape);
            game.Frames(2);
            Press(exit, "root/panel/confirm");
            Assert.True(Engine.QuitRequested);
        }
    }

    /// <summary>Taps the open console's field, types a line and presses Enter: the field ends its edit (Boot's
    /// onEndEdit listener calls LoseFocus) in the frame of the key.</summary>
    static void RunCommand(Game game, string line)
    {
        var tool = Game.Find<CommandTool>();
        // The pointer click gives the field focus first, so Return ends its edit and the console
        // takes the line.
        tool.m_input.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        tool.m_input.text = line;
        Input.TapKey(KeyCode.Return);
        // One frame is enough, because the edit ends in the frame of the key.
        game.Frames(1);
    }

    [Fact]
    public void ConsoleOpensOnTabAndRunsItsCommands()
    {
        using (var game = OnIsland())
        {
            var tool = Game.Find<CommandTool>();
            Input.TapKey(KeyCode.Tab);
            game.Frames(2);
            Assert.True(tool.transform.Find("root").gameObject.activeSelf);
            // Tab both shows the console and focuses its field, so commands can be typed right
            // away.
            Assert.True(tool.m_input.isFocused);

            var fps = Core.Instance.GetComponent<FPSDisplay>();
            // "#fps" toggles the frame-rate display on Core: the first run turns it off and the
            // second turns it back on.
            RunCommand(game, "#fps");
            Assert.False(fps.enabled);
            RunCommand(game, "#fps");
            Assert.True(fps.enabled);

            var cloud = GameObject.Find("/SceneRoot/CloudShadow");
            RunCommand(game, "#cloud");
            // "#cloud" deactivates the scene's cloud shadow object under SceneRoot.
            Assert.False(cloud.activeSelf);

            RunCommand(game, "#suc");
            // The counter shows the user center opened once, in response to "#suc".
            Assert.Equal(1, Ixnelix.IxnelixAccount.StandInUserCenterShown);

            RunCommand(game, "#rtm connect");
            RunCommand(game, "#rtm auth");
            // The history lists the newest line first, each line preceded by "\n", and repeated
            // lines such as "#fps" are kept.
            Assert.Equal("\n#rtm auth\n#rtm connect\n#suc\n#cloud\n#fps\n#fps", tool.m_historyBoard.text);

            RunCommand(game, "#gm addcoin");
            // A GM order makes the game log in again, so the wait is for a second login request
            // with the main window back.
            game.Until(() => game.Requests("/player/login") == 2 && Game.IsOpen<MainUI>(), what: "reload after the GM order");
            var gm = game.Server.Received.Single(r => r.Path == "/gm/exec");
            // The code sent is everything after "#gm", including its leading space.
            Assert.Equal(" addcoin", gm.Form["code"]);
            Assert.Equal(PlayerMgr.Instance.Uid, gm.Form["uid"]);
            // After the reload the console root is inactive again.
            Assert.False(tool.transform.Find("root").gameObject.activeSelf);
        }
    }

    [Fact]
    public void IslandMusicButtonClicksAndBirdsAreHeard()
    {
        using (var game = OnIsland())
        {
            // The farm background music is already among the clips played on the way to the
            // island.
            Assert.Contains("bgm_farm", AudioSource.Played.Select(c => c.Split('/').Last()));

            // a button of a window that its prefab gives a SoundButton
            Game.Find<MainUI>().OnBtnSetting();
            game.Frames(1);
            // Recording the count before the press lets Skip isolate the clips the press caused,
            // and Single asserts there was exactly one.
            int before = AudioSource.Played.Count;
            Press(Game.Find<SettingPanelUI>(), "panel/uid/copy");
            Assert.Equal("click_common", AudioSource.Played.Skip(before).Single().Split('/').Last());
            Press(Game.Find<SettingPanelUI>(), "close");

            int heard = AudioSource.Played.Count;
            // 30 × 11 = 330 frames, which is 11 s at the 30 frames a second checked by the
            // frame-rate fact. That is longer than the 10 s upper bound of the bird interval, so
            // at least one bird clip must play.
            game.Frames(30 * 11); // the bird sounds come every 5 to 10 s
            Assert.Contains(AudioSource.Played.Skip(heard).Select(c => c.Split('/').Last()), c => c == "bird_1" || c == "bird_2");
        }
    }

    [Fact]
    public void AnalyticsEventsReachTheSdkSinksAndTheGrayLogTheServer()
    {
        // The platform and the Java call count are saved first. The platform is restored in
        // finally, and Skip(calls) counts only calls made during this fact.
        var platform = Application.platform;
        int calls = AndroidJavaClass.Calls.Count;
        try
        {
            Application.platform = RuntimePlatform.Android; // the Android build reports to its Java interface when enableFlurry
            // enableFlurry is set through setUp, so it already holds when Core's Start runs.
            using (var game = OnIsland(core => core.enableFlurry = true))
            {
                // a new player's first entry counts as reaching level 1
                Assert.Contains("adjust:pajvul", Ixnelix.IxnelixAnalytics.Events);
                // Distinct collapses repeated calls: every Java call made here went to the single
                // analytics-event method.
                Assert.Equal(new[] { "com.dino.island.SDKInterface.OnAnalyticsEvent" }, AndroidJavaClass.Calls.Skip(calls).Distinct().ToArray());

                // a dreaming dinosaur's dream starts (the stable's dream button): the gray log reaches the server
                DinosaurDataMgr.Instance.GetDinoByID(3).StartDream();
                // Exactly one gray-log request is awaited; the form check below ties it to the
                // current player's uid.
                game.Until(() => game.Requests("/system/graylog") == 1, what: "gray_log");
                var log = game.Server.Received.Single(r => r.Path == "/system/graylog");
                Assert.Equal(PlayerMgr.Instance.Uid, log.Form["uid"]);
            }
        }
        finally { Application.platform = platform; }
    }

    [Fact]
    public void WithTheSdkOnTheExpressSessionLogsInAsIxnelix()
    {
        using (var game = OnIsland(core => core.enableIxnelixSdk = true))
        {
            // Setting enableIxnelixSdk in setUp makes the SDK report itself installed before
            // login.
            Assert.True(Ixnelix.IxnelixSdk.Instance.IsSdkInstalled());
            var entry = game.Server.Received.Single(r => r.Path == "/account/entry");
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, entry.Form["pid"]);
            // platformType is the enum's integer value as text, as the server form carries it.
            Assert.Equal(((int)PlatformType.Ixnelix).ToString(), entry.Form["platformType"]);
            Assert.StartsWith("sk-", entry.Form["token"]);
            // The sandbox flag is sent as the string "1".
            Assert.Equal("1", entry.Form["sandbox"]);
            // The server status query carries the same device identifier as the entry request.
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, game.Server.Received.Single(r => r.Path == "/status/server/query").Form["pid"]);
            Assert.Contains("sdk:startGameServer", Ixnelix.IxnelixAnalytics.Events);
            Assert.Contains("facebook:level_up_1", Ixnelix.IxnelixAnalytics.Events);

            GameLoader.Instance.ShowUserCenter();
            // The counter reaching 1 shows the user-center call went to the SDK account interface.
            Assert.Equal(1, Ixnelix.IxnelixAccount.StandInUserCenterShown);
            Input.TapKey(KeyCode.Escape);
            game.Frames(2);
            Press(Game.Find<GameExitUI>(), "root/panel/confirm");
            // Confirming quit makes the end-of-session event the newest analytics event.
            Assert.Equal("sdk:endGameServer", Ixnelix.IxnelixAnalytics.Events.Last());
        }
    }

    static BootLoader SceneBootLoader(string scene)
    {
        var go = new GameObject("BootLoader");
        // The component is added from code, so the fields below are assigned after it exists but
        // before its first frame.
        var loader = go.AddComponent<BootLoader>();
        loader.SceneName = scene;
        loader.SceneAssetBundle = "scenes";
        // IsAdditive keeps Island1 loaded next to the new scene, which the last assertion relies
        // on.
        loader.IsAdditive = true;
        return loader;
    }

    [Fact]
    public void BootLoaderLoadsItsSceneThroughTheBundleManagerOnlyWhenItIsSetUp()
    {
        using (var game = OnIsland())
        {
            // The current bundle setting is saved so the finally block restores it even if an
            // assertion fails.
            var settings = AssetBundles.Manager.Settings.CurrentSetting;
            try
            {
                // With no setting, the loader logs an error and loads nothing.
                AssetBundles.Manager.Settings.CurrentSetting = null; // not set up in the editor
                var idle = SceneBootLoader("Empty");
                game.Frames(5);
                Assert.False(SceneManager.GetSceneByName("Empty").isLoaded);
                // Unity's overloaded != reports a destroyed object as null, so true here means the
                // loader still exists.
                Assert.True(idle != null, "it stays, having logged its error");
                // The idle loader is destroyed before the setting is restored, so it cannot start
                // loading afterwards.
                UnityEngine.Object.Destroy(idle.gameObject);
            }
            finally { AssetBundles.Manager.Settings.CurrentSetting = settings; }

            var loader = SceneBootLoader("Empty");
            game.Until(() => SceneManager.GetActiveScene().name == "Empty", what: "the BootLoader's scene active");
            // One more frame lets the loader's own Destroy complete before the null check.
            game.Frames(1);
            // The null comparison is true once Unity has destroyed the loader's object.
            Assert.True(loader == null, "done, it destroys itself");
            Assert.True(SceneManager.GetSceneByName("Island1").isLoaded, "loaded additively");
        }
    }

    [Fact]
    public void FrameRateDisplaysShowThirtyFramesASecond()
    {
        using (var game = OnIsland())
        {
            // HUDFPS as a scene holds it: on an object with its GUIText
            var hud = new GameObject("HUDFPS");
            var text = hud.AddComponent<GUIText>();
            // The GUIText is added to the same object before HUDFPS, the way the scene comment
            // describes it.
            hud.AddComponent<HUDFPS>();
            // 90 frames is three seconds at 30 frames a second, enough for both displays to settle
            // on a value.
            game.Frames(90);
            // GUI.Drawn records each drawn label as "label:" plus its text; FPSDisplay shows the
            // whole number 30.
            Assert.Contains("label:30", GUI.Drawn); // FPSDisplay on _Core
            Assert.Equal("30.00 FPS", text.text);
            // At 30 frames a second HUDFPS colours its text green.
            Assert.Equal(Color.green, text.material.color);
        }
    }

    [Fact]
    public void PathFindingTestMovesItsCubeToTheShiftClickedGround()
    {
        using (var game = OnIsland())
        {
            new GameObject("Test_PathFinding").AddComponent<ModuleTest.Test_PathFinding>();
            game.Frames(1);
            // Single asserts the component created exactly one cube with a RigidMovementCtrl in
            // its first frame.
            var cube = UnityEngine.Object.FindObjectsOfType<RigidMovementCtrl>().Single();
            Assert.Equal(10f, cube.m_movementSpeed);

            var screen = new Vector2(800, 300);
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(screen.x, screen.y, 0));
            float dist;
            new Plane(Vector3.up, Vector3.zero).Raycast(ray, out dist);
            // The expected target is where the main camera's ray through the screen point meets
            // the plane y = 0.
            Vector3 ground = ray.GetPoint(dist);

            // Shift is held across both pointer down and pointer up, because the component reacts
            // only to shift-clicks.
            Input.PressKey(KeyCode.LeftShift);
            Input.PointerDown(screen);
            game.Frames(1);
            Input.PointerUp(screen);
            Input.ReleaseKey(KeyCode.LeftShift);
            // At most 300 frames are allowed for the cube to report arrival.
            game.Until(() => cube.HasReachTarget(), 300, "the cube's arrival");
            Vector3 p = cube.transform.position;
            // Only x and z are compared, each within 0.3 units; the cube's height is ignored.
            Assert.True(Mathf.Abs(p.x - ground.x) < 0.3f && Mathf.Abs(p.z - ground.z) < 0.3f, "at " + p + ", clicked " + ground);
        }
    }

    [Fact]
    public void EnterFacilityTestCreatesADinosaurThatWalksIntoTheHome()
    {
        using (var game = OnIsland())
        {
            Core.Instance.GoToHugeHabitat();
            game.Until(() => SceneManager.GetActiveScene().name == "HugeHabitat" && Game.IsOpen<HugeHabitatUI>(), what: "the huge habitat");

            // the test scene's objects: a home with its door, and the test component naming it
            var home = new GameObject("Home").AddComponent<HomeCtrl>();
            // The door is a child named "entry" at (4, 0, 4), the point the dinosaur walks to.
            var entry = new GameObject("entry").transform;
            entry.SetParent(home.transform);
            entry.position = new Vector3(4, 0, 4);
            var test = new GameObject("TestEnterFacility").AddComponent<TestEnterFacility>();
            test.dinoType = 1003;
            test.dinoLevel = 3;
            test.facility = home.gameObject;

            // The habitat's dinosaurs are recorded first, so Except below isolates the one
            // "create" adds.
            var before = UnityEngine.Object.FindObjectsOfType<HugeHabitatDinosaur>();
            GUI.Click("create");
            game.Frames(1);
            var dino = UnityEngine.Object.FindObjectsOfType<HugeHabitatDinosaur>().Except(before).Single();
            // The new dinosaur's speed is the upgrade data speed for type 1003 at level 3.
            Assert.Equal(DinosaurDataMgr.Instance.GetDinoUpgradeData(1003, 3).speed, dino.GetComponent<RigidMovementCtrl>().m_movementSpeed);

            GUI.Click("go to facility");
            game.Frames(1);
            // Once the dinosaur heads for the door, the home reports itself unavailable.
            Assert.False(home.IsAvailable(), "the dinosaur holds the door");
            // At most 900 frames are allowed for the dinosaur to come within 0.5 units of the
            // door.
            game.Until(() => Vector3.Distance(dino.transform.position, entry.position) < 0.5f, 900, "the dinosaur at the door");
        }
    }

    [Fact]
    public void GroomHelperStartsGroomingAndDragsTheBrush()
    {
        using (var game = OnIsland())
        {
            // the test scene's objects: the groom camera with its mask material, a skinned dinosaur, the helper
            var target = new GameObject("dino").transform;
            // A SkinnedMeshRenderer under the target gives the groom a mesh to work on.
            new GameObject("body").AddComponent<SkinnedMeshRenderer>().transform.SetParent(target);
            var groomGo = new GameObject("GroomCamera");
            // The camera's z of -5 is the depth checked again after the drag.
            groomGo.transform.position = new Vector3(0, 0, -5);
            groomGo.AddComponent<Camera>();
            var groom = groomGo.AddComponent<Groom>();
            groom.m_matMask = Resources.Load<Material>("Materials/GroomMask");
            groom.m_target = target;
            var helper = new GameObject("GroomHelper").AddComponent<GroomHelper>();
            helper.m_groom = groom;
            // A 4 × 4 texture fills the helper's test texture field.
            helper.m_testTex = new Texture2D(4, 4);
            game.Frames(1);
            // Before START is pressed, the helper draws both its START and CHECK buttons.
            Assert.Contains("button:START", GUI.Drawn);
            Assert.Contains("button:CHECK", GUI.Drawn);

            GUI.Click("START");
            game.Frames(2);
            Assert.NotNull(groomGo.GetComponent<Camera>().targetTexture); // the camera renders into the mask
            // START gives the groom camera a render target and an orthographic size of 0.2.
            Assert.Equal(0.2f, groomGo.GetComponent<Camera>().orthographicSize);

            var screen = new Vector2(700, 400);
            // The expected point is the screen point at depth 0 from the main camera.
            Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
            Input.PointerDown(screen);
            game.Frames(1);
            Input.PointerUp(screen);
            // The drag moves the groom camera to the point's x and y while its z stays at -5.
            Assert.Equal(new Vector3(world.x, world.y, -5), groom.transform.position);
        }
    }
}
