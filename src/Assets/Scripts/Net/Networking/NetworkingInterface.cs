/*
 * Wraps each client-to-server game request as a method on a singleton. Every method fills a
 * string-to-string dictionary of form fields and hands it, with a RemotePostRoute value, to
 * NetworkingService.SendData. The fields almost always start with the player's uid from PlayerMgr;
 * the two tribe create and edit calls take it from the tribe object instead. Numbers, enums and
 * bools are turned into text here, while list-like values either arrive preformatted or are joined
 * here. Replies come back as raw strings through an optional Action<string> callback. The login
 * reply is the only one parsed in this class: it is read once, handed to the game's manager
 * singletons, and then the island is entered and the remaining managers are initialized.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Farmland.Data;
using Script.Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


/// <summary>
/// Networking interface 
/// Put all the application logic for sending and processing remote post and gets here.
/// </summary>
public class NetworkingInterface : Singleton<NetworkingInterface>
{
    /// <summary>
    /// No callback is given, so nothing in this class reads the reply. The header and body are sent
    /// as two separate fields next to the uid, and Dictionary.Add accepts null for either of them
    /// because only keys must be non-null.
    /// </summary>
    public void SendGrayLog(string msgHead, string msgBody)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("msgHeader", msgHead);
        parms.Add("msgBody", msgBody);

        NetworkingService.Instance.SendData(RemotePostRoute.gray_log, parms);
    }

    /// <summary>
    /// Starts the login round trip. The reply is routed to SendLogin_Callback, and that callback
    /// drives all of the post-login setup, so none of the managers it feeds receive login data
    /// until it runs.
    /// </summary>
    public void SendLogin()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        // Passes true as the fourth SendData argument, the same flag that SendQueryConvoyList
        // exposes to its callers as block.
        NetworkingService.Instance.SendData(RemotePostRoute.player_login, parms, SendLogin_Callback, true);
    }

    /// <summary>
    /// Handles the login reply. It logs the raw text as a warning, parses it once and passes the
    /// same JObject to each data manager in the order written. It then calls GoToIsland and finally
    /// initializes the timer, gesture and loader managers.
    /// </summary>
    void SendLogin_Callback(string strResp)
    {
        Utility.LogWarningFormat("SendLogin_Callback: {0}",strResp);
        // The as-cast yields null when the reply parses to something other than a JSON object, for
        // example a bare array. That null is then passed unchanged to every handler below.
        // Malformed JSON makes DeserializeObject throw, which stops the sequence before any
        // manager receives anything.
        JObject obj = JsonConvert.DeserializeObject(strResp) as JObject;

        //process player part of the login
        Singleton<DailyEventMgr>.Instance.OnLoginSuc(obj);
        // ConfigDataMgr appears twice in this sequence: it gets OnLoginSuc here with the reply,
        // and SetDay further down after all the other managers have been given the same object.
        Singleton<ConfigDataMgr>.Instance.OnLoginSuc(obj);
        PlayerMgr.Instance.OnLoginSuc(obj);
        Singleton<TalentDataMgr>.Instance.OnLoginSuc(obj);
        Singleton<StorageMgr>.Instance.OnLoginSuc(obj);
        Singleton<AreaMgr>.Instance.OnLoginSuc(obj);
        Singleton<BuildingDataMgr>.Instance.OnLoginSuc(obj);
        Singleton<DinosaurDataMgr>.Instance.OnLoginSuc(obj);
        Singleton<BreedingMgr>.Instance.OnLoginSuc(obj);
        Singleton<DockEnergyMgr>.Instance.OnLoginSuc(obj);
        Singleton<QuestMgr>.Instance.OnLoginSuc(obj);
        Singleton<BuildingBagMgr>.Instance.OnLoginSuc(obj);
        Singleton<ElemeMgr>.Instance.OnLoginSuc(obj);
        Singleton<DinoEggMgr>.Instance.OnLoginSuc(obj);
        Singleton<TribeMgr>.Instance.OnLoginSuc(obj);

        //process new stuffs added
        Singleton<HatchEggMgr>.Instance.OnLoginSuc(obj);
        Singleton<DailyRewardMgr>.Instance.OnLoginSuc(obj);
        // PokedexMgr is the one manager in this sequence whose handler is called OnLoginSuccess
        // rather than OnLoginSuc. Keep that name in mind when adding or renaming handlers.
        Singleton<PokedexMgr>.Instance.OnLoginSuccess(obj);
        Singleton<AchievementMgr>.Instance.OnLoginSuc(obj);
        Singleton<DailyMissionDataMgr>.Instance.OnLoginSuc(obj);
        // Runs only after every OnLoginSuc and OnLoginSuccess call above has returned. That
        // includes ConfigDataMgr's own call near the top of the sequence.
        Singleton<ConfigDataMgr>.Instance.SetDay();

        // Called once every manager above, PlayerMgr included, has been handed the login JObject.
        PlayerMgr.Instance.CheckUnLockSurvivalIsland();

        //process first time logic
        Singleton<RtmMgr>.Instance.RequestTokenFromGameServer();
        Singleton<OrderDataMgr>.Instance.SendQueryOrderList();


        // The island is entered after all managers have the login data but before TimerMgr,
        // GestureMgr and GameLoader are initialized.
        Core.Instance.GoToIsland();

        //process manager init
        TimerMgr.Instance.Init();
        GestureMgr.Instance.Init();
        // GameLoader is the last step of the login sequence, reached only when every call above
        // has completed without throwing.
        GameLoader.Instance.OnLoginSuc();
    }

    /// <summary>
    /// completeType carries the enum's underlying integer, not its name. If the members of
    /// CompleteNowType are given different explicit values, the server sees different numbers. The
    /// other three values are sent exactly as the caller passes them.
    /// </summary>
    public void SendCompleteNow(CompleteNowType cptType, int targetId, int remainTime, int diamond, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        int type = (int) cptType;
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("completeType", type.ToString());
        parms.Add("targetID", targetId.ToString());
        parms.Add("remainTime", remainTime.ToString());
        parms.Add("diamond", diamond.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.complete_now, parms, callback, true);
    }

    /// <summary>
    /// Reports the client's four currency balances as one combined field. No callback is passed, so
    /// this class never reads the reply.
    /// </summary>
    public void SendCheckCurrency()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        // Each id:value pair is followed by a comma, including the last one. With coin 100, bubble
        // 5, diamond 20 and breedingBird 3 the field reads 1:100,2:5,3:20,4:3, and the ids 1 to 4
        // are fixed by the order of these four lines.
        string strCurrency = "1:" + PlayerMgr.Instance.playerInfo.m_coin + ",";
        strCurrency += "2:" + PlayerMgr.Instance.playerInfo.m_bubble + ",";
        strCurrency += "3:" + PlayerMgr.Instance.playerInfo.m_diamond + ",";
        strCurrency += "4:" + PlayerMgr.Instance.playerInfo.m_breedingBird + ",";
        parms.Add("currency", strCurrency);
        NetworkingService.Instance.SendData(RemotePostRoute.check_currency, parms);
    }

    /// <summary>
    /// Sends one dinosaur's id, an exp amount and a free-text reason, with no callback. The reason
    /// string is forwarded untouched.
    /// </summary>
    public void SendAddDinosaurExp(int dinosaurID, int exp, string reason)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("exp", exp.ToString());
        parms.Add("reason", reason);
        NetworkingService.Instance.SendData(RemotePostRoute.add_dino_exp, parms);
    }

    /// <summary>
    /// SendCostItem and SendGainItem build identical payloads and differ only in route. items is a
    /// preformatted string whose layout is set entirely by the caller.
    /// </summary>
    public void SendCostItem(string items, string reason)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("items", items);
        parms.Add("reason", reason);
        NetworkingService.Instance.SendData(RemotePostRoute.cost_item, parms);

    }

    public void SendGainItem(string items, string reason)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("items", items);
        parms.Add("reason", reason);
        NetworkingService.Instance.SendData(RemotePostRoute.gain_item, parms);

    }

    /// <summary>
    /// Reports income for a building instance identified by buildingID. The amount is computed by
    /// the caller and sent as decimal text, for example 250 becomes "250".
    /// </summary>
    public void SendBuildingGainIncome(int buildingID, int income)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("income", income.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_gain_incoming, parms);
    }

    /// <summary>
    /// Uses the same fields as SendBuildingGainIncome but a different route, and it adds a callback
    /// and the true flag.
    /// </summary>
    public void SendBuildingGainUpgradeRewards(int buildingID, int income, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("income", income.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_gain_upgrade_reward, parms, callback, true);
    }

    /// <summary>
    /// Pairs the building instance with the id of the resource to grow. No callback is attached.
    /// </summary>
    public void SendBuildingGrowResource(int buildingID, int resourceID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("resourceID", resourceID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_grow_resource, parms);
    }

    /// <summary>
    /// Sends only the building instance id. The result of the harvest is not returned to the caller
    /// through this method.
    /// </summary>
    public void SendBuildingHarvestResource(int buildingID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_harvest_resource, parms);
    }

    /// <summary>
    /// The rotation parameter is sent under the key angle, the same key SendBuildingBuy and
    /// SendBuildingUnpack use. Only x and z coordinates are sent.
    /// </summary>
    public void SendBuildingMove(int buildingID, int x, int z, int rotation)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("x", x.ToString());
        parms.Add("z", z.ToString());
        parms.Add("angle", rotation.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_move, parms);
    }

    /// <summary>
    /// bool.ToString yields True or False with a capital letter, so costDiamond reaches the server
    /// as that text and not as 1 or 0. The same holds for SendIslandUnlockZone and for isFavourite
    /// in SendDinoCompleteActivity.
    /// </summary>
    public void SendBuildingUnlock(int buildingID, bool costDiamond, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("costDiamond", costDiamond.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_unlock, parms, callback, true);
    }

    /// <summary>
    /// SendBuildingUpgrade, SendBuildingDelete and SendBuildingPack all send the same uid and
    /// buildingID pair with no callback. They differ only in route.
    /// </summary>
    public void SendBuildingUpgrade(int buildingID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_upgrade, parms);
    }

    public void SendBuildingDelete(int buildingID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_delete, parms);
    }

    public void SendBuildingPack(int buildingID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_pack, parms);
    }

    /// <summary>
    /// Identifies the building by buildingTID together with island and position rather than by an
    /// instance buildingID. It builds exactly the same fields as SendBuildingUnpack; only the route
    /// differs.
    /// </summary>
    public void SendBuildingBuy(int buildingTID, int island, int x, int z, int angle, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingTID", buildingTID.ToString());
        parms.Add("island", island.ToString());
        parms.Add("x", x.ToString());
        parms.Add("z", z.ToString());
        parms.Add("angle", angle.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_buy, parms, callback, true);
    }

    /// <summary>
    /// Payload matches SendBuildingBuy field for field, including x, z and angle, and the reply
    /// goes to the caller's callback.
    /// </summary>
    public void SendBuildingUnpack(int buildingTID, int island, int x, int z, int angle, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingTID", buildingTID.ToString());
        parms.Add("island", island.ToString());
        parms.Add("x", x.ToString());
        parms.Add("z", z.ToString());
        parms.Add("angle", angle.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.building_unpack, parms, callback, true);
    }

    /// <summary>
    /// Unlike its callback-taking neighbours, this method makes a three-argument SendData call and
    /// leaves out the fourth flag. The resource count is sent as given.
    /// </summary>
    public void SendHarvestAutoGrowResource(int buildingID, int resourceID, int resourceNum, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("resourceID", resourceID.ToString());
        parms.Add("resourceNum", resourceNum.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.harvest_Auto_Grow_Resource, parms, callback);
    }

    /// <summary>
    /// SendInstallInternalDeco and SendUnInstallInternalDeco send the same buildingID and itemID
    /// pair. Only the route separates them.
    /// </summary>
    public void SendInstallInternalDeco(int buildingID, int itemID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("itemID", itemID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.install_internal_deco, parms, callback, true);        
    }

    public void SendUnInstallInternalDeco(int buildingID, int itemID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("itemID", itemID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.unInstall_internal_deco, parms, callback, true);
    }

    /// <summary>
    /// Carries two player ids: the sender's uid and targetUID. islandTID is sent next to them.
    /// </summary>
    public void SendIslandEntry(int targetUID, int islandTID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("targetUID", targetUID.ToString());
        parms.Add("islandTID", islandTID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.island_entry, parms, callback, true);
    }

    /// <summary>
    /// Same shape as SendBuildingUnlock, but with no callback, so the outcome of the zone unlock is
    /// not reported back through this method.
    /// </summary>
    public void SendIslandUnlockZone(int zoneID, bool costDiamond)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("zoneID", zoneID.ToString());
        parms.Add("costDiamond", costDiamond.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.island_unlockzone, parms);
    }

    /// <summary>
    /// Like SendItemBuy and SendCombineBluePrintFragment, this method forwards the caller's items
    /// string untouched. Only SendItemBuy passes a callback.
    /// </summary>
    public void SendItemSell(string items)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("items", items);
        NetworkingService.Instance.SendData(RemotePostRoute.item_sell, parms);
    }

    public void SendItemBuy(string items, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("items", items);
        NetworkingService.Instance.SendData(RemotePostRoute.item_buy, parms, callback, true);
    }

    public void SendCombineBluePrintFragment(string items)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("items", items);
        NetworkingService.Instance.SendData(RemotePostRoute.item_exchangeBlueprint, parms);
    }

    /// <summary>
    /// ToString is called on platformID and platformToken, which are already strings. It returns
    /// them as they are, but it throws NullReferenceException if either is null, so both must be
    /// set before calling. playformType is sent under the key platformType.
    /// </summary>
    public void SendPlatformBind(string mid, int playformType, string platformID, string platformToken)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("platformType", playformType.ToString());
        parms.Add("platformID", platformID.ToString());
        parms.Add("platformToken", platformToken.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.platform_bind, parms, SendPlatformBind_Callback, true);

    }

    private void SendPlatformBind_Callback(string ret)
    {

    }

    /// <summary>
    /// cb defaults to null and is passed straight to SendData, so a caller can send a GM code
    /// without supplying a callback.
    /// </summary>
    public void SendGMOrder(string code, Action<string> cb = null)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("code", code);
        NetworkingService.Instance.SendData(RemotePostRoute.gm_exec, parms, cb);
    }

    //==================================================================================
    #region Dino
    public void SendGainIncome(int dinosaurID, int buildingID, int income)
    {
        // Sends both the building and the dinosaur ids together with the income amount. No
        // callback is attached, so the caller does not receive the reply.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("income", income.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_gain_income, parms);
    }

    public void SendDinoPlace(int buildingID, int dinosaurID)
    {
        // Places a dinosaur by id into a building by id. No callback is attached.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("dinosaurID", dinosaurID.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.dino_place, parms);
    }

    public void RetireDino( int buildingID, int dinosaurID)
    {
        // Takes the same two ids as SendDinoPlace but posts them to the dino_place_hugehabitat
        // route.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("buildingID", buildingID.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.dino_place_hugehabitat, parms);
    }

    public void SendDinoSell(int dinosaurID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_sell, parms);
    }

    #region poke
    /// <summary>
    /// Egg ids are strings here and in SendPlaceEgg, but ints in SendQueryEggResult and
    /// SendRefreshEggResult. For strings, ToString returns the same text and throws if eggID is
    /// null.
    /// </summary>
    public void SendEggSell(string eggID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("eggID", eggID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.egg_sell, parms);
    }
    public void SendPlaceEgg(int buildingID, string eggID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("eggID", eggID);
        parms.Add("buildingID", buildingID.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.dino_place_egg, parms,callback,true);
    }
    /// <summary>
    /// The single string is sent under the plural key dinosaurIDs exactly as passed. ct holds the
    /// device's local time from DateTime.Now, formatted with the current culture's default pattern,
    /// so its text changes with the device's regional settings.
    /// </summary>
    public void SendDinoBoring(string dinosaurID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurIDs", dinosaurID);
        parms.Add("ct", DateTime.Now.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_boring, parms,callback);
    }
    /// <summary>
    /// SendQueryEggResult and SendRefreshEggResult send the same integer eggID and hand the raw
    /// reply to the callback. Only the route differs between them.
    /// </summary>
    public void SendQueryEggResult(int eggID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("eggID", eggID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.query_Egg_Result, parms,callback, true);
    }
    public void SendRefreshEggResult(int eggID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("eggID", eggID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.refresh_Egg_Result, parms,callback, true);
    }
    /// <summary>
    /// Asks about a building's egg by buildingID alone and returns the raw reply through the
    /// callback.
    /// </summary>
    public void SendGetBuildingEgg(int buildingID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.get_building_egg, parms,callback, true);
    }
    /// <summary>
    /// Guarding sends a dinosaur and a building, while SendDinoCancelGuard below sends only the
    /// dinosaur id.
    /// </summary>
    public void SendDinoGuard(int dinosaurID, int buildingID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_guard, parms);
    }
    public void SendDinoCancelGuard(int dinosaurID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.cancel_guard, parms);
    }
    /// <summary>
    /// Sends only the dinosaur id, with no callback, so the caller does not see the reply.
    /// </summary>
    public void SendCompleteDream(int dinosaurID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.complete_dream, parms);
    }
    /// <summary>
    /// Begin and complete activity both key on the dinosaur id. Completion adds isFavourite as True
    /// or False text.
    /// </summary>
    public void SendDinoBeginActivity(int dinosaurID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.begin_Activity, parms, callback,true);
    }
    public void SendDinoCompleteActivity(int dinosaurID, bool isFavourite, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("isFavourite", isFavourite.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.complete_Activity, parms,callback, true);
    }
    /// <summary>
    /// Parents are sent in fixed roles, maleID then femaleID, so swapping the arguments swaps the
    /// roles the server receives.
    /// </summary>
    public void SendDinoBreed(int buildingID, int maleID, int femaleID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("maleID", maleID.ToString());
        parms.Add("femaleID", femaleID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_breed, parms,callback, true);
    }
    /// <summary>
    /// Posts buildingID and breedingHouseID to the dino_begin_hatch route, and the reply goes to
    /// the callback.
    /// </summary>
    public void SendEggWarmUp(int buildingID, int breedingHouseID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("breedingHouseID", breedingHouseID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_begin_hatch, parms, callback, true);
    }
    /// <summary>
    /// The three hatch values go under the keys t, h and i; the value of the parameter l is sent
    /// under i. costs is a caller-formatted string, and calling ToString on it throws when it is
    /// null.
    /// </summary>
    public void SendRegulateEggHatchParam(int buildingID,int t,int h,int l,string costs)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("t", t.ToString());
        parms.Add("h", h.ToString());
        parms.Add("i", l.ToString());
        parms.Add("costs", costs.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_regulate_Hatch_Param, parms);
    }
    /// <summary>
    /// Sets a hatch target by dinosaurTID for one building. No callback is attached.
    /// </summary>
    public void SendHatchEggTarget(int buildingID, int dinosaurTID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("dinosaurTID", dinosaurTID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_set_hatch_target, parms);
    }
    /// <summary>
    /// Queries egg state by building id, and the raw reply is handed to the callback.
    /// </summary>
    public void SendQueryEggShell(int buildingID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.query_Egg, parms, callback, true);
    }
    /// <summary>
    /// pieceIndex is sent as decimal text alongside the building id. The reply goes to the callback
    /// with the true flag.
    /// </summary>
    public void SendDinoHatch(int buildingID, int pieceIndex, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("pieceIndex", pieceIndex.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.dino_hatch, parms,callback, true);
    }  
    #endregion

    /// <summary>
    /// Queries orders for one building and makes a three-argument SendData call. This is separate
    /// from OrderDataMgr's parameterless SendQueryOrderList used after login.
    /// </summary>
    public void SendQueryOrderList(int buildingID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.query_order_list, parms, callback);
    }

    /// <summary>
    /// Identifies the order item only by its index. No building id and no callback are sent.
    /// </summary>
    public void SendFinishOrderItem(int index)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("index", index.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.finish_order_item, parms);
    }

    /// <summary>
    /// Claims order rewards by building id and sends the reply to the callback.
    /// </summary>
    public void SendGainOrderRewards(int buildingID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.gain_order_reward, parms, callback,true);
    }

    /// <summary>
    /// Sends only the selected dinosaur id and attaches no callback.
    /// </summary>
    public void SendOrderSelectDino(int dinosaurID)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.order_select_dino, parms);
    }
    #endregion
    //==================================================================================
    #region Survival
    public void SendExploreStart(int mapGroupID,int dinosaurID, Action<string> StartExploreCallBack)
    {
        // The callback parameter is named StartExploreCallBack. The call to SendData has three
        // arguments.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("mapGroupID", mapGroupID.ToString());
        parms.Add("dinosaurID", dinosaurID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.explore_start, parms, StartExploreCallBack);
    }

    /// <summary>
    /// isEnd is an int sent under the key end as its decimal text, so 1 becomes "1". strItems goes
    /// under items, and stamina and hurtTimes are sent as given.
    /// </summary>
    public void SendExploreComplete(int buildingID, int score, int hurtTimes, int stamina, string strItems, int isEnd, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("score", score.ToString());
        parms.Add("hurtTimes", hurtTimes.ToString());
        parms.Add("stamina", stamina.ToString());
        parms.Add("items", strItems);
        parms.Add("end", isEnd.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.explore_complete, parms, callback);
    }

    /// <summary>
    /// SendExploreRevive and SendExploreDie send nothing beyond the uid and pass no callback.
    /// </summary>
    public void SendExploreRevive()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.explore_revive, parms);
    }

    public void SendExploreDie()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.explore_die, parms);
    }

    /// <summary>
    /// Sends the stamina value at quit time, with no callback.
    /// </summary>
    public void SendExploreQuit(int stamina)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("stamina", stamina.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.explore_quit, parms);
    }

    /// <summary>
    /// The type parameter is sent under the key mode.
    /// </summary>
    public void SendSurvivalQuery(int type, Action<string> SurvivalQueryCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("mode", type.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.explore_query, parms, SurvivalQueryCallBack, true);
    }
    #endregion
    //==================================================================================
    #region New Quest
    public void SendQuestComplete(int questID)
    {
        // Sends only the quest id. No callback is attached, so completion is not confirmed back
        // through this method.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("questID", questID.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.quest_complete, parms);
    }
    #endregion
    //==================================================================================
    #region  Convoy
    public void SendQueryConvoyList(Action<string> callback,bool block=true)
    {
        // This is the only method in the class that lets its caller choose the fourth SendData
        // argument. block defaults to true, the value most of the other callback-taking methods
        // here pass.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.query_convoy_list, parms, callback, block);
    }

    /// <summary>
    /// The convoy is identified by its index, sent under the key index.
    /// </summary>
    public void SendSkipConvoy(int convoyIndex, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("index", convoyIndex.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.skip_convoy, parms, callback, true);
    }

    public void SendGainConvoyReward(int index,Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("index", index.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.finish_convoy_order, parms, callback, true);
        // The local convoy count is incremented right after the request is handed to SendData. The
        // increment does not depend on the callback or on the content of the reply.
        PlayerMgr.Instance.playerInfo.m_convoyCount++;
    }    

    /// <summary>
    /// dinos is a caller-formatted string of dinosaur ids, sent under the key dinoIds.
    /// </summary>
    public void SendStartConvoy(int index, string dinos, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("index", index.ToString());
        parms.Add("dinoIds",dinos);
        NetworkingService.Instance.SendData(RemotePostRoute.start_convoy, parms, callback, true);
    }
    #endregion
    //==================================================================================
    #region Market
    public void SendMarketBuy(int buildingID, int marketItemID, Action<string> callback)
    {
        // Buys a market item by id within a building and returns the raw reply to the callback.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("buildingID", buildingID.ToString());
        parms.Add("marketItemID", marketItemID.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.market_buy, parms, callback, true);
    }
    #endregion

    #region equipment stone
    /// <summary>
    /// stoneID is a string while the dinosaur id and slot are ints. No callback is attached.
    /// </summary>
    public void SendEquipStone(int  dinosaurID, string stoneID, int slot)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("dinosaurID", dinosaurID.ToString());
        parms.Add("stoneID", stoneID);
        parms.Add("slot", slot.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.equip_stone, parms);
    }

    public void SendIdentifyStone(int itemID, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("itemID", itemID.ToString());
        // itemNum is always the text 1, so each call asks to identify a single stone.
        parms.Add("itemNum", (1).ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.identify_stone, parms, callback, true);
    }

    public void SendUpgradeStone(string stoneID, List<string> costs, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("stoneID", stoneID);
        // Joins the cost ids with commas and no trailing comma: ["a","b","c"] gives a,b,c, an
        // empty list gives an empty field, and a null list throws at costs.Count before anything
        // is sent.
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < costs.Count; i++)
        {
            str.Append(costs[i]);
            if (i < costs.Count - 1)
            {
                str.Append(",");
            }
        }
        parms.Add("costs", str.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.upgrade_stone, parms, callback, true);
    }  
    #endregion
    //==================================================================================
    #region Tribe
    public void SendTribeCreate(TribeBaseInfo  tribe, Action<string> TribeCreateCallBack)
    {
        // uid comes from tribe.createrId rather than PlayerMgr, so the creator id on the passed
        // object decides who the request is sent for.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", tribe.createrId.ToString());
        parms.Add("name", tribe.tribeName);
        parms.Add("desc", tribe.tribeDescription);
        parms.Add("badge", tribe.badgeId.ToString());
        parms.Add("accessType", tribe.accessType.ToString());
        parms.Add("requireLevel", tribe.requireLevel.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.create_tribe, parms, TribeCreateCallBack, true);
    }
    public void SendTribeEdit(TribeBaseInfo tribe)
    {
        // Also takes uid from tribe.createrId. No tribe name and no tribe id are sent; renaming
        // goes through SendTribeChangeName instead.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", tribe.createrId.ToString());
        parms.Add("desc", tribe.tribeDescription);
        parms.Add("badge", tribe.badgeId.ToString());
        parms.Add("accessType", tribe.accessType.ToString());
        parms.Add("requireLevel", tribe.requireLevel.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.change_tribeInfo, parms);
    }
    /// <summary>
    /// Joins the tribe given by tribeID and returns the reply to the callback.
    /// </summary>
    public void SendTribeJoin(int tribeId, Action<string> TribeJoinCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("tribeID", tribeId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.join_tribe, parms, TribeJoinCallBack, true);
    }
    /// <summary>
    /// joinUID names the applicant and option is an int chosen by the caller. The callback is an
    /// explicit null while the flag stays true.
    /// </summary>
    public void SendTribeOperateJoin(int joinUid, int option)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("joinUID", joinUid.ToString());
        parms.Add("option", option.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.operate_tribe, parms, null, true);
    }
    /// <summary>
    /// Query, search and join-list requests each hand the raw reply to their callback. Search sends
    /// a name where the others send a tribeID.
    /// </summary>
    public void SendTribeQuery(int tribeId, Action<string> TribeQueryCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("tribeID", tribeId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.query_tribe, parms, TribeQueryCallBack, true);
    }   
    public void SendTribeSearch(string name, Action<string> TribeSearchCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("name", name);
        NetworkingService.Instance.SendData(RemotePostRoute.search_tribe, parms, TribeSearchCallBack, true);
    }
    public void SendTribeQueryJoin(int tribeId, Action<string> TribeQueryJoinCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("tribeID", tribeId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.queryJoin_tribe, parms, TribeQueryJoinCallBack, true);
    }
    /// <summary>
    /// Quitting sends only the uid; no tribe id is included.
    /// </summary>
    public void SendTribeQuit(Action<string> TribeQuitCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.quit_tribe, parms, TribeQuitCallBack, true);
    }
    /// <summary>
    /// Sends the tribe id together with the new name.
    /// </summary>
    public void SendTribeChangeName(int id,string name, Action<string> TribeChangeNameCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("tribeID", id.ToString());
        parms.Add("name", name);
        NetworkingService.Instance.SendData(RemotePostRoute.change_tribeName, parms, TribeChangeNameCallBack, true);
    }
    public void SendTribeRecommend(Action<string> TribeRecommendCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.recommend_tribe, parms, TribeRecommendCallBack, true);
    }
    /// <summary>
    /// Kicks a member by memberUID within tribeID, with a null callback and the true flag.
    /// </summary>
    public void SendTribeKick(int tribeId, int memberId)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("tribeID", tribeId.ToString());
        parms.Add("memberUID", memberId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.kick_member, parms, null, true);
    }

    public void SendTribeDemise(int memberId,Action<string> TribeDemiseCallBack)
    {
        // Unlike SendTribeKick, this sends memberUID without any tribeID.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("memberUID", memberId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_demise, parms, TribeDemiseCallBack, true);
    }
    
    public void SendCheckNameRepeat(string name,Action<string> CheckNameRepeatCallBack)
    {
        // Sends only a candidate name, and the verdict comes back through the callback.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("name", name);
        NetworkingService.Instance.SendData(RemotePostRoute.check_tribename, parms, CheckNameRepeatCallBack, true);
    }
    #endregion
    //==================================================================================
    #region TribeRequest
    public void SendQueryRequest(Action<string> QueryRequestCallBack)
    {
        // Fetches the tribe's request list with just the uid.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.query_tribeRequests, parms, QueryRequestCallBack, true);
    }
    public void SendQueryRequestDetial(string requestId, Action<string> QueryRequestDetialCallBack)
    {
        // Request ids are strings and are sent under the key askForID, as they are in
        // SendSupportRequest and SendGainRequestReward.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("askForID", requestId);
        NetworkingService.Instance.SendData(RemotePostRoute.query_tribeRequestDetial, parms, QueryRequestDetialCallBack, true);
    }
    public void SendQueryMyRequest(RequestType resquestType, Action<string> QueryMyRequestCallBack)
    {
        // The RequestType enum is sent as its underlying integer, not its name.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("type",((int)resquestType).ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.query_tribeMyRequest, parms, QueryMyRequestCallBack, true);
    }
    public void SendSupportRequest(string requestId, Action<string> SupportRequestCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("askForID", requestId);
        NetworkingService.Instance.SendData(RemotePostRoute.support_tribeRequest, parms, SupportRequestCallBack, true);

        //早该死的onEvent打点
        TribeMemberRequest request = Singleton<TribeRequestMgr>.Instance.GetRequest(requestId);
        // The analytics event is recorded only when TribeRequestMgr returns a request for this id.
        // resourceNum is always the text 1, so each support call is logged as one unit of the
        // request's itemId.
        if (request != null)
        {
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.tribe_resource_donate,
                AnalyticsMgr.GetParam("resourceId", request.request.itemId, "resourceNum", 1.ToString()));
        }
    }
    public void SendGainRequestReward(string requestId, int memberId, Action<string> GainRequestRewardCallBack)
    { 
        // Sends both the request id and the member whose request is being rewarded, the latter
        // under targetUID.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("askForID", requestId);
        parms.Add("targetUID", memberId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.gain_tribeRequest, parms, GainRequestRewardCallBack, true);
    }
    public void SendNewTribeRequest(RequestType type, int id, Action<string> NewTribeRequestCallBack)
    {
        // The request type travels as its enum integer and the requested item under itemID.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("type", ((int)type).ToString());
        parms.Add("itemID", id.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.send_tribeRequest, parms, NewTribeRequestCallBack, true);
    }
    #endregion

    public void SendCreateTeam(bool isOpen, int did, int mapGroupId)
    {
        // accessType is "0" when isOpen is true and "1" when it is false, so an open team sends 0.
        // The callback is null while the flag is true.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("accessType", isOpen ? 0.ToString() : 1.ToString());
        parms.Add("dinosaurID", did.ToString());
        parms.Add("mapGroupID", mapGroupId.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_createTeam, parms, null, true);
    }
    public void SendEditTeam(string tid,bool isOpen)
    {
        // The key open follows the same mapping as accessType in SendCreateTeam: isOpen true sends
        // "0" and false sends "1".
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        parms.Add("open", isOpen ? 0.ToString() : 1.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_editTeam, parms, null, true);
    }
    public void SendInviteTeamMember(string tid, int id)
    {
        // Team ids are strings, while member ids are ints sent as decimal text. No callback is
        // attached.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("targetUID", id.ToString());
        parms.Add("teamID", tid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamInvite, parms);
    }
    /// <summary>
    /// Joins a team by its string id and returns the reply to the callback.
    /// </summary>
    public void SendJoinTeam(string tid, Action<string> JoinTeamCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_joinTeam, parms, JoinTeamCallBack, true);
    }
    /// <summary>
    /// SendKickTeamMember, SendDismissTeam and SendQuitTeam pass no callback, so their outcome is
    /// not returned to the caller through these methods.
    /// </summary>
    public void SendKickTeamMember(string tid, int id)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        parms.Add("memberUID", id.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamKick, parms);
    }
    public void SendDismissTeam(string tid)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamDismiss, parms);
    }
    /// <summary>
    /// SendTeamList and SendTeamInviteList send only the uid and hand the reply to their callbacks.
    /// </summary>
    public void SendTeamList(Action<string> TeamListCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamList, parms, TeamListCallBack, true);
    }
    public void SendTeamInviteList(Action<string> TeamInviteListCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamInvites, parms, TeamInviteListCallBack, true);
    }
    public void SendOperateTeamInvite(string id, int option, Action<string> OperateTeamInviteCallBack)
    {
        // option is passed through as an int chosen by the caller, together with the invite id
        // under inviteId.
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("inviteId", id);
        parms.Add("option", option.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamOperate, parms, OperateTeamInviteCallBack, true);
    }
    public void SendQuitTeam(string tid)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamQuit, parms);
    }
    /// <summary>
    /// Selects a dinosaur for a team by sending the team id and the dinosaur id, with no callback.
    /// </summary>
    public void SendSelectTeamDino(string tid, int did)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("teamID", tid);
        parms.Add("dinosaurID", did.ToString());
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_teamSelectDino, parms);
    }
    /// <summary>
    /// Unlike the other team queries, this is a three-argument SendData call, without the true
    /// flag.
    /// </summary>
    public void SendGetMyTeams(Action<string> GetMyTeamsCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.tribe_myTeams, parms, GetMyTeamsCallBack);
    }
    public void SendStartTeamExplore(string tid, Action<string> StartTeamExploreCallBack)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        StartTeamExploreCallBack(string.Empty);
    }
    

    /// <summary>
    /// Requests the store's product list with only the uid and the true flag.
    /// </summary>
    public void SendStoreQueryProductList( Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        NetworkingService.Instance.SendData(RemotePostRoute.store_product_list, parms, callback, true);
    }

    /// <summary>
    /// Buys a store product by its integer id, sent under the key goodId.
    /// </summary>
    public void SendStoreBuyProduct(int goodId, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("goodId", goodId.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.store_buy, parms, callback, true);
    }

    /// <summary>
    /// Claims today's login reward, sending only the uid.
    /// </summary>
    public void SendGainLoginReward(Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);

        NetworkingService.Instance.SendData(RemotePostRoute.dailyreward_claim_today, parms, callback, true);
    }

    /// <summary>
    /// days selects which accumulated-days reward to claim and is sent as decimal text.
    /// </summary>
    public void SendGainLoginDaysReward(int days, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("days",days.ToString());

        NetworkingService.Instance.SendData(RemotePostRoute.dailyreward_claim_accumulate, parms, callback, true);
    }

    /// <summary>
    /// Sends the new name with a callback but leaves out the fourth SendData argument.
    /// </summary>
    public void SendPlayerRename(string name, Action<string> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("name",name);

        NetworkingService.Instance.SendData(RemotePostRoute.player_rename, parms, callback);
    }

    /// <summary>
    /// Sends only the uid with no callback, so the purchase result is not returned through this
    /// method.
    /// </summary>
    public void SendBuyEnergy()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);

        NetworkingService.Instance.SendData(RemotePostRoute.buy_dock_energy, parms);
    }

    /// <summary>
    /// The achievement id is sent under the short key aid, and no callback is attached.
    /// </summary>
    public void SendGainAchievement(int id)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("uid", PlayerMgr.Instance.Uid);
        parms.Add("aid", id.ToString());
        
        NetworkingService.Instance.SendData(RemotePostRoute.gain_achievement, parms);
    }
}
