// Building area jobs: upgrade rewards, locked areas, crops, feed mill, farm center, storage,
// stable interiors, taps on buildings, the map editor. Each test starts as the player does and taps the building
// with the pointer (GestureMgr picks it by its model's collider and calls its On_SimpleTap).
using System.IO;
using System.Linq;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Each fact builds its own Game inside a using block, so the game and its test server are disposed
/// when the fact ends. The helpers below drive the same pointer input the player uses, and they
/// wait on screens or on server request counts rather than on fixed times.
/// </summary>
public class BuildingAreaTests
{
    /// <summary>
    /// Starts through BuildingTests.StartOnIsland with the default profile, then runs five more
    /// frames after the buildings report loaded, so a fact's first tap lands on a settled island.
    /// </summary>
    static Game OnIsland()
    {
        var game = BuildingTests.StartOnIsland();
        game.Frames(5);
        return game;
    }

    /// <summary>
    /// Looks a building up by its id in BuildingMgr; the facts cast the result to Field,
    /// FarmCenter, Stable or ProduceBuilding, and a cast throws if the id holds another kind of
    /// building.
    /// </summary>
    static Build Building(int id) { return BuildingTests.Building(id); }

    /// <summary>A tap on the building through GestureMgr (the pointer pressed and released over it).</summary>
    static void Tap(Game game, int id) { BuildingTests.Tap(game, Building(id)); }

    /// <summary>The screen, once open and no request blocks the input (the networking block overlay is hidden).</summary>
    static T Opened<T>(Game game, string what) where T : MonoBehaviour
    {
        // Both conditions are checked in the same step, so the screen is returned only once it is
        // open and its requests are answered with the overlay hidden; the bound of 100 and the
        // text go to Until.
        game.Until(() => Game.IsOpen<T>() && !Blocked(), 100, what);
        return Game.Find<T>();
    }

    static bool Blocked()
    {
        // The overlay counts as shown only if NetworkingBlockUI has a first child and that child
        // is active; with no children the first test fails and GetChild(0) is never reached, so an
        // empty block never reports blocked.
        Transform block = Game.Find<NetworkingBlockUI>().transform;
        return block.childCount > 0 && block.GetChild(0).gameObject.activeSelf;
    }

    /// <summary>After a screen's close button: back on the island, the camera back from the screen's focus.</summary>
    static void Closed(Game game)
    {
        // Waits for MainUI with a bound of 300, then runs 90 frames more; taps aim through
        // Camera.main, so tapping while the camera is still moving would put the screen point
        // somewhere other than the building.
        game.Until(() => Game.IsOpen<MainUI>(), 300, "back on the island");
        game.Frames(90);
    }

    [Fact]
    public void TappingEachBuildingOpensItsFunction()
    {
        using (var game = OnIsland())
        {
            // Each building is tapped, its screen awaited and closed, and Closed waits before the
            // next tap, because each tap's screen point is taken from the camera.
            Tap(game, 2);
            Opened<StorageUI>(game, "StorageUI from the storage").OnBtnClose();
            Closed(game);
            Tap(game, 13);
            // MarketUI is closed by invoking the onClick of its child named btnClose, found by
            // name in the hierarchy, instead of a close method on the screen.
            Opened<MarketUI>(game, "MarketUI from the market").transform.Find("btnClose").GetComponent<Button>().onClick.Invoke();
            Closed(game);
            // The market's query count must be exactly 1 once the screen has closed; if a second
            // query pushed the count to 2 first, the wait would never see 1.
            game.Until(() => game.Requests("/market/query") == 1, 100, "market query");
            Tap(game, 10);
            Opened<EmptyHatchCaveUI>(game, "EmptyHatchCaveUI from the empty hatch cave").OnBtnClose();
            Closed(game);
            Tap(game, 14);
            Opened<TalentUI>(game, "TalentUI from the talent temple").OnBtnClose();
            Closed(game);
            Tap(game, 15); // back from the talent temple, the island's buildings take one tap once
            Opened<ElemeUI>(game, "ElemeUI from the eleme station").OnBtnClose();
            Closed(game);
            // As with the market, exactly one convoy query must have been sent by the time the
            // eleme station's screen is closed.
            game.Until(() => game.Requests("/convoy/query") == 1, 100, "convoy query");
            Tap(game, 9);
            Opened<BreedHouseUI>(game, "BreedHouseUI from the breed house").OnBtnClose();
            Closed(game);
            Tap(game, 17);
            // Tapping building 17 changes the active scene rather than opening a screen; the load
            // gets a bound of 300, and afterwards exactly one /island/entry request must have been
            // sent.
            game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HugeHabitat", 300, "the huge habitat scene");
            Assert.Equal(1, game.Requests("/island/entry"));
        }
    }

    [Fact]
    public void StorageListsTheItemsAndSellsTheSelectedOneForCoins()
    {
        using (var game = OnIsland())
        {
            Tap(game, 2);
            var ui = Opened<StorageUI>(game, "StorageUI from the storage");
            // There is one grid child per item data in StorageMgr, so the grid holds an entry for
            // every stored item and nothing more.
            Assert.Equal(StorageMgr.Instance.GetAllItemDatas().Count, ui.m_grid.childCount);
            Assert.Equal("Wheat", ui.m_txtCurSelect.text);
            // The price and capacity texts belong to the item selected when the screen opens:
            // "Wheat" at 2 coins, with 23 of 50 used.
            Assert.Equal("2", ui.m_txtPrice.text);
            Assert.Equal("23/50", ui.m_txtCapacity.text);
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin);

            // Sells the selected item; the request's items field is "id:count", here one of item
            // 2101.
            ui.OnBtnSell();
            game.Until(() => game.Requests("/item/sell") == 1, 100, "item_sell");
            Assert.Equal("2101:1", game.Server.Received.Last(r => r.Path == "/item/sell").Form["items"]);
            // After the sale item 2101 counts 5, and coins rise by the shown price of 2. The
            // capacity text drops by one, from 23/50 to 22/50, so the open screen refreshes
            // without being reopened.
            Assert.Equal(5, StorageMgr.Instance.GetItemCount(2101));
            Assert.Equal(coins + 2, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal("22/50", ui.m_txtCapacity.text);
        }
    }

    [Fact]
    public void FarmCenterCoinBubbleCollectsTheIncomeThenATapOpensFarmCenterUI()
    {
        using (var game = OnIsland())
        {
            var center = (FarmCenter)Building(1);
            // The bubble shows without any input once the farm center holds income; at that point
            // its CurrentCoin is 20.
            game.Until(() => Game.IsOpen<FarmCenterCoinUI>(), 100, "the full farm center's coin bubble");
            Assert.Equal(20, center.CurrentCoin);
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin);

            // While the bubble is up, the tap collects instead of opening the screen: it sends
            // buildingID 1 with income 20, adds those 20 coins and sets CurrentCoin to 0.
            Tap(game, 1);
            game.Until(() => game.Requests("/building/gainBuildingIncome") == 1, 100, "building_gain_incoming");
            var sent = game.Server.Received.Last(r => r.Path == "/building/gainBuildingIncome").Form;
            Assert.Equal("1", sent["buildingID"]);
            Assert.Equal("20", sent["income"]);
            Assert.Equal(coins + 20, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(0, center.CurrentCoin);
            // Two frames let the bubble react to the emptied center before its hidden state is
            // checked.
            game.Frames(2);
            Assert.False(Game.IsOpen<FarmCenterCoinUI>(), "the bubble hides once collected");

            // The second tap on the emptied center opens FarmCenterUI, so the same tap does two
            // jobs depending on whether income is waiting.
            Tap(game, 1);
            Opened<FarmCenterUI>(game, "FarmCenterUI from the collected farm center");
        }
    }

    [Fact]
    public void RipeFieldIsHarvestedWithTheSpadeReplantedAndSpedUpWithDiamonds()
    {
        using (var game = OnIsland())
        {
            var field = (Field)Building(11);
            // The field starts ripe; item 2101 is counted first so that the harvest's gain can be
            // checked as a difference.
            Assert.Equal(Crop.CropGrowStage.Ripen, field.m_crop.growStage);
            int wheat = StorageMgr.Instance.GetItemCount(2101);

            Tap(game, 11);
            var ui = Opened<HarvestCropUI>(game, "HarvestCropUI from the ripe field");
            // Twenty frames let the screen fill its texts before they are read.
            game.Frames(20);
            Assert.Equal("Field", ui.m_txtName.text);
            Assert.Equal("Lv1", ui.m_txtLv.text);
            Assert.Equal("10/10", ui.m_txtCount.text);
            Assert.True(ui.m_spadeRoot.gameObject.activeSelf, "the spade shows over a ripe field");

            // The dragged spade sends resourceID 101 with resourceNum 10, the same 10 the screen's
            // count shows, and item 2101 rises by those 10. In this flow resource 101 and item
            // 2101 go together.
            BuildingTests.DragSpade(ui.m_dragSpade, field);
            game.Until(() => game.Requests("/building/harvestAutoGrowResource") == 1, 100, "harvest_Auto_Grow_Resource");
            var sent = game.Server.Received.Last(r => r.Path == "/building/harvestAutoGrowResource").Form;
            Assert.Equal("101", sent["resourceID"]);
            Assert.Equal("10", sent["resourceNum"]);
            // After the harvest the field gets a new crop later; its stage is read two frames
            // after it appears and must be Seed.
            game.Until(() => field.m_crop != null, 100, "the field replanted");
            game.Frames(2);
            Assert.Equal(Crop.CropGrowStage.Seed, field.m_crop.growStage);
            Assert.Equal(wheat + 10, StorageMgr.Instance.GetItemCount(2101));

            // Thirty frames pass before the second tap on the same field, which now opens the
            // screen for a growing crop.
            game.Frames(30);
            Tap(game, 11);
            ui = Opened<HarvestCropUI>(game, "HarvestCropUI from the growing field");
            int diamonds = PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond);
            // The speed-up asks for confirmation in CurrencyConfirmUI first; only that screen's OK
            // sends /player/completeNow, here with completeType 7.
            ui.OnBtnSpeedUp();
            Opened<CurrencyConfirmUI>(game, "the speed-up's CurrencyConfirmUI").OnBtnOK();
            game.Until(() => game.Requests("/player/completeNow") == 1, 100, "complete_now");
            Assert.Equal("7", game.Server.Received.Last(r => r.Path == "/player/completeNow").Form["completeType"]);
            // The diamonds fall only when the server's answer is handled, after the request is
            // counted, so the drop is awaited rather than asserted at once.
            game.Until(() => PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond) < diamonds, 100, "the speed-up's answer: diamonds paid");
            // The sped-up crop must reach Ripen within a bound of 30.
            game.Until(() => field.m_crop.growStage == Crop.CropGrowStage.Ripen, 30, "the sped-up crop ripe");
        }
    }

    /// <summary>
    /// Builds a UGUI pointer event at (x, y) whose delta is vertical only, the form the wheel's
    /// drag handlers are given below.
    /// </summary>
    static PointerEventData Pointer(float x, float y, float dy)
    {
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y), delta = new Vector2(0, dy) };
    }

    [Fact]
    public void FeedMillProducesFromAnUpwardDragThenTheSpedUpProductIsCollected()
    {
        using (var game = OnIsland())
        {
            // The feed mill's screen opens with Dino Feed selected and shows X3 of it.
            var mill = (ProduceBuilding)Building(12);
            Tap(game, 12);
            var ui = Opened<ProduceUI>(game, "ProduceUI from the feed mill");
            game.Frames(2);
            Assert.Equal("Dino Feed", ui.m_txtResourceName.text);
            Assert.Equal("X3", ui.m_txtCurrentCnt.text);

            // a click on a product of the wheel picks it: Deluxe Feed needs a level-2 mill, Berry Pie is made here
            var wheel = ui.m_productionRoot.GetComponentsInChildren<ProductionItem>();
            // GetComponentsInChildren returns the items in hierarchy order, so wheel[1] and
            // wheel[2] are the second and third of the three children.
            Assert.Equal(3, ui.m_productionRoot.transform.childCount);
            // A product the mill's level does not allow is still selected and fills the unlock
            // text; a product it allows clears that text to an empty string.
            wheel[2].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal("Deluxe Feed", ui.m_txtResourceName.text);
            Assert.Equal("Need Lv.2 Feed Mill", ui.m_txtUnlockLv.text);
            wheel[1].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal("Berry Pie", ui.m_txtResourceName.text);
            Assert.Equal("", ui.m_txtUnlockLv.text);

            // The selected product dragged up out of the wheel (its UGUI drag handlers).
            var product = ui.selectProduction;
            // selectProduction follows the last click, so Berry Pie is dragged. The drag begins at
            // y 300, moves to 1400 with an upward delta of 60 and ends at 1500, all at x 540.
            product.OnBeginDrag(Pointer(540, 300, 0));
            product.OnDrag(Pointer(540, 1400, 60));
            product.OnEndDrag(Pointer(540, 1500, 60));
            // The request carries resourceID 202. Afterwards items 2101 and 2102 count 5 and 2,
            // and the mill's first task is Producing.
            game.Until(() => game.Requests("/building/growResource") == 1, 200, "building_grow_resource");
            Assert.Equal("202", game.Server.Received.Last(r => r.Path == "/building/growResource").Form["resourceID"]);
            Assert.Equal(5, StorageMgr.Instance.GetItemCount(2101));
            Assert.Equal(2, StorageMgr.Instance.GetItemCount(2102));
            Assert.Equal(ProduceStatus.Producing, mill.listTasks[0].m_produceStatus);

            int diamonds = PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond);
            // Clicking the producing slot finishes it for diamonds with no CurrencyConfirmUI step
            // in this flow; the request's completeType is 1.
            ui.m_slotRoot.GetChild(0).GetComponent<ProduceSlotItem>().OnClick();
            game.Until(() => game.Requests("/player/completeNow") == 1, 100, "complete_now");
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/player/completeNow").Form["completeType"]);
            // Finishing shows HarvestProductionUI over the mill; the screen is then closed so that
            // the next tap reaches the mill.
            game.Until(() => Game.IsOpen<HarvestProductionUI>(), 100, "the product's icon over the feed mill");
            Assert.True(PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond) < diamonds, "diamonds paid");
            ui.OnBtnClose();
            Closed(game);

            // With a finished product waiting, the tap collects it through
            // /building/harvestResource instead of opening ProduceUI. Item 2202 then counts 2, and
            // the mill's task list may be either null or empty.
            Tap(game, 12);
            game.Until(() => game.Requests("/building/harvestResource") == 1, 100, "building_harvest_resource");
            Assert.Equal(2, StorageMgr.Instance.GetItemCount(2202));
            Assert.True(mill.listTasks == null || mill.listTasks.Count == 0, "the slot is free again");
        }
    }

    /// <summary>A press and release of the pointer over a world point (LockArea raycasts its own taps).</summary>
    static void TapAt(Game game, Vector3 world)
    {
        // The world point becomes a screen point through Camera.main, and only its x and y are
        // passed on. Two frames after the press and two after the release let the area's own
        // raycast see each change.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Input.PointerDown(new Vector2(p.x, p.y));
        game.Frames(2);
        Input.PointerUp(new Vector2(p.x, p.y));
        game.Frames(2);
    }

    /// <summary>
    /// Splits a world cell into its chunk and its cell inside the chunk with a width of 16. For
    /// example, cell (8, 56) is chunk (0, 3), local (8, 8), and cell (56, 8) is chunk (3, 0), local
    /// (8, 8).
    /// </summary>
    static bool CellLocked(int x, int z) { return ChunkMgr.Instance.GetChunk(x / 16, z / 16).IsCellLock(x % 16, z % 16); }

    [Fact]
    public void LockedAreaIsBoughtWithCoinsAndItsCellsOpen()
    {
        using (var game = OnIsland())
        {
            // Area 2 holds cell (8, 56) and area 3 holds cell (56, 8); both start locked.
            Assert.True(CellLocked(8, 56), "area 2 starts locked");
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin);

            TapAt(game, new Vector3(8, 1, 56));
            // A tap inside a locked area that the player's level allows shows a CurrencyConfirmUI,
            // and its OK sends /island/unlockZone.
            Opened<CurrencyConfirmUI>(game, "the area's CurrencyConfirmUI").OnBtnOK();
            game.Until(() => game.Requests("/island/unlockZone") == 1, 100, "island_unlockzone");
            var sent = game.Server.Received.Last(r => r.Path == "/island/unlockZone").Form;
            // The form names zone 102 with costDiamond "False", the bool's ToString, and 100 coins
            // are taken.
            Assert.Equal("102", sent["zoneID"]);
            Assert.Equal("False", sent["costDiamond"]);
            Assert.Equal(coins - 100, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            // The cells open later than the coins change, so their state is awaited with a bound
            // of 200. Area 3's cell stays locked, and AreaMgr reports 102 as open.
            game.Until(() => !CellLocked(8, 56), 200, "area 2's cells open");
            Assert.True(CellLocked(56, 8), "area 3 stays locked");
            Assert.True(Singleton<AreaMgr>.Instance.IsAreaOpen(102));
        }
    }

    [Fact]
    public void AreaAboveThePlayersLevelOpensAreaDescUIAndUnlocksEarlyWithDiamonds()
    {
        using (var game = OnIsland())
        {
            int diamonds = PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond);
            // The area holding cell (56, 8) needs level 5, so the tap opens AreaDescUI instead of
            // a price confirmation.
            TapAt(game, new Vector3(56, 1, 8));
            var ui = Opened<AreaDescUI>(game, "AreaDescUI for the level-5 area");
            Assert.Equal("Unlock at level 5", ui.m_txtUnlock.text);
            Assert.Equal("30", ui.m_txtPrice.text);

            // The unlock button sends zone 103 with costDiamond "True" without a further
            // confirmation, and it takes the shown 30 diamonds.
            ui.OnBtnUnlock();
            game.Until(() => game.Requests("/island/unlockZone") == 1, 100, "island_unlockzone");
            var sent = game.Server.Received.Last(r => r.Path == "/island/unlockZone").Form;
            Assert.Equal("103", sent["zoneID"]);
            Assert.Equal("True", sent["costDiamond"]);
            Assert.Equal(diamonds - 30, PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond));
            game.Until(() => !CellLocked(56, 8), 200, "area 3's cells open");
        }
    }

    [Fact]
    public void UpgradeRewardIsCollectedWhenTheTimerEndsAndTheLevelGoesUp()
    {
        using (var game = OnIsland())
        {
            var field = (Field)Building(11);
            Tap(game, 11);
            // The screens chain: the harvest screen's upgrade button opens FieldLevelUpUI, and
            // only that screen's upgrade button sends /building/upgrade.
            Opened<HarvestCropUI>(game, "HarvestCropUI").OnBtnUpgrade();
            Opened<FieldLevelUpUI>(game, "FieldLevelUpUI").OnBtnUpgrade();
            game.Until(() => game.Requests("/building/upgrade") == 1, 100, "building_upgrade");
            // The stage is Upgrading as soon as the request is counted.
            Assert.Equal(BuildingUpgradeStage.Upgrading, field.buildData.m_rtData.m_upgradeStage);

            // The level-2 field upgrade lasts 2 s of wall-clock time (BuildingRuntimeData.m_leftTime).
            game.Until(() => field.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish, 40000, "the upgrade timer's end");
            // At Finish the level-up bubble's collect button shows; experience is read now so that
            // the reward's gain can be checked.
            Assert.True(field.m_levelUpProgressUI.m_btnFinish.gameObject.activeSelf, "the collect button shows over the field");
            int exp = PlayerMgr.Instance.playerInfo.m_exp;

            // While the upgrade is finished but not yet collected, a tap sends gainUpgradeRewards
            // for building 11 instead of opening a screen.
            Tap(game, 11);
            game.Until(() => game.Requests("/building/gainUpgradeRewards") == 1, 100, "building_gain_upgrade_reward");
            Assert.Equal("11", game.Server.Received.Last(r => r.Path == "/building/gainUpgradeRewards").Form["buildingID"]);
            // The level rises to 2 only with the server's answer. Then the stage returns to Free,
            // experience goes up by 5 and the bubble is hidden.
            game.Until(() => field.buildData.m_rtData.m_level == 2, 100, "the reward's answer: level 2");
            Assert.Equal(BuildingUpgradeStage.Free, field.buildData.m_rtData.m_upgradeStage);
            Assert.Equal(exp + 5, PlayerMgr.Instance.playerInfo.m_exp);
            Assert.False(field.m_levelUpProgressUI.gameObject.activeSelf, "the progress bubble closes");
        }
    }

    [Fact]
    public void StableInteriorBlueprintIsBoughtInstalledAndUninstalled()
    {
        using (var game = OnIsland())
        {
            var stable = (Stable)Building(5);
            // Taps up to three times, thirty frames apart, and stops as soon as StableUI is open;
            // the loop never fails by itself, but Opened below does if the screen never shows.
            for (int i = 0; i < 3 && !Game.IsOpen<StableUI>(); i++)
            {
                Tap(game, 5); // a waiting bubble is collected first; then the tap opens the stable
                game.Frames(30);
            }
            // The decoration button leads to InternalDecorationUI, which starts with no blueprint
            // owned ("x0") and with the buy button shown.
            Opened<StableUI>(game, "StableUI").OnBtnDecoration();
            var ui = Opened<InternalDecorationUI>(game, "InternalDecorationUI");
            Assert.Equal("Stable", ui.m_txtName.text);
            Assert.Equal("x0", ui.m_txtCnt.text);
            Assert.True(ui.m_btnBuy.gameObject.activeSelf, "a missing blueprint can be bought");
            int diamonds = PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond);
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin);

            // Buying goes through CurrencyConfirmUI; its OK sends /item/buy with "6401:1", 10
            // diamonds are taken and the count turns to "x1".
            ui.OnBtnBuy();
            Opened<CurrencyConfirmUI>(game, "the blueprint's price").OnBtnOK();
            game.Until(() => ui.m_txtCnt.text == "x1", 100, "the bought blueprint");
            Assert.Equal("6401:1", game.Server.Received.Last(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal(diamonds - 10, PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond));
            Assert.True(ui.m_btnApply.gameObject.activeSelf, "an owned blueprint can be installed");

            // Installing asks for 50 coins through CurrencyConfirmUI, then sends building 5 and
            // item 6401. The owned count falls back to "x0" once the stable holds blueprint 6401,
            // and the unload button shows.
            ui.OnBtnApply();
            Opened<CurrencyConfirmUI>(game, "the install cost").OnBtnOK();
            game.Until(() => game.Requests("/building/installFurniture") == 1, 100, "install_internal_deco");
            var sent = game.Server.Received.Last(r => r.Path == "/building/installFurniture").Form;
            Assert.Equal("5", sent["buildingID"]);
            Assert.Equal("6401", sent["itemID"]);
            game.Until(() => stable.buildData.m_rtData.m_bluePrintId == 6401, 100, "the installed blueprint");
            Assert.Equal(coins - 50, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal("x0", ui.m_txtCnt.text);
            Assert.True(ui.m_btnUnload.gameObject.activeSelf, "an installed blueprint can be taken out");

            // Uninstalling asks through MessageBoxUI, and its OK sends
            // /building/uninstallFurniture for item 6401. The stable's blueprint id returns to 0
            // and the count to "x1".
            ui.OnBtnUnload();
            Opened<MessageBoxUI>(game, "the uninstall question").OnBtnOK();
            game.Until(() => stable.buildData.m_rtData.m_bluePrintId == 0, 100, "unInstall_internal_deco");
            Assert.Equal("6401", game.Server.Received.Last(r => r.Path == "/building/uninstallFurniture").Form["itemID"]);
            Assert.Equal("x1", ui.m_txtCnt.text);
        }
    }

    /// <summary>The Boot variant of the map editor: Core.m_editorMode set as Boot loads, over a copy of the
    /// streaming assets (the editor saves the world and builds files there).</summary>
    static Game InEditor(string assets)
    {
        // The game is created with start false, so the Boot scene is loaded below only after the
        // sceneLoaded hook is in place.
        var game = new Game(start: false);
        // The copy is made only if the folder is missing, so the fact's second editor reuses the
        // first one's folder and loads what that editor saved.
        if (!Directory.Exists(assets)) CopyDir(UnityEngine.Application.streamingAssetsPath, assets);
        UnityEngine.Application.streamingAssetsPath = assets;
        // The handler starts as null so the lambda can refer to itself and unsubscribe from
        // sceneLoaded; after the first Boot load it no longer runs.
        System.Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> editorMode = null;
        editorMode = (scene, mode) =>
        {
            // Other scenes are skipped; Core.m_editorMode is set from Boot's own sceneLoaded
            // callback.
            if (scene.name != "Boot") return;
            Object.FindObjectOfType<Core>().m_editorMode = true;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= editorMode;
        };
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += editorMode;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
        // No bound is given here, so Until's default applies; both EditMainUI being open and the
        // buildings being loaded are required.
        game.Until(() => Game.IsOpen<EditMainUI>() && BuildingMgr.Instance.isLoaded, what: "the editor's EditMainUI");
        return game;
    }

    static void CopyDir(string from, string to)
    {
        // Creates the target, copies each file, then recurses into each subfolder, so the whole
        // tree is mirrored. File.Copy is called without overwrite; InEditor calls this only when
        // the target folder does not exist.
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>
    /// Uses the same chunk split as CellLocked, with a width of 16, and returns the cell's type as
    /// an int to compare with Farmland.CellType values.
    /// </summary>
    static int CellTypeAt(int x, int z) { return ChunkMgr.Instance.GetChunk(x / 16, z / 16).GetCellTypeSimple(x % 16, z % 16); }

    static void DragOver(Game game, Vector3 from, Vector3 to)
    {
        // Presses at the first world point, moves to the second and releases there, two frames
        // apart, which gives the editor a drag from one cell to the other.
        Vector3 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
        Input.PointerDown(new Vector2(a.x, a.y));
        game.Frames(2);
        Input.MovePointer(new Vector2(b.x, b.y));
        game.Frames(2);
        Input.PointerUp(new Vector2(b.x, b.y));
        game.Frames(2);
    }

    [Fact]
    public void MapEditorEditsCellsAndSavesTheWorldAndBuildsThatTheNextEditorLoads()
    {
        // The folder sits under the temp path with a new GUID in its name, so each run edits its
        // own copy; the finally block removes it with everything inside.
        string assets = Path.Combine(Path.GetTempPath(), "dino-tests", "editor-" + System.Guid.NewGuid().ToString("N"));
        try
        {
            using (var game = InEditor(assets))
            {
                // The editor comes up with no login request and no buildings in the scene, and
                // cell (30, 44) starts free.
                Assert.Equal(0, game.Requests("/player/login"));
                Assert.Empty(Object.FindObjectsOfType<Build>());
                Assert.Equal((int)Farmland.CellType.free, CellTypeAt(30, 44));

                var ui = Game.Find<EditMainUI>();
                // the storage placed from the editor's building list (the pre-placed buildings)
                ui.OnBtnBuildingList();
                game.Frames(2);
                // The storage is the list item named "1002"; it is dragged to cell (24, 30) and
                // confirmed, after which it is in Show state.
                var storageItem = BuildingListUI.instance.m_grid.GetComponentsInChildren<BuildingItem>().Single(i => i.name == "1002");
                Build storage = BuildingTests.DragOut(game, storageItem, BuildingTests.Cell(24, 30));
                BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
                game.Frames(2);
                Assert.Equal(Build.BuildState.Show, storage.buildState);

                ui.OnBtnEdit();
                Assert.True(ui.m_eidtRoot.activeSelf, "the edit buttons show");
                // Selecting from (30, 44) to (31, 45), then SetBlock and Apply, makes both cells
                // unavailable while (32, 46) stays free, so the selection stops at the drag's end
                // cell.
                DragOver(game, new Vector3(30, 0, 44), new Vector3(31, 0, 45));
                WorldEditor.Instance.OnButton_SetBlock();
                WorldEditor.Instance.OnButton_Apply();
                Assert.Equal((int)Farmland.CellType.unavailable, CellTypeAt(30, 44));
                Assert.Equal((int)Farmland.CellType.unavailable, CellTypeAt(31, 45));
                Assert.Equal((int)Farmland.CellType.free, CellTypeAt(32, 46));
                // a lock set on a selection and then cancelled leaves the cells unlocked
                ui.OnBtnUnlock();
                // The lock uses the same selection; SetCellLock(1) followed by the cancel button
                // leaves both cells unlocked.
                DragOver(game, new Vector3(30, 0, 44), new Vector3(31, 0, 45));
                WorldEditor.Instance.SetCellLock(1);
                ui.OnBtnCancel();
                Assert.False(CellLocked(30, 44) || CellLocked(31, 45), "the cancelled lock");
                // Nothing is asserted after saving; the second editor below checks what was
                // written.
                ui.OnBtnSave();
            }
            // A second editor over the same folder brings back the blocked cell and a single
            // building of type 1002 at (24, 30).
            using (var game = InEditor(assets))
            {
                Assert.Equal((int)Farmland.CellType.unavailable, CellTypeAt(31, 45));
                var storage = Object.FindObjectsOfType<Build>().Single();
                Assert.Equal(1002, storage.buildData.m_rtData.m_type);
                Assert.Equal(new[] { 24, 30 }, new[] { storage.buildData.m_rtData.m_posX, storage.buildData.m_rtData.m_posZ });
            }
        }
        finally { Directory.Delete(assets, true); }
    }
}
