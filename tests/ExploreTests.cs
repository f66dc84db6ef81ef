// Exploration jobs: the dock, world and map selection, a run in a map scene and its end - each from the start as
// the player reaches it. The screens, models and maps are the shipped manifests (src/Resources, src/Scenes); the
// tests lay nothing and act as a player.
using System.Linq;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test opens its own Game inside a using block, so a run starts from a fresh login and is
/// disposed at the end. Helpers are internal static and keyed to shipped UI paths such as
/// "island_group/island_0" and "bottom/pause", so a renamed node in a prefab breaks them with a
/// null reference. Waits go through game.Until with a "what" label that names the failed wait, and
/// fixed pauses go through game.Frames. Timings in frames assume 30 frames per second, as the 30 *
/// 40 and 8 * 30 bounds below do.
/// </summary>
public class ExploreTests
{
    /// <summary>Logged in on the island with its buildings.</summary>
    internal static Game Start(System.Action<GameServer.Server> configure = null)
    {
        // The configure callback runs against the fake server before login, which is how tests
        // edit the profile. The wait needs both conditions because TheDock and every helper built
        // on it read BuildingMgr, which holds nothing useful until isLoaded is true.
        var game = new Game(configure);
        game.Until(() => Game.IsOpen<MainUI>() && BuildingMgr.Instance.isLoaded, what: "MainUI and the buildings");
        return game;
    }

    /// <summary>
    /// The cast throws if building 1015 is not a Dock. StartAtDockLevel2 edits the profile entry
    /// with the same tid 1015, so the two must stay in step.
    /// </summary>
    static Dock TheDock { get { return (Dock)BuildingMgr.Instance.GetBuilding(1015, 1); } }

    /// <summary>Taps the dock (the first tap gathers the egg lying on it) until its boat screen opens.</summary>
    static ExploreBoatUI TapDock(Game game)
    {
        // The dock is read once so that both taps and the egg lookup use the same instance and the
        // same m_rtData.m_id.
        Dock dock = TheDock;
        dock.On_SimpleTap();
        // The first tap only gathers the egg. The wait stops when the egg manager no longer holds
        // egg data for this building, and only then can the second tap open the boat screen.
        game.Until(() => DinoEggMgr.Instance.GetBuilidngEggData(dock.buildData.m_rtData.m_id) == null, what: "the egg gathered");
        dock.On_SimpleTap();
        // Two frames let the boat UI instantiate its chart buttons before Find reads it.
        game.Frames(2);
        return Game.Find<ExploreBoatUI>();
    }

    /// <summary>
    /// The chart prefab's parent holds the template and its clones. The callers pick clones by the
    /// name "m_chartPre(Clone)" so that the template itself is never counted.
    /// </summary>
    static Transform Charts(ExploreBoatUI boat) { return boat.m_chartPre.transform.parent; }

    internal static SelectWorldPanel OpenAdventure(Game game)
    {
        var boat = TapDock(game);
        // The true flag includes inactive children. The first clone is the Adventure chart, as the
        // dock test asserts from the chart order.
        Charts(boat).GetComponentsInChildren<Button>(true).First(b => b.name == "m_chartPre(Clone)").onClick.Invoke();
        // The world panel is only usable once its "mask" child has been deactivated. Tapping
        // islands before that point would hit a covered panel.
        game.Until(() => Game.IsOpen<ExploreEntryUI>() && !Game.Find<SelectWorldPanel>().transform.Find("mask").gameObject.activeSelf, what: "the world map");
        return Game.Find<SelectWorldPanel>();
    }

    internal static PreBattle.PreBattleUI TapIsland(Game game, SelectWorldPanel panel, int i)
    {
        // Island i is the zero-based child "island_" + i. For example, i = 0 gives island_0, and
        // CurrentIsland then reads 1.
        panel.transform.Find("island_group/island_" + i).GetComponent<Button>().onClick.Invoke();
        game.Frames(2);
        // When the tap is refused no preview opens, and the refusal tests expect this to return
        // null. Callers that need a preview must check it.
        return Game.Find<PreBattle.PreBattleUI>();
    }

    /// <summary>The texts of the tips on screen (a tip fades out by itself; several can show at once).</summary>
    internal static string[] Tips() { return Object.FindObjectsOfType<SimpleTipUI>().Where(t => t.isActiveAndEnabled).Select(t => t.m_txtTip.text).ToArray(); }

    /// <summary>Island 1 of Fern Valley, dinosaur 1 picked in the list, Go: until the map scene runs with its HUD.</summary>
    internal static void EnterMap(Game game)
    {
        // Index 0 is the first island, and with the default profile it is the only island the
        // player may enter.
        var pre = TapIsland(game, OpenAdventure(game), 0);
        PickDinosaurAndGo(game, pre, "DinoSelect/need/select/select");
        // The wait checks the scene name, the HUD and that the dinosaur controller reports itself
        // available. Checking the scene alone would let steps start before the dinosaur can move.
        game.Until(() => SceneManager.GetActiveScene().name == "Map_Fern_01" && Game.IsOpen<ExploreMainUI>() && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "the map");
        // Two extra frames let the HUD fill its texts before tests read them.
        game.Frames(2);
    }

    /// <summary>The preview's select button → DinoListUI: dinosaur 1, OK → Go.</summary>
    internal static void PickDinosaurAndGo(Game game, PreBattle.PreBattleUI pre, string select, int dinosaur = 1)
    {
        // The select path differs by mode. Adventure previews use "need/select/select", while the
        // survival preview uses "need/require/select".
        pre.transform.Find(select).GetComponent<Button>().onClick.Invoke();
        game.Frames(2);
        var list = Game.Find<DinoListUI>();
        // First throws if no list item carries that dinosaur id. The click is sent with no pointer
        // event data.
        list.GetComponentsInChildren<DinoItemBase>().First(i => i.DinoData.m_rtData.m_id == dinosaur).OnPointerClick(null);
        // OK closes the list and hands the picked dinosaur to the preview. The two frames that
        // follow let the preview refresh before Go is pressed.
        list.OnBtnOK();
        game.Frames(2);
        // Go is only pressed here. Waiting for the map scene is left to the caller, because the
        // scene and its conditions differ between modes.
        pre.transform.Find("BtnGo").GetComponent<Button>().onClick.Invoke();
    }

    internal static void Drag(Game game, Vector2 dir, int frames)
    {
        var pad = UITouchPad.Instance;
        // The touch starts from a fixed pad point (300, 300), and dir is added to it. A dir of (0,
        // 100) is therefore a drag straight up the pad.
        var from = new Vector2(300, 300);
        pad.TouchBegin(new PointerEventData(EventSystem.current) { pointerId = 0, position = from });
        pad.Drag(new PointerEventData(EventSystem.current) { pointerId = 0, position = from + dir });
        // The touch is held for the given number of frames. The dinosaur moves or turns only while
        // the touch lasts, so more frames carry it further.
        game.Frames(frames);
        // The touch ends at the same point as the drag, so releasing adds no further movement.
        pad.TouchEnd(new PointerEventData(EventSystem.current) { pointerId = 0, position = from + dir });
    }

    /// <summary>Short drags on the touch pad towards the object (a drag turns by the camera's yaw) until it is gone.</summary>
    static void WalkTo(Game game, Component target, int steps = 40)
    {
        // target != null uses Unity's null check, which is true once the object is destroyed. The
        // loop therefore ends when the target is gone, or after the given number of steps.
        for (int i = 0; i < steps && target != null; i++) Step(game, target.transform.position);
    }

    internal static void Step(Game game, Vector3 to)
    {
        // The world offset to the target is turned into the camera's frame by undoing the combined
        // yaw. For example, with a total yaw of 90 degrees and the target due +x, the inverse
        // rotation maps (1, 0, 0) to (0, 0, 1), which is a drag straight up the pad.
        Vector3 d = Quaternion.Inverse(Quaternion.Euler(0, ExploreMgr.Instance.CameraYawByTrigger + ExploreMgr.Instance.CameraFixedYaw, 0)) * (to - DinoPos);
        // Only the x and z parts are kept and scaled to a 100-unit drag held for 2 frames, so each
        // step is short and the direction is recomputed every time. When the dinosaur is on the
        // target, normalized gives a zero vector and the drag does not move it.
        Drag(game, new Vector2(d.x, d.z).normalized * 100, 2);
    }

    internal static Vector3 DinoPos { get { return ExploreMgr.Instance.CurrentDinosaurGO.transform.position; } }

    [Fact]
    public void DockOpensItsBoatWithTheModesAndAdventureOpensTheWorldMap()
    {
        using (var game = Start())
        {
            var boat = TapDock(game);
            // The null check comes first, because TapDock returns whatever Find gives back.
            Assert.True(boat != null && boat.isActiveAndEnabled, "ExploreBoatUI opens");
            Assert.Equal("Dock Lv1", boat.m_txtLevel.text);
            // Cast<Transform> walks direct children only, and the name filter drops the template.
            // This keeps the order the boat laid out: Adventure, Survival, Team.
            var charts = Charts(boat).Cast<Transform>().Where(c => c.name == "m_chartPre(Clone)").ToList();
            Assert.Equal(new[] { "Adventure", "Survival", "Team" }, charts.Select(c => c.transform.Find("name").GetComponent<Text>().text));
            // At dock level 1 only Adventure has its "lock" child inactive. StartAtDockLevel2
            // raises the dock level for the Survival tests.
            Assert.Equal(new[] { false, true, true }, charts.Select(c => c.transform.Find("lock").gameObject.activeSelf));

            charts[0].GetComponent<Button>().onClick.Invoke();
            game.Until(() => Game.IsOpen<ExploreEntryUI>(), what: "ExploreEntryUI");
            // The Adventure chart maps to Chart.Common, not to a chart named Adventure.
            Assert.Equal(Chart.Common, Game.Find<ExploreEntryUI>().GetChart());
        }
    }

    [Fact]
    public void WorldMapShowsTheWorldAndItsIslandOpensTheBattlePreview()
    {
        using (var game = Start())
        {
            var panel = OpenAdventure(game);
            // The world map opens on world 1.
            Assert.Equal(1, ExploreMgr.Instance.CurrentWorld);
            Assert.Equal("Fern Valley", panel.transform.Find("title/bg/text").GetComponent<Text>().text);
            // island_1 is shown but, as the refusal tests check, it is not enterable by a new
            // player.
            Assert.True(panel.transform.Find("island_group/island_1").gameObject.activeSelf, "the world's second island shows");

            var pre = TapIsland(game, panel, 0);
            Assert.True(pre != null && pre.isActiveAndEnabled, "PreBattleUI opens");
            Assert.Equal(1, ExploreMgr.Instance.CurrentIsland);
            Assert.Equal("Fern Meadow", pre.transform.Find("Map/name").GetComponent<Text>().text);
            // The energy label is read straight from the preview's Go button.
            Assert.Equal("2/20", pre.transform.Find("BtnGo/Energy").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void PickingADinosaurInThePreviewShowsItsGoButtonReady()
    {
        using (var game = Start())
        {
            var pre = TapIsland(game, OpenAdventure(game), 0);
            var go = pre.transform.Find("BtnGo").GetComponent<Image>();
            // The Go button uses the shared gray material until a dinosaur is picked. Comparing
            // material references, not colours, is what detects that state.
            Assert.Equal(PreHoldEffectMgr.instance.m_matGray, go.material); // no dinosaur yet
            pre.transform.Find("DinoSelect/need/select/select").GetComponent<Button>().onClick.Invoke();
            game.Frames(2);
            var list = Game.Find<DinoListUI>();
            list.GetComponentsInChildren<DinoItemBase>().First(i => i.DinoData.m_rtData.m_id == 1).OnPointerClick(null);
            list.OnBtnOK();
            game.Frames(2);
            // After OK, the preview swaps its "need" slot for the "dino" view of the picked
            // dinosaur.
            Assert.True(pre.transform.Find("DinoSelect/dino").gameObject.activeSelf, "the picked dinosaur shows");
            Assert.NotEqual(PreHoldEffectMgr.instance.m_matGray, go.material);
        }
    }

    [Fact]
    public void TappingAWorldIconOrSwipingMoreThanHalfAPageChangesTheWorldAndItsTitle()
    {
        // The profile edit raises the player to level 5 so that the second world's button accepts
        // the tap.
        using (var game = Start(s => s.EditProfile = pr => pr["levelInfo"]["level"] = 5)) // Ash Hills opens at level 5
        {
            var panel = OpenAdventure(game);
            var title = panel.transform.Find("title/bg/text").GetComponent<Text>();
            // The icon world_1 is zero-based, so it selects world 2. The title changes over
            // several frames, hence the 30-frame wait.
            panel.transform.Find("panel/viewport/content/world_1/button").GetComponent<Button>().onClick.Invoke();
            game.Until(() => title.text == "Ash Hills", maxFrames: 30, what: "the second world's title");
            Assert.Equal(2, ExploreMgr.Instance.CurrentWorld);

            // A positive x delta pages back towards world 1. The same event object is sent as
            // begin, drag and end, so the whole swipe is one delta.
            var swipe = new PointerEventData(EventSystem.current) { delta = new Vector2(Screen.width * 0.4f, 0) }; // back, short of half a page
            panel.OnBeginDrag(swipe); panel.OnDrag(swipe); panel.OnEndDrag(swipe);
            // Fifteen frames give the panel time to settle back. CurrentWorld must still be 2,
            // because 0.4 of the screen width is under half a page.
            game.Frames(15);
            Assert.Equal(2, ExploreMgr.Instance.CurrentWorld);
            // At 0.6 of the screen width the swipe passes half a page, and the panel pages back to
            // world 1.
            swipe.delta = new Vector2(Screen.width * 0.6f, 0);
            panel.OnBeginDrag(swipe); panel.OnDrag(swipe); panel.OnEndDrag(swipe);
            game.Until(() => title.text == "Fern Valley", maxFrames: 30, what: "the first world's title");
            Assert.Equal(1, ExploreMgr.Instance.CurrentWorld);
        }
    }

    [Fact]
    public void AnIslandBeforeItsPredecessorIsRefusedByATipThatLeavesTheWorldMapInPlace()
    {
        // At level 2 the player level allows island 2, so the refusal comes from island 1 not
        // being finished yet. StartOnFernCreek adds a map record to get past this.
        using (var game = Start(s => s.EditProfile = pr => pr["levelInfo"]["level"] = 2))
        {
            var panel = OpenAdventure(game);
            Assert.Null(TapIsland(game, panel, 1));
            // The expected tip text is looked up through LocalizationMgr, so the assertion holds
            // in any language.
            Assert.Contains(LocalizationMgr.Instance.GetString("UI_Text_0243"), Tips());
            var pre = TapIsland(game, panel, 0);
            // Closing the preview must leave the world panel and ExploreEntryUI open underneath
            // it.
            pre.transform.Find("BtnClose").GetComponent<Button>().onClick.Invoke();
            game.Frames(2);
            Assert.True(panel.gameObject.activeInHierarchy, "the world panel shows again under the closed preview");
            Assert.True(Game.IsOpen<ExploreEntryUI>());
        }
    }

    static Game StartAtDockLevel2(System.Action<GameServer.Server> more = null)
    {
        return Start(s =>
        {
            // Every building with tid 1015 in the profile is set to level 2.
            s.EditProfile = pr => { foreach (var b in pr["islandInfo"]["buildings"]) if ((int)b["tid"] == 1015) b["level"] = 2; };
            // The extra configure runs after EditProfile has been assigned. It must add to it with
            // +=, as Tired does, or it replaces the dock edit.
            more?.Invoke(s);
        });
    }

    /// <summary>The dock's second mode, Survival, until its world view shows.</summary>
    static void OpenSurvival(Game game)
    {
        var boat = TapDock(game);
        // ElementAt(1) is the second chart clone, Survival. This only works at dock level 2, where
        // its lock is off.
        Charts(boat).GetComponentsInChildren<Button>(true).Where(b => b.name == "m_chartPre(Clone)").ElementAt(1).onClick.Invoke();
        game.Until(() => Game.IsOpen<ExploreEntryUI>() && !Game.Find<SelectWorldPanel>().transform.Find("mask").gameObject.activeSelf, what: "the survival world view");
    }

    [Fact]
    public void SurvivalAtDockLevel2QueriesItsMapsAndShowsTheirRemainingTime()
    {
        using (var game = StartAtDockLevel2())
        {
            OpenSurvival(game);
            Assert.Equal(Chart.Survival, Game.Find<ExploreEntryUI>().GetChart());
            // Single requires exactly one /map/query request, and mode "2" is the survival form
            // value.
            Assert.Equal("2", game.Server.Received.Single(r => r.Path == "/map/query").Form["mode"]);
            // Survival opens on world 4 in this setup, and its map group is fetched from
            // ExploreSurvivalMgr.
            Assert.Equal(4, ExploreMgr.Instance.CurrentWorld);
            var group = ExploreSurvivalMgr.Instance.GetMapByWorldId(4);
            Assert.Equal(new[] { 4 }, group.tags);
            // 1209600 seconds is 14 days. The 60-second slack covers the frames that pass between
            // the server reply and this read.
            Assert.InRange(group.refreshRemainTime, 1209600 - 60, 1209600);
            var time = Game.Find<SelectWorldPanel>().transform.Find("title/descsurvival/timebg/Text").GetComponent<Text>().text;
            // The shown time is built by the same Utility helper and flag, so the text must match
            // that formatting exactly.
            Assert.Equal(Utility.GetTimeBySeconds(group.refreshRemainTime, true), time);
            Assert.StartsWith("33", time);
        }
    }

    [Fact]
    public void IslandIsRefusedAboveThePlayerLevelWithoutAnIdleAdultAndWithoutDockEnergy()
    {
        using (var game = Start())
        {
            // The default profile is level 1, and island index 1 needs level 2. The tip's format
            // argument is the required level, 2.
            TapIsland(game, OpenAdventure(game), 1);
            Assert.Contains(string.Format(LocalizationMgr.Instance.GetString("UI_Text_0020"), 2), Tips());
        }
        // Every dinosaur out on a delivery (the server's convoy time): no idle adult.
        using (var game = Start(s => s.EditProfile = pr => { foreach (var d in pr["dinosaursInfo"]["dinosaurs"]) d["convoyRemainTime"] = 600; }))
        {
            TapIsland(game, OpenAdventure(game), 0);
            Assert.Contains(string.Format(LocalizationMgr.Instance.GetString("UI_Text_0001"), UtilityDataMgr.Instance.ConfigData.Animal_Adult_Level), Tips());
        }
        // The profile leaves one dock energy with a refill still pending.
        using (var game = Start(s => s.EditProfile = pr => { pr["dockEnergyInfo"]["curEnergy"] = 1; pr["dockEnergyInfo"]["nextTime"] = 300; }))
        {
            var pre = TapIsland(game, OpenAdventure(game), 0);
            Assert.Contains(LocalizationMgr.Instance.GetString("UI_Text_0058"), Tips());
            // The check allows either a null preview or an inactive one.
            Assert.False(pre != null && pre.isActiveAndEnabled, "no PreBattleUI");
        }
    }

    [Fact]
    public void GoSpendsDockEnergyStartsTheRunAndStandsTheDinosaurAtRespawn()
    {
        using (var game = Start())
        {
            EnterMap(game);
            // Single also proves that Go sent exactly one /map/entry request.
            var start = game.Server.Received.Single(r => r.Path == "/map/entry").Form;
            Assert.Equal("1000", start["mapGroupID"]);
            Assert.Equal("1", start["dinosaurID"]);
            // After Go, the client's dock energy reads 18.
            Assert.Equal(18, DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy);
            // The dinosaur starts exactly on the scene's object tagged Respawn, so the position is
            // compared without tolerance.
            Assert.Equal(GameObject.FindGameObjectWithTag("Respawn").transform.position, DinoPos);
            // The main camera's SmoothFollowEx must follow this dinosaur's transform, the same
            // instance and not a copy.
            Assert.Same(ExploreMgr.Instance.CurrentDinosaurGO.transform, Camera.main.GetComponent<SmoothFollowEx>().target);
            Assert.Equal(GameLocation.Explore, Core.Instance.gameLocation);
            var hud = Game.Find<ExploreMainUI>().transform;
            // The HUD shows the controller's stamina through ToString, so a fractional value would
            // show its decimals.
            Assert.Equal(ExploreMgr.Instance.DinoCtrller.CurStamina.ToString(), hud.Find("top/stamina/text").GetComponent<Text>().text);
            Assert.Equal("0", hud.Find("top/score/text").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void ADinosaurWithATalentStoneShowsItOnTheHud()
    {
        using (var game = Start())
        {
            // The server's dinosaur 3 (Velociraptor) holds stone-3 (Miller Stone) in its one slot.
            PickDinosaurAndGo(game, TapIsland(game, OpenAdventure(game), 0), "DinoSelect/need/select/select", 3);
            // This test does not go through EnterMap, so it checks that DinoCtrller exists before
            // asking whether it is available.
            game.Until(() => Game.IsOpen<ExploreMainUI>() && ExploreMgr.Instance.DinoCtrller != null && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "the map");
            Assert.Equal("3", game.Server.Received.Single(r => r.Path == "/map/entry").Form["dinosaurID"]);
            var talent = Game.Find<ExploreMainUI>().transform.Find("Talent");
            // Each child of "Talent" is one slot. Only t0 is active because dinosaur 3 has one
            // slot in use.
            Assert.Equal(new[] { true, false, false }, talent.Cast<Transform>().Select(t => t.gameObject.activeSelf));
            // The slot text starts with the stone's name followed by a line break, and the
            // assertion ignores the rest.
            Assert.StartsWith("Miller Stone\n", talent.Find("t0/Image/Text").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void WalkingIntoTheExitPortalCompletesTheMapAndShowsTheResult()
    {
        using (var game = Start())
        {
            EnterMap(game);
            Vector3 portal = GameObject.FindGameObjectWithTag("PortalBoard").transform.position;
            float before = Vector3.Distance(DinoPos, portal);
            // A 100 by -100 drag held for 30 frames walks the dinosaur for about a second towards
            // the portal.
            Drag(game, new Vector2(100, -100), 30);
            Assert.True(Vector3.Distance(DinoPos, portal) < before, "the drag walks the dinosaur towards the portal");
            // The wait allows 600 frames, about 20 seconds at 30 frames a second, for the walk to
            // end in the portal's complete request.
            game.Until(() => game.Requests("/map/complete") == 1, maxFrames: 600, what: "explore_complete");
            var done = game.Server.Received.Single(r => r.Path == "/map/complete").Form;
            // The complete request carries "end" as "1" and "buildingID" as "4".
            Assert.Equal("1", done["end"]);
            Assert.Equal("4", done["buildingID"]);
            game.Until(() => Game.IsOpen<EndBattleUI>(), what: "EndBattleUI");
        }
    }

    /// <summary>
    /// Transform.Find returns null on a wrong path, so this throws a NullReferenceException instead
    /// of pressing nothing.
    /// </summary>
    internal static void Press(Component ui, string path) { ui.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void PauseOpensTheBagAndOutQuitsTheRunHome()
    {
        using (var game = Start())
        {
            EnterMap(game);
            Press(Game.Find<ExploreMainUI>(), "bottom/pause");
            game.Frames(2);
            Assert.True(Game.IsOpen<ExploreBagUI>(), "ExploreBagUI opens");
            // Pausing stops game time by setting Time.timeScale to 0. The harness must still step
            // frames for the UI to work.
            Assert.Equal(0f, Time.timeScale);

            Press(Game.Find<ExploreBagUI>(), "Bg/BtnOut");
            game.Frames(2);
            // OKCallback confirms the quit message box directly, with no button press.
            Game.Find<MessageBoxUI>().OKCallback();
            game.Until(() => Game.IsOpen<ExploreFailUI>(), what: "ExploreFailUI");
            Press(Game.Find<ExploreFailUI>(), "exit_panel/next");
            game.Until(() => game.Requests("/map/quit") == 1, what: "explore_quit");
            // The quit request sends the stamina stored on dinosaur 1 after the run, as text.
            Assert.Equal(DinosaurDataMgr.Instance.GetDinoByID(1).m_rtData.m_stamina.ToString(), game.Server.Received.Single(r => r.Path == "/map/quit").Form["stamina"]);
            // The run ends back in the Island1 scene with MainUI open.
            game.Until(() => SceneManager.GetActiveScene().name == "Island1" && Game.IsOpen<MainUI>(), what: "home");
        }
    }

    /// <summary>The server's starting dinosaur 1 with just over the stamina a run needs (20): its run drains it in seconds.</summary>
    static void Tired(GameServer.Server s) { s.EditProfile += pr => pr["dinosaursInfo"]["dinosaurs"][0]["stamina"] = 22; }

    [Fact]
    public void OutOfStaminaOffersAPaidReviveAndGivingUpEndsTheRun()
    {
        using (var game = Start(Tired))
        {
            EnterMap(game);
            // The dinosaur's stamina runs out within 30 * 40 frames, about 40 seconds.
            game.Until(() => Game.IsOpen<ExploreFailUI>(), maxFrames: 30 * 40, what: "ExploreFailUI");
            var fail = Game.Find<ExploreFailUI>();
            Assert.True(fail.m_outOfStamina.activeSelf, "the revive offer shows");
            // The revive button shows its diamond price as "x5".
            Assert.Equal("x5", fail.transform.Find("failed_panel/panel/revive/text").GetComponent<Text>().text);

            int diamonds = PlayerMgr.Instance.playerInfo.m_diamond;
            Press(fail, "failed_panel/panel/revive");
            game.Until(() => game.Requests("/map/revive") == 1, what: "explore_revive");
            // The revive request takes exactly 5 diamonds from the player's count.
            Assert.Equal(diamonds - 5, PlayerMgr.Instance.playerInfo.m_diamond);
            // Stamina is reset to the dinosaur's reviveStamina. It may have drained by up to 2 by
            // the time this is read.
            Assert.InRange(ExploreMgr.Instance.DinoCtrller.CurStamina, ExploreMgr.Instance.CurrentDinosaurData.reviveStamina - 2, ExploreMgr.Instance.CurrentDinosaurData.reviveStamina);
            game.Until(() => !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), maxFrames: 60, what: "the dinosaur running again");

            // The revived stamina runs out again, within up to 70 seconds this time.
            game.Until(() => Game.IsOpen<ExploreFailUI>(), maxFrames: 30 * 70, what: "ExploreFailUI again");
            fail = Game.Find<ExploreFailUI>();
            // Giving up needs two closes in order: the failed panel, then the statistics panel.
            // Only after both is the die request sent.
            Press(fail, "failed_panel/close");
            game.Frames(2);
            Press(fail, "statistics_panel/close");
            game.Until(() => game.Requests("/map/die") == 1, what: "explore_die");
            // After the die request, dinosaur 1's stored stamina is 0.
            Assert.Equal(0, DinosaurDataMgr.Instance.GetDinoByID(1).m_rtData.m_stamina);
            game.Until(() => SceneManager.GetActiveScene().name == "Island1", what: "home");
        }
    }

    [Fact]
    public void ADashTowardsTheBorderStopsAtItsWall()
    {
        using (var game = Start())
        {
            EnterMap(game);
            // A 2-frame drag up the pad turns the dinosaur north with little movement.
            Drag(game, new Vector2(0, 100), 2); // turned north: Map_Fern_01's border row (z 0, a wall to z -1) is a metre ahead
            Press(Game.Find<ExploreMainUI>(), "bottom/boost_button");
            game.Frames(15);
            // After 15 frames the dash has ended and the controller's private state is back to
            // normal.
            Assert.Equal(DinosaurControl.DinosaurCtrl.State.normal, DinoState());
            // A z of -1.5 to -0.9 means the dash stopped in front of the wall, not past it.
            Assert.InRange(DinoPos.z, -1.5f, -0.9f);
        }
    }

    [Fact]
    public void BoostButtonDashesForwardAndSpendsBoost()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var dino = ExploreMgr.Instance.DinoCtrller;
            // Ten frames of dragging right turn the dinosaur east so the dash has room along the
            // row.
            Drag(game, new Vector2(100, 0), 10); // turned east, along the open row
            Vector3 from = DinoPos;
            float boost = dino.CurBoost;
            Press(Game.Find<ExploreMainUI>(), "bottom/boost_button");
            // The boost is spent on the press itself, before any frame passes. The precision of 1
            // compares to one decimal place.
            Assert.Equal(boost - 10, dino.CurBoost, 1);
            game.Frames(10);
            // After 10 frames, a dash of more than 3 units east shows it moved the way the
            // dinosaur faces.
            Assert.True(DinoPos.x - from.x > 3f, "the dash carries the dinosaur the way it faces: " + from + " -> " + DinoPos);
        }
    }

    [Fact]
    public void WalkingOntoTheMapsSpeedLeafAndItemsPicksUpAPowerUpWithItsHudTimerAndBubblesWithScore()
    {
        using (var game = Start())
        {
            EnterMap(game);
            // Map_Fern_01's power-up spawner (cell 3,1: mapSpawner 3, a speed leaf, power-up 1 of 8 s) beside Respawn.
            var leaf = Object.FindObjectOfType<GPO_PowerUp>();
            // The loop stops when the leaf deactivates on pickup or after 40 steps.
            for (int i = 0; i < 40 && leaf.isActiveAndEnabled; i++) Step(game, leaf.transform.position);
            Assert.False(leaf.isActiveAndEnabled, "the speed leaf is picked up");
            var hud = Game.Find<ExploreMainUI>().transform;
            var progress = hud.Find("topRight/powerup/root/progress").GetComponent<Image>();
            // The fill is read at pickup, then 30 frames are let pass.
            float fill = progress.fillAmount;
            game.Frames(30);
            Assert.True(hud.Find("topRight/powerup").gameObject.activeSelf, "the power-up shows on the HUD");
            // Thirty frames of an 8-second power-up at 30 frames a second use 30 / 240 = 0.125 of
            // the bar. That is why the drop is expected to lie between 0.1 and 0.2.
            Assert.InRange(progress.fillAmount, fill - 0.2f, fill - 0.1f);
            // Another 8 * 30 frames take the power-up past its time, so its HUD node must be
            // hidden.
            game.Frames(8 * 30);
            Assert.False(hud.Find("topRight/powerup").gameObject.activeSelf, "the power-up ends after its time");

            // The map's item ring throws bubbles (1 bubble, 1 score each) near the dinosaur: walked onto, they count.
            GPO_Bubble bubble = null;
            // The dinosaur walks back and forth between two points until an active bubble appears.
            // The next loop assumes one was found and throws if none was.
            for (int k = 0; k < 40 && bubble == null; k++)
            {
                var to = k % 2 == 0 ? new Vector3(2, 0, -8) : new Vector3(2, 0, -3);
                for (int i = 0; i < 40 && Vector3.Distance(to, DinoPos) > 1f; i++) Step(game, to);
                bubble = Object.FindObjectsOfType<GPO_Bubble>().FirstOrDefault(b => b.isActiveAndEnabled);
            }
            for (int i = 0; i < 40 && bubble.isActiveAndEnabled; i++) Step(game, bubble.transform.position);
            // The bubble count rises a few frames after pickup, so the test waits for it rather
            // than asserting it at once.
            game.Until(() => ExploreMgr.Instance.CurrentIslandBubble > 0, maxFrames: 60, what: "the bubble counted");
            game.Until(() => hud.Find("bottom/collection/bubble/num").GetComponent<Text>().text == ExploreMgr.Instance.CurrentIslandBubble.ToString(), maxFrames: 30, what: "the bubbles on the HUD");
            // The score check also needs a value above 0, so that "0" on both the HUD and the
            // manager does not pass.
            game.Until(() => hud.Find("top/score/text").GetComponent<Text>().text == ExploreMgr.Instance.Score.ToString() && ExploreMgr.Instance.Score > 0, maxFrames: 30, what: "the score on the HUD");
        }
    }

    /// <summary>The animal's AI state (its AICommon is private to it).</summary>
    internal static AIState AiState(SpawnableAnimal animal)
    {
        // The AI lives in the private field m_ai. If that field is renamed, GetField returns null
        // and GetValue throws.
        var ai = (AICommon)typeof(SpawnableAnimal).GetField("m_ai", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(animal);
        return ai.GetCurrentState();
    }

    internal static SpawnableAnimal Raptor(Game game)
    {
        SpawnableAnimal raptor = null;
        // The assignment inside the lambda keeps the animal that was found. Animals still running
        // their spawn are skipped.
        game.Until(() => (raptor = Object.FindObjectOfType<SpawnableAnimal>()) != null && !raptor.m_isSpawning, what: "a raptor from the map's spawner");
        return raptor;
    }

    [Fact]
    public void TheMapsAnimalSpawnerBringsOutARaptorThatRunsItsAi()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var raptor = Raptor(game);
            Assert.IsType<AnimalSpawner>(raptor.m_spawner);
            // Spawnable id 4 is the raptor in this map, and it reads atk 5 from its config.
            Assert.Equal(4, raptor.m_spawnableId);
            Assert.Equal(5, raptor.GetConfig().atk);
            game.Frames(30);
            // Thirty frames let the AI leave its born state.
            Assert.NotEqual(AIState.born, AiState(raptor));
            // The QTE must already be available before the raptor's first bite.
            Assert.True(ExploreMgr.Instance.DinoCtrller.IsQteBattleAvailable(), "the QTE is ready for the raptor's first bite");
        }
    }

    /// <summary>Enters the map and walks onto its buried chest (dig time 1 s) until the dig begins.</summary>
    static Treasure DigAChest(Game game)
    {
        EnterMap(game);
        // Map_Fern_01's treasure spawner (cell 4,1: mapSpawner 4) buries a chest near Respawn.
        Treasure chest = null;
        // The chest is spawned by the map, so the test waits for it to exist.
        game.Until(() => (chest = Object.FindObjectOfType<Treasure>()) != null, what: "the chest");
        // One step per outer pass lets the 0.5-unit distance check run between steps. The dig only
        // starts when the dinosaur stands on the chest.
        for (int i = 0; i < 40 && Vector3.Distance(chest.transform.position, DinoPos) > 0.5f; i++) WalkTo(game, chest, 1);
        // Digging shows DigOperateUI and puts the controller into its charging state. Both are
        // required before the chest is returned.
        game.Until(() => Game.IsOpen<DigOperateUI>() && ExploreMgr.Instance.DinoCtrller.IsCharging(), what: "the dig");
        return chest;
    }

    [Fact]
    public void StandingOnABuriedChestDigsItOutAndThrowsItsLoot()
    {
        using (var game = Start())
        {
            var chest = DigAChest(game);
            // Fifteen frames are half of the one-second dig at 30 frames a second, so the collider
            // must still be on.
            game.Frames(15);
            Assert.True(chest.GetComponent<Collider>().enabled, "still digging half-way through the dig time");
            // The chest disables its collider once it has been dug out.
            game.Until(() => !chest.GetComponent<Collider>().enabled, what: "the chest dug out");
            Assert.False(Game.IsOpen<DigOperateUI>(), "the dig screen goes");
            // Loot shows either as coins already counted or as GPO_DefaultBorn objects still on
            // the ground.
            game.Until(() => ExploreMgr.Instance.TotalCoin > 0 || Object.FindObjectsOfType<GPO_DefaultBorn>().Any(), what: "its loot");
        }
    }

    [Fact]
    public void DraggingOffTheChestWhileDiggingCancelsTheDig()
    {
        using (var game = Start())
        {
            var chest = DigAChest(game);
            // Twenty frames of dragging down the pad move the dinosaur off the chest.
            Drag(game, new Vector2(0, -100), 20); // south, into the map (the chest lies by its north border)
            Assert.False(ExploreMgr.Instance.DinoCtrller.IsCharging(), "the drag ends the dig");
            Assert.False(Game.IsOpen<DigOperateUI>(), "the dig screen goes");
            // Sixty frames are well past the one-second dig, so a dig that was still running would
            // have finished by now.
            game.Frames(60);
            Assert.True(chest.GetComponent<Collider>().enabled, "the chest stays buried");
            Assert.Empty(Object.FindObjectsOfType<GPO_DefaultBorn>());
            Assert.Equal(0, ExploreMgr.Instance.TotalCoin);
        }
    }

    internal static DinosaurControl.DinosaurCtrl.State DinoState()
    {
        // The controller's state is private, so it is read by reflection. GetField returns null,
        // and GetValue throws, if the field is renamed.
        return (DinosaurControl.DinosaurCtrl.State)typeof(DinosaurControl.DinosaurCtrl).GetField("m_curState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ExploreMgr.Instance.DinoCtrller);
    }

    /// <summary>A player at level 2 who has finished Fern Meadow: island 2 of Fern Valley, dinosaur 1, Go: until
    /// Map_Fern_02 runs (its dodo, spitter and trap spawners beside Respawn).</summary>
    internal static Game StartOnFernCreek(int dinosaur = 1)
    {
        var game = Start(s => s.EditProfile = pr =>
        {
            // Level 2 alone is not enough to enter island index 1. The test for islands entered
            // out of order shows this.
            pr["levelInfo"]["level"] = 2;
            // A map record with a score and stars for world 1 is what lets island index 1 open.
            pr["mapRecordsInfo"]["records"] = new Newtonsoft.Json.Linq.JArray(new Newtonsoft.Json.Linq.JObject { ["mapWorldId"] = 1, ["mapWorldIdx"] = 1, ["highestScore"] = 40, ["star"] = 2 });
        });
        // Island index 1 loads the scene Map_Fern_02.
        PickDinosaurAndGo(game, TapIsland(game, OpenAdventure(game), 1), "DinoSelect/need/select/select", dinosaur);
        game.Until(() => SceneManager.GetActiveScene().name == "Map_Fern_02" && Game.IsOpen<ExploreMainUI>() && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "Map_Fern_02");
        return game;
    }

    /// <summary>The map's animal of that kind (mapSpawnable id) once it has come out.</summary>
    internal static SpawnableAnimal Animal(Game game, int spawnable)
    {
        SpawnableAnimal animal = null;
        // Finds the first active animal with that spawnable id that has finished spawning.
        game.Until(() => (animal = Object.FindObjectsOfType<SpawnableAnimal>().FirstOrDefault(a => a.m_spawnableId == spawnable)) != null && !animal.m_isSpawning, what: "animal " + spawnable);
        return animal;
    }

    [Fact]
    public void TheDinosaursBitesKnockOutAWanderingDodoForScoreAndLoot()
    {
        using (var game = StartOnFernCreek())
        {
            var dodo = Animal(game, 8);
            // Up to 200 passes. The dinosaur steps towards the dodo while it is more than 1.5
            // units away, and otherwise waits a frame so its bites can land.
            for (int i = 0; i < 200 && AiState(dodo) != AIState.die; i++)
            {
                if (Vector3.Distance(dodo.transform.position, DinoPos) > 1.5f) Step(game, dodo.transform.position);
                else game.Frames(1);
            }
            Assert.Equal(AIState.die, AiState(dodo));
            // Knocking out the dodo scores 5.
            Assert.Equal(5, ExploreMgr.Instance.Score); // the raptor group's score per unit
            var scoreText = Game.Find<ExploreMainUI>().transform.Find("top/score/text").GetComponent<Text>();
            game.Until(() => scoreText.text == "5", maxFrames: 30, what: "the score on the HUD");
            // After dying, the dodo is deactivated, not destroyed, which is why the test checks
            // activeInHierarchy.
            game.Until(() => !dodo.gameObject.activeInHierarchy, what: "the dodo knocked out of the map");
            // Its loot comes from a Spawner whose m_loot is 902, placed where the dodo fell.
            Assert.Contains(Object.FindObjectsOfType<Spawner>(), sp => sp.m_loot == 902); // its loot thrown out where it fell
        }
    }

    [Fact]
    public void ASpittersShotCostsTheDinosaurStamina()
    {
        using (var game = StartOnFernCreek())
        {
            var dino = ExploreMgr.Instance.DinoCtrller;
            var staminaText = Game.Find<ExploreMainUI>().transform.Find("top/stamina/text").GetComponent<Text>();
            var spitter = Animal(game, 7);
            // The spitter may take up to 1500 frames, about 50 seconds, to fire. Exactly one shot
            // must then be in flight.
            game.Until(() => Object.FindObjectsOfType<Projectile>().Any(), maxFrames: 1500, what: "the shot at the spit clip's hit point");
            Assert.Single(Object.FindObjectsOfType<Projectile>());
            float stamina = dino.CurStamina;
            int hurt = ExploreMgr.Instance.HurtedCnt;
            // The shot lands, or is removed, within 60 frames of being seen.
            game.Until(() => !Object.FindObjectsOfType<Projectile>().Any(), maxFrames: 60, what: "the shot landing");
            // One hit costs 5 to 6 stamina, the range allowing a little drain over those frames.
            Assert.InRange(dino.CurStamina, stamina - 6, stamina - 5);
            Assert.Equal(hurt + 1, ExploreMgr.Instance.HurtedCnt);
            game.Until(() => staminaText.text == dino.CurStamina.ToString(), maxFrames: 30, what: "the stamina on the HUD");
        }
    }

    [Fact]
    public void DiggingOutATrapLaysAPuddleThatKnocksOutARaptor()
    {
        using (var game = StartOnFernCreek())
        {
            Trap laid = null;
            game.Until(() => (laid = Object.FindObjectOfType<Trap>()) != null, what: "the trap");
            // The trap is dug out like a chest: step by step until the dinosaur stands within 0.5
            // units of it.
            for (int i = 0; i < 40 && Vector3.Distance(laid.transform.position, DinoPos) > 0.5f; i++) WalkTo(game, laid, 1);
            game.Until(() => Game.IsOpen<DigOperateUI>() && ExploreMgr.Instance.DinoCtrller.IsCharging(), what: "the dig");
            // Digging springs the trap: its puddle shows and the trap model is hidden.
            game.Until(() => laid.m_puddle.activeSelf, maxFrames: 60, what: "the puddle");
            Assert.False(laid.m_trap.activeSelf, "the trap is sprung");
            // The trap is destroyed once a raptor has been caught, and Unity's null check then
            // turns true. The wait allows 1800 frames for a raptor to walk in.
            game.Until(() => laid == null, maxFrames: 1800, what: "a raptor caught in the puddle");
            Assert.True(ExploreMgr.Instance.Score >= 5, "the caught raptor counts as defeated (5 a raptor)");
        }
    }

    [Fact]
    public void ASurvivalRunEndsWhenStaminaRunsOutWithItsResultAndExploreComplete()
    {
        using (var game = StartAtDockLevel2(Tired))
        {
            OpenSurvival(game);
            // Survival has a single "island_go" button in place of island icons.
            Game.Find<SelectWorldPanel>().transform.Find("island_go").GetComponent<Button>().onClick.Invoke();
            game.Frames(2);
            var pre = Game.Find<PreBattle.PreBattleUI>();
            Assert.True(pre != null && pre.isActiveAndEnabled, "PreBattleUI opens for the survival map");
            PickDinosaurAndGo(game, pre, "DinoSelect/need/require/select");
            game.Until(() => Game.IsOpen<ExploreMainUI>() && ExploreMgr.Instance.DinoCtrller != null && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "the survival map");
            Assert.Equal(Chart.Survival, ExploreMgr.Instance.CurChart);
            // The survival map group sent to the server is "4001".
            Assert.Equal("4001", game.Server.Received.Single(r => r.Path == "/map/entry").Form["mapGroupID"]);

            // Its stamina runs out: a survival run has no revive, it ends with its result.
            game.Until(() => game.Requests("/map/complete") == 1, maxFrames: 30 * 40, what: "explore_complete");
            var done = game.Server.Received.Single(r => r.Path == "/map/complete").Form;
            Assert.Equal("1", done["end"]);
            // The complete request reports 0 stamina, because the run ended by running out.
            Assert.Equal("0", done["stamina"]);
            Assert.Equal("4", done["buildingID"]);
            // ExploreFailUI must stay closed: a survival run ends straight at its result.
            Assert.False(Game.IsOpen<ExploreFailUI>(), "no revive offer in survival");
            game.Until(() => Game.IsOpen<EndBattleUI>(), what: "EndBattleUI");
        }
    }

    [Fact]
    public void WalkingAboutTheMapBringsAnItemSpawnerOntoTheSpawnRingWithItsLoot()
    {
        using (var game = Start())
        {
            EnterMap(game);
            // Map_Fern_01 (mapList 1) plans an item spawn (goiType 2) every 5-10 s on the ring of cells 2 across / 4 along
            // from the dinosaur; mapSpawner 1 is the one item spawner, throwing loot 900 (bubbles and coins, tag 1, levels 1-10).
            Spawner ring = null;
            for (int k = 0; k < 40 && ring == null; k++)
            {
                // The dinosaur alternates between the two points until an item spawner shows up.
                var to = k % 2 == 0 ? new Vector3(2, 0, -8) : new Vector3(2, 0, -3); // up and down beside Respawn, away from the exit
                for (int i = 0; i < 40 && Vector3.Distance(to, DinoPos) > 1f; i++) Step(game, to);
                // The item spawner is told apart from others by m_loot 900.
                ring = Object.FindObjectsOfType<Spawner>().FirstOrDefault(sp => sp.m_loot == 900);
            }
            // On failure, the message gives the dinosaur's position and state and every spawner's
            // name and loot, to help find out why.
            Assert.True(ring != null, "an item spawner on the ring; the dinosaur at " + DinoPos + " (" + DinoState() + "), spawners: " + string.Join(";", Object.FindObjectsOfType<Spawner>().Select(sp => sp.name + " " + sp.m_loot)));
            var cell = ring.GetComponent<MapCellInfo>();
            Assert.Equal(1, cell.spawner_id);
            Assert.Equal(3, cell.x); // two cells across from the dinosaur's column (x 1), where the ring runs
            // Its loot must appear within 90 frames, about 3 seconds.
            game.Until(() => Object.FindObjectsOfType<Spawnable>().Any(x => x.m_spawner == ring), maxFrames: 90, what: "its loot");
            var loot = Object.FindObjectsOfType<Spawnable>().Where(x => x.m_spawner == ring).ToList();
            Assert.All(loot, x => Assert.Contains(x.m_spawnableId, new[] { 1, 2 })); // mapSpawnable 1 Bubble, 2 Coin
            // The pool name is the object name up to its first '_'. A loot name without '_' makes
            // Substring throw.
            Assert.All(loot, x => Assert.True(PoolsMgr.Instance.HasPool(x.name.Substring(0, x.name.IndexOf('_'))), "pooled: " + x.name));
        }
    }

    [Fact]
    public void SimpleLevelLoadersDebugStartEntersItsMapFromItsInspectorValues()
    {
        using (var game = Start())
        {
            // As the editor's Play of a map scene that holds the loader (Map_Ash_01's manifest): no "Player" yet, so it
            // loads the level itself from its inspector values (Velociraptor 1001 at level 3, map level 1); _Core, UIRoot
            // and EventSystem already stand (Boot ran), so nothing editor-only is loaded.
            SceneManager.LoadScene("Map_Ash_01");
            game.Until(() => Game.IsOpen<ExploreMainUI>() && Core.Instance.gameLocation == GameLocation.Explore, what: "the map loaded again for the run, with its HUD");
            Assert.Equal("Map_Ash_01", SceneManager.GetActiveScene().name);
            Assert.Equal(1001, ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.id);
            Assert.Equal(3, ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_level);
            // CurLevel 3 is the mapList entry found by the scene's name.
            Assert.Equal(3, ExploreMgr.Instance.CurLevel.id); // mapList 3, found by the scene's name
            Assert.Equal(GameObject.FindGameObjectWithTag("Respawn").transform.position, DinoPos);
            // Stamina comes from the loader's values (99) and not from any server profile.
            Assert.Equal(99, (int)ExploreMgr.Instance.DinoCtrller.CurStamina);
            // No /map/entry request is sent, because this run starts locally.
            Assert.Equal(0, game.Requests("/map/entry")); // a local start: the server is not asked
        }
    }
}
