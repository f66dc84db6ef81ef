/*
 * Sends form POSTs to the game server along two lanes and hands each reply's data to a callback.
 * The queued lane keeps requests strictly in order: only the head is in flight, and it is resent
 * after a network or HTTP failure. The common lane sends at once and runs requests side by side.
 * Update polls both lanes every frame and unwraps the JSON envelope; rejections are thrown and
 * then caught, and the error code chooses between staying silent, showing a message box, or
 * returning to the title. Signed calls add a timestamp and a sign built with the session token,
 * which is only set once SendConnectRequest's reply comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Text;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Linq;
using Farmland.Data;
using System.Security.Cryptography;

public class NetworkingService : MonoBehaviour {
    /// <summary>
    /// UTC kind so that subtracting it from DateTime.UtcNow in the timestamp helpers gives true
    /// Unix time.
    /// </summary>
    private static DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Set in Awake, so Instance is null until the component has awoken; a later Awake replaces it.
    /// </summary>
    private static NetworkingService m_instance;
    public static NetworkingService Instance { get { return m_instance; } }

    /// <summary>
    /// Read on every use, so URLs follow whichever server is selected at the moment a request is
    /// built.
    /// </summary>
    private string SERVER_BASE { get { return SingletonMonoBehaviour<Core>.Instance.GetSelectServerAddress(); } }

    private Dictionary<RemotePostRoute, string> m_postRouteDict;
    private Dictionary<RemoteGetRoute, string> m_getRouteDict;

    /// <summary>
    /// Keeps url and param beside the live UnityWebRequest so that a failed queued request can be
    /// rebuilt as a new request with the same target and body.
    /// </summary>
    private class NetworkingRequest {
        public string url;
        public Dictionary<string, string> param;
        public UnityWebRequest www;
        public Action<string> cb;
        public bool block;
    }

    /// <summary>
    /// Only index 0 has been sent; later entries wait unsent until NextRequest reaches them.
    /// </summary>
    private List<NetworkingRequest> m_queuedRequestList;
    /// <summary>
    /// Every entry here was sent as soon as it was added and may finish in any order.
    /// </summary>
    private List<NetworkingRequest> m_commonRequestList;
    /// <summary>
    /// Counts the blocking requests still outstanding; input-block messages are broadcast only on
    /// the change from 0 to 1 and back to 0.
    /// </summary>
    private int m_blockSignal; // if block signal is 0 then can touch ui
    /// <summary>
    /// Empty until SendConnectRequest_CallBack stores the token from the account-entry reply;
    /// CalcSign reads it on every signed call.
    /// </summary>
    private string m_strToken;

    /// <summary>
    /// Builds the route tables and the empty lane lists before Awake, so any method on the instance
    /// can find them.
    /// </summary>
    public NetworkingService() {
        m_postRouteDict = new Dictionary<RemotePostRoute, string>() {
            { RemotePostRoute.gray_log, "/system/graylog" },
            { RemotePostRoute.account_entry, "/account/entry" },
            { RemotePostRoute.platform_bind, "/platform/bind" },
            { RemotePostRoute.player_login, "/player/login" },
            { RemotePostRoute.player_rename, "/player/rename" },
            { RemotePostRoute.complete_now, "/player/completeNow" },
            { RemotePostRoute.check_currency, "/dev/checkCurrency" },
            { RemotePostRoute.add_dino_exp, "/dev/addDinosaurExp" },
            { RemotePostRoute.cost_item, "/dev/cost" },
            { RemotePostRoute.gain_item, "/dev/gain" },
            { RemotePostRoute.building_buy, "/building/buy" },
            { RemotePostRoute.building_delete, "/building/delete" },
            { RemotePostRoute.building_gain_incoming, "/building/gainBuildingIncome" },
            { RemotePostRoute.building_gain_upgrade_reward, "/building/gainUpgradeRewards" },
            { RemotePostRoute.building_grow_resource, "/building/growResource" },
            { RemotePostRoute.building_harvest_resource, "/building/harvestResource" },
            { RemotePostRoute.building_move, "/building/move" },
            { RemotePostRoute.building_pack, "/building/pack" },
            { RemotePostRoute.building_unlock, "/building/unlock" },
            { RemotePostRoute.building_unpack, "/building/unpack" },
            { RemotePostRoute.building_upgrade, "/building/upgrade" },
            { RemotePostRoute.harvest_Auto_Grow_Resource, "/building/harvestAutoGrowResource" },
            { RemotePostRoute.install_internal_deco, "/building/installFurniture" },
            { RemotePostRoute.unInstall_internal_deco, "/building/uninstallFurniture" },

            { RemotePostRoute.island_entry, "/island/entry" },
            { RemotePostRoute.island_unlockzone, "/island/unlockZone" },

            { RemotePostRoute.gm_exec, "/gm/exec" },
            { RemotePostRoute.item_sell, "/item/sell" },
            { RemotePostRoute.item_buy, "/item/buy" },
            { RemotePostRoute.item_exchangeBlueprint, "/item/exchangeBlueprint" },



            { RemotePostRoute.dino_begin_hatch, "/dinosaur/beginHatch" },
            { RemotePostRoute.dino_regulate_Hatch_Param, "/dinosaur/regulateHatchEnv" },
            { RemotePostRoute.dino_set_hatch_target, "/dinosaur/setHatchTarget" },
            { RemotePostRoute.dino_breed, "/dinosaur/breed" },
            { RemotePostRoute.dino_gain_income, "/dinosaur/gainIncome" },
            { RemotePostRoute.dino_hatch, "/dinosaur/hatch" },
            { RemotePostRoute.query_Egg, "/dinosaur/queryEgg" },
            { RemotePostRoute.dino_place, "/dinosaur/place" },
            { RemotePostRoute.dino_place_egg, "/dinosaur/placeEgg" },
            { RemotePostRoute.gain_single_pedia_reward, "/dinosaur/gainSinglePediaReward" },
            { RemotePostRoute.gain_genus_peida_reward, "/dinosaur/gainGenusPediaReward" },
            { RemotePostRoute.dino_query_pedias, "/dinosaur/queryPedias" },
            { RemotePostRoute.dino_sell, "/dinosaur/sell" },
            { RemotePostRoute.egg_sell, "/dinosaur/sellEgg" },
            { RemotePostRoute.dino_boring, "/dinosaur/boring" },
            { RemotePostRoute.query_Egg_Result, "/dinosaur/queryEggResult" },
            { RemotePostRoute.refresh_Egg_Result, "/dinosaur/refreshEggResult" },
            { RemotePostRoute.get_building_egg, "/dinosaur/getEggOfBuilding" },
            { RemotePostRoute.dino_place_hugehabitat, "/dinosaur/retire" },
            { RemotePostRoute.dino_guard, "/dinosaur/guard" },
            { RemotePostRoute.cancel_guard, "/dinosaur/cancelGuard" },
            { RemotePostRoute.complete_dream, "/dinosaur/completeDream" },
            { RemotePostRoute.begin_Activity, "/dinosaur/beginActivity" },
            { RemotePostRoute.complete_Activity, "/dinosaur/completeActivity" },
            { RemotePostRoute.query_order_list, "/order/query" },
            { RemotePostRoute.finish_order_item, "/order/exchange" },
            { RemotePostRoute.gain_order_reward, "/order/gainExtraReward" },
            { RemotePostRoute.order_select_dino, "/order/selectDinosaur" },
            { RemotePostRoute.explore_start, "/map/entry" },
            { RemotePostRoute.explore_complete, "/map/complete" },
            { RemotePostRoute.explore_revive, "/map/revive" },
            { RemotePostRoute.explore_die, "/map/die" },
            { RemotePostRoute.explore_quit, "/map/quit" },
            { RemotePostRoute.explore_query, "/map/query" },
            { RemotePostRoute.quest_complete, "/quest/complete" },
            { RemotePostRoute.query_convoy_list, "/convoy/query" },
            { RemotePostRoute.skip_convoy, "/convoy/skip" },
            { RemotePostRoute.finish_convoy_order, "/convoy/gain" },
            { RemotePostRoute.start_convoy, "/convoy/convoy" },
            { RemotePostRoute.market_buy, "/market/buy" },
            { RemotePostRoute.market_query, "/market/query" },
            { RemotePostRoute.equip_stone, "/talent/equipStone" },
            { RemotePostRoute.unload_stone, "/talent/unloadStone" },
            { RemotePostRoute.identify_stone, "/talent/identifyStone" },
            { RemotePostRoute.upgrade_stone, "/talent/upgradeStone" },

            { RemotePostRoute.rtm_get_token, "/rtm/getToken" },

            { RemotePostRoute.create_tribe, "/tribe/create" },
            { RemotePostRoute.join_tribe, "/tribe/join" },
            { RemotePostRoute.operate_tribe, "/tribe/operateJoin" },
            { RemotePostRoute.query_tribe, "/tribe/query" },
            { RemotePostRoute.queryJoin_tribe, "/tribe/queryJoin" },
            { RemotePostRoute.quit_tribe, "/tribe/quit" },
            { RemotePostRoute.search_tribe, "/tribe/search" },
            { RemotePostRoute.change_tribeInfo, "/tribe/edit" },
            { RemotePostRoute.change_tribeName, "/tribe/changeName" },
            { RemotePostRoute.recommend_tribe, "/tribe/queryRecommendList" },
            { RemotePostRoute.kick_member, "/tribe/kick" },
            { RemotePostRoute.check_tribename, "/tribe/isRepeatName" },
            { RemotePostRoute.query_tribeRequests, "/tribe/queryAskFor" },
            { RemotePostRoute.query_tribeRequestDetial, "/tribe/queryAskForDetail" },
            { RemotePostRoute.query_tribeMyRequest, "/tribe/queryMyAskFor" },
            { RemotePostRoute.support_tribeRequest, "/tribe/supportAskFor" },
            { RemotePostRoute.gain_tribeRequest, "/tribe/gainAskFor" },
            { RemotePostRoute.send_tribeRequest, "/tribe/askFor" },

            { RemotePostRoute.tribe_teamExploreTheme, "/tribe/explore" },
            { RemotePostRoute.tribe_createTeam, "/team/create" },
            { RemotePostRoute.tribe_demise,"/tribe/demise" },
            { RemotePostRoute.tribe_editTeam, "/team/edit" },
            { RemotePostRoute.tribe_teamInvite, "/team/invite" },
            { RemotePostRoute.tribe_joinTeam, "/team/join" },
            { RemotePostRoute.tribe_teamKick, "/team/kick" },
            { RemotePostRoute.tribe_teamList, "/team/list" },
            { RemotePostRoute.tribe_teamInvites, "/team/listInvite" },
            { RemotePostRoute.tribe_teamOperate, "/team/operateInvite" },
            { RemotePostRoute.tribe_teamQuit, "/team/quit" },
            { RemotePostRoute.tribe_teamSelectDino, "/team/selectDinosaur" },
            { RemotePostRoute.tribe_teamDismiss, "/team/dismiss" },
            { RemotePostRoute.tribe_myTeams, "/team/getMyTeams" },

            { RemotePostRoute.store_product_list, "/store/query" },
            { RemotePostRoute.store_buy, "/store/buy" },

            { RemotePostRoute.dailyreward_claim_today, "/player/draw" },
            { RemotePostRoute.dailyreward_claim_accumulate, "/player/gainLoginDaysRewards" },

            { RemotePostRoute.gain_achievement, "/achievement/gain" },
            { RemotePostRoute.buy_dock_energy, "/item/buyEnergy" },
        };
        // Left empty, so GetRoute(RemoteGetRoute) always falls back to the bare server base.
        m_getRouteDict = new Dictionary<RemoteGetRoute, string>() {

        };
        m_queuedRequestList = new List<NetworkingRequest>();
        m_commonRequestList = new List<NetworkingRequest>();
    }

    void Awake() {
        m_instance = this;
    }

    /// <summary>
    /// The queued lane is polled first; an exception there skips the common lane until the next
    /// frame.
    /// </summary>
    void Update() {
        try {
            _UpdateQueuedRequest();
            _UpdateCommonRequest();
        }
        catch (Exception e) {
            // Splitting on double quotes turns each JSON key in the message into its own piece, so
            // the piece after "errcode" holds the number together with its surrounding
            // punctuation.
            string[] strs = e.Message.Split('"');
            // Stays 0 when the message has no "errcode" piece, as with the common lane's "network
            // error", and that 0 is what the switch then tests.
            int errcode = 0;
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i] == "errcode")
                {
                	// Removes the spaces, then keeps the characters between the first one and the
                	// last two, and parses them as the code.
                	strs[i + 1] = strs[i + 1].Replace(" ", string.Empty);
                    errcode = int.Parse(strs[i + 1].Substring(1, strs[i + 1].Length - 3));
                }
            }
            switch ((GameErrorCode)errcode)
            {                
                // These team codes are swallowed, so no dialog appears and no reload happens.
                case GameErrorCode.TeamCreate_CreatedTeam:
                case GameErrorCode.TeamOprate_NotMember:
                case GameErrorCode.TeamJoin_InTeam:
                case GameErrorCode.TeamJoin_PrivateTeam:
                case GameErrorCode.TeamJoin_OpenTeam:
                case GameErrorCode.TeamOprate_NotLeader:
                case GameErrorCode.TeamKick_KickSelf:
                case GameErrorCode.TeamInvite_InviteSelf:
                    break;
                // Each of these cases shows a message box with a shared title key and its own body
                // key, and stays in the current scene.
                case GameErrorCode.TeamFind_NotFound:
                case GameErrorCode.TeamInviteOprate_NotFoundInvite: 
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0150"),false);
                    break;
                case GameErrorCode.TeamJoin_MemberFull:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0147"),false);
                    break;
                case GameErrorCode.TeamJoin_TeamStart:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0151"), false);
                    break;
                case GameErrorCode.TeamShow_NotBegan:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0152"), false);
                    break;
                case GameErrorCode.TeamJoin_TeamDismiss:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0153"), false);
                    break;
                case GameErrorCode.TribeKick_MemberInTeam:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0154"), false);
                    break;
                case GameErrorCode.Survival_Tag_Change:
                    // Goes back to the homeland before the notice opens, so the message box
                    // appears over the home scene.
                    ExploreMgr.Instance.BackToHomeland();
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0155"), false);
                    break;
                case GameErrorCode.PlayerRename_Repetition:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0156"), false);
                    break;
                // Any code not listed is logged with its stack trace and leads to a full reset
                // through OnErrorReload.
                default:
                    Utility.LogErrorFormat("{0}\nStackTrace:\n{1}\n\n", e.Message, e.StackTrace);
                    OnErrorReload();
                    break;
            }
        }
    }

    /// <summary>
    /// Looks only at the head; while it is still running nothing happens, so later entries keep
    /// waiting.
    /// </summary>
    void _UpdateQueuedRequest() {
        if (m_queuedRequestList.Count > 0) {
            var req = m_queuedRequestList[0];

            string data = string.Empty;
            if (req.www.isDone) {
                // A failed head stays at index 0, so the order is kept; its callback does not run,
                // and a blocked UI stays blocked while it is retried.
                if (req.www.isNetworkError || req.www.isHttpError) {
                    // m_lastResendTime is shared by every resend, so a retry happens at most once
                    // per real-time second.
                    if (Time.realtimeSinceStartup - m_lastResendTime < 1) { return; }
                    m_lastResendTime = Time.realtimeSinceStartup;
                    // Requests from GetData have null param and carry their query in the URL, so
                    // they are rebuilt with an empty body.
                    var rs = req.param == null ? UnityWebRequest.Post(req.url, string.Empty) : UnityWebRequest.Post(req.url, req.param);
                    req.www = rs;
                    req.www.timeout = 30;
                    req.www.Send();
                    Utility.LogError("networking error resend : " + req.url);
                    //resend
                }
                else {
                    Utility.Log(req.www.downloadHandler.text);
                    // On success the callback gets only the "data" part of the envelope, not the
                    // whole reply.
                    bool suc = _ParseDefault(req.www.downloadHandler.text, out data);
                    if (suc) {
                        if (req.cb != null) { req.cb(data); }
                    }
                    else {
                        // Unblocks and moves the queue on before throwing, so one rejected request
                        // does not stall the others; the raw body goes into the message so Update
                        // can read its errcode.
                        if (req.block) { UnBlockUI(); }
                        NextRequest();
                        throw new UnityException("server reject\n" + req.www.downloadHandler.text);
                    }

                    // Runs after the callback, so the callback still sees the UI blocked. Any
                    // request it queues waits behind the current head, and NextRequest then sends
                    // it.
                    if (req.block) { UnBlockUI(); }
                    NextRequest();
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt(i) does not shift entries that have not been visited yet.
    /// </summary>
    void _UpdateCommonRequest() {
        for (int i = m_commonRequestList.Count - 1; i >= 0; i--) {
            var req = m_commonRequestList[i];
            string data = string.Empty;
            if (req.www.isDone) {
                // HTTP error statuses are not checked here; their bodies go through _ParseDefault,
                // and a nonzero errcode just skips the callback without an exception.
                if (req.www.isNetworkError) {
                    // Throws before the entry is removed, so it stays in the list until
                    // OnErrorReload clears it.
                    throw new UnityException("network error");
                }
                else {
                    Utility.Log(req.www.downloadHandler.text);
                    bool suc = _ParseDefault(req.www.downloadHandler.text, out data);
                    if (suc) {
                        if (req.cb != null) { req.cb(data); }
                    }

                    if (req.block) { UnBlockUI(); }
                    m_commonRequestList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Drops every pending request without running its callback, and force-clears the block count
    /// so that input comes back before the return to the title.
    /// </summary>
    void OnErrorReload() {
        m_queuedRequestList.Clear();
        m_commonRequestList.Clear();
        UnBlockUI(true);

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnReturnToTitle);
    }

    /// <summary>
    /// Removes the head only if it has finished, then sends the new head, which is the only place a
    /// waiting queued request gets sent.
    /// </summary>
    void NextRequest() {
        if (m_queuedRequestList.Count > 0) {
            if (m_queuedRequestList[0].www.isDone) {
                m_queuedRequestList.RemoveAt(0);
            }
            if (m_queuedRequestList.Count > 0) {
                m_queuedRequestList[0].www.Send();
            }
        }
    }

    /// <summary>
    /// Expects an envelope such as {"errcode":0,"data":{...}}: on success data holds the "data"
    /// token as JSON text. Input that is not a JSON object returns false, and a missing errcode or
    /// data key throws.
    /// </summary>
    bool _ParseDefault(string result, out string data) {
        var root = JsonConvert.DeserializeObject(result) as JObject;
        if (root == null) { data = string.Empty; return false; }
        if ((int)root["errcode"] != 0) { data = string.Empty; return false; }
        data = root["data"].ToString();
        return true;
    }

    /// <summary>
    /// Nested calls only increase the count; the block message goes out only on the first one.
    /// </summary>
    void BlockUI() {
        if (m_blockSignal == 0) {
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnNetworkingBlockInput, true);
        }

        m_blockSignal++;
    }

    /// <summary>
    /// Decrements first; reaching zero or passing force broadcasts the unblock and resets the count
    /// to zero. With two blocking requests the count goes 0→1 (blocking), →2, →1, →0 (unblock).
    /// </summary>
    void UnBlockUI(bool force = false) {
        m_blockSignal--;

        if (force || m_blockSignal <= 0) {
            m_blockSignal = 0;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnNetworkingBlockInput, false);
        }
    }

    /// <summary>
    /// Sends right away only when the queue was empty; otherwise NextRequest sends the request once
    /// everything ahead of it has finished.
    /// </summary>
    void _AddToQueue(NetworkingRequest r) {
        if (m_queuedRequestList.Count < 1) {
            m_queuedRequestList.Add(r);
            r.www.Send();
        }
        else {
            m_queuedRequestList.Add(r);
        }
    }

    /// <summary>
    /// Time of the last queued resend, in Time.realtimeSinceStartup seconds.
    /// </summary>
    private float m_lastResendTime = 0;

    /// <summary>
    /// A null dict becomes a POST with an empty string body. The 30-second timeout and the stored
    /// url and param are reused when a failed request is rebuilt.
    /// </summary>
    void AddQueuedWebRequest(string urlWithQuery, Dictionary<string, string> dict, Action<string> cb, bool block) {
        UnityWebRequest www;
        if (dict == null) {
            www = UnityWebRequest.Post(urlWithQuery, string.Empty);
        }
        else {
            www = UnityWebRequest.Post(urlWithQuery, dict);
        }

        var r = new NetworkingRequest();
        r.www = www;
        r.cb = cb;
        r.block = block;
        r.www.timeout = 30;
        r.url = urlWithQuery;
        r.param = dict;
        // Blocks before queuing so that the input lock is in place even while the request is still
        // waiting behind others.
        if (block) {
            BlockUI();
        }
        _AddToQueue(r);
    }

    /// <summary>
    /// Builds the request the same way as AddQueuedWebRequest but sends it at once, without waiting
    /// for other requests.
    /// </summary>
    void AddCommonWebRequest(string urlWithQuery, Dictionary<string, string> dict, Action<string> cb, bool block) {
        UnityWebRequest www;
        if (dict == null) {
            www = UnityWebRequest.Post(urlWithQuery, string.Empty);
        }
        else {
            www = UnityWebRequest.Post(urlWithQuery, dict);
        }

        var r = new NetworkingRequest();
        r.www = www;
        r.cb = cb;
        r.block = block;
        r.www.timeout = 30;
        r.url = urlWithQuery;
        r.param = dict;
        if (block) {
            BlockUI();
        }
        m_commonRequestList.Add(r);
        r.www.Send();
    }

    /// <summary>
    /// Adds timestamp and sign to the caller's own dictionary, so it must not be null and must not
    /// already hold those keys, or Add throws. The sign is computed before "sign" is added, so it
    /// covers timestamp but not itself.
    /// </summary>
    public void CommonPostRequest(RemotePostRoute r, Dictionary<string, string> dict, Action<string> cb = null, bool block = false) {
        dict.Add("timestamp", GetCurrentUnixTimestampSeconds().ToString());
        var sign = CalcSign(m_strToken, dict);
        dict.Add("sign", sign);
        string url = GetRoute(r);

        AddCommonWebRequest(url, dict, cb, block);
    }

    /// <summary>
    /// Puts the signed parameters in the query string and sends an empty body through the queued
    /// lane. With the GET table empty, the URL is the server base followed by "?" and the pairs.
    /// </summary>
    public void GetData(RemoteGetRoute r, Dictionary<string, string> dict, Action<string> cb = null, bool block = false) {
        dict.Add("timestamp", GetCurrentUnixTimestampSeconds().ToString());
        var sign = CalcSign(m_strToken, dict);
        dict.Add("sign", sign);
        string url = GetRoute(r) + "?" + ConvertDictionaryToKeyValueStr(dict, '&', '=');

        AddQueuedWebRequest(url, null, cb, block);
    }

    /// <summary>
    /// Same signing as CommonPostRequest, but through the ordered queued lane; the parameters are
    /// logged after queuing.
    /// </summary>
    public void SendData(RemotePostRoute r, Dictionary<string, string> dict, Action<string> cb = null, bool block = false) {
        dict.Add("timestamp", GetCurrentUnixTimestampSeconds().ToString());
        var sign = CalcSign(m_strToken, dict);
        dict.Add("sign", sign);
        string url = GetRoute(r);

        AddQueuedWebRequest(url, dict, cb, block);

        Utility.Log("send Data :: " + url);
        foreach (var kv in dict) {
            Utility.Log(kv.Key + " : " + kv.Value);
        }
    }

    /// <summary>
    /// Unknown routes fall back to the bare server base instead of throwing.
    /// </summary>
    private string GetRoute(RemoteGetRoute route) {
        if (m_getRouteDict.ContainsKey(route)) {
            return SERVER_BASE + m_getRouteDict[route];
        }

        return SERVER_BASE;
    }

    private string GetRoute(RemotePostRoute route) {
        if (m_postRouteDict.ContainsKey(route)) {
            return SERVER_BASE + m_postRouteDict[route];
        }

        return SERVER_BASE;
    }

    /// <summary>
    /// Returns null, not an empty dictionary, for empty input or input without a connector, so a
    /// single pair such as "a=1" gives null. For "a=1&amp;b=2&amp;a=3" the result is {a:1, b:2},
    /// since the first key wins. Pieces without the split character are skipped, and "k=v=w" keeps
    /// only "v".
    /// </summary>
    public static Dictionary<string, string> ConvertKeyValueStrToDictionary(string keyValueStr, char connector = '&', char spilt = '=') {
        Dictionary<string, string> dict = null;
        if (!string.IsNullOrEmpty(keyValueStr) && keyValueStr.IndexOf(connector.ToString()) > -1 && keyValueStr.IndexOf(connector.ToString()) > -1) {
            dict = new Dictionary<string, string>();
            var arr = keyValueStr.Split(connector);

            for (int i = 0; i < arr.Length; i++) {
                var kv = arr[i].Split(spilt);

                if (kv.Length > 1 && !dict.ContainsKey(kv[0])) {
                    dict.Add(kv[0], kv[1]);
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Puts a connector before every pair, then removes the first character: {a:1, b:2} becomes
    /// "&amp;a=1&amp;b=2" and then "a=1&amp;b=2". An empty dictionary gives "". Pairs follow the
    /// dictionary's enumeration order and are not escaped.
    /// </summary>
    public static string ConvertDictionaryToKeyValueStr(Dictionary<string, string> dict, char connector = '&', char spilt = '=') {
        StringBuilder b = new StringBuilder();
        foreach (var kv in dict) {
            b.Append(connector);
            b.Append(kv.Key);
            b.Append(spilt);
            b.Append(kv.Value);
        }

        if (b.Length > 0) {
            b.Remove(0, 1);
        }

        return b.ToString();
    }

    /// <summary>
    /// Adds the token as a "token" pair, sorts all pairs by key with string.Compare, and joins them
    /// as key=value with no separator between pairs. The result is the first 16 hex characters of
    /// the MD5 of that text. For {timestamp:100} and token T, the signed text is
    /// "timestamp=100token=T".
    /// </summary>
    public static string CalcSign(string token, Dictionary<string, string> dict) {
        List<KeyValuePair<string, string>> pairList = new List<KeyValuePair<string, string>>();

        foreach (var item in dict) {
            pairList.Add(item);
        }

        pairList.Add(new KeyValuePair<string, string>("token", token));

        pairList.Sort((A, B) =>
        {
            return string.Compare(A.Key, B.Key);
        });

        StringBuilder b = new StringBuilder();
        for (int i = 0; i < pairList.Count; i++) {
            b.Append(pairList[i].Key);
            b.Append("=");
            b.Append(pairList[i].Value);
        }

        string signData = b.ToString();

        // Sixteen characters are the first 8 digest bytes, since each byte prints as two hex
        // digits.
        return get_md5_lower(signData).Substring(0, 16);
    }

    public static string get_md5_lower(string input) {
        MD5 md5Hash = MD5.Create();
        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++) {
            // "X2" gives two uppercase digits per byte, 32 in all for the 16-byte digest, which
            // are lowered on return.
            sBuilder.Append(data[i].ToString("X2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString().ToLower();
    }

    /// <summary>
    /// Casting to long truncates toward zero, dropping the fractional millisecond.
    /// </summary>
    public static long GetCurrentUnixTimestampMillis() {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

    public static DateTime DateTimeFromUnixTimestampMillis(long millis) {
        return UnixEpoch.AddMilliseconds(millis);
    }

    /// <summary>
    /// The cast truncates, so every moment within the same second gives the same timestamp.
    /// </summary>
    public static long GetCurrentUnixTimestampSeconds() {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }

    public static DateTime DateTimeFromUnixTimestampSeconds(long seconds) {
        return UnixEpoch.AddSeconds(seconds);
    }

    /// <summary>
    /// Unsigned and without a timestamp, since no token exists yet. The Local platform sends the
    /// device ID as pid, and only other platforms add sandbox. It blocks the UI and is queued, so
    /// later queued calls wait for the login.
    /// </summary>
    public void SendConnectRequest(string plat_id, string token, PlatformType plat_type, int sandbox) {
        var param = new Dictionary<string, string>();
        param.Add("mid", string.Empty);
        param.Add("pid", plat_type == PlatformType.Local ? SingletonMonoBehaviour<Core>.Instance.DeviceID : plat_id);
        param.Add("platformType", ((int)plat_type).ToString());
        param.Add("token", token);
        if (plat_type != PlatformType.Local) {
            param.Add("sandbox", sandbox.ToString());
        }
        param.Add("mobile", SystemInfo.deviceModel);
        param.Add("os", SystemInfo.operatingSystem);

        string url = GetRoute(RemotePostRoute.account_entry);

        AddQueuedWebRequest(url, param, SendConnectRequest_CallBack, true);
    }

    /// <summary>
    /// Receives the already unwrapped "data" object, so uid and token are read from it; fields
    /// missing from it keep the defaults given in the anonymous type.
    /// </summary>
    void SendConnectRequest_CallBack(string strResp)
    {
        var jsonResp = JsonConvert.DeserializeAnonymousType(strResp, new { uid = 0, errcode = 0, isNew = false, token = string.Empty });
        if (jsonResp != null) {
            if (jsonResp.isNew) {
                Utility.Log("new player enter");
            }
            else {
                Utility.Log("login");
            }
            // From here on every signed request uses this token in CalcSign.
            m_strToken = jsonResp.token;

            // PlayerMgr is told first and the broadcast follows, so listeners can rely on the
            // player state already knowing the uid.
            Farmland.Data.PlayerMgr.Instance.OnConnectServerSuc(jsonResp.uid);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnConnectServerSuc, jsonResp.uid);
        }
    }

    WebSocketInterface m_webSocket;
    /// <summary>
    /// Creates the socket wrapper once and reuses it, so a later call connects the same instance to
    /// the new url.
    /// </summary>
    public void StartWebSocketService(string url) {
        if (m_webSocket == null) {
            m_webSocket = new WebSocketInterface();
        }
        m_webSocket.Connect(url);
    }
}
