// Exploration jobs: the dock, world and map selection, a run in a map scene and its end - each from the start as
// the player reaches it. Prefab content the placeholders don't give (the entry's world panel, island buttons, list
// slots, the dinosaur model's "Player" tag) is laid on the prefab before the screen opens, as the prefab has it.
using System.Linq;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ExploreTests
{
    static Transform Prefab(string path) { return ((GameObject)ResourceCacheMgr.Instance.Load(path)).transform; }

    static GameObject Child(Transform parent, string name, params System.Type[] comps)
    {
        var go = new GameObject(name, comps);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Logged in on the island with its buildings; the explore screens' authored slots laid on their prefabs.</summary>
    static Game Start(System.Action<GameServer.Server> configure = null)
    {
        var game = new Game(configure);
        game.Until(() => Game.IsOpen<MainUI>() && BuildingMgr.Instance.isLoaded, what: "MainUI and the buildings");
        var entry = Prefab("UI/ExploreEntryUI").GetComponent<ExploreEntryUI>();
        var panel = entry.m_selectWorld.AddComponent<SelectWorldPanel>();
        panel.m_levelDino.transform.Find("dino");
        for (int i = 0; i < 3; i++) panel.transform.Find("tags/tag" + i);
        Transform islands = panel.transform.Find("island_group");
        for (int i = 0; i < 2; i++)
        {
            var island = Child(islands, "island_" + i, typeof(Image), typeof(Button)).transform;
            Child(island, "dot");
            var stars = Child(island, "allstar").transform;
            for (int j = 0; j < 3; j++) Child(stars, j.ToString(), typeof(Image));
        }
        for (int i = 0; i < 3; i++) Prefab("UI/PreBattleUI").Find("DinoSelect/dino/tags/t" + i);
        for (int i = 0; i < 4; i++) Prefab("UI/DinoListUI").Find("DinoInfoUI/dinoInfoRoot/details/property/p" + i);
        var bagDino = Prefab("UI/ExploreBagUI").GetComponent<ExploreBagUI>().dinoInfoUI.transform;
        for (int i = 0; i < 4; i++) bagDino.Find("dinoInfoRoot/details/property/p" + i);
        var avatar = DinosaurDataMgr.Instance.GetDinoAvatar(DinosaurDataMgr.Instance.GetDinoByID(1).m_upgradeData.avatar);
        Prefab(avatar.prefab_out).gameObject.tag = "Player";
        return game;
    }

    /// <summary>The spawnable prefabs carry their collider (Spawner.Update reads it to place them; Collider itself is
    /// abstract, so no placeholder gives one): a trigger sphere on pickups and chests, a capsule on animals.</summary>
    static void Spawnables()
    {
        foreach (var path in new[] { "Bubble/GPO_Bubble", "Coin/GPO_Coin", "SpeedLeaf/GPO_PowerUp", "Chest/Treasure", "Berries/GPO_Stone" })
            Prefab("Explore/Spawnable/" + path).gameObject.AddComponent<SphereCollider>().isTrigger = true;
        Prefab("Explore/Enemy/Raptor/SpawnableAnimal").gameObject.AddComponent<CapsuleCollider>();
    }

    static Dock TheDock { get { return (Dock)BuildingMgr.Instance.GetBuilding(1015, 1); } }

    /// <summary>Taps the dock (the first tap gathers the egg lying on it) until its boat screen opens.</summary>
    static ExploreBoatUI TapDock(Game game)
    {
        Dock dock = TheDock;
        dock.On_SimpleTap();
        game.Until(() => DinoEggMgr.Instance.GetBuilidngEggData(dock.buildData.m_rtData.m_id) == null, what: "the egg gathered");
        dock.On_SimpleTap();
        game.Frames(2);
        return Game.Find<ExploreBoatUI>();
    }

    static Transform Charts(ExploreBoatUI boat) { return boat.m_chartPre.transform.parent; }

    static SelectWorldPanel OpenAdventure(Game game)
    {
        var boat = TapDock(game);
        Charts(boat).GetComponentsInChildren<Button>(true).First(b => b.name == "m_chartPre(Clone)").onClick.Invoke();
        game.Until(() => Game.IsOpen<ExploreEntryUI>() && !Game.Find<SelectWorldPanel>().transform.Find("mask").gameObject.activeSelf, what: "the world map");
        return Game.Find<SelectWorldPanel>();
    }

    static PreBattle.PreBattleUI TapIsland(Game game, SelectWorldPanel panel, int i)
    {
        panel.transform.Find("island_group/island_" + i).GetComponent<Button>().onClick.Invoke();
        game.Frames(2);
        return Game.Find<PreBattle.PreBattleUI>();
    }

    /// <summary>The texts of the tips on screen (a tip fades out by itself; several can show at once).</summary>
    static string[] Tips() { return Object.FindObjectsOfType<SimpleTipUI>().Where(t => t.isActiveAndEnabled).Select(t => t.m_txtTip.text).ToArray(); }

    /// <summary>Island 1 of Fern Valley, dinosaur 1 picked in the list, Go: until the map scene runs with its HUD.</summary>
    static void EnterMap(Game game)
    {
        var pre = TapIsland(game, OpenAdventure(game), 0);
        pre.transform.Find("DinoSelect/need/select/select").GetComponent<Button>().onClick.Invoke();
        game.Frames(2);
        var list = Game.Find<DinoListUI>();
        list.GetComponentsInChildren<DinoItemBase>().First(i => i.DinoData.m_rtData.m_id == 1).OnPointerClick(null);
        list.OnBtnOK();
        game.Frames(2);
        pre.transform.Find("BtnGo").GetComponent<Button>().onClick.Invoke();
        game.Until(() => SceneManager.GetActiveScene().name == "Map_Fern_01" && Game.IsOpen<ExploreMainUI>() && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "the map");
        game.Frames(2);
    }

    static void Drag(Game game, Vector2 dir, int frames)
    {
        var pad = UITouchPad.Instance;
        var from = new Vector2(300, 300);
        pad.TouchBegin(new PointerEventData(EventSystem.current) { pointerId = 0, position = from });
        pad.Drag(new PointerEventData(EventSystem.current) { pointerId = 0, position = from + dir });
        game.Frames(frames);
        pad.TouchEnd(new PointerEventData(EventSystem.current) { pointerId = 0, position = from + dir });
    }

    /// <summary>Short drags on the touch pad towards the object (a drag turns by the camera's yaw) until it is gone.</summary>
    static void WalkTo(Game game, Component target, int steps = 40)
    {
        for (int i = 0; i < steps && target != null; i++) Step(game, target.transform.position);
    }

    static void Step(Game game, Vector3 to)
    {
        Vector3 d = Quaternion.Inverse(Quaternion.Euler(0, ExploreMgr.Instance.CameraYawByTrigger + ExploreMgr.Instance.CameraFixedYaw, 0)) * (to - DinoPos);
        Drag(game, new Vector2(d.x, d.z).normalized * 100, 2);
    }

    static Vector3 DinoPos { get { return ExploreMgr.Instance.CurrentDinosaurGO.transform.position; } }

    [Fact]
    public void DockOpensItsBoatWithTheModesAndAdventureOpensTheWorldMap()
    {
        using (var game = Start())
        {
            var boat = TapDock(game);
            Assert.True(boat != null && boat.isActiveAndEnabled, "ExploreBoatUI opens");
            Assert.Equal("Dock Lv1", boat.m_txtLevel.text);
            var charts = Charts(boat).Cast<Transform>().Where(c => c.name == "m_chartPre(Clone)").ToList();
            Assert.Equal(new[] { "Adventure", "Survival", "Team" }, charts.Select(c => c.transform.Find("name").GetComponent<Text>().text));
            Assert.Equal(new[] { false, true, true }, charts.Select(c => c.transform.Find("lock").gameObject.activeSelf));

            charts[0].GetComponent<Button>().onClick.Invoke();
            game.Until(() => Game.IsOpen<ExploreEntryUI>(), what: "ExploreEntryUI");
            Assert.Equal(Chart.Common, Game.Find<ExploreEntryUI>().GetChart());
        }
    }

    [Fact]
    public void WorldMapShowsTheWorldAndItsIslandOpensTheBattlePreview()
    {
        using (var game = Start())
        {
            var panel = OpenAdventure(game);
            Assert.Equal(1, ExploreMgr.Instance.CurrentWorld);
            Assert.Equal("Fern Valley", panel.transform.Find("title/bg/text").GetComponent<Text>().text);
            Assert.True(panel.transform.Find("island_group/island_1").gameObject.activeSelf, "the world's second island shows");

            var pre = TapIsland(game, panel, 0);
            Assert.True(pre != null && pre.isActiveAndEnabled, "PreBattleUI opens");
            Assert.Equal(1, ExploreMgr.Instance.CurrentIsland);
            Assert.Equal("Fern Meadow", pre.transform.Find("Map/name").GetComponent<Text>().text);
            Assert.Equal("2/20", pre.transform.Find("BtnGo/Energy").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void SurvivalAtDockLevel2QueriesItsMapsAndShowsTheirRemainingTime()
    {
        using (var game = Start(s => s.EditProfile = pr =>
        {
            foreach (var b in pr["islandInfo"]["buildings"]) if ((int)b["tid"] == 1015) b["level"] = 2;
        }))
        {
            // The survival title's tag icons with their separators, as the prefab has them.
            var desc = Prefab("UI/ExploreEntryUI").GetComponent<ExploreEntryUI>().m_selectWorld.transform.Find("title/descsurvival");
            foreach (var n in new[] { "tag1", "line1", "tag2", "line2", "tag3" }) desc.Find(n);
            var boat = TapDock(game);
            Charts(boat).GetComponentsInChildren<Button>(true).Where(b => b.name == "m_chartPre(Clone)").ElementAt(1).onClick.Invoke();
            game.Until(() => Game.IsOpen<ExploreEntryUI>() && !Game.Find<SelectWorldPanel>().transform.Find("mask").gameObject.activeSelf, what: "the survival world view");
            Assert.Equal(Chart.Survival, Game.Find<ExploreEntryUI>().GetChart());
            Assert.Equal("2", game.Server.Received.Single(r => r.Path == "/map/query").Form["mode"]);
            Assert.Equal(4, ExploreMgr.Instance.CurrentWorld);
            var group = ExploreSurvivalMgr.Instance.GetMapByWorldId(4);
            Assert.Equal(new[] { 4 }, group.tags);
            Assert.InRange(group.refreshRemainTime, 1209600 - 60, 1209600);
            var time = Game.Find<SelectWorldPanel>().transform.Find("title/descsurvival/timebg/Text").GetComponent<Text>().text;
            Assert.Equal(Utility.GetTimeBySeconds(group.refreshRemainTime, true), time);
            Assert.StartsWith("33", time);
        }
    }

    [Fact]
    public void IslandIsRefusedAboveThePlayerLevelWithoutAnIdleAdultAndWithoutDockEnergy()
    {
        using (var game = Start())
        {
            var panel = OpenAdventure(game);
            TapIsland(game, panel, 1);
            Assert.Contains(string.Format(LocalizationMgr.Instance.GetString("UI_Text_0020"), 2), Tips());

            var dinos = DinosaurDataMgr.Instance.GetAllDinos().Values.ToList();
            foreach (var d in dinos) d.m_rtData.m_animalStatus = AnimalStatus.Explore;
            TapIsland(game, panel, 0);
            Assert.Contains(string.Format(LocalizationMgr.Instance.GetString("UI_Text_0001"), UtilityDataMgr.Instance.ConfigData.Animal_Adult_Level), Tips());
            foreach (var d in dinos) d.m_rtData.m_animalStatus = AnimalStatus.Free;

            DockEnergyMgr.Instance.dockEnergyData.m_rtData.m_curEnergy = 1;
            var pre = TapIsland(game, panel, 0);
            Assert.Contains(LocalizationMgr.Instance.GetString("UI_Text_0058"), Tips());
            Assert.False(pre != null && pre.isActiveAndEnabled, "no PreBattleUI");
        }
    }

    [Fact]
    public void GoSpendsDockEnergyStartsTheRunAndStandsTheDinosaurAtRespawn()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var start = game.Server.Received.Single(r => r.Path == "/map/entry").Form;
            Assert.Equal("1000", start["mapGroupID"]);
            Assert.Equal("1", start["dinosaurID"]);
            Assert.Equal(18, DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy);
            Assert.Equal(GameObject.FindGameObjectWithTag("Respawn").transform.position, DinoPos);
            Assert.Same(ExploreMgr.Instance.CurrentDinosaurGO.transform, Camera.main.GetComponent<SmoothFollowEx>().target);
            Assert.Equal(GameLocation.Explore, Core.Instance.gameLocation);
            var hud = Game.Find<ExploreMainUI>().transform;
            Assert.Equal(ExploreMgr.Instance.DinoCtrller.CurStamina.ToString(), hud.Find("top/stamina/text").GetComponent<Text>().text);
            Assert.Equal("0", hud.Find("top/score/text").GetComponent<Text>().text);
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
            Drag(game, new Vector2(100, -100), 30);
            Assert.True(Vector3.Distance(DinoPos, portal) < before, "the drag walks the dinosaur towards the portal");
            game.Until(() => game.Requests("/map/complete") == 1, maxFrames: 600, what: "explore_complete");
            var done = game.Server.Received.Single(r => r.Path == "/map/complete").Form;
            Assert.Equal("1", done["end"]);
            Assert.Equal("4", done["buildingID"]);
            game.Until(() => Game.IsOpen<EndBattleUI>(), what: "EndBattleUI");
        }
    }

    static void Press(Component ui, string path) { ui.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void PauseOpensTheBagAndOutQuitsTheRunHome()
    {
        using (var game = Start())
        {
            EnterMap(game);
            Press(Game.Find<ExploreMainUI>(), "bottom/pause");
            game.Frames(2);
            Assert.True(Game.IsOpen<ExploreBagUI>(), "ExploreBagUI opens");
            Assert.Equal(0f, Time.timeScale);

            Press(Game.Find<ExploreBagUI>(), "Bg/BtnOut");
            game.Frames(2);
            Game.Find<MessageBoxUI>().OKCallback();
            game.Until(() => Game.IsOpen<ExploreFailUI>(), what: "ExploreFailUI");
            Press(Game.Find<ExploreFailUI>(), "exit_panel/next");
            game.Until(() => game.Requests("/map/quit") == 1, what: "explore_quit");
            Assert.Equal(DinosaurDataMgr.Instance.GetDinoByID(1).m_rtData.m_stamina.ToString(), game.Server.Received.Single(r => r.Path == "/map/quit").Form["stamina"]);
            game.Until(() => SceneManager.GetActiveScene().name == "Island1" && Game.IsOpen<MainUI>(), what: "home");
        }
    }

    [Fact]
    public void OutOfStaminaOffersAPaidReviveAndGivingUpEndsTheRun()
    {
        using (var game = Start())
        {
            EnterMap(game);
            ExploreMgr.Instance.OnHit_Player(100000);
            game.Until(() => Game.IsOpen<ExploreFailUI>(), what: "ExploreFailUI");
            var fail = Game.Find<ExploreFailUI>();
            Assert.True(fail.m_outOfStamina.activeSelf, "the revive offer shows");

            int diamonds = PlayerMgr.Instance.playerInfo.m_diamond;
            Press(fail, "failed_panel/panel/revive");
            game.Until(() => game.Requests("/map/revive") == 1, what: "explore_revive");
            Assert.Equal(diamonds - 5, PlayerMgr.Instance.playerInfo.m_diamond);
            Assert.InRange(ExploreMgr.Instance.DinoCtrller.CurStamina, ExploreMgr.Instance.CurrentDinosaurData.reviveStamina - 2, ExploreMgr.Instance.CurrentDinosaurData.reviveStamina);
            game.Until(() => !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), maxFrames: 60, what: "the dinosaur running again");

            game.Frames(2);
            ExploreMgr.Instance.OnHit_Player(100000);
            game.Until(() => Game.IsOpen<ExploreFailUI>(), what: "ExploreFailUI again");
            fail = Game.Find<ExploreFailUI>();
            Press(fail, "failed_panel/close");
            game.Frames(2);
            Press(fail, "statistics_panel/close");
            game.Until(() => game.Requests("/map/die") == 1, what: "explore_die");
            Assert.Equal(0, DinosaurDataMgr.Instance.GetDinoByID(1).m_rtData.m_stamina);
            game.Until(() => SceneManager.GetActiveScene().name == "Island1", what: "home");
        }
    }

    [Fact]
    public void BoostButtonDashesForwardAndSpendsBoost()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var dino = ExploreMgr.Instance.DinoCtrller;
            Vector3 from = DinoPos;
            float boost = dino.CurBoost;
            Press(Game.Find<ExploreMainUI>(), "bottom/boost_button");
            Assert.Equal(boost - 10, dino.CurBoost, 1);
            game.Frames(10);
            Assert.True(Vector3.Distance(from, DinoPos) > 3f, "the dash carries the dinosaur forward: " + from + " -> " + DinoPos);
        }
    }

    [Fact]
    public void LootBesideTheDinosaurIsPickedUpIntoBubblesScoreAndAPowerUpWithItsHudTimer()
    {
        using (var game = Start())
        {
            Spawnables();
            EnterMap(game);
            // Loot thrown out beside the dinosaur, as a dug chest or a broken crate throws it (GOISys.DynamicAddSpawner):
            // loot 901 is two bubbles, loot 905 a speed leaf (power-up 1: 8 s).
            GOISys.Instance.DynamicAddSpawner(DinoPos, 901);
            GOISys.Instance.DynamicAddSpawner(DinoPos, 905);
            game.Frames(40);
            foreach (var pickup in Object.FindObjectsOfType<GPO_DefaultBorn>()) WalkTo(game, pickup);
            Assert.Empty(Object.FindObjectsOfType<GPO_DefaultBorn>());
            var hud = Game.Find<ExploreMainUI>().transform;
            Assert.Equal(2, ExploreMgr.Instance.CurrentIslandBubble);
            Assert.Equal("2", hud.Find("bottom/collection/bubble/num").GetComponent<Text>().text);
            Assert.Equal("2", hud.Find("top/score/text").GetComponent<Text>().text);

            var progress = hud.Find("topRight/powerup/root/progress").GetComponent<Image>();
            float fill = progress.fillAmount;
            game.Frames(30);
            Assert.True(hud.Find("topRight/powerup").gameObject.activeSelf, "the power-up shows on the HUD");
            Assert.InRange(progress.fillAmount, fill - 0.2f, fill - 0.1f);
            game.Frames(8 * 30);
            Assert.False(hud.Find("topRight/powerup").gameObject.activeSelf, "the power-up ends after its time");
        }
    }

    /// <summary>The animal's AI state (its AICommon is private to it).</summary>
    static AIState AiState(SpawnableAnimal animal)
    {
        var ai = (AICommon)typeof(SpawnableAnimal).GetField("m_ai", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(animal);
        return ai.GetCurrentState();
    }

    static SpawnableAnimal Raptor(Game game)
    {
        SpawnableAnimal raptor = null;
        game.Until(() => (raptor = Object.FindObjectOfType<SpawnableAnimal>()) != null && !raptor.m_isSpawning, what: "a raptor from the map's spawner");
        return raptor;
    }

    [Fact]
    public void TheMapsAnimalSpawnerBringsOutARaptorThatRunsItsAi()
    {
        using (var game = Start())
        {
            Spawnables();
            EnterMap(game);
            var raptor = Raptor(game);
            Assert.IsType<AnimalSpawner>(raptor.m_spawner);
            Assert.Equal(4, raptor.m_spawnableId);
            Assert.Equal(5, raptor.GetConfig().atk);
            game.Frames(30);
            Assert.NotEqual(AIState.born, AiState(raptor));
            Assert.True(ExploreMgr.Instance.DinoCtrller.IsQteBattleAvailable(), "the QTE is ready for the raptor's first bite");
        }
    }

    [Fact]
    public void StandingOnABuriedChestDigsItOutAndThrowsItsLoot()
    {
        using (var game = Start())
        {
            Spawnables();
            // The chest prefab's dig time and the loot its projector spawner throws, as the prefab has them.
            var chestPrefab = Prefab("Explore/Spawnable/Chest/Treasure");
            chestPrefab.GetComponent<Treasure>().m_digTime = 1;
            chestPrefab.gameObject.AddComponent<ProjectorSpawner>().m_loot = 903;
            EnterMap(game);
            // A buried chest beside the dinosaur, as the map's treasure spawner (loot 906) places one.
            GOISys.Instance.DynamicAddSpawner(DinoPos, 906);
            Treasure chest = null;
            game.Until(() => (chest = Object.FindObjectOfType<Treasure>()) != null, what: "the chest");
            for (int i = 0; i < 40 && Vector3.Distance(chest.transform.position, DinoPos) > 0.5f; i++) WalkTo(game, chest, 1);
            game.Until(() => Game.IsOpen<DigOperateUI>(), what: "the dig");
            game.Frames(15);
            Assert.True(chest.GetComponent<Collider>().enabled, "still digging half-way through the dig time");
            game.Until(() => !chest.GetComponent<Collider>().enabled, what: "the chest dug out");
            Assert.False(Game.IsOpen<DigOperateUI>(), "the dig screen goes");
            game.Until(() => ExploreMgr.Instance.TotalCoin > 0 || Object.FindObjectsOfType<GPO_DefaultBorn>().Any(), what: "its loot");
        }
    }
}
