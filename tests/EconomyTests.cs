// Economy jobs: orders, convoys, market, store, quests, daily missions and sign-in, achievements, level-up,
// blueprint fragments, dock energy - each from the start as the player reaches it.
using System.Linq;
using ExtensionMethods;
using Farmland.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class EconomyTests
{
    /// <summary>The game from its start; the server's starting seeds and profile and Boot's SDK switch may be chosen.</summary>
    static Game Start(System.Action<JObject> seeds = null, System.Action<JObject> profile = null, bool sdk = false)
    {
        // The game is built with start: false and Boot is loaded by hand below, so the seed edits
        // on the next line are in place before the first scene asks the server for anything.
        var game = new Game(s => s.EditProfile = profile, start: false);
        seeds?.Invoke(game.Server.Seeds);
        // sceneLoaded runs after a scene's Awake and OnEnable but before its Start, so Boot's Core
        // gets the SDK flag before its Start runs. The name check keeps other scenes' loads from
        // touching it.
        void SetUp(Scene s, LoadSceneMode m) { if (s.name == "Boot") Game.Find<Core>().enableIxnelixSdk = sdk; }
        // SceneManager.sceneLoaded is a static event, so the handler is removed again once the
        // game is up. Later scene loads in the test, such as Island2, and later tests never reach
        // it.
        SceneManager.sceneLoaded += SetUp;
        SceneManager.LoadScene("Boot");
        // All three conditions must hold: MainUI open, the order data received and the buildings
        // loaded. The `?.` with `== true` treats a BuildingMgr that doesn't exist yet as not ready
        // instead of throwing.
        game.Until(() => Game.IsOpen<MainUI>() && OrderDataMgr.Instance.orderData != null && Game.Find<Farmland.BuildingMgr>()?.isLoaded == true, what: "MainUI, the order and the buildings");
        SceneManager.sceneLoaded -= SetUp;
        return game;
    }

    /// <summary>
    /// Opens the order board either by tapping the OrderBoard building or through MainUI's order
    /// button, so both entry points are covered. It waits two frames for the window to appear, then
    /// returns it. First throws if the scene holds no OrderBoard.
    /// </summary>
    static OrderUI OpenOrderBoard(Game game, bool byTap = false)
    {
        if (byTap) Object.FindObjectsOfType<Farmland.Build>().First(b => b is OrderBoard).On_SimpleTap();
        else Game.Find<MainUI>().OnBtnOrder();
        game.Frames(2);
        return Game.Find<OrderUI>();
    }

    /// <summary>
    /// Reads the live value on each access, so tests copy it into a local before an action and
    /// compare afterwards.
    /// </summary>
    static int Coins { get { return PlayerMgr.Instance.playerInfo.m_coin; } }
    static int Diamonds { get { return PlayerMgr.Instance.playerInfo.m_diamond; } }

    [Fact]
    public void OrderBoardShowsTheOrderFromTheServer()
    {
        using (var game = Start())
        {
            var ui = OpenOrderBoard(game, byTap: true);
            Assert.True(ui.m_orderListUI.isActiveAndEnabled);
            Assert.False(ui.m_unActiveUI.gameObject.activeSelf);
            // The one query is the one made while Start waited for orderData. Opening the board
            // must show the cached order and not query again.
            Assert.Equal(1, game.Requests("/order/query"));
            var items = ui.m_orderListUI.m_grid.GetComponentsInChildren<OrderItem>();
            // Each slot reads in-storage/needed. "6/3" is 6 of item 2101 in storage and 3 needed,
            // which is why filling slot 0 in the next test leaves 3.
            Assert.Equal(new[] { "6/3", "3/1", "4/2" }, items.Select(i => i.m_txtCnt.text));
            Assert.Equal("Lv1", ui.m_orderListUI.m_txtDinoLv.text);
        }
    }

    [Fact]
    public void FillingAnOrderSlotTakesTheItemsAndGrantsTheSlotReward()
    {
        using (var game = Start())
        {
            var ui = OpenOrderBoard(game);
            int coins = Coins;
            // With no slot clicked, the finish goes to slot 0, as the "index" form field below
            // shows.
            ui.m_orderListUI.OnBtnFinish();
            game.Until(() => game.Requests("/order/exchange") == 1);
            Assert.Equal("0", game.Server.Received.Last(r => r.Path == "/order/exchange").Form["index"]);
            // 6 in storage minus the 3 the slot needs leaves 3.
            Assert.Equal(3, StorageMgr.Instance.GetItemCount(2101));
            Assert.Equal(coins + 30, Coins);
            Assert.True(OrderDataMgr.Instance.orderData.m_listOrders[0].m_rtData.m_finished);
        }
    }

    [Fact]
    public void FillingAnOrderSlotWithoutTheItemsBuysThemWithDiamonds()
    {
        // Slot 0 now needs 10 of item 2101 while storage holds 6, so 4 are missing.
        using (var game = Start(s => s["order"]["units"][0]["needItemNum"] = 10))
        {
            var ui = OpenOrderBoard(game);
            int diamonds = Diamonds;
            ui.m_orderListUI.OnBtnFinish();
            game.Frames(2);
            var convert = Game.Find<GemConvertUI>();
            Assert.True(convert != null && convert.isActiveAndEnabled, "GemConvertUI opens");
            // Accepting the conversion first buys the shortfall, then exchanges the slot.
            convert.OKCallback();
            game.Until(() => game.Requests("/order/exchange") == 1);
            // The purchase covers exactly the shortfall: 10 needed minus 6 held gives "2101:4".
            // The exchange then uses all 10, leaving 0.
            Assert.Equal("2101:4", game.Server.Received.Last(r => r.Path == "/item/buy").Form["items"]);
            Assert.Equal(0, StorageMgr.Instance.GetItemCount(2101));
            // Only a drop is checked; the exact diamond price isn't asserted.
            Assert.True(Diamonds < diamonds);
            Assert.True(OrderDataMgr.Instance.orderData.m_listOrders[0].m_rtData.m_finished);
        }
    }

    [Fact]
    public void WithoutEnoughDiamondsTheOrderSlotSendsThePlayerToTheStore()
    {
        // A need of 1000 leaves a shortfall of 994 items, which the starting diamonds can't pay
        // for, so confirming sends the player to the store.
        using (var game = Start(s => s["order"]["units"][0]["needItemNum"] = 1000))
        {
            var ui = OpenOrderBoard(game);
            int diamonds = Diamonds;
            ui.m_orderListUI.OnBtnFinish();
            game.Frames(2);
            Game.Find<GemConvertUI>().OKCallback();
            game.Until(() => Game.IsOpen<StoreUI>(), what: "StoreUI");
            // Extra frames give any late /item/buy or /order/exchange a chance to show up before
            // the counts are checked at zero.
            game.Frames(5);
            Assert.Equal(0, game.Requests("/item/buy"));
            Assert.Equal(0, game.Requests("/order/exchange"));
            Assert.Equal(diamonds, Diamonds);
            Assert.False(OrderDataMgr.Instance.orderData.m_listOrders[0].m_rtData.m_finished);
        }
    }

    [Fact]
    public void AssigningADinosaurToTheOrderSendsIt()
    {
        using (var game = Start())
        {
            var ui = OpenOrderBoard(game);
            // The dinosaur list opens with DinoListDataMgr's current dinosaur preselected. That
            // dinosaur is read before OK so its id can be matched against the request.
            ui.m_orderListUI.OnBtnSelectDino();
            game.Frames(2);
            var list = Game.Find<DinoListUI>();
            var dino = DinoListDataMgr.Instance.CurrentDinoData;
            Assert.NotNull(dino);
            list.OnBtnOK();
            game.Until(() => game.Requests("/order/selectDinosaur") == 1);
            Assert.Equal(dino.m_rtData.m_id.ToString(), game.Server.Received.Last(r => r.Path == "/order/selectDinosaur").Form["dinosaurID"]);
            Assert.Equal(dino.m_rtData.m_id, OrderDataMgr.Instance.orderData.m_selectDinoID);
            // The assigned dinosaur is marked InOrder on the client once the request has been
            // sent.
            Assert.Equal(AnimalStatus.InOrder, dino.m_rtData.m_animalStatus);
        }
    }

    /// <summary>Fills every slot of the order and collects its extra reward.</summary>
    static OrderUI DeliverTheOrder(Game game)
    {
        var ui = OpenOrderBoard(game);
        // Clicking an item before OnBtnFinish makes each finish go to that item's slot. Finishing
        // without clicking would go to slot 0 each time.
        foreach (var item in ui.m_orderListUI.m_grid.GetComponentsInChildren<OrderItem>()) { item.OnClickItem(); ui.m_orderListUI.OnBtnFinish(); }
        // Three exchanges, one for each slot shown on the board.
        game.Until(() => game.Requests("/order/exchange") == 3);
        ui.OnBtnFillOrder();
        // The order counts as delivered once the client marks it inactive after the extra reward.
        game.Until(() => !OrderDataMgr.Instance.orderData.m_bActive, what: "the order goes inactive");
        return ui;
    }

    [Fact]
    public void CollectingTheExtraRewardEndsTheOrderAndDiamondsSkipTheCooldown()
    {
        using (var game = Start())
        {
            // 130 is the sum of the three slot rewards; slot 0 alone gives the 30 seen in the slot
            // test.
            int coins = Coins + 130; // the three slots' rewards
            var ui = DeliverTheOrder(game);
            Assert.Equal(1, game.Requests("/order/gainExtraReward"));
            // Worked total: start + 130 (slots) + 200 (extra reward) + 100 (the level-2 reward,
            // shown as "+100" in the level-up test).
            Assert.Equal(coins + 200 + 100, Coins); // the extra reward's experience also reaches level 2 (100 coins)

            // Cooling down: the board turns to the waiting page with the server's cooldown (an hour: 20 diamonds).
            game.Until(() => game.Requests("/order/query") == 2 && Game.IsOpen<OrderUnActiveUI>(), what: "OrderUnActiveUI");
            game.Frames(20);
            // Only the "00:59:" prefix is checked, because the seconds keep counting down during
            // the 20 frames.
            Assert.StartsWith("00:59:", ui.m_unActiveUI.m_txtReturnTime.text);
            Assert.Equal("20", ui.m_unActiveUI.m_txtSpeedUpPrice.text);
            int diamonds = Diamonds;
            ui.OnBtnSpeedUp();
            game.Frames(2);
            var confirm = Game.Find<CurrencyConfirmUI>();
            Assert.True(confirm != null && confirm.isActiveAndEnabled, "CurrencyConfirmUI opens");
            Assert.Equal("20", confirm.m_txtPrice.text);
            // Confirming pays with completeNow and then queries the order a third time, which
            // comes back active.
            confirm.OKCallback();
            game.Until(() => game.Requests("/order/query") == 3 && OrderDataMgr.Instance.orderData.m_bActive, what: "the order again");
            var sent = game.Server.Received.Last(r => r.Path == "/player/completeNow").Form;
            // completeType "3" identifies the order cooldown. The convoy's delivery skip below
            // sends "10".
            Assert.Equal("3", sent["completeType"]);
            Assert.Equal("20", sent["diamond"]);
            Assert.Equal(diamonds - 20, Diamonds);
        }
    }

    /// <summary>
    /// Finds a descendant by slash-separated path and calls its Button's onClick directly. This
    /// bypasses raycasts and the button's interactable flag. A wrong path throws on the null
    /// result.
    /// </summary>
    static void Click(Transform t, string path) { t.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void ConvoyDeliversWithPickedDinosaursAndDiamondsSkipTheWaits()
    {
        using (var game = Start())
        {
            // The convoy list is ready once one of its ElemeOrderItem rows is open.
            Game.Find<MainUI>().OnBtnEleme();
            game.Until(() => Game.IsOpen<ElemeOrderItem>(), what: "the convoy list");
            var item = Game.Find<ElemeUI>().GetItemDataByIndex(0);
            // Same in-storage/needed reading as the order: 6 held, 2 needed, so 4 remain after
            // sending.
            Assert.Equal("6/2", item.transform.Find("Idle/Crops/Crop0/Count").GetComponent<Text>().text);

            // Slot0 opens the dinosaur list with a dinosaur preselected. Its id is captured before
            // OK confirms it.
            Click(item.transform, "Idle/Dinos/Slot0");
            game.Frames(2);
            int dino = DinoListDataMgr.Instance.CurrentDinoData.m_rtData.m_id;
            Game.Find<DinoListUI>().OnBtnOK();
            game.Frames(2);
            // Before Start is pressed, the picked dinosaur is only held by the item as
            // pre-sending, not yet sent.
            Assert.Equal(new[] { dino }, item.GetPreSendingDinos());
            Click(item.transform, "Idle/btnStart");
            game.Until(() => game.Requests("/convoy/convoy") == 1);
            Assert.Equal(dino.ToString(), game.Server.Received.Last(r => r.Path == "/convoy/convoy").Form["dinoIds"]);
            Assert.Equal(ElemeData.ElemeState.Sending, item.Data.m_state);
            Assert.Equal(4, StorageMgr.Instance.GetItemCount(2101));

            // Finish the delivery now with diamonds, then collect the reward.
            int diamonds = Diamonds;
            // Tapping the sending row shows an ElemeTipUI inside the item. Its buy button finishes
            // the delivery with diamonds.
            Click(item.transform, "Sending/Group/__select__");
            game.Frames(2);
            var tip = item.GetComponentInChildren<ElemeTipUI>();
            tip.m_btnBuy.onClick.Invoke();
            // Both conditions are awaited, so the state change is known to come from the diamond
            // skip.
            game.Until(() => item.Data.m_state == ElemeData.ElemeState.Reward && game.Requests("/player/completeNow") == 1, what: "the reward");
            Assert.Equal("10", game.Server.Received.Last(r => r.Path == "/player/completeNow").Form["completeType"]);
            Assert.True(Diamonds < diamonds);
            int coins = Coins;
            // Collecting opens ElemeRewardUI. Closing it triggers the second /convoy/query that
            // refreshes the list.
            Click(item.transform, "Reward/btnGain");
            game.Until(() => Game.IsOpen<ElemeRewardUI>(), what: "ElemeRewardUI");
            Game.Find<ElemeRewardUI>().OnBtnClose();
            game.Until(() => game.Requests("/convoy/query") == 2, what: "the list refreshed");
            // The convoy reward is 80 coins.
            Assert.Equal(coins + 80, Coins);
            Assert.Equal(1, game.Requests("/convoy/gain"));

            // Cooling down: diamonds skip it.
            game.Until(() => item.Data.m_state == ElemeData.ElemeState.Cooling);
            // The skip button opens a tip owned by the map list UI, not by the item. Its buy
            // button sends /convoy/skip.
            Click(item.transform, "Cooling/btnSkip");
            Game.Find<ElemeUI>().m_mapListUI.m_skipTipUI.m_btnBuy.onClick.Invoke();
            game.Until(() => game.Requests("/convoy/skip") == 1);
            game.Until(() => item.Data.m_state == ElemeData.ElemeState.Idle, what: "the convoy free again");
            // Debug.Errors collects errors logged during the run. It must stay empty across the
            // whole convoy cycle.
            Assert.Empty(Debug.Errors);
        }
    }

    [Fact]
    public void OnTheOtherIslandTheConvoyButtonOffersToGoToTheConvoysIsland()
    {
        using (var game = Start())
        {
            // The wait needs the island id, the loaded scene and a reopened MainUI together.
            Game.Find<MainUI>().OnBtnChangeIsland();
            game.Until(() => Farmland.IslandDataMgr.Instance.CurrentIsland.id == 2 && SceneManager.GetActiveScene().name == "Island2" && Game.IsOpen<MainUI>(), what: "Island2");
            Game.Find<MainUI>().OnBtnEleme();
            // On island 2 the convoy button asks with a MessageBoxUI instead of opening the convoy
            // list.
            game.Until(() => Game.IsOpen<MessageBoxUI>(), 100, "the offer to go to the convoy's island");
            Assert.False(Game.IsOpen<ElemeUI>());
        }
    }

    [Fact]
    public void MarketSellsADinosaurThatWaitsInTheNestUntilCollected()
    {
        using (var game = Start())
        {
            var market = Game.Find<Farmland.Market>();
            market.On_SimpleTap();
            // The Attr panel becomes active once the market's goods are shown, which follows the
            // /market/query answer.
            game.Until(() => Game.IsOpen<Farmland.MarketUI>() && Game.Find<Farmland.MarketUI>().transform.Find("Attr").gameObject.activeSelf, what: "MarketUI's goods");
            Assert.Equal(1, game.Requests("/market/query"));
            var ui = Game.Find<Farmland.MarketUI>().transform;
            Assert.Equal("Lv.0", ui.Find("LeftTop/Level").GetComponent<Text>().text); // the buy tab opens first: the egg

            // Switches to the summon tab's first dinosaur, which is discounted.
            ui.FindInChilds("BtnSummon*Normal").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("A quick Velociraptor.", ui.Find("Attr/Desc").GetComponent<Text>().text);
            Assert.Equal("-20%", ui.Find("Attr/Sale").GetComponent<Text>().text);
            int diamonds = Diamonds;
            ui.Find("Attr/BtnBuy").GetComponent<Button>().onClick.Invoke();
            game.Until(() => game.Requests("/market/buy") == 1 && Game.IsOpen<MarketNestUI>(), what: "the nest");
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/market/buy").Form["marketItemID"]);
            // The Velociraptor costs 48 diamonds after its -20%.
            Assert.Equal(diamonds - 48, Diamonds);
            // The bought dinosaur is attached to the market building's id, where it waits until
            // the nest is used.
            var dino = DinosaurDataMgr.Instance.GetDinoByBuildingID(market.buildData.m_rtData.m_id);
            Assert.Equal(1003, dino.m_cfgData.id);
            Assert.False(ui.Find("Attr/BtnBuy").GetComponent<Button>().interactable, "a dinosaur sells once");

            // Using the nest hands the dinosaur over, which shows BornNewAnimalUI.
            Game.Find<MarketNestUI>().OnBtnNest();
            game.Frames(2);
            Assert.True(Game.IsOpen<BornNewAnimalUI>());
        }
    }

    [Fact]
    public void ShortOfCoinsTheMarketAsksTheirPriceInDiamonds()
    {
        // With 100 coins, the 500-coin Brontosaurus can't be paid in coins.
        using (var game = Start(profile: p => p["currencyInfo"]["coin"] = 100))
        {
            Game.Find<Farmland.Market>().On_SimpleTap();
            game.Until(() => Game.IsOpen<Farmland.MarketUI>() && Game.Find<Farmland.MarketUI>().transform.Find("Attr").gameObject.activeSelf, what: "MarketUI's goods");
            var ui = Game.Find<Farmland.MarketUI>().transform;
            ui.FindInChilds("BtnSummon*Normal").GetComponent<Button>().onClick.Invoke();
            // BtnRight moves to the next dinosaur on the summon tab, the Brontosaurus.
            Click(ui, "BtnRight/Normal");
            Assert.Equal("A gentle Brontosaurus.", ui.Find("Attr/Desc").GetComponent<Text>().text); // 500 coins
            int diamonds = Diamonds;
            ui.Find("Attr/BtnBuy").GetComponent<Button>().onClick.Invoke();
            game.Frames(2);
            var confirm = Game.Find<CurrencyConfirmUI>();
            // The whole 500 coins is converted at ten coins a diamond, giving 50. Converting only
            // the 400 shortfall would have asked 40.
            Assert.Equal("50", confirm.m_txtPrice.text); // ten coins a diamond
            confirm.OKCallback();
            game.Until(() => game.Requests("/market/buy") == 1);
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/market/buy").Form["marketItemID"]);
            Assert.Equal(diamonds - 50, Diamonds);
            // The player's 100 coins are left untouched; the purchase is paid entirely in
            // diamonds.
            Assert.Equal(100, Coins);
        }
    }

    [Fact]
    public void TheNextFullPricedDinosaurShowsNoDiscount()
    {
        using (var game = Start())
        {
            Game.Find<Farmland.Market>().On_SimpleTap();
            game.Until(() => Game.IsOpen<Farmland.MarketUI>() && Game.Find<Farmland.MarketUI>().transform.Find("Attr").gameObject.activeSelf, what: "MarketUI's goods");
            var ui = Game.Find<Farmland.MarketUI>().transform;
            ui.FindInChilds("BtnSummon*Normal").GetComponent<Button>().onClick.Invoke();
            // The Sale label is shown for the discounted Velociraptor. The next assertion checks
            // it is hidden again after moving on.
            Assert.True(ui.Find("Attr/Sale").gameObject.activeSelf, "the Velociraptor's -20%");
            Click(ui, "BtnRight/Normal");
            Assert.Equal("A gentle Brontosaurus.", ui.Find("Attr/Desc").GetComponent<Text>().text);
            Assert.False(ui.Find("Attr/Sale").gameObject.activeSelf, "no discount on the full-priced Brontosaurus");
        }
    }

    /// <summary>
    /// A store row is found by its Text named "Name" with the wanted product name. Its parent is
    /// the row, whose Price and BtnBuy children the tests read. First throws if no such row exists.
    /// </summary>
    static Transform Row(Component ui, string name) { return ui.GetComponentsInChildren<Text>().First(t => t.name == "Name" && t.text == name).transform.parent; }

    [Fact]
    public void StoreSellsForGameCurrencyAndRealMoneyOnlyWhenPaid()
    {
        using (var game = Start(sdk: true)) // the SDK's sign-in registers the game's payment delegate
        {
            Game.Find<PlayerInfoTopUI>().OnBtnDiamond();
            // The products are listed once the "Bag of Coins" name appears. StoreUI can already be
            // open before that.
            game.Until(() => Game.IsOpen<StoreUI>() && Game.Find<StoreUI>().GetComponentsInChildren<Text>().Any(t => t.text == "Bag of Coins"), what: "the store's products");
            var store = Game.Find<StoreUI>();
            Assert.Equal("$0.99", Row(store, "Pile of Diamonds").Find("Price").GetComponent<Text>().text);

            int coins = Coins, diamonds = Diamonds;
            Row(store, "Bag of Coins").Find("BtnBuy").GetComponent<Button>().onClick.Invoke();
            // Bag of Coins gives 1000 coins for 10 diamonds, sent as goodId "2".
            game.Until(() => Coins == coins + 1000, what: "the coins");
            Assert.Equal(diamonds - 10, Diamonds);
            Assert.Equal("2", game.Server.Received.Last(r => r.Path == "/store/buy").Form["goodId"]);

            // Real money: the payment stand-in answers unpaid, nothing is granted.
            diamonds = Diamonds;
            Row(store, "Pile of Diamonds").Find("BtnBuy").GetComponent<Button>().onClick.Invoke();
            // The second /store/buy belongs to the real-money purchase. The extra frames let any
            // grant arrive before diamonds are compared.
            game.Until(() => game.Requests("/store/buy") == 2);
            game.Frames(5);
            Assert.Equal(diamonds, Diamonds);

            // Paid (the payment stand-in's test switch).
            Ixnelix.IxnelixPayment.StandInPaid = true;
            Row(store, "Pile of Diamonds").Find("BtnBuy").GetComponent<Button>().onClick.Invoke();
            // The wait compares against the balance taken before the unpaid attempt, which granted
            // nothing, so the whole +200 comes from this purchase.
            game.Until(() => Diamonds == diamonds + 200, what: "the paid diamonds with the first-purchase bonus");
        }
    }

    [Fact]
    public void QuestClaimGrantsTheRewardAndShowsTheNextQuest()
    {
        using (var game = Start())
        {
            Game.Find<MainUI>().OnBtnQuest();
            game.Frames(2);
            var ui = Game.Find<QuestUI>();
            Assert.Equal("Fresh harvest", ui.m_detailUI.m_txtTitle.text);
            // In storage/needed again: 6 held, 5 needed, so the quest can be claimed at once.
            Assert.Equal("6/5", ui.m_detailUI.m_txtCnt.text);
            Assert.Equal(new[] { "100", "10" }, ui.m_detailUI.m_txtRewards.Select(t => t.text));

            int coins = Coins;
            ui.OnBtnClaim();
            game.Until(() => game.Requests("/quest/complete") == 1);
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/quest/complete").Form["questID"]);
            Assert.Equal(coins + 100, Coins);
            // After the claim, the main-quest type 1001 holds the next quest. The cast turns the
            // number into QuestType.
            Assert.Equal("A new home", QuestMgr.Instance.GetQuestByType((QuestType)1001).m_cfgData.title);
            // The detail page changes over several frames before it shows the next quest.
            game.Frames(40);
            Assert.Equal("Dino friends", ui.m_detailUI.m_txtTitle.text); // the page turns to a quest ready to claim first
            Assert.Equal(new[] { "5", "10" }, ui.m_detailUI.m_txtRewards.Select(t => t.text));

            // The main quest's tab shows it again.
            ui.m_topMenuUI.transform.Find("1001").GetComponent<QuestTypeItem>().OnClickItem();
            Assert.Equal("A new home", ui.m_detailUI.m_txtTitle.text);
            Assert.True(ui.m_topMenuUI.transform.Find("1001").GetComponent<QuestTypeItem>().m_selected);
            Assert.Empty(Debug.Errors);
        }
    }

    [Fact]
    public void DailyMissionAndItsMilestoneChestAreClaimedOnce()
    {
        using (var game = Start())
        {
            Game.Find<MainUI>().OnBtnDailyMission();
            game.Frames(2);
            var ui = Game.Find<DailyMissionUI>();
            // The first mission in the grid is the one checked.
            var mission = ui.m_listUI.m_grid.GetComponentsInChildren<DailyMissionItem>().First();
            // DailyMissionDataMgr.InitData analyses each mission once at login, which counts one event for the counters.
            Assert.Equal("Harvest a field once.", mission.m_txtDesp.text);
            // The claim button is already shown, because the login analysis counted one harvest.
            Assert.True(mission.m_btnClaim.activeSelf);

            int coins = Coins;
            // The claim is applied at once in this call; the coins are checked without waiting for
            // the server.
            mission.OnBtnClaim();
            Assert.Equal(coins + 50, Coins);
            Assert.True(mission.m_complete.activeSelf);
            // A second claim on a completed mission grants nothing.
            mission.OnBtnClaim();
            Assert.Equal(coins + 50, Coins);

            // Picks the milestone chest whose configured count is 1, reached by the one claimed
            // mission.
            var chest = ui.m_rewardUI.m_grid.GetComponentsInChildren<DailyMissionRewardItem>().First(c => c.rewardData.m_cfgData.num == 1);
            Assert.True(chest.GetComponent<Button>().interactable);
            chest.OnClickReward();
            // The chest adds 100 coins on top of the mission's 50.
            Assert.Equal(coins + 50 + 100, Coins);
            Assert.False(chest.GetComponent<Button>().interactable);
            chest.OnClickReward();
            Assert.Equal(coins + 50 + 100, Coins);
        }
    }

    [Fact]
    public void DailySignInClaimsTodayThenTheAccumulatedDay()
    {
        using (var game = Start())
        {
            Assert.True(Game.IsOpen<DailyRewardCurrentUI>(), "the sign-in opens after login");
            var today = Game.Find<DailyRewardCurrentUI>().transform;
            Assert.Equal("Day 1", today.Find("title/day").GetComponent<Text>().text);
            int coins = Coins, diamonds = Diamonds;
            // Tapping claims today's sign-in through /player/draw. Today gives 100 coins and 2
            // diamonds.
            Click(today, "tap");
            game.Until(() => game.Requests("/player/draw") == 1 && Coins == coins + 100, what: "today's gains");
            Assert.Equal(diamonds + 2, Diamonds);
            Assert.Equal("x100", today.Find("item/icon/image/num").GetComponent<Text>().text);
            Assert.False(today.Find("tap").GetComponent<Button>().interactable);

            Click(today, "item/close");
            game.Frames(2);
            var all = Game.Find<DailyRewardAllUI>().transform;
            // The total of signed-in days is 1 after the first sign-in.
            Assert.Equal("1", all.Find("panel/wall/total/num/text").GetComponent<Text>().text);
            // Day 2's reward is marked unavailable, as only one day has been reached.
            Assert.True(all.Find("panel/wall/all/2/unavailable").gameObject.activeSelf);
            Click(all, "panel/wall/all/1/detail/icon");
            // The coins wait includes today's 100, so day 1's accumulated reward adds another 100,
            // for a total of 200 over the starting coins.
            game.Until(() => game.Requests("/player/gainLoginDaysRewards") == 1 && Coins == coins + 200, what: "day 1's reward");
            Assert.Equal("1", game.Server.Received.Last(r => r.Path == "/player/gainLoginDaysRewards").Form["days"]);
            Assert.True(all.Find("panel/wall/all/1/claimed").gameObject.activeSelf);
            Assert.False(all.Find("panel/wall/all/1/detail/icon").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void AchievementRewardIsClaimedForEachStarReached()
    {
        using (var game = Start())
        {
            // The red dot is checked on MainUI after the button press, since MainUI stays open
            // behind the pokedex.
            Game.Find<MainUI>().OnBtnDinoMemo(); // its red dot: a reward can be claimed
            Assert.True(Game.Find<MainUI>().m_imgDinoMemoRedDot.gameObject.activeSelf);
            game.Frames(2);
            Click(Game.Find<PokedexUI>().transform, "btnAchievement");
            game.Frames(2);
            var items = Game.Find<AchievementUI>().m_grid.GetComponentsInChildren<AchievementItem>();
            var item = items.First(i => i.name == "1");
            // "2/1" reads as two dinosaurs against the first star's target of one.
            Assert.Equal("2/1", item.m_txtCnt.text); // two common dinosaurs in the pokedex: two of the three stars
            int diamonds = Diamonds;
            // Each call claims one star and moves the target to the next star: first 2/2, then
            // 2/3.
            item.OnBtnReward(); // the reward button's handler
            Assert.Equal("2/2", item.m_txtCnt.text);
            item.OnBtnReward();
            // Worked total: 5 diamonds for the first star plus 10 for the second.
            Assert.Equal(diamonds + 5 + 10, Diamonds);
            Assert.Equal("2/3", item.m_txtCnt.text);
            Assert.False(item.m_rewardRoot.interactable, "the third star is not reached");
            // The diamonds were granted before both requests were counted, so claims apply on the
            // client first. Both requests name achievement "1".
            game.Until(() => game.Requests("/achievement/gain") == 2);
            Assert.All(game.Server.Received.Where(r => r.Path == "/achievement/gain"), r => Assert.Equal("1", r.Form["aid"]));
        }
    }

    [Fact]
    public void LevelUpGrantsTheLevelRewardsAndPagesItsCards()
    {
        using (var game = Start())
        {
            int energy = DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy;

            // The delivery's 18 + 20 experience is 38. Level 1 needs 20, so the player reaches
            // level 2 with 38 - 20 = 18 left over.
            DeliverTheOrder(game); // 18 + 20 experience: past level 1's 20
            Assert.Equal(2, PlayerMgr.Instance.playerInfo.m_level);
            Assert.Equal(18, PlayerMgr.Instance.playerInfo.m_exp);
            // Reaching a level adds 5 dock energy.
            Assert.Equal(energy + 5, DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy);
            // The level-up window opens only after the harvest effects, so it is waited for rather
            // than expected at once.
            game.Until(() => Game.IsOpen<PlayerLevelUpUI>(), what: "PlayerLevelUpUI after the harvest effects");
            var ui = Game.Find<PlayerLevelUpUI>();
            Assert.Equal("2", ui.m_txtLevel.text);
            Assert.Equal(new[] { "+100", "+2" }, ui.m_txtRewards.Select(t => t.text));

            Assert.True(ui.m_btnNext.activeSelf);
            Assert.False(ui.m_btnOK.activeSelf);
            // Next pages to the level's card; with one card it is the last page, so OK replaces
            // Next.
            ui.OnBtnNext(); // level 1's one card
            Assert.Equal("New building", ui.m_Cards[0].m_txtTitle.text);
            Assert.False(ui.m_btnNext.activeSelf);
            Assert.True(ui.m_btnOK.activeSelf);
            ui.OnBtnOK();
            game.Frames(2);
            // OK closes the window after two frames.
            Assert.False(Game.IsOpen<PlayerLevelUpUI>());
        }
    }

    [Fact]
    public void BlueprintPiecesFromTheMarketCombineIntoABlueprint()
    {
        using (var game = Start())
        {
            // Two more pieces from the market's exchange tab (one is in storage).
            Game.Find<Farmland.Market>().On_SimpleTap();
            game.Until(() => Game.IsOpen<Farmland.MarketUI>() && Game.Find<Farmland.MarketUI>().transform.Find("Attr").gameObject.activeSelf, what: "MarketUI's goods");
            var market = Game.Find<Farmland.MarketUI>().transform;
            market.FindInChilds("BtnExchange*Normal").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("A piece of a blueprint.", market.Find("Attr/Desc").GetComponent<Text>().text);
            // Storage starts with one piece, so each bought piece must raise the count to 1 + i.
            // Waiting inside the loop lets each purchase land before the next click.
            for (int i = 1; i <= 2; i++)
            {
                market.Find("Attr/BtnBuy").GetComponent<Button>().onClick.Invoke();
                game.Until(() => StorageMgr.Instance.GetItemCount(11401) == 1 + i, what: "the bought piece");
            }
            Assert.Equal(2, game.Requests("/market/buy"));
            Click(market, "btnClose");

            // The stable's window → its decoration page → the fragment page.
            var stable = Object.FindObjectsOfType<Stable>().First(b => b.buildData.m_rtData.m_level > 0);
            // If a bubble is waiting, a tap collects it instead of opening the window. Up to three
            // taps, each followed by 30 frames, are tried.
            for (int i = 0; i < 3 && !Game.IsOpen<StableUI>(); i++) { stable.On_SimpleTap(); game.Frames(30); } // a waiting bubble is collected first
            Game.Find<StableUI>().OnBtnDecoration();
            game.Frames(2);
            Game.Find<InternalDecorationUI>().OnBtnFragment();
            game.Frames(2);
            var ui = Game.Find<CombineBluePrintFragmentUI>();
            var piece = ui.m_grid.GetComponentInChildren<BluePrintFragmentItem>();
            // Three pieces against three needed enables Combine.
            Assert.Equal("3/3", piece.m_txtCnt.text);
            Assert.True(ui.m_btnCombine.interactable);
            ui.OnBtnCombine();
            game.Until(() => game.Requests("/item/exchangeBlueprint") == 1);
            // The combine sends one of item 6401, takes all three pieces and shows "0/3"
            // afterwards.
            Assert.Equal("6401:1", game.Server.Received.Last(r => r.Path == "/item/exchangeBlueprint").Form["items"]);
            Assert.Equal(0, StorageMgr.Instance.GetItemCount(11401));
            Assert.Equal(1, StorageMgr.Instance.GetItemCount(6401));
            Assert.Equal("0/3", piece.m_txtCnt.text);
        }
    }

    [Fact]
    public void DockEnergyIsBoughtWithDiamondsUpToTheDailyLimit()
    {
        using (var game = Start())
        {
            // Only the dock with building type 1015 is used.
            var dock = Object.FindObjectsOfType<Farmland.Dock>().First(d => d.buildData.m_rtData.m_type == 1015);
            dock.On_SimpleTap(); // the first tap collects the egg waiting at the dock
            // The egg is gone once DinoEggMgr no longer has data for this dock's building id. Only
            // then does the next tap open the boat window.
            game.Until(() => DinoEggMgr.Instance.GetBuilidngEggData(dock.buildData.m_rtData.m_id) == null, what: "the dock's egg collected");
            game.Frames(5);
            dock.On_SimpleTap();
            game.Until(() => Game.IsOpen<ExploreBoatUI>(), what: "ExploreBoatUI");
            var boat = Game.Find<ExploreBoatUI>().transform;
            int energy = DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy, diamonds = Diamonds;
            // Each purchase raises the price shown on the OK button: 5, then 10, then 20.
            foreach (int price in new[] { 5, 10, 20 })
            {
                Click(boat, "energy/EnergyAdd");
                game.Frames(1);
                var buy = Game.Find<EnergyBuyUI>().transform;
                Assert.Equal(price.ToString(), buy.Find("bg/btnOK/Text").GetComponent<Text>().text);
                Click(buy, "bg/btnOK");
                game.Frames(1);
                // Diamonds drop within a frame of each purchase, before the three /item/buyEnergy
                // requests are all counted.
                diamonds -= price;
                Assert.Equal(diamonds, Diamonds);
            }
            game.Until(() => game.Requests("/item/buyEnergy") == 3);
            Assert.True(DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy > energy);

            // The day's three purchases are made: the fourth is refused with a message.
            Click(boat, "energy/EnergyAdd");
            game.Frames(1);
            Assert.False(Game.IsOpen<EnergyBuyUI>());
            Assert.True(Game.IsOpen<MessageBoxUI>());
            Assert.Equal(diamonds, Diamonds);
        }
    }
}
