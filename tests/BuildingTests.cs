// Building jobs, from the player's start: buy and place from the building list, move, rotate,
// pack to the bag, unpack from the bag, destroy a decoration, unlock a pre-placed building, upgrade and speed it up;
// and the rules they rest on (a taken or locked spot, short of coins).
using System.Collections.Generic;
using System.Linq;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The facts share the server's default starting profile of 5000 coins and 300 diamonds, as the
/// unchanged values checked below show. Buildings are found by the ids that profile and the
/// server's answers give them.
/// </summary>
public class BuildingTests
{
    // ---- helpers: the start and the player's hands

    /// <summary>Starts the game (with the server's starting profile changed, if given) and waits for the island's buildings.</summary>
    internal static Game StartOnIsland(System.Action<Newtonsoft.Json.Linq.JObject> profile = null)
    {
        // With no profile edit the Game gets null; otherwise it gets an action that sets the
        // server's EditProfile. The cast gives the conditional's two branches a common type, since
        // null and a lambda have none.
        var game = new Game(profile == null ? null : (System.Action<GameServer.Server>)(s => s.EditProfile = profile));
        // BuildingMgr.Instance is checked for null before isLoaded is read; && stops at the first
        // false, so the order matters while the manager does not yet exist.
        game.Until(() => Game.IsOpen<MainUI>() && BuildingMgr.Instance != null && BuildingMgr.Instance.isLoaded, what: "the island's buildings");
        return game;
    }

    /// <summary>
    /// Returns whatever BuildingMgr holds under the id; the facts test it with == null, which for a
    /// Unity object is also true once the object is destroyed.
    /// </summary>
    internal static Build Building(int id) { return BuildingMgr.Instance.GetBuildingByID(id); }

    /// <summary>The world point over grid cell (x, z) of an odd-sized building, a little inside the cell.</summary>
    internal static Vector3 Cell(int x, int z) { float cs = World.Instance.CellSize; return new Vector3((x + 0.3f) * cs, 0f, (z + 0.3f) * cs); }

    /// <summary>
    /// WorldToScreenPoint returns a Vector3 whose z is the depth; the implicit conversion to
    /// Vector2 drops it.
    /// </summary>
    internal static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static bool CellFree(int x, int z)
    {
        // Splits a cell index into chunk and local index by the world's chunk width; with a width
        // of 16, cell (36, 36) is chunk (2, 2), local (4, 4).
        int w = World.Instance.ChunkWidth;
        return ChunkMgr.Instance.GetChunk(x / w, z / w).IsCellFree(x % w, z % w);
    }

    /// <summary>A tap on the island away from the buildings (it puts a hidden building list away, BuildingListUI.Update).</summary>
    static void TapAway(Game game)
    {
        // Presses and releases at pixel (5, 5), near the screen's bottom-left corner, with two
        // frames after each.
        Input.PointerDown(new Vector2(5, 5));
        game.Frames(2);
        Input.PointerUp(new Vector2(5, 5));
        game.Frames(2);
    }

    /// <summary>MainUI's building button, then the tab button (Common is the first tab shown).</summary>
    static List<BuildingItem> OpenList(Game game, BuildingTab tab)
    {
        // A list left up from an earlier call is put away first, so the building button opens it
        // afresh.
        if (BuildingListUI.instance != null) TapAway(game);
        Game.Find<MainUI>().OnBtnBuildingList();
        game.Frames(2);
        var list = BuildingListUI.instance;
        // Common needs no tab button, while Decoration and InBag each press their own. Two frames
        // let the grid refill before its items are read.
        if (tab == BuildingTab.Decoration) list.OnBtnDecoration();
        if (tab == BuildingTab.InBag) list.OnBtnFolded();
        game.Frames(2);
        return list.m_grid.GetComponentsInChildren<BuildingItem>().ToList();
    }

    /// <summary>Drags a list item up out of the panel onto the island (the UGUI drag handlers the event system calls), then lets go.</summary>
    internal static Build DragOut(Game game, BuildingItem item, Vector3 world)
    {
        Vector2 to = Screen(world);
        // The drag starts 60 pixels below the drop point, then steps to 50 pixels below and to the
        // point itself, with the last point repeated.
        var d = new PointerEventData(EventSystem.current) { position = to - new Vector2(0, 60) };
        item.OnPointerDown(d);
        item.OnBeginDrag(d);
        // The selection before the drag is remembered, because a new building is recognised only
        // by the selection changing to another object.
        Build before = BuildingMgr.Instance.CurrentSelectBuilding, built = null;
        foreach (Vector2 p in new[] { to - new Vector2(0, 50), to, to })
        {
            // The global pointer is moved along with each UGUI event, so code reading Input sees
            // the same position as the drag handlers; each delta is the step from the previous
            // event.
            Input.MovePointer(p);
            d = new PointerEventData(EventSystem.current) { position = p, delta = p - d.position };
            item.OnDrag(d);
            // built keeps the last new selection; if the selection never changes, as on a refused
            // drop, the method returns null.
            if (BuildingMgr.Instance.CurrentSelectBuilding != before) built = BuildingMgr.Instance.CurrentSelectBuilding;
            game.Frames(1);
        }
        // Pointer up comes before end drag, then two frames let the drop take effect before the
        // result is returned.
        item.OnPointerUp(d);
        item.OnEndDrag(d);
        game.Frames(2);
        return built;
    }

    /// <summary>A screen's spade dragged from below onto a building (its UGUI drag handlers; the pointer follows).</summary>
    internal static void DragSpade(DragableItemBase spade, Build onto)
    {
        // Aims one unit above the building's position. The spade starts 200 pixels below, and the
        // pointer moves to the target before the drag and drop events. No frames are run, so
        // callers wait on the resulting request.
        Vector2 at = Screen(onto.transform.position + Vector3.up);
        spade.OnBeginDrag(new PointerEventData(EventSystem.current) { position = at - new Vector2(0, 200) });
        Input.MovePointer(at);
        spade.OnDrag(new PointerEventData(EventSystem.current) { position = at });
        spade.OnEndDrag(new PointerEventData(EventSystem.current) { position = at });
    }

    /// <summary>A tap on a building through GestureMgr: pointer down and up over it.</summary>
    internal static void Tap(Game game, Build b)
    {
        // Aims one unit above the building's position, with two frames after the press and two
        // after the release, so GestureMgr sees a short tap.
        Vector2 at = Screen(b.transform.position + Vector3.up);
        Input.PointerDown(at);
        game.Frames(2);
        Input.PointerUp(at);
        game.Frames(2);
    }

    /// <summary>A long tap on a building through GestureMgr, then a drag to the world point and release.</summary>
    static void LongTapAndDrag(Game game, Build b, Vector3 to)
    {
        Vector2 at = Screen(b.transform.position + Vector3.up);
        // Holds the pointer for 35 frames before moving, so the helper's press counts as a long
        // tap; then it moves to the target, waits three frames and releases there.
        Input.PointerDown(at);
        game.Frames(35);
        Input.MovePointer(Screen(to));
        game.Frames(3);
        Input.PointerUp(Screen(to));
        game.Frames(2);
    }

    /// <summary>A long tap on a building through GestureMgr, released where it was pressed.</summary>
    internal static void LongTap(Game game, Build b)
    {
        Vector2 at = Screen(b.transform.position + Vector3.up);
        // Uses the same 35-frame hold as LongTapAndDrag but releases where it pressed, which opens
        // BuildingMoveUI without moving the building.
        Input.PointerDown(at);
        game.Frames(35);
        Input.PointerUp(at);
        game.Frames(2);
    }

    /// <summary>
    /// Reads the coin text shown in the top bar, not the stored value.
    /// </summary>
    static string CoinText() { return Game.Find<PlayerInfoTopUI>().m_txtCoin.GetComponent<Text>().text; }

    // ---- buy and place

    [Fact]
    public void BuyingAStableFromTheListPlacesItWithTheServersIdAndStartsItsFirstLevelUp_CancelRemovesIt()
    {
        using (var game = StartOnIsland())
        {
            // The stable's list item shows "4/6" and a price of 100.
            var items = OpenList(game, BuildingTab.Common);
            var stableItem = (CommonBuildingItem)items.First(i => i.name == "1003");
            Assert.Equal("4/6", stableItem.m_txtCnt.text);
            Assert.Equal("100", stableItem.m_txtPrice.text);

            // Dragging out creates the stable in Edit state under BuildingMoveUI; only the confirm
            // button sends /building/buy.
            Build stable = DragOut(game, stableItem, Cell(29, 29));
            Assert.True(Game.IsOpen<BuildingMoveUI>());
            Assert.Equal(Build.BuildState.Edit, stable.buildState);
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            // The id stays 0 until the server's answer, so it is awaited.
            game.Until(() => stable.buildData.m_rtData.m_id != 0, what: "the bought stable's id");

            var buy = game.Server.Received.Single(r => r.Path == "/building/buy").Form;
            // The buy form carries type 1003, island 1, cell (29, 29) and angle 0. The answer's id
            // 21 is then found through Building, and the stable is at index 5, already Upgrading
            // with its progress bubble.
            Assert.Equal(new[] { "1003", "1", "29", "29", "0" }, new[] { buy["buildingTID"], buy["island"], buy["x"], buy["z"], buy["angle"] });
            Assert.Equal(21, stable.buildData.m_rtData.m_id);
            Assert.Same(stable, Building(21));
            Assert.Equal(5, stable.buildData.m_rtData.m_index);
            Assert.Equal(BuildingUpgradeStage.Upgrading, stable.buildData.m_rtData.m_upgradeStage);
            Assert.NotNull(stable.m_levelUpProgressUI);
            Assert.Equal(Build.BuildState.Show, stable.buildState);
            Assert.False(CellFree(29, 29));
            // Coins fall from 5000 to 4900 by the shown price of 100. The top bar catches up
            // later, so its text is awaited with a bound of 300, in Utility.NumberToString's
            // format.
            Assert.Equal(4900, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            game.Until(() => CoinText() == Utility.NumberToString(4900), 300, "the coins shown");

            // a second stable dragged out and cancelled is removed, nothing bought
            items = OpenList(game, BuildingTab.Common);
            // A second stable dragged to (29, 25) is cancelled; == null holds for the destroyed
            // object, nothing stays selected, only one buy is counted and the cell stays free.
            Build second = DragOut(game, items.First(i => i.name == "1003"), Cell(29, 25));
            Assert.True(Game.IsOpen<BuildingMoveUI>());
            BuildingMoveUI.Instance.m_btnCancel.onClick.Invoke();
            game.Frames(2);
            Assert.True(second == null);
            Assert.Null(BuildingMgr.Instance.CurrentSelectBuilding);
            Assert.Equal(1, game.Requests("/building/buy"));
            Assert.True(Game.IsOpen<MainUI>());
            Assert.True(CellFree(29, 25));
        }
    }

    // ---- move

    [Fact]
    public void LongTapAndDragMovesABuildingToTheNewCellsOnConfirm_CancelPutsItBack()
    {
        using (var game = StartOnIsland())
        {
            // Building 18 starts at cell (36, 36), which the move frees.
            Build bed = Building(18);
            LongTapAndDrag(game, bed, Cell(30, 29));
            Assert.True(Game.IsOpen<BuildingMoveUI>());
            Assert.Equal(Build.BuildState.Edit, bed.buildState);
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            // Confirming sends /building/move with the building's id, new cell and angle; the wait
            // uses Until's default bound.
            game.Until(() => game.Requests("/building/move") == 1, what: "building_move");

            var move = game.Server.Received.Single(r => r.Path == "/building/move").Form;
            Assert.Equal(new[] { "18", "30", "29", "0" }, new[] { move["buildingID"], move["x"], move["z"], move["angle"] });
            Assert.Equal(Build.BuildState.Show, bed.buildState);
            // The drop point lay 0.3 of a cell inside (30, 29), but the building is set to 30 and
            // 29 exactly, so only the cell is kept.
            Assert.Equal(30f, bed.transform.position.x, 3);
            Assert.Equal(29f, bed.transform.position.z, 3);
            Assert.False(CellFree(30, 29));
            Assert.True(CellFree(36, 36));
            Assert.False(Game.IsOpen<BuildingMoveUI>());

            // A second move, to (33, 28), is cancelled; data, position and cells stay as after the
            // first move, and still only one move request is counted.
            LongTapAndDrag(game, bed, Cell(33, 28));
            BuildingMoveUI.Instance.m_btnCancel.onClick.Invoke();
            game.Frames(2);
            Assert.Equal(new[] { 30, 29 }, new[] { bed.buildData.m_rtData.m_posX, bed.buildData.m_rtData.m_posZ });
            Assert.Equal(30f, bed.transform.position.x, 3);
            Assert.False(CellFree(30, 29));
            Assert.True(CellFree(33, 28));
            Assert.Equal(1, game.Requests("/building/move"));
        }
    }

    // ---- rotate

    [Fact]
    public void RotatingWhilePlacingOrMovingTurnsTheModelAndSendsTheAngle()
    {
        using (var game = StartOnIsland())
        {
            // The decoration tab holds a single item. One rotate turns the model to 90 degrees
            // before anything is sent, and the buy carries "90".
            Build placed = DragOut(game, OpenList(game, BuildingTab.Decoration).Single(), Cell(29, 27));
            BuildingMoveUI.Instance.m_btnRotate.onClick.Invoke();
            Assert.Equal(90f, placed.modelRoot.eulerAngles.y, 3);
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            game.Until(() => game.Requests("/building/buy") == 1, what: "building_buy");
            Assert.Equal("90", game.Server.Received.Single(r => r.Path == "/building/buy").Form["angle"]);

            Build bed = Building(18);
            // Two rotates on a long-tapped building turn it to 180; the move request sends its
            // unchanged cell (36, 36) with angle 180.
            LongTap(game, bed);
            BuildingMoveUI.Instance.m_btnRotate.onClick.Invoke();
            BuildingMoveUI.Instance.m_btnRotate.onClick.Invoke();
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            game.Until(() => game.Requests("/building/move") == 1, what: "building_move");
            var move = game.Server.Received.Single(r => r.Path == "/building/move").Form;
            Assert.Equal(new[] { "36", "36", "180" }, new[] { move["x"], move["z"], move["angle"] });
            Assert.Equal(180f, bed.modelRoot.eulerAngles.y, 3);

            // a turn that is cancelled goes back
            LongTap(game, bed);
            // A rotate followed by cancel keeps m_rotate at 180 and turns the model back to 180.
            BuildingMoveUI.Instance.m_btnRotate.onClick.Invoke();
            BuildingMoveUI.Instance.m_btnCancel.onClick.Invoke();
            Assert.Equal(180, bed.buildData.m_rtData.m_rotate);
            Assert.Equal(180f, bed.modelRoot.eulerAngles.y, 3);
        }
    }

    // ---- pack to bag

    [Fact]
    public void PackingADecorationSendsItToTheBagAndOffTheIsland()
    {
        using (var game = StartOnIsland())
        {
            // A long tap on building 18 shows BuildingMoveUI with its pack button active.
            LongTap(game, Building(18));
            Assert.True(BuildingMoveUI.Instance.m_btnPack.gameObject.activeSelf);
            BuildingMoveUI.Instance.m_btnPack.onClick.Invoke();
            game.Until(() => game.Requests("/building/pack") == 1, what: "building_pack");
            // Two frames after the request let the building leave the island before the checks.
            game.Frames(2);

            Assert.Equal("18", game.Server.Received.Single(r => r.Path == "/building/pack").Form["buildingID"]);
            // == null is true once the building is destroyed; its data is gone and its former cell
            // (36, 36) is free.
            Assert.True(Building(18) == null);
            Assert.Null(BuildingDataMgr.Instance.GetBuildingData(18));
            Assert.True(CellFree(36, 36));
            Assert.True(Game.IsOpen<MainUI>());
            var bag = OpenList(game, BuildingTab.InBag).Cast<BagBuildingItem>().Single();
            Assert.Equal("Flower Bed", bag.m_txtName.text);
            // The count is "2": the bag's single Flower Bed entry from the start, which one unpack
            // empties in the unpack fact, plus the packed building.
            Assert.Equal("2", bag.m_txtCnt.text);
        }
    }

    // ---- unpack from bag

    [Fact]
    public void UnpackingFromTheBagTabPlacesTheBuildingWithoutBuyingIt()
    {
        using (var game = StartOnIsland())
        {
            // The bag tab holds a single item; dragging it out and confirming sends
            // /building/unpack and never /building/buy.
            var bag = (BagBuildingItem)OpenList(game, BuildingTab.InBag).Single();
            Build bed = DragOut(game, bag, Cell(29, 27));
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            game.Until(() => bed.buildData.m_rtData.m_id != 0, what: "the unpacked building's id");

            var unpack = game.Server.Received.Single(r => r.Path == "/building/unpack").Form;
            // The unpack form has type 1013, island 1, cell (29, 27) and angle 0, and the server
            // gives it id 21.
            Assert.Equal(new[] { "1013", "1", "29", "27", "0" }, new[] { unpack["buildingTID"], unpack["island"], unpack["x"], unpack["z"], unpack["angle"] });
            Assert.Equal(0, game.Requests("/building/buy"));
            Assert.Equal(21, bed.buildData.m_rtData.m_id);
            Assert.Same(bed, Building(21));
            // The building comes out at level 1 in Show state, coins stay at 5000, and the bag's
            // count of type 1013 falls to 0, leaving the tab empty.
            Assert.Equal(1, bed.buildData.m_rtData.m_level);
            Assert.Equal(Build.BuildState.Show, bed.buildState);
            Assert.False(CellFree(29, 27));
            Assert.Equal(5000, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(0, BuildingBagMgr.Instance.GetBagBuildingCnt(1013));
            Assert.Empty(OpenList(game, BuildingTab.InBag));
        }
    }

    // ---- destroy a decoration

    [Fact]
    public void DraggingTheSpadeOntoATappedStumpDestroysItPaysTheCostAndGrantsTheReward()
    {
        using (var game = StartOnIsland())
        {
            Build stump = Building(19);
            int exp = PlayerMgr.Instance.playerInfo.m_exp;
            // A tap on the stump opens DestroyDecorationUI with a price of 50.
            Tap(game, stump);
            var ui = Game.Find<DestroyDecorationUI>();
            Assert.True(Game.IsOpen<DestroyDecorationUI>());
            Assert.Equal("50", ui.m_txtPrice.text);

            // The spade dropped on the stump sends /building/delete; two frames let the object be
            // destroyed before == null is checked.
            DragSpade(ui.m_dragSpade, stump);
            game.Until(() => game.Requests("/building/delete") == 1, what: "building_delete");
            game.Frames(2);

            Assert.Equal("19", game.Server.Received.Single(r => r.Path == "/building/delete").Form["buildingID"]);
            Assert.True(stump == null);
            Assert.Null(BuildingDataMgr.Instance.GetBuildingData(19));
            Assert.True(CellFree(48, 46));
            // Coins fall by the shown 50, from 5000 to 4950, and experience rises by 10.
            Assert.Equal(4950, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(exp + 10, PlayerMgr.Instance.playerInfo.m_exp);
        }
    }

    // ---- unlock a pre-placed building

    [Fact]
    public void TappingALevelZeroBuildingAndConfirmingThePriceUnlocksIt()
    {
        using (var game = StartOnIsland())
        {
            Build hall = Building(16);
            // Building 16 starts in stage Start, so the tap asks for its price in
            // CurrencyConfirmUI instead of opening a screen.
            Assert.Equal(BuildingUpgradeStage.Start, hall.buildData.m_rtData.m_upgradeStage);
            Tap(game, hall);
            Assert.True(Game.IsOpen<CurrencyConfirmUI>());
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            // The unlock becomes a level-up: the stage turns Upgrading while the level stays 0.
            game.Until(() => hall.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading, what: "the unlock's level-up");

            var unlock = game.Server.Received.Single(r => r.Path == "/building/unlock").Form;
            // costDiamond is "False" for a coin unlock, and 50 coins are taken, from 5000 to 4950.
            Assert.Equal(new[] { "16", "False" }, new[] { unlock["buildingID"], unlock["costDiamond"] });
            Assert.Equal(4950, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(0, hall.buildData.m_rtData.m_level);
        }
    }

    [Fact]
    public void BelowItsUnlockLevelALevelZeroBuildingOpensItsDescriptionAndUnlocksForDiamonds()
    {
        using (var game = StartOnIsland())
        {
            // the second eleme station (pre-placed, level 0) unlocks at level 2; the player is level 1
            Build station = Building(20);
            // This level-0 building starts in stage Free, unlike building 16, and the tap opens
            // BuildingDescUI with its unlock button shown.
            Assert.Equal(BuildingUpgradeStage.Free, station.buildData.m_rtData.m_upgradeStage);
            Tap(game, station);
            var desc = Game.Find<BuildingDescUI>();
            Assert.True(Game.IsOpen<BuildingDescUI>());
            Assert.Equal("Unlock at level 2", desc.m_txtUnlock.text);
            Assert.True(desc.m_btnUnlock.activeSelf);
            // OnBtnUnlock sends costDiamond "True" without a confirmation step; diamonds drop from
            // 300 to 295 and coins stay at 5000.
            desc.OnBtnUnlock();
            game.Until(() => station.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading, what: "the unlock's level-up");

            var unlock = game.Server.Received.Single(r => r.Path == "/building/unlock").Form;
            Assert.Equal(new[] { "20", "True" }, new[] { unlock["buildingID"], unlock["costDiamond"] });
            Assert.Equal(295, PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond));
            Assert.Equal(5000, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
        }
    }

    // ---- upgrade and speed up

    [Fact]
    public void UpgradingTheStorageFromItsScreenStartsTheLevelUpAndDiamondsFinishItNow()
    {
        using (var game = StartOnIsland())
        {
            Build storage = Building(2);
            Tap(game, storage);
            Assert.True(Game.IsOpen<StorageUI>());
            // The storage screen's upgrade button opens CommonBuildingLevelUpUI, whose own upgrade
            // button sends building 2 and takes 100 coins.
            Game.Find<StorageUI>().OnBtnUpgrade();
            game.Frames(2);
            Assert.True(Game.IsOpen<CommonBuildingLevelUpUI>());
            Game.Find<CommonBuildingLevelUpUI>().OnBtnUpgrade();
            game.Until(() => game.Requests("/building/upgrade") == 1, what: "building_upgrade");

            Assert.Equal("2", game.Server.Received.Single(r => r.Path == "/building/upgrade").Form["buildingID"]);
            Assert.Equal(BuildingUpgradeStage.Upgrading, storage.buildData.m_rtData.m_upgradeStage);
            Assert.Equal(4900, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));

            game.Frames(90); // the camera comes back from the storage screen's focus
            // While upgrading, a tap opens FinishLevelUpTipUI; its button sends
            // /player/completeNow with completeType 2 and targetID 2, the storage's id.
            Tap(game, storage);
            var tip = Game.Find<FinishLevelUpTipUI>();
            Assert.True(Game.IsOpen<FinishLevelUpTipUI>());
            tip.OnBtnFinishLevelUp();
            game.Until(() => storage.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish, what: "the level-up finished now");

            var now = game.Server.Received.Single(r => r.Path == "/player/completeNow").Form;
            Assert.Equal(new[] { "2", "2" }, new[] { now["completeType"], now["targetID"] });
            // The diamonds taken equal the count the request sent, subtracted from 300, and that
            // count must be above zero.
            Assert.Equal(300 - int.Parse(now["diamond"]), PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond));
            Assert.True(int.Parse(now["diamond"]) > 0);
        }
    }

    // ---- the rules placing rests on

    [Fact]
    public void ADropOnATakenOrLockedSpotIsRefused_ShortOfCoinsTheBuyGoesThroughGemConvertAndItemBuy()
    {
        // The edit changes the server's starting JSON, so every buy below is short of coins and
        // diamonds make up the difference.
        using (var game = StartOnIsland(p => { p["currencyInfo"]["coin"] = 10; p["currencyInfo"]["diamond"] = 1000; })) // the flower bed costs 30
        {
            // The drop is on (36, 36), where building 18 stands; DragOut returns null, the list
            // stays open, the cell stays taken and building 18 is unchanged.
            Build refused = DragOut(game, OpenList(game, BuildingTab.Decoration).Single(), Cell(36, 36));
            Assert.True(refused == null);
            Assert.False(Game.IsOpen<BuildingMoveUI>());
            Assert.True(Game.IsOpen<BuildingListUI>());
            Assert.False(CellFree(36, 36));
            Assert.Same(Building(18), BuildingMgr.Instance.GetBuildingByID(18));
            // A drop on (56, 8), in an area that starts locked, is refused the same way.
            Assert.True(DragOut(game, OpenList(game, BuildingTab.Decoration).Single(), Cell(56, 8)) == null, "a locked spot is refused");
            Assert.False(Game.IsOpen<BuildingMoveUI>());

            // On a free cell the drop is accepted, but confirming with 10 coins against the price
            // of 30 opens GemConvertUI and sends no buy yet.
            Build bed = DragOut(game, OpenList(game, BuildingTab.Decoration).Single(), Cell(29, 27));
            BuildingMoveUI.Instance.m_btnConfirm.onClick.Invoke();
            Assert.True(Game.IsOpen<GemConvertUI>());
            Assert.Equal(0, game.Requests("/building/buy"));
            // The OK sends /item/buy for "1:30" and then the building buy; coins stay 10 and
            // diamonds fall by 3.
            Game.Find<GemConvertUI>().OnBtnOK();
            game.Until(() => bed.buildData.m_rtData.m_id != 0, what: "the bought flower bed's id");

            Assert.Equal("1:30", game.Server.Received.Single(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal(1, game.Requests("/building/buy"));
            Assert.Equal(10, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(997, PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond)); // 10 coins a diamond

            // the stump's 50 coins are bought the same way; the bought coins are spent on it, not taken again
            TapAway(game); // puts the hidden building list away
            // The stump's screen and spade work as in the destroy fact, but here the spade's drop
            // stops at GemConvertUI first.
            Tap(game, Building(19));
            DragSpade(Game.Find<DestroyDecorationUI>().m_dragSpade, Building(19));
            Assert.True(Game.IsOpen<GemConvertUI>());
            Game.Find<GemConvertUI>().OnBtnOK();
            game.Until(() => game.Requests("/building/delete") == 1, what: "building_delete");
            // The second item buy is "1:50", 5 diamonds at the same rate, taking 997 to 992; coins
            // stay 10 and the stump is gone.
            Assert.Equal("1:50", game.Server.Received.Last(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal(10, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));
            Assert.Equal(992, PlayerMgr.Instance.GetCurrencyValue(Currency.Diamond));
            Assert.True(Building(19) == null);
        }
    }
}
