// Hatching an egg in the hatch cave: the warm-up's target and regulation, the shells
// broken when warming is done, and the new dinosaur placed or sold - each from the start as the player reaches it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using Xunit;

public class HatchTests
{
    /// <summary>A start whose hatch cave (building 10) is at the level that offers the target and the regulation.</summary>
    static Game Start(Action<Newtonsoft.Json.Linq.JObject> edit = null)
    {
        // EditProfile changes the profile the server serves, so the cave is already at level 2
        // when the game loads.
        var game = new Game(s => s.EditProfile = p =>
        {
            ((Newtonsoft.Json.Linq.JArray)p["islandInfo"]["buildings"]).Single(b => (int)b["id"] == 10)["level"] = 2;
            edit?.Invoke(p);
        });
        // Building 10 is only looked up once the island's buildings are loaded.
        game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<PlayerInfoTopUI>() && Farmland.BuildingMgr.Instance.isLoaded, what: "MainUI and the island's buildings");
        return game;
    }

    static PlayerData Player { get { return PlayerMgr.Instance.playerInfo; } }

    [Fact]
    public void TheEggWarmsToItsTargetThenItsShellsAreBrokenAndTheNewDinoIsPlaced()
    {
        // A short warm-up (5 s) so the test sees it end.
        using (var game = Start(p => p["server"]["hatchTime"] = 5))
        {
            var ui = OpenHatchCaveWithTheDocksEgg(game);
            var warm = ui.m_eggWarmUpUI;
            Assert.True(warm.m_btnAdd.activeInHierarchy);
            // Regulation stays disabled until a target is chosen.
            Assert.False(warm.m_btnRegulate.interactable); // no target yet

            // The target: the browser of the egg's children, the second one (Stegosaurus, 5/5/5) chosen.
            warm.OnBtnSelectDino();
            // The browser opens on the egg's first child.
            var browse = warm.m_browseDinoUI;
            Assert.Equal("Triceratops", browse.m_txtDinoName.text);
            browse.OnBtnNext();
            Assert.Equal("Stegosaurus", browse.m_txtDinoName.text);
            browse.OnBtnSelect();
            // Selecting a target closes the browser and hides the add button in its place.
            Assert.False(browse.gameObject.activeSelf);
            Assert.False(warm.m_btnAdd.activeSelf);
            Assert.Equal(new[] { "5", "5", "5" }, warm.m_dinoParam.Select(t => t.text));
            Assert.True(warm.m_btnRegulate.interactable);

            // The regulation: temperature raised by 2 with two of the player's Warm Stones.
            int stones = StorageMgr.Instance.GetItemCount(12701);
            warm.OnBtnRegulate();
            var regulate = warm.m_regulateUI;
            Assert.Equal(new[] { "5", "5", "5" }, regulate.m_txtDinoParams.Select(t => t.text));
            Assert.False(regulate.m_btnOK.interactable);
            var temperature = regulate.m_listRegulateItems[0];
            // The value is set and its handler is called, as dragging the slider would do.
            temperature.m_slider.value = 2;
            temperature.OnSliderValChanged();
            Assert.Equal("2", temperature.m_txtCurrentVal.text);
            Assert.Equal("2/10", temperature.m_txtRscCnt.text);
            regulate.OnBtnOK();
            Assert.False(regulate.gameObject.activeSelf);
            // The button is disabled at once by the regulation's cool-down, before the server has
            // answered.
            Assert.False(warm.m_btnRegulate.interactable); // the regulation's cool-down
            // The regulation is sent asynchronously, so frames are stepped until it arrives.
            game.Until(() => game.Requests("/dinosaur/regulateHatchEnv") == 1, what: "dino_regulate_Hatch_Param");
            var target = game.Server.Received.Single(r => r.Path == "/dinosaur/setHatchTarget").Form;
            // The target request carries the cave and the Stegosaurus's template id, 1002.
            Assert.Equal(new[] { "10", "1002" }, new[] { target["buildingID"], target["dinosaurTID"] });
            var env = game.Server.Received.Single(r => r.Path == "/dinosaur/regulateHatchEnv").Form;
            // t, h and i are the three raised values (2, 0, 0), and costs is "item:count".
            Assert.Equal(new[] { "10", "2", "0", "0", "12701:2" }, new[] { env["buildingID"], env["t"], env["h"], env["i"], env["costs"] });
            Assert.Equal(new[] { 2, 0, 0 }, HatchEggMgr.Instance.GetHatchEggData(10).m_hatchParams);
            // The two stones are deducted from storage on the client.
            Assert.Equal(stones - 2, StorageMgr.Instance.GetItemCount(12701));

            // Warming done: the cave shows the egg's shells, queried from the server.
            game.Until(() => ui.m_hatchEggUI.isActiveAndEnabled && game.Requests("/dinosaur/queryEgg") == 1, maxFrames: 100000, what: "the warm-up's end");
            // One frame on each side of the hatch button, so the shells are in place before the
            // first tap.
            game.Frames(1);
            ui.m_hatchEggUI.OnBtnHatch();
            game.Frames(1);
            // The target's shells: three taps show its mark three times and it hatches.
            for (int i = 0; i < 3; i++)
            {
                TapShell(game, i);
                // Each tap waits for its own hatch request (count i + 1) and its shell to open
                // before the next tap.
                game.Until(() => game.Requests("/dinosaur/hatch") == i + 1 && ui.m_hatchEggUI.EggShellDatas[i].Opend, what: "dino_hatch " + i);
            }
            // With a target, the first three shells all show it, so pieces 0, 1 and 2 are sent in
            // order.
            Assert.Equal(new[] { "0", "1", "2" }, game.Server.Received.Where(r => r.Path == "/dinosaur/hatch").Select(r => r.Form["pieceIndex"]));
            game.Until(() => ui.m_finishHatchUI.isActiveAndEnabled, what: "FinishHatchUI");
            var born = ((HatchCave)Farmland.BuildingMgr.Instance.GetBuildingByID(10)).dinoData;
            Assert.Equal(1002, born.m_cfgData.id);
            Assert.Equal("Stegosaurus", ui.m_finishHatchUI.m_txtName.text);
            // After the birth, neither the cave's hatch data nor the egg remains.
            Assert.Null(HatchEggMgr.Instance.GetHatchEggData(10));
            Assert.Null(DinoEggMgr.Instance.GetDinoEggData("egg-1"));
            // The panel's root is shown only after the birth, so it is waited for separately.
            game.Until(() => ui.m_finishHatchUI.m_root.activeSelf, what: "the new dino's panel after the birth");

            // Place: the window closes, the island comes back and the dino's icon is dragged in; every stable is
            // taken, so it goes to the huge habitat (building 17).
            ui.m_finishHatchUI.OnBtnPlace();
            game.Until(() => Game.IsOpen<PlaceNewAnimalUI>(), what: "PlaceNewAnimalUI");
            Assert.False(Game.IsOpen<HatchCaveUI>());
            var place = Game.Find<PlaceNewAnimalUI>();
            var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(100, 100) };
            place.OnBeginDragSpade(drag);
            place.OnDragSpade(drag);
            // Placement in the huge habitat goes through the retire route, not place.
            game.Until(() => game.Requests("/dinosaur/retire") == 1, what: "dino_place_hugehabitat");
            var placed = game.Server.Received.Last(r => r.Path == "/dinosaur/retire").Form;
            Assert.Equal(new[] { born.m_rtData.m_id.ToString(), "17" }, new[] { placed["dinosaurID"], placed["buildingID"] });
            Assert.Equal(17, born.m_rtData.m_curHouse);
            // Once the dino is placed, the cave no longer holds it.
            Assert.Null(((HatchCave)Farmland.BuildingMgr.Instance.GetBuildingByID(10)).dinoData);
        }
    }

    /// <summary>The warm-up's target browser: the egg's second child (Stegosaurus) chosen.</summary>
    static void TargetTheStegosaurus(EggWarmUpUI warm)
    {
        warm.OnBtnSelectDino();
        warm.m_browseDinoUI.OnBtnNext();
        warm.m_browseDinoUI.OnBtnSelect();
    }

    [Fact]
    public void TheRegulationBuysTheMissingStonesWithDiamondsFirst()
    {
        using (var game = Start())
        {
            var warm = OpenHatchCaveWithTheDocksEgg(game).m_eggWarmUpUI;
            TargetTheStegosaurus(warm);
            int diamond = Player.m_diamond;
            warm.OnBtnRegulate();
            // Temperature up by 3: three Warm Stones, the player has two.
            var temperature = warm.m_regulateUI.m_listRegulateItems[0];
            temperature.m_slider.value = 3;
            temperature.OnSliderValChanged();
            warm.m_regulateUI.OnBtnOK();
            var convert = Game.Find<GemConvertUI>();
            // Three stones needed, two owned: one is bought for 1 diamond.
            Assert.Equal("1", convert.m_txtGems.text); // one stone at 1 diamond
            convert.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/regulateHatchEnv") == 1, what: "dino_regulate_Hatch_Param");
            Assert.Equal("12701:1", game.Server.Received.Single(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal("12701:3", game.Server.Received.Single(r => r.Path == "/dinosaur/regulateHatchEnv").Form["costs"]);
            // The purchase reaches the server before the regulation that uses the bought stone.
            Assert.True(game.Server.Received.FindIndex(r => r.Path == "/item/buy") < game.Server.Received.FindIndex(r => r.Path == "/dinosaur/regulateHatchEnv"));
            Assert.Equal(diamond - 1, Player.m_diamond);
            // 2 owned + 1 bought - 3 used = 0.
            Assert.Equal(0, StorageMgr.Instance.GetItemCount(12701));
            Assert.Equal(3, HatchEggMgr.Instance.GetHatchEggData(10).m_hatchParams[0]);
        }
    }

    [Fact]
    public void BelowLevelTwoTheCaveOffersNoTargetNorRegulationAndSpeedUpNeedsDiamonds()
    {
        // The cave at level 1, a player without diamonds.
        using (var game = Start(p =>
        {
            ((Newtonsoft.Json.Linq.JArray)p["islandInfo"]["buildings"]).Single(b => (int)b["id"] == 10)["level"] = 1;
            p["currencyInfo"]["diamond"] = 0;
        }))
        {
            var warm = OpenHatchCaveWithTheDocksEgg(game).m_eggWarmUpUI;
            // At level 1, the target row, the regulate button and the dino info are all hidden.
            Assert.False(warm.m_btnAdd.transform.parent.gameObject.activeSelf);
            Assert.False(warm.m_btnRegulate.gameObject.activeSelf);
            Assert.False(warm.m_dinoInfo.activeSelf);

            // The speed-up's price is asked, then the store offers diamonds: nothing is sent.
            warm.OnBtnFinishHatch();
            // Confirming the price without diamonds leads to the store, not to a speed-up request.
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            game.Frames(2);
            Assert.True(Game.IsOpen<StoreUI>() || Game.IsOpen<MessageBoxUI>(), "the store (or its closed notice)");
            game.Frames(5);
            // The frames above give any request time to arrive; completeNow is never sent.
            Assert.Equal(0, game.Requests("/player/completeNow"));
            Assert.True(warm.isActiveAndEnabled);
        }
    }

    [Fact]
    public void AnEggWarmedBeforeTheTapHatchesItsFirstChildWhichWaitsInTheCaveUntilSold()
    {
        // No warm-up time: the cave's tap shows the shells at once. Without a target the twelve shells show the
        // egg's four children in turn (shell i shows child i % 4): shells 0, 4 and 8 hatch the first, a Triceratops.
        using (var game = Start(p => p["server"]["hatchTime"] = 0))
        {
            var ui = OpenHatchCaveWithTheDocksEgg(game);
            game.Until(() => ui.m_hatchEggUI.isActiveAndEnabled && game.Requests("/dinosaur/queryEgg") == 1, what: "HatchEggUI");
            Assert.False(ui.m_eggWarmUpUI.gameObject.activeSelf);
            game.Frames(1);
            ui.m_hatchEggUI.OnBtnHatch();
            game.Frames(1);
            foreach (int i in new[] { 0, 4, 8 })
            {
                TapShell(game, i);
                game.Until(() => ui.m_hatchEggUI.EggShellDatas[i].Opend, what: "dino_hatch " + i);
                if (i == 0)
                {
                    // The same shell tapped again; five frames give any request time to reach the
                    // server.
                    TapShell(game, 0); // an open shell: nothing to send
                    game.Frames(5);
                    Assert.Equal(1, game.Requests("/dinosaur/hatch"));
                }
            }
            // Shells 0, 4 and 8 give three marks of child 0.
            Assert.Equal(3, ui.m_hatchEggUI.GetSignCount(0)); // three marks of the first child
            game.Until(() => ui.m_finishHatchUI.isActiveAndEnabled && ui.m_finishHatchUI.m_root.activeSelf, what: "FinishHatchUI");
            var born = ((HatchCave)Farmland.BuildingMgr.Instance.GetBuildingByID(10)).dinoData;
            Assert.Equal("Triceratops", ui.m_finishHatchUI.m_txtName.text);

            // Closed for now: the dino waits in the cave, whose next tap shows it at once.
            ui.m_finishHatchUI.OnBtnClose();
            game.Until(() => Game.IsOpen<MainUI>() && !Game.IsOpen<HatchCaveUI>(), what: "back on the island");
            // A tap on the cave now opens the waiting dino's panel instead of the shells.
            Farmland.BuildingMgr.Instance.GetBuildingByID(10).On_SimpleTap();
            game.Until(() => Game.IsOpen<HatchCaveUI>(), what: "HatchCaveUI again");
            ui = Game.Find<HatchCaveUI>();
            Assert.True(ui.m_finishHatchUI.isActiveAndEnabled && ui.m_finishHatchUI.m_root.activeSelf);
            Assert.False(ui.m_hatchEggUI.gameObject.activeSelf);
            Assert.Equal("Triceratops", ui.m_finishHatchUI.m_txtName.text);

            // Sell: the price of its level (dinosaurLevel.sellPrice), then dino_sell, and home.
            int coin = Player.m_coin;
            // sellPrice is nullable; its Value is the price shown and added to the coins.
            var price = born.m_upgradeData.sellPrice;
            ui.m_finishHatchUI.OnBtnSell();
            var confirm = Game.Find<CurrencyConfirmUI>();
            Assert.Equal(price.Value.ToString(), confirm.m_txtPrice.text);
            confirm.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/sell") == 1, what: "dino_sell");
            Assert.Equal(born.m_rtData.m_id.ToString(), game.Server.Received.Single(r => r.Path == "/dinosaur/sell").Form["dinosaurID"]);
            Assert.Equal(coin + price.Value, Player.m_coin);
            Assert.Null(DinosaurDataMgr.Instance.GetDinoByID(born.m_rtData.m_id));
            game.Until(() => Game.IsOpen<MainUI>() && !Game.IsOpen<HatchCaveUI>(), what: "back on the island");
        }
    }

    /// <summary>A cave whose egg is warm (no warm-up time) tapped, and its shells 0, 4 and 8 (the first child's,
    /// without a target) broken: the Triceratops hatches into FinishHatchUI.</summary>
    static FinishHatchUI HatchATriceratops(Game game)
    {
        var ui = OpenHatchCaveWithTheDocksEgg(game);
        game.Until(() => ui.m_hatchEggUI.isActiveAndEnabled && game.Requests("/dinosaur/queryEgg") == 1, what: "HatchEggUI");
        game.Frames(1);
        ui.m_hatchEggUI.OnBtnHatch();
        game.Frames(1);
        foreach (int i in new[] { 0, 4, 8 })
        {
            TapShell(game, i);
            game.Until(() => ui.m_hatchEggUI.EggShellDatas[i].Opend, what: "dino_hatch " + i);
        }
        game.Until(() => ui.m_finishHatchUI.isActiveAndEnabled && ui.m_finishHatchUI.m_root.activeSelf, what: "FinishHatchUI");
        return ui.m_finishHatchUI;
    }

    [Fact]
    public void WithFewerThanThreeDinosTheNewOneIsNotSoldAndGoesToAFreeStable()
    {
        // A player with one dinosaur (in stable 5): stables 6, 7 and 8 stand free.
        using (var game = Start(p =>
        {
            p["server"]["hatchTime"] = 0;
            // The matches are copied first, so removing them does not alter the array being
            // walked.
            foreach (var d in ((Newtonsoft.Json.Linq.JArray)p["dinosaursInfo"]["dinosaurs"]).Where(d => (int)d["id"] != 1).ToList()) d.Remove();
        }))
        {
            var finish = HatchATriceratops(game);
            var born = ((HatchCave)Farmland.BuildingMgr.Instance.GetBuildingByID(10)).dinoData;
            // The kept dino and the newborn make two, below the three the sale requires.
            Assert.Equal(2, DinosaurDataMgr.Instance.GetAllDinos().Count);
            finish.OnBtnSell();
            var box = Game.Find<MessageBoxUI>();
            Assert.Equal("Keep at least three dinosaurs: this one cannot be sold.", box.m_txtContent.text);
            Assert.False(Game.IsOpen<CurrencyConfirmUI>());
            box.OnBtnOK();

            finish.OnBtnPlace();
            game.Until(() => Game.IsOpen<PlaceNewAnimalUI>(), what: "PlaceNewAnimalUI");
            var place = Game.Find<PlaceNewAnimalUI>();
            var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(100, 100) };
            place.OnBeginDragSpade(drag);
            place.OnDragSpade(drag);
            game.Until(() => game.Requests("/dinosaur/place") == 1, what: "dino_place");
            var sent = game.Server.Received.Single(r => r.Path == "/dinosaur/place").Form;
            Assert.Equal(born.m_rtData.m_id.ToString(), sent["dinosaurID"]);
            // Any free stable is accepted.
            Assert.Contains(sent["buildingID"], new[] { "6", "7", "8" });
            Assert.Equal(int.Parse(sent["buildingID"]), born.m_rtData.m_curHouse);
            // The dino is neither sold nor sent to the huge habitat.
            Assert.Equal(0, game.Requests("/dinosaur/sell"));
            Assert.Equal(0, game.Requests("/dinosaur/retire"));
        }
    }

    [Fact]
    public void AWarmEggIsSoldFromItsShellsInstead()
    {
        using (var game = Start(p => p["server"]["hatchTime"] = 0))
        {
            var ui = OpenHatchCaveWithTheDocksEgg(game);
            game.Until(() => ui.m_hatchEggUI.isActiveAndEnabled && game.Requests("/dinosaur/queryEgg") == 1, what: "HatchEggUI");
            int coin = Player.m_coin;
            ui.m_hatchEggUI.OnBtnSell();
            var confirm = Game.Find<CurrencyConfirmUI>();
            Assert.Equal("Sell Jungle Egg?", confirm.m_txtContent.text);
            // Selling an egg adds its price, 50, to the coins.
            Assert.Equal("50", confirm.m_txtPrice.text); // item 3301's sellPrice
            confirm.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/sellEgg") == 1, what: "egg_sell");
            Assert.Equal("egg-1", game.Server.Received.Single(r => r.Path == "/dinosaur/sellEgg").Form["eggID"]);
            Assert.Equal(coin + 50, Player.m_coin);
            Assert.Null(HatchEggMgr.Instance.GetHatchEggData(10));
            Assert.Null(DinoEggMgr.Instance.GetDinoEggData("egg-1"));
            // Sold from its shells, the egg never sends a hatch request.
            Assert.Equal(0, game.Requests("/dinosaur/hatch"));
            game.Until(() => Game.IsOpen<MainUI>() && !Game.IsOpen<HatchCaveUI>(), what: "back on the island");
        }
    }

    /// <summary>A tap on the egg's shell: the pointer pressed over it for a frame.</summary>
    static void TapShell(Game game, int index)
    {
        var egg = Game.Find<BreedingEgg>();
        // The shell's world position is converted to screen space, so the pointer lands on it.
        Vector3 p = Camera.main.WorldToScreenPoint(egg.listEggShell[index].position);
        // Press and release fall in separate frames, as a real tap would.
        Input.PointerDown(new Vector2(p.x, p.y));
        game.Frames(1);
        Input.PointerUp(new Vector2(p.x, p.y));
        game.Frames(1);
    }

    /// <summary>The dock's egg taken into the hatch cave, then the cave tapped: HatchCaveUI.</summary>
    static HatchCaveUI OpenHatchCaveWithTheDocksEgg(Game game)
    {
        // Single fails unless the dock shows exactly one egg.
        UnityEngine.Object.FindObjectsOfType<EggUI>().Single().OnBtnEgg();
        game.Until(() => HatchEggMgr.Instance.GetHatchEggData(10) != null, what: "the egg in the hatch cave");
        Farmland.BuildingMgr.Instance.GetBuildingByID(10).On_SimpleTap();
        game.Until(() => Game.IsOpen<HatchCaveUI>(), what: "HatchCaveUI");
        return Game.Find<HatchCaveUI>();
    }
}
