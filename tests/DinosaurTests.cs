// Dinosaur jobs: list and details, sell, place, retire, huge habitat, stable activities, income, dreams,
// level-up, breeding, eggs and hatching, guards, talent stones, pokedex - each from the start as the player reaches it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using Xunit;

public class DinosaurTests
{
    /// <summary>
    /// Builds the game with an optional server setup, which the tests use to set EditProfile and
    /// change the profile the session starts from. It then blocks until the main HUD is open and
    /// BuildingMgr has loaded the island. Every helper below looks up buildings or opens windows
    /// from this state, so each test starts here. The one exception is the dream test, which must
    /// act before this point.
    /// </summary>
    static Game Start(System.Action<GameServer.Server> configure = null)
    {
        var game = new Game(configure);
        // All three conditions must hold in the same frame; `what` labels the wait.
        game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<PlayerInfoTopUI>() && Farmland.BuildingMgr.Instance.isLoaded, what: "MainUI and the island's buildings");
        return game;
    }

    /// <summary>
    /// Re-reads PlayerMgr on every access instead of caching, so a coin or diamond check after a
    /// server answer sees the current player record.
    /// </summary>
    static PlayerData Player { get { return PlayerMgr.Instance.playerInfo; } }

    /// <summary>MainUI's animal-list handler (its button shows from player level 3; the new player is level 1).</summary>
    static DinoListUI OpenDinoList(Game game)
    {
        // Calls the handler directly, so it works although the list button itself would be hidden
        // for a level-1 player. The list opens asynchronously, hence the wait before the lookup.
        Game.Find<MainUI>().OnBtnAnimalList();
        game.Until(() => Game.IsOpen<DinoListUI>(), what: "DinoListUI");
        return Game.Find<DinoListUI>();
    }

    /// <summary>
    /// Unity's Transform.Find returns null for a path that does not match, so a renamed child shows
    /// up here as a null reference, not as a failed assertion.
    /// </summary>
    static Button Btn(Component ui, string path) { return ui.transform.Find(path).GetComponent<Button>(); }

    [Fact]
    public void DinoListSortsTheStableDinosAndTheDetailRenamesOne()
    {
        using (var game = Start())
        {
            var list = OpenDinoList(game);
            // GetComponentsInChildren returns components in hierarchy order, so the asserted array
            // is the order the grid shows.
            var items = list.m_dinoItemListUI.m_grid.GetComponentsInChildren<DinoItemNormal>();
            // Normal list: dinos in stables, by level, then rarity; the first is selected and shown.
            Assert.Equal(new[] { 1003, 1001, 1002, 1004 }, items.Select(i => i.DinoData.m_cfgData.id));
            // The title shows the selected dino, which is the first item in the list.
            Assert.Equal("Velociraptor", list.transform.Find("imgTitle/txtName").GetComponent<Text>().text);

            // Opens the detail of whichever dino the list has selected: here the first one,
            // configuration 1003, whose runtime id is 3.
            list.OnBtnDetail();
            var detail = Game.Find<AnimalDetail>();
            Assert.True(Game.IsOpen<AnimalDetail>());
            Assert.Equal("Velociraptor", detail.m_input.text);
            Assert.Equal("3", detail.transform.Find("Group/common/level/text").GetComponent<Text>().text);

            // Pressing the edit button comes before the text change; the rename is committed only
            // by onEndEdit.
            Btn(detail, "Group/name/edit").onClick.Invoke();
            detail.m_input.text = "Rex";
            detail.m_input.onEndEdit.Invoke("Rex");
            // The nickname lands in the runtime record of dino 3, the same dino whose detail is
            // open.
            Assert.Equal("Rex", DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_strNickName);
            // Renaming leaves the species label as it was.
            Assert.Equal("Raptors", detail.transform.Find("Group/name/species").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void SellFromTheDetailConfirmsSendsDinoSellAndGrantsTheLevelPrice()
    {
        using (var game = Start())
        {
            OpenDinoList(game).OnBtnDetail();
            var detail = Game.Find<AnimalDetail>();
            // Coins are read before selling so the gain can be checked exactly: 150 for this
            // level-3 dino.
            int coin = Player.m_coin;
            Btn(detail, "Group/btnSell").onClick.Invoke();
            var confirm = Game.Find<CurrencyConfirmUI>();
            Assert.True(Game.IsOpen<CurrencyConfirmUI>());
            Assert.Equal("150", confirm.m_txtPrice.text);
            confirm.OnBtnOK();
            // Waits for exactly one sell request, so a second request would stall the wait and
            // fail it.
            game.Until(() => game.Requests("/dinosaur/sell") == 1, what: "dino_sell");
            Assert.Equal("3", game.Server.Received.Last(r => r.Path == "/dinosaur/sell").Form["dinosaurID"]);
            Assert.Null(DinosaurDataMgr.Instance.GetDinoByID(3));
            Assert.Equal(coin + 150, Player.m_coin);
            // The island starts with four dinos, so one sale leaves three.
            Assert.Equal(3, DinosaurDataMgr.Instance.GetAllDinos().Count);
        }
    }

    /// <summary>
    /// Waits until the building exists, then casts it; an id that belongs to a building other than
    /// a Stable throws InvalidCastException.
    /// </summary>
    static Stable StableOf(Game game, int buildingId)
    {
        game.Until(() => Farmland.BuildingMgr.Instance.GetBuildingByID(buildingId) != null, what: "building " + buildingId);
        return (Stable)Farmland.BuildingMgr.Instance.GetBuildingByID(buildingId);
    }

    [Fact]
    public void TappingAFullStableCollectsItsIncome()
    {
        using (var game = Start())
        {
            var stable = StableOf(game, 5);
            // listTasks becomes non-null once the stable has set up its income task; before that,
            // CurrentBubble is not meaningful.
            game.Until(() => stable.listTasks != null, what: "the stable's income task");
            // Both the stable's stored bubbles and the player's total are captured before the tap,
            // so the amount sent and the amount granted can be compared with the same number.
            int bubble = stable.CurrentBubble, had = Player.m_bubble;
            // The stable starts full, which is why a single tap collects instead of opening
            // StableUI.
            Assert.Equal(stable.BubbleCapacity, bubble);
            stable.On_SimpleTap();
            game.Until(() => game.Requests("/dinosaur/gainIncome") == 1, what: "dino_gain_income");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/gainIncome").Form;
            Assert.Equal("1", sent["dinosaurID"]);
            // The income sent to the server is exactly what the stable held, and the stable is
            // left at zero.
            Assert.Equal(bubble.ToString(), sent["income"]);
            Assert.Equal(had + bubble, Player.m_bubble);
            Assert.Equal(0, stable.CurrentBubble);
        }
    }

    [Fact]
    public void PokedexListsTheSpeciesAndCollectsANewOnesReward()
    {
        using (var game = Start())
        {
            Game.Find<MainUI>().OnBtnDinoMemo();
            var pokedex = Game.Find<PokedexUI>();
            Assert.True(Game.IsOpen<PokedexUI>());
            var content = pokedex.transform.Find("ScrollView/Viewport/Content");
            // Only active rows count, so any inactive children under Content are skipped.
            var rows = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(t => t.gameObject.activeSelf).ToList();
            // Every species the player has met; the new one (1004, reward not taken) first with its reward badge.
            Assert.Equal("4/4", pokedex.transform.Find("Count").GetComponent<Text>().text);
            // Rows are in display order; only the first row, species 1004, shows its reward badge.
            Assert.Equal(new[] { true, false, false, false }, rows.Select(r => r.Find("root/reward").gameObject.activeSelf));
            int diamond = Player.m_diamond;
            // Clicks the row that has the badge rather than a fixed index, so the click follows
            // the badge.
            rows.First(r => r.Find("root/reward").gameObject.activeSelf).GetComponent<Button>().onClick.Invoke();
            game.Until(() => game.Requests("/dinosaur/gainSinglePediaReward") == 1, what: "gain_single_pedia_reward");
            Assert.Equal("1004", game.Server.Received.Last(r => r.Path == "/dinosaur/gainSinglePediaReward").Form["dinosaurTID"]);
            // The pedia reward here is 5 diamonds.
            Assert.Equal(diamond + 5, Player.m_diamond);
            Assert.False(Script.Farmland.Data.PokedexMgr.Instance.IsNewDino(1004));
        }
    }

    [Fact]
    public void AStoneBearingDinoGuardsTheFeedMillAndTheGuardIsCancelled()
    {
        using (var game = Start())
        {
            // Building 12 is the feed mill; its tap opens ProduceUI.
            game.Until(() => Farmland.BuildingMgr.Instance.GetBuildingByID(12) != null, what: "feed mill");
            var mill = Farmland.BuildingMgr.Instance.GetBuildingByID(12);
            mill.On_SimpleTap();
            Assert.True(Game.IsOpen<ProduceUI>());
            // The guard slot's button opens DinoListUI in guard mode, whose items are
            // DinoItemGuard.
            Game.Find<ProduceUI>().m_guardDino.OnBtnDino();
            var list = Game.Find<DinoListUI>();
            Assert.True(Game.IsOpen<DinoListUI>());
            // The dino whose Miller Stone works on feed mills comes first and is the only one that can be picked.
            var items = list.m_dinoItemListUI.m_grid.GetComponentsInChildren<DinoItemGuard>();
            Assert.Equal(3, items[0].DinoData.m_rtData.m_id);
            // `active` marks which items can be picked; only the first of the four can.
            Assert.Equal(new[] { true, false, false, false }, items.Select(i => i.active));
            // OK guards the mill with the selected item, which is dino 3.
            list.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/guard") == 1, what: "dino_guard");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/guard").Form;
            Assert.Equal("3", sent["dinosaurID"]);
            Assert.Equal("12", sent["buildingID"]);
            // The guard shows on both sides: the dino's status and the mill's record of its
            // guarding dino.
            Assert.Equal(AnimalStatus.Guarding, DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_animalStatus);
            Assert.Equal(3, mill.buildData.m_rtData.guardingDinoData.m_rtData.m_id);

            // ProduceUI reopens; the guard button now cancels.
            game.Frames(1);
            var produce = Game.Find<ProduceUI>();
            Assert.True(Game.IsOpen<ProduceUI>());
            // m_addDino hidden means a guard is in place.
            Assert.False(produce.m_guardDino.m_addDino.activeSelf);
            // The same button now cancels at once, with no confirmation step.
            produce.m_guardDino.OnBtnDino();
            game.Until(() => game.Requests("/dinosaur/cancelGuard") == 1, what: "cancel_guard");
            Assert.Equal("3", game.Server.Received.Last(r => r.Path == "/dinosaur/cancelGuard").Form["dinosaurID"]);
            Assert.Null(mill.buildData.m_rtData.guardingDinoData);
            // The add marker shows again once the mill no longer has a guard.
            Assert.True(produce.m_guardDino.m_addDino.activeSelf);
        }
    }

    [Fact]
    public void RetireFromTheDetailSendsTheDinoToTheHugeHabitat()
    {
        using (var game = Start())
        {
            OpenDinoList(game).OnBtnDetail();
            // The record is taken before retiring; the asserts below read this same object, so the
            // retire updates it in place.
            var dino = DinosaurDataMgr.Instance.GetDinoByID(3);
            Btn(Game.Find<AnimalDetail>(), "Group/button/Retire").onClick.Invoke();
            var box = Game.Find<MessageBoxUI>();
            Assert.True(Game.IsOpen<MessageBoxUI>());
            box.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/retire") == 1, what: "dino_place_hugehabitat");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/retire").Form;
            Assert.Equal("3", sent["dinosaurID"]);
            // The retire targets building 17, the huge habitat, which lies on island 101.
            Assert.Equal("17", sent["buildingID"]);
            Assert.Equal(101, dino.m_rtData.m_islandId);
            Assert.Equal(17, dino.m_rtData.m_curHouse);
            // Stable 7 held dino 3 and is empty after the retire.
            Assert.Null(StableOf(game, 7).curAnimalData);
        }
    }

    /// <summary>Taps the breeding house (9) and picks its male (3) and female (2) from the dinosaur lists.</summary>
    static BreedHouseUI PickBreedPair(Game game)
    {
            // Building 9 is looked up without waiting; the caller must already be past Start,
            // which loaded the buildings.
            Farmland.BuildingMgr.Instance.GetBuildingByID(9).On_SimpleTap();
            game.Until(() => Game.IsOpen<BreedHouseUI>(), what: "BreedHouseUI");
            var house = Game.Find<BreedHouseUI>();

            // The male list opens with configuration 1003 already selected, so OK picks it without
            // a click.
            house.OnClickMale();
            var list = Game.Find<DinoListUI>();
            Assert.Equal(1003, DinoListDataMgr.Instance.CurrentDinoData.m_cfgData.id);
            list.OnBtnOK();
            house.OnClickFemale();
            // The female list's preselection is read only after a frame.
            game.Frames(1);
            Assert.Equal(1002, DinoListDataMgr.Instance.CurrentDinoData.m_cfgData.id);
            Game.Find<DinoListUI>().OnBtnOK();
            // Male and Female keep the picked dinos: runtime ids 3 and 2.
            Assert.Equal(3, house.Male.m_rtData.m_id);
            Assert.Equal(2, house.Female.m_rtData.m_id);
            return house;
    }

    [Fact]
    public void BreedHousePairsAMaleAndAFemaleAndPaysForDinoBreed()
    {
        using (var game = Start())
        {
            var house = PickBreedPair(game);
            int coin = Player.m_coin;
            house.OnBtnOK();
            var confirm = Game.Find<CurrencyConfirmUI>();
            // Breeding costs 60 coins, shown in the confirmation before anything is sent.
            Assert.Equal("60", confirm.m_txtPrice.text);
            confirm.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/breed") == 1, what: "dino_breed");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/breed").Form;
            // The request carries the house, the male and the female in that order of fields.
            Assert.Equal(new[] { "9", "3", "2" }, new[] { sent["buildingID"], sent["maleID"], sent["femaleID"] });
            // The breeding record appears only after the server answers, so the coin and status
            // checks wait for it.
            game.Until(() => BreedingMgr.Instance.GetBreedingData(9) != null, what: "the breeding record");
            Assert.Equal(coin - 60, Player.m_coin);
            // The male, dino 3, is marked as Breeding.
            Assert.Equal(AnimalStatus.Breeding, DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_animalStatus);
            var record = BreedingMgr.Instance.GetBreedingData(9);
            Assert.Equal(3, record.m_maleID);
            Assert.Equal(2, record.m_femaleID);
            // The house window closes back to the island after the breed.
            game.Until(() => Game.IsOpen<MainUI>(), what: "back on the island");
        }
    }

    [Fact]
    public void BreedWithDiamondsThenCompleteNowAndBeginHatchInTheCave()
    {
        // A player short of coins, with diamonds for the breeding's 6-diamond price (60 coins at exchangeRateCoin 10, coins a diamond).
        using (var game = Start(s => s.EditProfile = p => { p["currencyInfo"]["coin"] = 0; p["currencyInfo"]["diamond"] = 1000; }))
        {
            // With no coins, the confirmation of the breed price leads on to GemConvertUI instead
            // of the breed.
            var house = PickBreedPair(game);
            int diamond = Player.m_diamond;
            house.OnBtnOK();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            game.Until(() => Game.IsOpen<GemConvertUI>(), what: "GemConvertUI");
            Game.Find<GemConvertUI>().OnBtnOK();
            game.Until(() => BreedingMgr.Instance.GetBreedingData(9) != null, what: "the breeding record");
            // The shortfall of 60 is bought through /item/buy as '1:60', in the same id:count form
            // as the Berry Pie purchase further down, before the breed request is sent.
            Assert.Equal("1:60", game.Server.Received.Single(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal(1, game.Requests("/dinosaur/breed"));
            // Trace: 60 coins at 10 coins per diamond gives the 6 diamonds taken.
            Assert.Equal(diamond - 6, Player.m_diamond);
            game.Until(() => Game.IsOpen<MainUI>(), what: "back on the island");

            // Speed-up: the tap on the breeding house shows the finish tip, whose button pays complete_now.
            game.Until(() => (Farmland.BuildingMgr.Instance.GetBuildingByID(9) as BreedHouse)?.m_breedingProgressUI != null, what: "the breeding house's progress");
            var building = (BreedHouse)Farmland.BuildingMgr.Instance.GetBuildingByID(9);
            // The first tap on a house that is still breeding shows the finish tip instead of
            // taking the egg.
            building.On_SimpleTap();
            building.m_breedingProgressUI.m_finishUI.OnBtnFinishBreeding();
            game.Until(() => game.Requests("/player/completeNow") == 1, what: "complete_now");
            var sent = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            Assert.Equal(new[] { "4", "9" }, new[] { sent["completeType"], sent["targetID"] });
            // The speed-up price depends on the time left, so only a positive value is checked.
            Assert.True(int.Parse(sent["diamond"]) > 0);
            game.Until(() => BreedingMgr.Instance.GetBreedingData(9).m_leftTime <= 0, what: "the breeding finished");
            // The tap takes the egg once the end time has passed (m_leftTime below 0: the next whole second).
            game.Until(() => BreedingMgr.Instance.GetBreedingData(9).m_leftTime < 0, maxFrames: 100000, what: "the end time passed");

            // The finished breeding's tap takes the egg into the hatch cave.
            building.On_SimpleTap();
            game.Until(() => game.Requests("/dinosaur/beginHatch") == 1, what: "dino_begin_hatch");
            Assert.Equal("9", game.Server.Received.Last(r => r.Path == "/dinosaur/beginHatch").Form["breedingHouseID"]);
            // Starting the hatch clears the house's breeding record.
            game.Until(() => BreedingMgr.Instance.GetBreedingData(9) == null, what: "the breeding record cleared");
        }
    }

    /// <summary>A stable's window: a tap on a full stable collects its income first, so it is tapped again.</summary>
    static StableUI OpenStable(Game game, int buildingId)
    {
        var stable = StableOf(game, buildingId);
        // The dinos' first mood check (5 s after the start) renews their activities: wait for it.
        game.Until(() => stable.curAnimalData != null && game.Requests("/dinosaur/boring") > 0, what: "the stable's dino and its mood check");
        // One more frame after the mood check lets the renewed activity settle before the tap.
        game.Frames(1);
        // Read before the first tap, since collecting the income is what empties the stable.
        bool full = stable.CanCollectBubble;
        stable.On_SimpleTap();
        // Two frames let the collection finish before the second tap, which opens the window.
        game.Frames(2);
        if (full) stable.On_SimpleTap();
        game.Until(() => Game.IsOpen<StableUI>(), what: "StableUI");
        return Game.Find<StableUI>();
    }

    [Fact]
    public void TalkingDinoAnswerEndsTheActivityWithCompleteActivityAndExperience()
    {
        // Dino 3 without its dream (a tap on a dreamer's stable starts the dream).
        using (var game = Start(s => s.EditProfile = p => p["dinosaursInfo"]["dinosaurs"][2]["dream"] = 0))
        {
            var ui = OpenStable(game, 7);
            var dino = DinosaurDataMgr.Instance.GetDinoByID(3);
            // Both the dino's and the player's experience are read before the activity, so the
            // gains of 10 and 2 can be checked.
            int exp = dino.m_rtData.m_curExp, playerExp = Player.m_exp;
            ui.OnBtnActivity();
            game.Until(() => ui.m_talkingDinoUI.isActiveAndEnabled, what: "ActivityTalkingDinoUI");
            var talk = ui.m_talkingDinoUI;
            Assert.Equal("Hello! Did you sleep well?", talk.m_talkingBubble.GetComponentInChildren<Text>().text);
            Assert.Equal("Yes, thank you.", talk.m_btnAnswers[0].GetComponentInChildren<Text>().text);
            Assert.Equal("Not really.", talk.m_btnAnswers[1].GetComponentInChildren<Text>().text);
            // OnBtn2 chooses the second answer, so the completion reports that it is not the
            // favourite.
            talk.OnBtn2();
            Assert.Equal("Oh no...", talk.m_talkingBubble.GetComponentInChildren<Text>().text);
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form;
            Assert.Equal("3", sent["dinosaurID"]);
            Assert.Equal("False", sent["isFavourite"]);
            // The player's 2 experience is granted locally, before the dino record is refreshed.
            Assert.Equal(playerExp + 2, Player.m_exp);
            // The server's answer replaces the dino record with a new object, so the held
            // reference goes stale; the check below fetches the record again.
            game.Until(() => DinosaurDataMgr.Instance.GetDinoByID(3) != dino, what: "the server's dino record");
            Assert.Equal(exp + 10, DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_curExp);
        }
    }

    [Fact]
    public void TheBathStartsOnTheDinosBodyAndWaitsForItsWashedShare()
    {
        // Dino 1 (stable 5) wants a bath.
        using (var game = Start(s => s.EditProfile = p => { var a = p["dinosaursInfo"]["dinosaurs"][0]["activity"]; a["type"] = 3; a["name"] = "Bath"; }))
        {
            var ui = OpenStable(game, 5);
            ui.OnBtnActivity();
            game.Until(() => ui.m_bathUI.isActiveAndEnabled, what: "ActivityBathUI");
            var bath = ui.m_bathUI;
            // The brush grooms the model's body (its "male" renderer; the bubble gives way to the brush). The washed
            // share is measured by the game's mask shader on the GPU, which cannot run here: the bath waits at its check.
            Assert.False(bath.m_bubble.activeSelf);
            // A few frames let the bath panel and its brush settle before the drag.
            game.Frames(3);
            var brush = bath.m_dragBrush;
            var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(300, 300) };
            brush.OnBeginDrag(drag);
            // Ten steps of (10, 5), two frames apart, move the brush from (300, 300) to (400, 350)
            // across the screen.
            for (int i = 0; i < 10; i++) { drag.position += new Vector2(10, 5); brush.OnDrag(drag); game.Frames(2); }
            brush.OnEndDrag(drag);
            // Thirty frames give the progress check time to run; it never reaches 100%, so no
            // completion is sent.
            game.Frames(30);
            Assert.NotEqual("100%", bath.m_txtBathProgress.text);
            Assert.Equal(0, game.Requests("/dinosaur/completeActivity"));
        }
    }

    [Fact]
    public void FavouriteFeedShortOfFoodBuysItWithDiamondsAndFeedsTheDino()
    {
        using (var game = Start())
        {
            var ui = OpenStable(game, 8);
            int diamond = Player.m_diamond;
            // The favourite food is two Berry Pies; the player has one: the missing one costs 3 diamonds.
            ui.OnBtnFavorite();
            var convert = Game.Find<GemConvertUI>();
            Assert.True(Game.IsOpen<GemConvertUI>());
            // The conversion shows the count missing (x1), not the two the food needs.
            Assert.Equal("x1", convert.m_txtPrice.text);
            Assert.Equal("3", convert.m_txtGems.text);
            convert.OnBtnOK();
            game.Until(() => Player.m_diamond == diamond - 3, what: "item_buy");
            // The purchase goes out as id:count, here one Berry Pie, item 2202.
            Assert.Equal("2202:1", game.Server.Received.Last(r => r.Path == "/item/buy").Form["items"]);
            // One owned plus one bought makes the two the favourite feed needs.
            Assert.Equal(2, StorageMgr.Instance.GetItemCount(2202));

            // The feed panel opens only after the purchase.
            game.Until(() => ui.m_feedUI.isActiveAndEnabled, what: "ActivityFeedUI");
            var food = ui.m_feedUI.m_imgFood.GetComponent<FeedItem>();
            var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(100, 100) };
            // Two drags, one per pie, each after a frame; every drop uses up one pie.
            for (int i = 0; i < 2; i++) { game.Frames(1); food.OnBeginDrag(drag); food.OnDrag(drag); food.OnEndDrag(drag); }
            Assert.Equal("2/2", ui.m_feedUI.m_txtFeedProgress.text);
            // Both pies are used up, leaving none in storage.
            Assert.Equal(0, StorageMgr.Instance.GetItemCount(2202));
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form;
            // Dino 4 and a favourite flag of True: this was the favourite food, not the plain
            // feed.
            Assert.Equal(new[] { "4", "True" }, new[] { sent["dinosaurID"], sent["isFavourite"] });
            // Waits for the refreshed record rather than reading it at once, since the server's
            // answer arrives later.
            game.Until(() => DinosaurDataMgr.Instance.GetDinoByID(4).m_rtData.m_curExp == 15, what: "the favourite's experience");
        }
    }

    [Fact]
    public void AShortRoamingsRewardTappedAsSoonAsItShowsCompletesTheActivity()
    {
        // Dino 2's roaming lasts two seconds (of the clock); the reward is tapped the frame it shows.
        using (var game = Start(s => s.EditProfile = p => p["dinosaursInfo"]["dinosaurs"][1]["activity"]["totalTime"] = 2))
        {
            var ui = OpenStable(game, 6);
            ui.OnBtnActivity();
            game.Until(() => ui.m_freeRoamingUI.isActiveAndEnabled, what: "ActivityFreeRoamingUI");
            var roam = ui.m_freeRoamingUI;
            // Sleeping 5 ms on each polled frame lets two seconds of wall-clock time pass within
            // the wait's frame budget, since the roaming timer runs on the clock.
            game.Until(() => { System.Threading.Thread.Sleep(5); return roam.m_btnReward.activeSelf; }, what: "the reward button");
            roam.OnBtnGetReward();
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form["dinosaurID"]);
            // The reward button hides once the reward is taken.
            Assert.False(roam.m_btnReward.activeSelf);
        }
    }

    [Fact]
    public void FreeRoamingBeginsRunsItsTimerIsSkippedForDiamondsAndRewards()
    {
        using (var game = Start())
        {
            var ui = OpenStable(game, 6);
            ui.OnBtnActivity();
            // Opening the roaming activity sends beginActivity at once.
            game.Until(() => game.Requests("/dinosaur/beginActivity") == 1, what: "begin_Activity");
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/dinosaur/beginActivity").Form["dinosaurID"]);
            game.Until(() => ui.m_freeRoamingUI.isActiveAndEnabled, what: "ActivityFreeRoamingUI");
            // The dino is away: its stable shows the sign board in its place.
            var stable = StableOf(game, 6);
            // While the dino is away its animation controller is gone.
            Assert.Null(stable.dinoAnimCtrl);
            Assert.Equal("Stegosaurus\n is out roaming.", stable.board.GetComponentInChildren<TextMesh>().text);
            var roam = ui.m_freeRoamingUI;
            game.Frames(2);
            Assert.Matches("^00:59:5[0-9]$", roam.m_txtTime.text); // an hour of roaming, counting down
            Assert.True(roam.m_btnSkip.activeSelf);
            Assert.False(roam.m_btnReward.activeSelf);

            int diamond = Player.m_diamond;
            // Skipping asks for confirmation of the diamond price first.
            roam.OnBtnSkip();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            game.Until(() => roam.m_btnReward.activeSelf, what: "the skipped roaming");
            var skip = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            Assert.Equal(new[] { "6", "2" }, new[] { skip["completeType"], skip["targetID"] }); // CompleteNowType.CompleteActivityTime
            // Diamonds drop by exactly the price the request sent.
            Assert.Equal(diamond - int.Parse(skip["diamond"]), Player.m_diamond);
            Assert.False(roam.m_btnSkip.activeSelf);

            // The skip finishes the activity's timer, which then calls the dino back.
            game.Until(() => StableOf(game, 6).activityData.m_finished, what: "the activity timer's finish");
            // Back from roaming: the dino in its stable again, the sign board gone.
            game.Until(() => stable.dinoAnimCtrl != null, what: "the dino back in its stable");
            // Uses == instead of Assert.Null because Unity's overloaded equality treats a
            // destroyed object as null.
            Assert.True(stable.board == null);
            roam.OnBtnGetReward();
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form["dinosaurID"]);
            // Trace: roaming gives 10 experience to a dino that started this activity at zero.
            game.Until(() => DinosaurDataMgr.Instance.GetDinoByID(2).m_rtData.m_curExp == 10, what: "the roaming's experience");
        }
    }

    [Fact]
    public void FeedingLevelsTheDinoUpAndAnimalLevelupUIShowsItsNewValues()
    {
        using (var game = Start())
        {
            var ui = OpenStable(game, 5);
            // The Triceratops is 5 experience short of level 4; its feed gives 10.
            ui.OnBtnActivity();
            // The single feed both completes the activity and raises the level, so the level-up
            // window follows.
            FeedOnce(game, ui);
            game.Until(() => Game.IsOpen<AnimalLevelupUI>(), what: "AnimalLevelupUI");
            Assert.Equal(1, game.Requests("/dinosaur/completeActivity"));
            var dino = DinosaurDataMgr.Instance.GetDinoByID(1);
            Assert.Equal(4, dino.m_rtData.m_level);
            // Trace: 5 short of level 4 with 10 gained leaves 5 carried into level 4.
            Assert.Equal(5, dino.m_rtData.m_curExp);
            var levelup = Game.Find<AnimalLevelupUI>();
            // One card for each value that changed from level 3 to 4, the last one with the OK button.
            var shown = new System.Collections.Generic.List<string>();
            // Stops at 8 cards, so a window whose OK button never shows cannot loop forever.
            for (bool last = false; !last && shown.Count < 8; )
            {
                var card = levelup.m_cards.OrderBy(c => c.transform.GetSiblingIndex()).Last(); // the card dealt on top
                // Each card is recorded as name, value before, value now and the change.
                shown.Add(string.Join(" ", card.m_txtName.text, card.m_txtBefore.text, card.m_txtCurrent.text, card.m_txtAdd.text));
                // The OK button shows on the last card, and the loop ends there instead of
                // pressing Next again.
                last = levelup.m_btnOK.activeSelf;
                if (!last) levelup.OnBtnNext();
            }
            // Five cards, one for each value that changed.
            Assert.Equal(new[] { "Load 16 18 +2", "Income 240 300 +60", "Stamina 130 140 +10", "Speed 6.5 7 +0.5", "Strength 30 40 +10" }, shown);
            levelup.OnBtnOK();
            game.Until(() => !Game.IsOpen<AnimalLevelupUI>() && Game.IsOpen<StableUI>(), what: "back in the stable");
        }
    }

    [Fact]
    public void TheLastTwoDinosCannotBeSold()
    {
        using (var game = Start())
        {
            var list = OpenDinoList(game);
            // Each pass opens the detail of the list's current selection and sells it; a frame
            // between passes lets the list refresh.
            for (int sold = 0; sold < 2; sold++)
            {
                list.OnBtnDetail();
                Btn(Game.Find<AnimalDetail>(), "Group/btnSell").onClick.Invoke();
                Game.Find<CurrencyConfirmUI>().OnBtnOK();
                game.Frames(1);
            }
            // Both sales must reach the server before the count is checked.
            game.Until(() => game.Requests("/dinosaur/sell") == 2, what: "two sales");
            Assert.Equal(2, DinosaurDataMgr.Instance.GetAllDinos().Count);

            list.OnBtnDetail();
            Btn(Game.Find<AnimalDetail>(), "Group/btnSell").onClick.Invoke();
            // With two dinos left, Sell skips the price confirmation and shows a message box
            // instead.
            Assert.False(Game.IsOpen<CurrencyConfirmUI>());
            Assert.Equal(LocalizationMgr.Instance.GetString("UI_Text_0026"), Game.Find<MessageBoxUI>().m_txtContent.text);
            // Five frames give a stray request the time to appear before the count of two is
            // confirmed.
            game.Frames(5);
            Assert.Equal(2, game.Requests("/dinosaur/sell"));
            Assert.Equal(2, DinosaurDataMgr.Instance.GetAllDinos().Count);
        }
    }

    [Fact]
    public void StableUIRefillsATiredDinosStaminaForDiamonds()
    {
        using (var game = Start())
        {
            // The first tap on a full stable collects its income; the next opens the stable.
            var stable = StableOf(game, 8);
            // Waits for the income task so that the first tap collects and the second opens the
            // window. This does not wait for the mood check as OpenStable does.
            game.Until(() => stable.listTasks != null, what: "the stable's income task");
            stable.On_SimpleTap();
            game.Frames(2);
            stable.On_SimpleTap();
            game.Until(() => Game.IsOpen<StableUI>(), what: "StableUI");
            var dino = DinosaurDataMgr.Instance.GetDinoByID(4);
            // Dino 4 starts at 100 stamina, below its maximum.
            Assert.Equal(100, dino.m_rtData.m_stamina);

            int diamond = Player.m_diamond;
            Game.Find<StableUI>().m_mainUI.OnBtnStamina();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            // Waits until stamina reaches the dino's own maxStamina, which the refill sets.
            game.Until(() => dino.m_rtData.m_stamina == dino.maxStamina, what: "the stamina refill");
            var sent = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            Assert.Equal("9", sent["completeType"]); // CompleteNowType.CompleteDinosaurFullStamina
            Assert.Equal("4", sent["targetID"]);
            // Diamonds drop by exactly the price the request sent, and that price is positive.
            Assert.Equal(diamond - int.Parse(sent["diamond"]), Player.m_diamond);
            Assert.True(int.Parse(sent["diamond"]) > 0);
        }
    }

    /// <summary>The talent temple (building 14) → TalentUI, the Triceratops (dino 1) picked in its dino list.</summary>
    static TalentUI OpenTalentTemple(Game game, bool pickDino = true)
    {

        Farmland.BuildingMgr.Instance.GetBuildingByID(14).On_SimpleTap();
        game.Until(() => Game.IsOpen<TalentUI>(), what: "TalentUI");
        var ui = Game.Find<TalentUI>();
        // Callers that work on stones alone skip the dino pick.
        if (!pickDino) return ui;
        ui.OnBtnDino();
        var list = Game.Find<DinoListUI>();
        // Picks dino 1 by its runtime id rather than by position in the list.
        list.m_dinoItemListUI.m_grid.GetComponentsInChildren<DinoItemTalent>().First(i => i.DinoData.m_rtData.m_id == 1).OnPointerClick(null);
        list.OnBtnOK();
        // One frame lets TalentUI show the picked dino's slots.
        game.Frames(1);
        return ui;
    }

    [Fact]
    public void TalentTempleEquipsAStoneInADinosSlot()
    {
        using (var game = Start())
        {
            var ui = OpenTalentTemple(game);
            // Slot 0 of the Triceratops takes tag-4 stones: the list offers the Swift Stone.
            ui.m_talentMainUI.m_slotItems[0].OnBtnClick();
            var grid = ui.m_talentListUI.m_gridStone;
            // Grid children are named by stone id, so the names show which stones are offered.
            Assert.Equal(new[] { "stone-1" }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name));
            grid.GetChild(0).GetComponent<TalentStoneItem>().OnPointerClick(null);
            Assert.Equal("Swift Stone", ui.m_talentStoneDetailUI.m_txtName.text);
            ui.m_talentStoneDetailUI.OnBtnEquip();
            game.Until(() => game.Requests("/talent/equipStone") == 1, what: "equip_stone");
            var sent = game.Server.Received.Last(r => r.Path == "/talent/equipStone").Form;
            // Equipping sends the dino, the stone and the slot index.
            Assert.Equal(new[] { "1", "stone-1", "0" }, new[] { sent["dinosaurID"], sent["stoneID"], sent["slot"] });
            // The link is kept on both sides: the dino's slot holds the stone, and the stone
            // records the dino.
            Assert.Equal("stone-1", DinosaurDataMgr.Instance.GetDinoByID(1).m_rtData.m_talentSlot[0].m_stoneId);
            Assert.Equal(1, TalentDataMgr.Instance.GetTalentStoneData("stone-1").m_rtData.m_dinoId);
            game.Frames(90); // the equip effect's timed steps run out
        }
    }

    [Fact]
    public void TalentTempleIdentifiesARoughStone()
    {
        using (var game = Start())
        {
            var ui = OpenTalentTemple(game, pickDino: false);
            ui.OnBtnUnidentifyStone();
            var grid = ui.m_talentListUI.m_gridUnidentify;
            Assert.Equal(1, grid.childCount); // the player's two Rough Stones (item 9601), selected
            // Coins are read before identifying, to check the 100-coin cost.
            int coins = Player.m_coin;
            ui.m_talentListUI.OnBtnIdentify();
            // The stone model: the first two taps crack it, the third breaks it open.
            Vector3 p = Camera.main.WorldToScreenPoint(ui.objStone.transform.position);
            for (int tap = 0; tap < 3; tap++)
            {
                // Checked before each tap: no identify request goes out until the third tap has
                // broken the stone.
                Assert.Equal(0, game.Requests("/talent/identifyStone"));
                Input.PointerDown(new Vector2(p.x, p.y)); game.Frames(1);
                Input.PointerUp(new Vector2(p.x, p.y)); game.Frames(1);
            }
            game.Until(() => game.Requests("/talent/identifyStone") == 1, what: "identify_stone");
            // The reveal's four (slowed) seconds: then the new stone's detail opens.
            game.Until(() => ui.m_talentStoneDetailUI.m_txtName.text == "Swift Stone", what: "the new stone's detail");
            Assert.Equal("9601", game.Server.Received.Last(r => r.Path == "/talent/identifyStone").Form["itemID"]);
            // Identifying costs 100 coins.
            Assert.Equal(coins - 100, Player.m_coin);
            Assert.Equal(3, TalentDataMgr.Instance.GetUnEquipedStoneDatas().Count); // stone-1, stone-2 and the new one
        }
    }

    [Fact]
    public void TalentFilterShowsOnlyTheTickedTagsStones()
    {
        using (var game = Start())
        {
            var ui = OpenTalentTemple(game, pickDino: false);
            ui.OnBtnUnidentifyStone();
            var list = ui.m_talentListUI;
            list.OnBtnStone(); // the stone view: all the player's stones
            // Sorts the names so the check does not depend on the order of the grid.
            Func<string[]> shown = () => Enumerable.Range(0, list.m_gridStone.childCount).Select(i => list.m_gridStone.GetChild(i).name).OrderBy(n => n).ToArray();
            game.Frames(1);
            Assert.Equal(new[] { "stone-1", "stone-2", "stone-3" }, shown());
            list.OnBtnFilter();
            var filter = ui.m_talentFilterUI;
            Assert.True(filter.gameObject.activeSelf);
            // One toggle per tag but None, in the tags' order: Grass (4) is the fourth.
            Assert.Equal(7, filter.m_gridTag.childCount);
            // Index 3 is the fourth toggle, tag 4.
            filter.m_gridTag.GetChild(3).GetComponent<Toggle>().isOn = true;
            filter.OnBtnOK();
            game.Frames(1);
            Assert.False(filter.gameObject.activeSelf);
            // The ticked tag is stored in TalentDataMgr's filter data, which the stone grid reads.
            Assert.Equal(new[] { 4 }, TalentDataMgr.Instance.FilterData.m_listTags);
            Assert.Equal(new[] { "stone-1" }, shown());
        }
    }

    [Fact]
    public void TalentStoneDetailUpgradesAStoneWithAnUnequippedOne()
    {
        using (var game = Start())
        {
            var ui = OpenTalentTemple(game);
            // Same path as equipping: slot 0, then the first offered stone, stone-1, whose detail
            // opens.
            ui.m_talentMainUI.m_slotItems[0].OnBtnClick();
            ui.m_talentListUI.m_gridStone.GetChild(0).GetComponent<TalentStoneItem>().OnPointerClick(null);
            ui.m_talentStoneDetailUI.OnBtnUpgrade();
            var up = Game.Find<UpgradeStoneUI>();
            Assert.True(Game.IsOpen<UpgradeStoneUI>());
            // The stones on offer: the unequipped ones but the stone itself (stone-3 sits in a dino's slot).
            var items = up.m_grid.GetComponentsInChildren<UpgradeStoneItem>();
            Assert.Equal(new[] { "stone-2" }, items.Select(i => i.stoneData.m_rtData.m_id));
            // Clicking the item selects it for the upgrade.
            items[0].OnPointerClick(null);
            Assert.True(items[0].IsSelected);
            up.OnBtnOK();
            // The consumed stone leaves TalentDataMgr only when the answer arrives, so that marks
            // the server's reply.
            game.Until(() => TalentDataMgr.Instance.GetTalentStoneData("stone-2") == null, what: "upgrade_stone's answer");
            Assert.Equal(1, game.Requests("/talent/upgradeStone"));
            var sent = game.Server.Received.Last(r => r.Path == "/talent/upgradeStone").Form;
            // `costs` carries the id of the stone used up by the upgrade.
            Assert.Equal(new[] { "stone-1", "stone-2" }, new[] { sent["stoneID"], sent["costs"] });
            Assert.Null(TalentDataMgr.Instance.GetTalentStoneData("stone-2"));
            Assert.Equal(1, TalentDataMgr.Instance.GetTalentStoneData("stone-1").m_rtData.m_power);
            // With stone-2 consumed, no unequipped stone is left to offer.
            Assert.Empty(up.m_grid.GetComponentsInChildren<UpgradeStoneItem>());
        }
    }

    [Fact]
    public void HugeHabitatGateVisitsTheHabitatShowsItsDinosViewsOneAndGoesBack()
    {
        // Dinos 2 and 3 live in the huge habitat (retired there before this start).
        using (var game = Start(s => s.EditProfile = p =>
        {
            // Sets the same fields a retire gives: retired, house 17 and island 101.
            foreach (var d in p["dinosaursInfo"]["dinosaurs"].Where(d => (int)d["id"] == 2 || (int)d["id"] == 3)) { d["hasRetired"] = true; d["bid"] = 17; d["island"] = 101; }
        }))
        {
            // Tapping the habitat gate enters island 101 through /island/entry.
            Farmland.BuildingMgr.Instance.GetBuildingByID(17).On_SimpleTap();
            game.Until(() => Game.IsOpen<HugeHabitatUI>(), what: "HugeHabitatUI");
            Assert.Equal("101", game.Server.Received.Last(r => r.Path == "/island/entry").Form["islandTID"]);
            Assert.Equal(101, Farmland.IslandDataMgr.Instance.CurrentIsland.id);
            // Both walk about the habitat.
            game.Until(() => HugeHabitatDinosaurMgr.Instance.GetDinoInHugeHabitat().Count == 2, what: "the habitat's dinos");
            // Each habitat dino has its own HugeHabitatDinosaur object in the scene.
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HugeHabitatDinosaur>().Length);

            // The list's OK views the picked dino: the habitat's camera turns to it.
            var ui = Game.Find<HugeHabitatUI>();
            ui.OnBtnAnimalList();
            var list = Game.Find<DinoListUI>();
            // Sorted, so only which dinos appear is checked, not their order.
            Assert.Equal(new[] { 2, 3 }, list.m_dinoItemListUI.m_grid.GetComponentsInChildren<DinoItemHugeHabitat>().Select(i => i.DinoData.m_rtData.m_id).OrderBy(i => i));
            // OK here views the selected dino instead of confirming a pick.
            list.OnBtnOK();
            game.Until(() => Game.IsOpen<HugeHabitatInteractUI>(), what: "the dino shown");
            Assert.True(HugeHabitatDinosaurMgr.Instance.ShowDinosaur);
            Assert.Empty(Debug.Errors);
            // Back to the habitat view, then to the village.
            Game.Find<HugeHabitatInteractUI>().OnBtnGoBack();
            game.Until(() => Game.IsOpen<HugeHabitatUI>(), what: "HugeHabitatUI again");
            Game.Find<HugeHabitatUI>().OnBtnGoBack();
            game.Until(() => Game.IsOpen<MainUI>() && Farmland.IslandDataMgr.Instance.CurrentIsland.id == 1, what: "back in the village");
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/island/entry").Form["islandTID"]);
        }
    }

    [Fact]
    public void AHabitatDinoGoesBackToTheVillageAndIsDraggedIntoTheFreeStable()
    {
        using (var game = Start())
        {
            // Retires dino 3 in this session, so stable 7 is the free stable it left.
            OpenDinoList(game).OnBtnDetail();
            Btn(Game.Find<AnimalDetail>(), "Group/button/Retire").onClick.Invoke();
            Game.Find<MessageBoxUI>().OnBtnOK();
            Farmland.BuildingMgr.Instance.GetBuildingByID(17).On_SimpleTap();
            game.Until(() => Game.IsOpen<HugeHabitatUI>(), what: "HugeHabitatUI");

            // The habitat list's detail offers "Village" in place of "Retire".
            Game.Find<HugeHabitatUI>().OnBtnAnimalList();
            Game.Find<DinoListUI>().OnBtnDetail();
            // The habitat's detail reuses the Retire button's path, relabelled.
            var back = Btn(Game.Find<AnimalDetail>(), "Group/button/Retire");
            Assert.Equal("Village", back.GetComponentInChildren<Text>().text);
            back.onClick.Invoke();
            // The button enters the village before PlaceNewAnimalUI opens.
            game.Until(() => Game.IsOpen<PlaceNewAnimalUI>(), what: "PlaceNewAnimalUI in the village");
            Assert.Equal(1, Farmland.IslandDataMgr.Instance.CurrentIsland.id);

            // Dragging the dino's icon drops it into the stable the window shows: the one it left.
            var place = Game.Find<PlaceNewAnimalUI>();
            var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(100, 100) };
            place.OnBeginDragSpade(drag);
            // No OnEndDrag is called: the drag itself sends dino_place.
            place.OnDragSpade(drag);
            game.Until(() => game.Requests("/dinosaur/place") == 1, what: "dino_place");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/place").Form;
            // The placement targets stable 7, the stable the dino left.
            Assert.Equal(new[] { "3", "7" }, new[] { sent["dinosaurID"], sent["buildingID"] });
            var dino = DinosaurDataMgr.Instance.GetDinoByID(3);
            Assert.Equal(1, dino.m_rtData.m_islandId);
            Assert.Equal(7, dino.m_rtData.m_curHouse);
        }
    }

    [Fact]
    public void TheDocksEggGoesIntoTheHatchCave()
    {
        using (var game = Start())
        {
            // Single fails unless exactly one EggUI exists, here the egg at the dock.
            var eggUI = UnityEngine.Object.FindObjectsOfType<EggUI>().Single();
            // Building 4 holds the egg before the tap.
            Assert.NotNull(DinoEggMgr.Instance.GetBuilidngEggData(4));
            eggUI.OnBtnEgg();
            // Building 10 is the hatch cave; the egg record shows there after placeEgg is
            // answered.
            game.Until(() => HatchEggMgr.Instance.GetHatchEggData(10) != null, what: "the egg in the hatch cave");
            var sent = game.Server.Received.Last(r => r.Path == "/dinosaur/placeEgg").Form;
            Assert.Equal(new[] { "10", "egg-1" }, new[] { sent["buildingID"], sent["eggID"] });
            // The egg moves: gone from the dock, present in the cave under the same id.
            Assert.Null(DinoEggMgr.Instance.GetBuilidngEggData(4));
            Assert.Equal("egg-1", HatchEggMgr.Instance.GetHatchEggData(10).m_eggID);
        }
    }

    /// <summary>The dock's egg taken into the hatch cave (as in the job above), then the cave tapped: HatchCaveUI warms it.</summary>
    static HatchCaveUI OpenHatchCaveWithTheDocksEgg(Game game)
    {
        // The same steps as the dock egg job; this must run before any other hatch cave setup,
        // since Single needs that one EggUI.
        UnityEngine.Object.FindObjectsOfType<EggUI>().Single().OnBtnEgg();
        game.Until(() => HatchEggMgr.Instance.GetHatchEggData(10) != null, what: "the egg in the hatch cave");

        Farmland.BuildingMgr.Instance.GetBuildingByID(10).On_SimpleTap();
        game.Until(() => Game.IsOpen<HatchCaveUI>(), what: "HatchCaveUI");
        var ui = Game.Find<HatchCaveUI>();
        // A cave with a fresh egg opens on its warm-up panel.
        Assert.True(ui.m_eggWarmUpUI.isActiveAndEnabled);
        return ui;
    }

    [Fact]
    public void TheWarmingEggIsSoldFromTheHatchCave()
    {
        using (var game = Start())
        {
            var ui = OpenHatchCaveWithTheDocksEgg(game);
            int coin = Player.m_coin;
            ui.m_eggWarmUpUI.OnBtnSell();
            var confirm = Game.Find<CurrencyConfirmUI>();
            // The warming egg sells for 50 coins.
            Assert.Equal("50", confirm.m_txtPrice.text);
            confirm.OnBtnOK();
            game.Until(() => game.Requests("/dinosaur/sellEgg") == 1, what: "egg_sell");
            Assert.Equal("egg-1", game.Server.Received.Last(r => r.Path == "/dinosaur/sellEgg").Form["eggID"]);
            Assert.Equal(coin + 50, Player.m_coin);
            // Selling removes the egg from both managers: the cave's record and the egg list.
            Assert.Null(HatchEggMgr.Instance.GetHatchEggData(10));
            Assert.Null(DinoEggMgr.Instance.GetDinoEggData("egg-1"));
        }
    }

    [Fact]
    public void TheWarmingEggIsSpedUpForDiamondsAndItsShellsAreQueried()
    {
        using (var game = Start())
        {
            var ui = OpenHatchCaveWithTheDocksEgg(game);
            int diamond = Player.m_diamond;
            ui.m_eggWarmUpUI.OnBtnFinishHatch();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            // Both must hold: the hatch panel open and the shells queried once.
            game.Until(() => ui.m_hatchEggUI.isActiveAndEnabled && game.Requests("/dinosaur/queryEgg") == 1, what: "HatchEggUI and query_Egg");
            var skip = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            Assert.Equal(new[] { "8", "10" }, new[] { skip["completeType"], skip["targetID"] }); // CompleteNowType.CompleteHatchEggTime
            Assert.True(int.Parse(skip["diamond"]) > 0);
            Assert.Equal(diamond - int.Parse(skip["diamond"]), Player.m_diamond);
            // The warm-up panel gives way to the hatch panel.
            Assert.False(ui.m_eggWarmUpUI.gameObject.activeSelf);
            // The egg's twelve shells, none open yet, each hiding one of the egg's children.
            game.Frames(1);
            Assert.Equal(12, ui.m_hatchEggUI.EggShellDatas.Count);
            Assert.All(ui.m_hatchEggUI.EggShellDatas, e => Assert.False(e.Opend));
            Assert.True(ui.m_hatchEggUI.m_btnHatch.activeSelf);
        }
    }

    /// <summary>Dino 2 (stable 6) with a sleep of an hour to begin in place of its free roaming.</summary>
    static void Sleeper(GameServer.Server s)
    {
        // Index 1 is dino 2; type 7 with the name Sleep replaces its roaming. Callers that add
        // their own edits must chain onto this one.
        s.EditProfile = p => { var a = p["dinosaursInfo"]["dinosaurs"][1]["activity"]; a["type"] = 7; a["name"] = "Sleep"; };
    }

    [Fact]
    public void SleepBeginsKeepsTheDinoAsleepIsSkippedAndCompletesWithExperienceAndMood()
    {
        using (var game = Start(Sleeper))
        {
            var ui = OpenStable(game, 6);
            var stable = StableOf(game, 6);
            ui.OnBtnActivity();
            game.Until(() => game.Requests("/dinosaur/beginActivity") == 1, what: "begin_Activity");
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/dinosaur/beginActivity").Form["dinosaurID"]);
            game.Until(() => ui.m_sleepUI.isActiveAndEnabled, what: "ActivitySleepUI");
            // The sleeping dino stays in its stable (no sign board: that is for a dino away roaming).
            Assert.NotNull(stable.dinoAnimCtrl);
            Assert.Null(stable.board);
            var sleep = ui.m_sleepUI;
            game.Frames(2);
            // An hour's sleep, counting down from just under 60 minutes.
            Assert.Matches("^00:59:5[0-9]$", sleep.m_txtTime.text);

            int diamond = Player.m_diamond, playerExp = Player.m_exp;
            sleep.OnBtnSkip();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            game.Until(() => sleep.m_btnReward.activeSelf, what: "the skipped sleep");
            var skip = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            // The same completeType and target as the roaming skip: the activity of dino 2.
            Assert.Equal(new[] { "6", "2" }, new[] { skip["completeType"], skip["targetID"] });
            Assert.Equal(diamond - int.Parse(skip["diamond"]), Player.m_diamond);

            // The skip ends the timer only on a later frame, so the reward is taken after it.
            game.Until(() => stable.activityData.m_finished, what: "the sleep timer's finish");
            sleep.OnBtnGetReward();
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form["dinosaurID"]);
            // The player gains 2 experience, as for the talking activity.
            Assert.Equal(playerExp + 2, Player.m_exp);
            // The server's record: the sleep's experience, and the dino cheered up (until its next mood check).
            game.Until(() => DinosaurDataMgr.Instance.GetDinoByID(2).m_rtData.m_curExp == 10 && DinosaurDataMgr.Instance.GetDinoByID(2).m_rtData.m_mood == DinoMood.Happy, what: "the sleep's experience and mood");
            // Either window may come first after the reward, so either one ends the wait.
            game.Until(() => Game.IsOpen<HarvestEffectUI>() || ui.m_mainUI.gameObject.activeSelf, what: "back to the stable's main panel");
        }
    }

    /// <summary>A drag on the explore touch pad held for some frames (as ExploreTests walks the dinosaur).</summary>
    static void Drag(Game game, Vector2 dir, int frames)
    {
        var pad = UITouchPad.Instance;
        var from = new Vector2(300, 300);
        // The same pointerId on all three events keeps the pad tracking one touch.
        pad.TouchBegin(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerId = 0, position = from });
        pad.Drag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerId = 0, position = from + dir });
        // The pad stays held for `frames` frames while the dinosaur moves.
        game.Frames(frames);
        // The touch ends at the dragged position, so the release does not count as a move back.
        pad.TouchEnd(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerId = 0, position = from + dir });
    }

    /// <summary>Drags the feed panel's food onto the dinosaur once, when the panel shows.</summary>
    static void FeedOnce(Game game, StableUI ui)
    {
        game.Until(() => ui.m_feedUI.isActiveAndEnabled, what: "ActivityFeedUI");
        // One frame lets the panel's food image become ready before it is dragged.
        game.Frames(1);
        var food = ui.m_feedUI.m_imgFood.GetComponent<FeedItem>();
        var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(100, 100) };
        // Begin, drag and end in the same frame count as one feeding.
        food.OnBeginDrag(drag); food.OnDrag(drag); food.OnEndDrag(drag);
    }

    static void Press(Component ui, string path) { ui.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void DreamingRaptorsDreamRunEndsInItsStableWithTheStoryAndCompleteDream()
    {
        // Uses Game directly instead of Start, so the dream bubble can be caught as soon as it
        // opens, before the mood check that Start's wait could let pass.
        using (var game = new Game())
        {
            // Dino 3 in stable 7 dreams: the stable shows its dreaming bubble; the tap, before the dinos' first mood
            // check (5 s after the start), starts the dream run (the check's answer renews the dreamer's record).
            game.Until(() => { System.Threading.Thread.Sleep(5); return Game.IsOpen<DreamingUI>(); }, what: "DreamingUI");
            // No mood check has gone out yet, so the dreamer's record is still the one with the
            // dream.
            Assert.Equal(0, game.Requests("/dinosaur/boring"));
            // Dream 1's configuration supplies the experience checked at the end.
            var dream = DinosaurDataMgr.Instance.GetDinoDreamConfigData(1);
            var dino = DinosaurDataMgr.Instance.GetDinoByID(3);
            int exp = dino.m_rtData.m_curExp;
            Game.Find<DreamingUI>().OnClick();
            // The run is ready once the map scene is active, the explore HUD is open and the
            // dinosaur controller can be driven.
            game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map_Fern_01" && Game.IsOpen<ExploreMainUI>() && !ExploreMgr.Instance.DinoCtrller.IsUnavailable(), what: "the dream's map");
            Assert.True(ExploreMgr.Instance.CurrentDinosaurData.m_isDreaming);
            Assert.Equal(1003, ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.id);
            Assert.Equal(0, game.Requests("/map/entry")); // a dream costs no run on the server
            game.Frames(2);

            // Into the exit portal: the result, then the rewards' close goes back to the dreamer's stable.
            Drag(game, new Vector2(100, -100), 30);
            // The walk may take a while, hence the larger frame budget.
            game.Until(() => Game.IsOpen<EndBattleUI>(), maxFrames: 600, what: "EndBattleUI");
            Press(Game.Find<EndBattleUI>(), "BtnNext");
            game.Until(() => Game.IsOpen<RewardUI>(), what: "RewardUI");
            Press(Game.Find<RewardUI>(), "BtnClose");
            game.Until(() => Game.IsOpen<StableUI>() && Game.IsOpen<StoryUI>(), what: "the stable and the dream's story");
            var story = Game.Find<StoryUI>();
            Assert.Equal("Your dinosaur is dreaming of a faraway valley.", story.transform.Find("panel/content").GetComponent<Text>().text);
            // Each press on the panel turns to the next line of the story; the second press ends
            // it.
            Press(story, "panel");
            Assert.Equal("Roar!", story.transform.Find("panel/content").GetComponent<Text>().text);
            Press(story, "panel");
            game.Until(() => game.Requests("/dinosaur/completeDream") == 1, what: "complete_dream");
            Assert.Equal("3", game.Server.Received.Last(r => r.Path == "/dinosaur/completeDream").Form["dinosaurID"]);
            // Completing the dream resets the dino's dream id to 0.
            Assert.Equal(0, DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_dreamID);
            // The dream's reward comes as a talking activity's end: complete_Activity, the dream's experience.
            game.Until(() => game.Requests("/dinosaur/completeActivity") == 1, what: "complete_Activity");
            Assert.Equal("3", game.Server.Received.Last(r => r.Path == "/dinosaur/completeActivity").Form["dinosaurID"]);
            // The experience gained equals the dream configuration's dinoXP.
            Assert.Equal(exp + dream.dinoXP, DinosaurDataMgr.Instance.GetDinoByID(3).m_rtData.m_curExp);
        }
    }

    [Fact]
    public void FeedingABabyToTheAdultLevelRunsTheGrowUpSequenceToAnimalLevelupUI()
    {
        // The baby Brontosaurus (dino 4, level 1) is 10 experience short of level 2, the adult level; its feed gives 10.
        using (var game = Start(s => s.EditProfile = p => p["dinosaursInfo"]["dinosaurs"][3]["exp"] = 10))
        {
            var ui = OpenStable(game, 8);
            var stable = StableOf(game, 8);
            // The baby's controller is kept so the wait below can see it destroyed.
            var baby = stable.dinoAnimCtrl;
            Assert.Contains("baby", baby.name);
            ui.OnBtnActivity();
            FeedOnce(game, ui);

            // The transition: the grow-up camera takes over from the stable's camera.
            var growCam = GameObject.Find("GrowUpCamera").GetComponent<Camera>();
            game.Until(() => growCam.enabled, what: "the grow-up camera");
            Assert.Equal(1, game.Requests("/dinosaur/completeActivity"));
            Assert.Equal(2, DinosaurDataMgr.Instance.GetDinoByID(4).m_rtData.m_level);
            // While the grow-up camera runs, the stable's camera is off.
            Assert.False(ui.StableCamera.GetComponent<Camera>().enabled);

            // The grow-up camera's clips: the baby's model gives way to the adult's, whose grow ends in the camera's
            // last clip, and the level-up window opens.
            game.Until(() => baby == null && stable.dinoAnimCtrl != null, what: "the adult's model");
            Assert.Contains("adult", stable.dinoAnimCtrl.name);
            game.Until(() => Game.IsOpen<AnimalLevelupUI>(), what: "AnimalLevelupUI");
            // Once the level-up window opens, the stable's camera is back and the grow-up camera
            // is off.
            Assert.True(ui.StableCamera.GetComponent<Camera>().enabled);
            Assert.False(growCam.enabled);
            var levelup = Game.Find<AnimalLevelupUI>();
            var first = levelup.m_cards.OrderBy(c => c.transform.GetSiblingIndex()).Last();
            Assert.Equal("Go! Explore!", first.m_txtName.text); // the adult level's card comes first
            while (!levelup.m_btnOK.activeSelf) levelup.OnBtnNext();
            levelup.OnBtnOK();
            game.Until(() => !Game.IsOpen<AnimalLevelupUI>() && ui.m_mainUI.gameObject.activeSelf, what: "back in the stable");
        }
    }

    [Fact]
    public void SkippingASleepShortOfDiamondsOpensTheStoreAndTheSleepGoesOn()
    {
        // Keeps Sleeper's EditProfile and chains it, so the sleep is set up before the diamonds
        // are zeroed.
        using (var game = Start(s => { Sleeper(s); var edit = s.EditProfile; s.EditProfile = p => { edit(p); p["currencyInfo"]["diamond"] = 0; }; }))
        {
            var ui = OpenStable(game, 6);
            ui.OnBtnActivity();
            game.Until(() => ui.m_sleepUI.isActiveAndEnabled, what: "ActivitySleepUI");
            game.Frames(1);
            ui.m_sleepUI.OnBtnSkip();
            Game.Find<CurrencyConfirmUI>().OnBtnOK();
            // With no diamonds, confirming the skip opens the store instead of paying.
            game.Until(() => Game.IsOpen<StoreUI>(), what: "the store");
            // Five frames give a stray completeNow time to appear before the checks.
            game.Frames(5);
            Assert.Equal(0, game.Requests("/player/completeNow"));
            Assert.Equal(0, Player.m_diamond);
            // The sleep keeps running: not finished, skip still offered, and no reward shown.
            Assert.False(StableOf(game, 6).activityData.m_finished);
            Assert.True(ui.m_sleepUI.m_btnSkip.activeSelf);
            Assert.False(ui.m_sleepUI.m_btnReward.activeSelf);
        }
    }
}
