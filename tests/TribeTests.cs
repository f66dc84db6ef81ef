// Tribe jobs: the tribe window, recommended tribes, search, join (an open tribe, a closed one its captain accepts),
// create, my tribe, edit and rename, kick/hand over, leave, chat over RTM and its history, asking for items, helping,
// claiming help, team exploration (create on the team map, invite, the invites, accept/reject, join, choose a
// dinosaur, kick, leave, dismiss). The windows' content ships as prefab manifests (src/Resources/UI/Tribe*.json); the
// tests act as the player. The other members are players driven by plain HTTP requests to the server stand-in (as
// their clients would send them) and RTM hub calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Farmland.Data;
using Newtonsoft.Json.Linq;
using Rtm.Rpc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TribeTests
{
    /// <summary>
    /// One client shared by all tests for the other players' requests; Post blocks on its results.
    /// </summary>
    static readonly HttpClient s_http = new HttpClient();

    /// <summary>A player who has built the Clan Hall (building 16, type 1012), on the island with the HUD open.</summary>
    static Game Start(int dockLevel = 1, int askForCD = 60)
    {
        var game = new Game(s => s.EditProfile = pr =>
        {
            pr["config"]["tribeAskForResourceCD"] = askForCD;
            pr["server"]["order"]["units"][2]["gatherMap"] = new JArray(3, 1); // the Berries order is gathered on the team map
            // The Clan Hall (the Tribe type) is set to level 1, and building 1015, the dock, to
            // dockLevel. Team-mode tests pass 3, since joining a team needs dock level 3.
            foreach (var b in pr["islandInfo"]["buildings"]) if ((int)b["tid"] == (int)BuildingType.Tribe) b["level"] = 1; else if ((int)b["tid"] == 1015) b["level"] = dockLevel;
        });
        // Waits for the island, its play camera, the built Clan Hall and the RTM sign-in, because
        // the tests tap the hall and read chat pushes.
        game.Until(() => Game.IsOpen<MainUI>() && Core.Instance.CurrentIsland != null && Core.Instance.CurrentIsland.m_playModeCamera != null
            && Farmland.BuildingMgr.Instance.GetBuilding((int)BuildingType.Tribe, 1) != null && RtmOnline(), what: "island and RTM sign-in");
        return game;
    }

    /// <summary>
    /// Checks the uid first, because long.Parse throws on null before login.
    /// </summary>
    static bool RtmOnline() { return PlayerMgr.Instance.Uid != null && Rtm.Rpc.RtmHub.IsOnline(long.Parse(PlayerMgr.Instance.Uid)); }

    /// <summary>Another player's client: account entry, then routes with its uid. Answers the whole reply.</summary>
    static int OtherPlayer(Game game, string pid)
    {
        // Enters with uid 0, as a client does before it has an account. The reply's data.uid is
        // the new player's id.
        return (int)Post(game, "/account/entry", 0, "pid", pid)["data"]["uid"];
    }

    /// <summary>
    /// Posts a form made of uid plus name-value pairs, and blocks for the parsed reply.
    /// </summary>
    static JObject Post(Game game, string path, int uid, params string[] kv)
    {
        var form = new Dictionary<string, string> { { "uid", uid.ToString() } };
        // Pairs are read two at a time, and a trailing unpaired key is dropped:
        // ("name","x","desc") sends only name=x. A later duplicate key overwrites the earlier
        // value, uid included.
        for (int i = 0; i + 1 < kv.Length; i += 2) form[kv[i]] = kv[i + 1];
        var resp = s_http.PostAsync(game.Server.BaseUrl + path, new FormUrlEncodedContent(form)).Result;
        // Comma-newline sequences in the reply text are collapsed to plain commas before parsing.
        return JObject.Parse(resp.Content.ReadAsStringAsync().Result.Replace(",\n", ","));
    }

    /// <summary>
    /// access 0 is an open tribe and 1 a closed one, shown as "Private". level is the required
    /// level, where 0 means none.
    /// </summary>
    static int CreateTribe(Game game, int uid, string name, int access = 0, int level = 0)
    {
        var r = Post(game, "/tribe/create", uid, "name", name, "desc", "d", "badge", "1", "accessType", access.ToString(), "requireLevel", level.ToString());
        // The new tribe's id, taken from the create reply.
        return (int)r["data"]["tribe"]["id"];
    }

    static TribeUI OpenTribeWindow(Game game, bool byClanTap = false)
    {
        // Opens through either the Clan Hall tap or the HUD's tribe button; both must end in the
        // same active window.
        if (byClanTap) Farmland.BuildingMgr.Instance.GetBuilding((int)BuildingType.Tribe, 1).On_SimpleTap();
        else Game.Find<MainUI>().OnBtnTribe();
        game.Until(() => TribeUI.Instance != null && TribeUI.Instance.isActiveAndEnabled, what: "TribeUI");
        return TribeUI.Instance;
    }

    static string Title(TribeUI ui) { return ui.transform.Find("Title/title").GetComponent<Text>().text; }

    /// <summary>The tribe cards on show: the recommended list, or the search results once the search tab is open.</summary>
    static List<TribeItem> ShownTribes()
    {
        // The first active search window, if any. Without one, every TribeItem in the scene
        // counts.
        var search = UnityEngine.Object.FindObjectsOfType<TribeSearchUI>().FirstOrDefault(s => s.isActiveAndEnabled);
        var items = search != null ? search.GetComponentsInChildren<TribeItem>() : UnityEngine.Object.FindObjectsOfType<TribeItem>();
        // Cards with an empty name are left out as not yet filled.
        return items.Where(t => t.isActiveAndEnabled && t.m_teamName.text.Length > 0).ToList();
    }

    static TribeInfoUI Detail(TribeUI ui) { return ui.transform.Find("TeamInfoDetail").GetComponent<TribeInfoUI>(); }

    static string DetailText(TribeUI ui, string path) { return ui.transform.Find("TeamInfoDetail/bg/teambaseinfo/" + path).GetComponent<Text>().text; }

    static int Me { get { return PlayerMgr.Instance.playerInfo.m_id; } }

    [Fact]
    public void TribeWindowWithoutTribeShowsTheTribesTabAndTheRecommendedTribes()
    {
        using (var game = Start())
        {
            int other = OtherPlayer(game, "other");
            CreateTribe(game, other, "Raptors");

            var ui = OpenTribeWindow(game, byClanTap: true);
            // With no tribe, the window is titled "Tribes" and shows the alone tabs.
            Assert.Equal("Tribes", Title(ui));
            Assert.True(ui.transform.Find("aloneTabRoot").gameObject.activeSelf);
            Assert.False(ui.transform.Find("memberTabRoot").gameObject.activeSelf);
            Assert.Equal(TribeTab.Tribe, ui.CurTab);

            // The recommended list comes from one server request, and its single card is the other
            // player's tribe.
            game.Until(() => ShownTribes().Count == 1, what: "recommended tribe");
            Assert.Equal(1, game.Requests("/tribe/queryRecommendList"));
            Assert.Equal("Raptors", ShownTribes()[0].m_teamName.text);
            // One member, the captain, out of 20 places.
            Assert.Equal("1/20", ShownTribes()[0].m_memberNum.text);
        }
    }

    [Fact]
    public void SearchByNameListsTribesAndByIdShowsTheTribe()
    {
        using (var game = Start())
        {
            int other = OtherPlayer(game, "other");
            CreateTribe(game, other, "Raptors");
            int id = CreateTribe(game, OtherPlayer(game, "third"), "Stegos");
            var ui = OpenTribeWindow(game);
            ui.OnBtnSearchClick();
            // Single fails the test if no search window, or more than one, is active.
            var search = UnityEngine.Object.FindObjectsOfType<TribeSearchUI>().Single(s => s.isActiveAndEnabled);

            search.m_searchName.text = "rap";
            search.OnBtnSearch();
            game.Until(() => ShownTribes().Any(t => t.m_teamName.text == "Raptors"), what: "search by name");
            // The text goes out as the name exactly as typed, lowercase included.
            Assert.Equal("rap", game.Server.Received.Last(r => r.Path == "/tribe/search").Form["name"]);
            Assert.DoesNotContain(ShownTribes(), t => t.m_teamName.text == "Stegos");

            // A leading "#" switches the search to an id lookup through /tribe/query.
            search.m_searchName.text = "#" + id;
            search.OnBtnSearch();
            game.Until(() => ShownTribes().Any(t => t.m_teamName.text == "Stegos"), what: "search by id");
            Assert.Equal(id.ToString(), game.Server.Received.Last(r => r.Path == "/tribe/query").Form["tribeID"]);
            Assert.DoesNotContain(ShownTribes(), t => t.m_teamName.text == "Raptors");
        }
    }

    [Fact]
    public void ViewAnOpenTribeAndJoinIt()
    {
        using (var game = Start())
        {
            int other = OtherPlayer(game, "other");
            int id = CreateTribe(game, other, "Raptors");
            var ui = OpenTribeWindow(game);
            game.Until(() => ShownTribes().Count == 1, what: "recommended tribe");

            // The card's join button opens the tribe's detail first, not a join.
            ShownTribes()[0].OnBtnJoinClick();
            game.Until(() => DetailText(ui, "name") == "Raptors", what: "tribe detail");
            Assert.Equal("1/20", DetailText(ui, "membernum/textnum"));
            Assert.Equal("Open", DetailText(ui, "numTeamType"));

            // The detail's join on an open tribe joins at once. The window then switches to the
            // member view on the Chat tab.
            Detail(ui).OnBtnJoinClick();
            game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId == id, what: "joined");
            Assert.Equal(id.ToString(), game.Server.Received.Last(r => r.Path == "/tribe/join").Form["tribeID"]);
            Assert.Equal("Raptors", Title(ui));
            Assert.True(ui.transform.Find("memberTabRoot").gameObject.activeSelf);
            Assert.Equal(TribeTab.Chat, ui.CurTab);
        }
    }

    [Fact]
    public void AClosedTribeKeepsTheRequestUntilTheCaptainAcceptsIt()
    {
        using (var game = Start())
        {
            // The player asks to join a closed tribe; its captain (the other player) accepts: the push lands.
            int other = OtherPlayer(game, "other");
            int id = CreateTribe(game, other, "Raptors", access: 1);
            var ui = OpenTribeWindow(game);
            game.Until(() => ShownTribes().Count == 1, what: "recommended tribe");
            ShownTribes()[0].OnBtnJoinClick();
            game.Until(() => DetailText(ui, "numTeamType") == "Private", what: "tribe detail");
            Detail(ui).OnBtnJoinClick();
            // Waits for the join request itself, then 10 more frames to show that no membership
            // follows from it.
            game.Until(() => game.Requests("/tribe/join") == 1, what: "join request");
            game.Frames(10);
            // 0 means no tribe.
            Assert.Equal(0, PlayerMgr.Instance.playerInfo.m_tribeId);

            var asked = Post(game, "/tribe/queryJoin", other, "tribeID", id.ToString());
            // The captain's pending list names the player as the request's uid.
            Assert.Equal(Me.ToString(), (string)asked["data"]["requests"][0]["uid"]);
            // option 1 accepts. The client learns of it only through the push awaited next.
            Post(game, "/tribe/operateJoin", other, "joinUID", Me.ToString(), "option", "1");
            game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId == id, what: "Join_Tribe push");
        }
    }

    [Fact]
    public void CreateATribeChecksTheNameAndSendsTheChoices()
    {
        using (var game = Start())
        {
            var ui = OpenTribeWindow(game);
            ui.OnBtnCreateClick();
            var create = UnityEngine.Object.FindObjectsOfType<TribeCreateUI>().Single(c => c.isActiveAndEnabled);
            // Creating costs 500 coins, checked against the balance afterwards.
            Assert.Equal("500", create.m_textCost.text);
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin);

            create.m_tribeNameEdit.text = "Raptors";
            // Ending the name edit sends /tribe/isRepeatName, whose name is checked at the end.
            create.OnTribeNameEnd();
            create.m_tribeDes.text = "We hunt";
            // One level-up takes the required level from 0 to 1.
            create.OnBtnRequiredLevelUp();
            // Sets the access to closed; the create request below carries accessType 1.
            create.OnBtnClose();
            create.OnBtnBrowse(); // the badge list opens; the player taps the third badge and confirms
            create.m_badgeUI.GetComponentsInChildren<TribeBadgeIcon>().Single(b => b.Id == 3).GetComponent<Button>().onClick.Invoke();
            create.OnBtnBrowse();
            // The second OnBtnBrowse confirms the badge and hides the list.
            Assert.False(create.m_badgeUI.gameObject.activeSelf);
            create.OnBtnCreate();
            game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId != 0, what: "created");
            Assert.Equal(coins - 500, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin));

            var sent = game.Server.Received.Last(r => r.Path == "/tribe/create").Form;
            Assert.Equal("Raptors", sent["name"]);
            Assert.Equal("We hunt", sent["desc"]);
            Assert.Equal("1", sent["accessType"]);
            // Required level 1 and badge 3, as chosen above.
            Assert.Equal(("1", "3"), (sent["requireLevel"], sent["badge"]));
            Assert.Equal("Raptors", game.Server.Received.Last(r => r.Path == "/tribe/isRepeatName").Form["name"]);
            Assert.Equal("Raptors", Title(ui));
            Assert.Equal(TribeTab.Chat, ui.CurTab);
        }
    }

    [Fact]
    public void AnEmptyOrTakenTribeNameIsRefusedBeforeAnyCreateRequest()
    {
        using (var game = Start())
        {
            CreateTribe(game, OtherPlayer(game, "other"), "Raptors");
            var ui = OpenTribeWindow(game);
            ui.OnBtnCreateClick();
            var create = UnityEngine.Object.FindObjectsOfType<TribeCreateUI>().Single(c => c.isActiveAndEnabled);
            // With the name empty, the client refuses before sending any request.
            create.OnBtnCreate();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "message box");
            Assert.Equal("Please enter a tribe name.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Game.Find<MessageBoxUI>().OnBtnOK();
            // Two frames for the message box to close before the next one is awaited.
            game.Frames(2);

            create.m_tribeNameEdit.text = "Raptors";
            create.OnTribeNameEnd();
            // The red name colour is how the client marks a name that isRepeatName found taken.
            game.Until(() => create.m_tribeNameEdit.GetComponentInChildren<Text>().color == Color.red, what: "name marked taken");
            create.OnBtnCreate();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "message box");
            Assert.Equal("This tribe name is taken.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Assert.Equal(1, game.Requests("/tribe/create")); // the other player's own
            Assert.Equal(0, PlayerMgr.Instance.playerInfo.m_tribeId);
        }
    }

    [Fact]
    public void JoiningIsRefusedForALowLevelOrAFullTribe()
    {
        using (var game = Start())
        {
            CreateTribe(game, OtherPlayer(game, "other"), "Elders", level: 5);
            int full = CreateTribe(game, OtherPlayer(game, "captain"), "Crowd");
            // The captain plus 19 joiners fill Crowd's 20 places, so the 21st join is refused by
            // the server.
            for (int i = 1; i < 20; i++) Post(game, "/tribe/join", OtherPlayer(game, "m" + i), "tribeID", full.ToString());
            Assert.NotEqual(0, (int)Post(game, "/tribe/join", OtherPlayer(game, "late"), "tribeID", full.ToString())["errcode"]);
            var ui = OpenTribeWindow(game);
            game.Until(() => ShownTribes().Count == 2, what: "recommended tribes");

            // Each pair names a tribe and the refusal the client shows for it: Elders needs level
            // 5 and Crowd is full.
            foreach (var (name, shown) in new[] { ("Elders", "Your level is too low for this tribe."), ("Crowd", "This tribe is full.") })
            {
                ShownTribes().Single(t => t.m_teamName.text == name).OnBtnJoinClick();
                game.Until(() => DetailText(ui, "name") == name, what: name + " detail");
                Detail(ui).OnBtnJoinClick();
                game.Until(() => Game.IsOpen<MessageBoxUI>() && Game.Find<MessageBoxUI>().m_txtContent.text == shown, what: shown);
                Game.Find<MessageBoxUI>().OnBtnOK();
                game.Frames(2);
            }
            // The 19 joins plus the refused late one make 20; the player's taps send none.
            Assert.Equal(20, game.Requests("/tribe/join")); // the other players' own
            Assert.Equal(0, PlayerMgr.Instance.playerInfo.m_tribeId);
        }
    }

    /// <summary>
    /// Creates a tribe through the window with only a name. It returns once the player is in the
    /// tribe and the Chat tab is shown.
    /// </summary>
    static TribeUI CreateTribeInWindow(Game game, string name)
    {
        var ui = OpenTribeWindow(game);
        ui.OnBtnCreateClick();
        var create = UnityEngine.Object.FindObjectsOfType<TribeCreateUI>().Single(c => c.isActiveAndEnabled);
        create.m_tribeNameEdit.text = name;
        create.OnBtnCreate();
        // Both conditions must hold, because the membership arrives before the window changes tab.
        game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId != 0 && ui.CurTab == TribeTab.Chat, what: "created");
        return ui;
    }

    /// <summary>
    /// The lines of one template ("chatOther" or "chatSelf") in the chat tab, each as "name:
    /// sentence" in display order.
    /// </summary>
    static List<string> ChatLines(TribeUI ui, string template)
    {
        var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
        return chat.GetComponentsInChildren<TribeChatItem>().Where(c => c.name == template + "(Clone)").Select(c => c.userName.text + ": " + c.sentence.text).ToList();
    }

    /// <summary>
    /// The JSON body a chat line carries: uid, name and sentence, all as strings.
    /// </summary>
    static string Line(int uid, string name, string sentence)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string> { { "uid", uid.ToString() }, { "name", name }, { "sentence", sentence } });
    }

    [Fact]
    public void TribeChatSendsALineAndReceivesAnotherMembersLine()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            // The other player joins by plain request, so the group push below goes to a tribe
            // that has them as a member.
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());

            RtmHub.PushGroupMessage(gid, other, 99, Line(other, "Player" + other, "Hi there"));
            // The group message arrives through RTM and shows under the other member's template.
            game.Until(() => ChatLines(ui, "chatOther").Contains("Player" + other + ": Hi there"), what: "the other member's line");

            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            chat.m_input.text = "Hello all";
            chat.OnInputEnd();
            // There is no wait here: the player's own line is shown as soon as the input ends.
            Assert.Contains(PlayerMgr.Instance.playerInfo.m_strName + ": Hello all", ChatLines(ui, "chatSelf"));
            // The input is cleared after sending.
            Assert.Equal("", chat.m_input.text);
        }
    }

    [Fact]
    public void MyTribeListsTheMembersOnlineFirstAndAMemberLeaves()
    {
        using (var game = Start())
        {
            int other = OtherPlayer(game, "other");
            int gid = CreateTribe(game, other, "Raptors");
            var ui = OpenTribeWindow(game);
            game.Until(() => ShownTribes().Count == 1, what: "recommended tribe");
            ShownTribes()[0].OnBtnJoinClick();
            game.Until(() => DetailText(ui, "name") == "Raptors", what: "tribe detail");
            Detail(ui).OnBtnJoinClick();
            game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId == gid, what: "joined");

            ui.OnBtnMyTribeClick();
            // Waits until a my-tribe view lists both members; it fills only after the query
            // answers.
            game.Until(() => UnityEngine.Object.FindObjectsOfType<TribeMyTribeUI>().Any(m => m.isActiveAndEnabled && m.tribeMembers.Count == 2), what: "members");
            var mine = UnityEngine.Object.FindObjectsOfType<TribeMyTribeUI>().First(m => m.isActiveAndEnabled && m.tribeMembers.Count == 2);
            var members = TribeMgr.Instance.MyTribe.members;
            // The player comes first, being online; the other player has no RTM client signed in.
            Assert.Equal(new[] { Me, other }, members.Select(m => m.uid).ToArray());
            Assert.Equal(new[] { true, false }, members.Select(m => m.isOnline).ToArray());

            // Leaving: the player is not the captain, so the server lets go.
            mine.OnBtnLeave();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "leave confirmation");
            Game.Find<MessageBoxUI>().OnBtnOK();
            // The quit goes out only after the confirmation box's OK.
            game.Until(() => PlayerMgr.Instance.playerInfo.m_tribeId == 0, what: "left");
            Assert.Equal(1, game.Requests("/tribe/quit"));
            // The window is back to the no-tribe title.
            Assert.Equal("Tribes", Title(ui));
        }
    }

    /// <summary>
    /// Opens the my-tribe view and returns the active one once it lists exactly members entries.
    /// </summary>
    static TribeMyTribeUI OpenMyTribe(TribeUI ui, Game game, int members)
    {
        ui.OnBtnMyTribeClick();
        game.Until(() => UnityEngine.Object.FindObjectsOfType<TribeMyTribeUI>().Any(m => m.isActiveAndEnabled && m.tribeMembers.Count == members), what: "members");
        return UnityEngine.Object.FindObjectsOfType<TribeMyTribeUI>().First(m => m.isActiveAndEnabled && m.tribeMembers.Count == members);
    }

    [Fact]
    public void TheCaptainEditsTheTribesInfoAndName()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            var mine = OpenMyTribe(ui, game, 1);
            mine.OnBtnEdit();
            game.Until(() => Game.IsOpen<TribeEditUI>(), what: "edit window");
            var edit = Game.Find<TribeEditUI>();
            Assert.Equal("Raptors", edit.m_tribeName.text);

            edit.m_tribeDes.text = "We hunt at night";
            // Switches the access to closed, sent as accessType 1.
            edit.OnBtnClose();
            edit.OnBtnRequiredLevelUp();
            edit.OnBtnRequiredLevelUp();
            // Two level-ups from 0 give 2.
            Assert.Equal("2", edit.m_requiredLevel.text);
            edit.OnBtnBrowse();
            edit.m_badgeUI.GetComponentsInChildren<TribeBadgeIcon>().Single(b => b.Id == 2).GetComponent<Button>().onClick.Invoke();
            edit.OnBtnBrowse();
            edit.transform.Find("bg/name").GetComponent<InputField>().text = "Ceratops"; // the player types the new name
            edit.OnTribeNameEnd();
            // The rename is its own request and updates the title before the save.
            edit.OnBtnChangeName();
            game.Until(() => Title(ui) == "Ceratops", what: "the new name in the title");
            edit.OnBtnSave();
            // Save sends /tribe/edit once and closes the window.
            game.Until(() => game.Requests("/tribe/edit") == 1 && !Game.IsOpen<TribeEditUI>(), what: "edit sent, the window closed");

            var sent = game.Server.Received.Last(r => r.Path == "/tribe/edit").Form;
            // The save sends the new description, closed access, level 2 and badge 2.
            Assert.Equal(("We hunt at night", "1", "2", "2"), (sent["desc"], sent["accessType"], sent["requireLevel"], sent["badge"]));
            Assert.Equal("Ceratops", game.Server.Received.Single(r => r.Path == "/tribe/changeName").Form["name"]);
            // The server's copy holds both the new name and the saved fields.
            var shown = Post(game, "/tribe/query", Me, "tribeID", PlayerMgr.Instance.playerInfo.m_tribeId.ToString())["data"]["tribe"];
            Assert.Equal(("Ceratops", "We hunt at night", 1, 2), ((string)shown["name"], (string)shown["desc"], (int)shown["accessType"], (int)shown["requireLevel"]));
        }
    }

    [Fact]
    public void TheCaptainCannotLeaveWithMembersKicksOneAndHandsOverTheLead()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, kicked = OtherPlayer(game, "kicked"), heir = OtherPlayer(game, "heir");
            Post(game, "/tribe/join", kicked, "tribeID", gid.ToString());
            Post(game, "/tribe/join", heir, "tribeID", gid.ToString());
            // The player, kicked and heir make three members.
            var mine = OpenMyTribe(ui, game, 3);

            mine.OnBtnLeave();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "leave refused");
            Assert.Equal("A leader must hand over the tribe before leaving.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Game.Find<MessageBoxUI>().OnBtnOK();
            game.Frames(2);
            // The refusal comes from the client, before any quit request.
            Assert.Equal(0, game.Requests("/tribe/quit"));

            // Selecting a member's entry sets the target for the kick button.
            mine.tribeMembers[kicked].OnMemberClick();
            mine.OnBtnKickClick();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "kick confirmation");
            Game.Find<MessageBoxUI>().OnBtnOK();
            // The list drops the kicked uid, leaving two.
            game.Until(() => mine.tribeMembers.Count == 2 && !mine.tribeMembers.ContainsKey(kicked), what: "the kicked member off the list");
            Assert.Equal(kicked.ToString(), game.Server.Received.Last(r => r.Path == "/tribe/kick").Form["memberUID"]);

            mine.tribeMembers[heir].OnMemberClick();
            mine.OnBtnLeaderClick();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "hand over confirmation");
            Game.Find<MessageBoxUI>().OnBtnOK();
            game.Until(() => game.Requests("/tribe/demise") == 1, what: "hand over");
            JToken tribe = null;
            // Queries as the heir each frame until the server names them captain, keeping the last
            // reply for the member check.
            game.Until(() => (int)(tribe = Post(game, "/tribe/query", heir, "tribeID", gid.ToString())["data"]["tribe"])["captainUID"] == heir, what: "the heir leads");
            Assert.Equal(heir.ToString(), game.Server.Received.Last(r => r.Path == "/tribe/demise").Form["memberUID"]);
            // Sorted ascending, so the expected order relies on the player's uid being lower than
            // the heir's. The kicked member is gone.
            Assert.Equal(new[] { Me, heir }, tribe["members"].Select(m => (int)m["uid"]).OrderBy(u => u).ToArray());
        }
    }

    [Fact]
    public void AnotherMembersOpenTeamShowsInTheChatAndThePlayerJoinsIt()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            // The chat asks for the team list when the window opens.
            game.Until(() => game.Requests("/team/list") == 1, what: "the chat's team list asked");
            game.Until(NoRequestPending, what: "the chat's lists answered"); // the chat's history is shown: the team arrives live
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            // An open team (access 0) on map group 3001 with dinosaur 1, made by the other player.
            Post(game, "/team/create", other, "accessType", "0", "dinosaurID", "1", "mapGroupID", "3001");
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            game.Until(() => chat.GetComponentsInChildren<TribeTeamExploreItem>().Any(c => c.name == "teamExplore(Clone)"), what: "the team in the chat");

            // Taps the team card's join button.
            chat.GetComponentsInChildren<TribeTeamExploreItem>().First(c => c.name == "teamExplore(Clone)").OnJoinClick();
            game.Until(() => game.Requests("/team/join") == 1, what: "join sent");
            var team = Post(game, "/team/list", other)["data"]["teams"].Single();
            Assert.Equal(team["id"].ToString(), game.Server.Received.Last(r => r.Path == "/team/join").Form["teamID"]);
            game.Until(() => Post(game, "/team/getMyTeams", Me)["data"]["teams"].Count() == 1, what: "in the team on the server");
            // The creator comes first, then the player.
            Assert.Equal(new[] { other, Me }, Post(game, "/team/getMyTeams", Me)["data"]["teams"][0]["members"].Select(m => (int)m["player"]["uid"]).ToArray());
            // The pushed team is the one the join's answer updates: the player is on it, and the game goes on (no return to the title).
            game.Until(() => TribeTeamExploreMgr.Instance.m_exploreTeam.TryGetValue((string)team["id"], out var mine) && mine.membersName.ContainsKey(Me), what: "in the team in the game");
            game.Frames(10);
            // Still one login in all: joining did not send the game back to the title.
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    /// <summary>No request of the game's networking service waits for its answer.</summary>
    static bool NoRequestPending()
    {
        // Both the queued and the common request lists of the networking service, read by
        // reflection, must be empty.
        return new[] { "m_queuedRequestList", "m_commonRequestList" }.All(f => ((System.Collections.IList)typeof(NetworkingService)
            .GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(NetworkingService.Instance)).Count == 0);
    }

    /// <summary>The player's tribe with another member; the other member (<paramref name="byOther"/>) or the player made an open team
    /// on the team-explore map group 3001 while the window was closed; the window reopens and lists it: its chat card.</summary>
    static TribeTeamExploreItem ListedTeam(Game game, bool byOther)
    {
        // Builds the setup: the player's tribe, the other member and one open team on map group
        // 3001.
        var ui = CreateTribeInWindow(game, "Raptors");
        int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
        Post(game, "/tribe/join", other, "tribeID", gid.ToString());
        // byOther picks who creates the team; the leader's card shows different buttons.
        Post(game, "/team/create", byOther ? other : Me, "accessType", "0", "dinosaurID", "1", "mapGroupID", "3001");
        // Closing and reopening the window makes the card come from the team list request, not
        // from a live push.
        ui.OnBtnCloseClick();
        game.Until(() => Game.IsOpen<MainUI>() && TribeUI.Instance == null, what: "window closed");
        ui = OpenTribeWindow(game);
        game.Until(() => game.Requests("/team/list") == 1, what: "team list asked");
        var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
        game.Until(() => chat.GetComponentsInChildren<TribeTeamExploreItem>().Any(c => c.name == "teamExplore(Clone)"), what: "the listed team in the chat");
        // Single: exactly one team card may show.
        return chat.GetComponentsInChildren<TribeTeamExploreItem>().Single(c => c.name == "teamExplore(Clone)");
    }

    [Fact]
    public void TheTeamListShowsAnOpenTeamThePlayerJoinsChoosesADinosaurAndLeaves()
    {
        using (var game = Start())
        {
            var card = ListedTeam(game, byOther: true);
            // The one team the client knows, by its id.
            string id = TribeTeamExploreMgr.Instance.m_exploreTeam.Keys.Single();
            card.OnJoinClick();
            game.Until(() => TribeTeamExploreMgr.Instance.m_exploreTeam[id].membersName.ContainsKey(PlayerMgr.Instance.playerInfo.m_id), what: "joined");
            game.Until(() => Game.IsOpen<DinoListUI>(), what: "dinosaur choice");
            // active marks dinosaurs that can go; the first of them is chosen.
            var item = Game.Find<DinoListUI>().m_dinoItemListUI.m_grid.GetComponentsInChildren<DinoItemTeamExplore>().First(d => d.active);
            item.OnPointerClick(null); // the player taps the first dinosaur that can go
            var dino = item.DinoData;
            Game.Find<DinoListUI>().OnBtnOK();
            // The OK sends the choice exactly once.
            game.Until(() => game.Requests("/team/selectDinosaur") == 1, what: "dinosaur chosen");
            // The request carries the team id and the dinosaur's own instance id.
            Assert.Equal((id, dino.m_rtData.m_id.ToString()), (game.Server.Received.Last(r => r.Path == "/team/selectDinosaur").Form["teamID"], game.Server.Received.Last(r => r.Path == "/team/selectDinosaur").Form["dinosaurID"]));
            // The chosen dinosaur is marked as exploring until the quit.
            Assert.Equal(AnimalStatus.Explore, dino.m_rtData.m_animalStatus);
            var mine = Post(game, "/team/getMyTeams", Me)["data"]["teams"].Single()["members"].Single(m => (int)m["player"]["uid"] == Me);
            // The server records the dinosaur's config id, not its instance id.
            Assert.Equal(dino.m_cfgData.id, (int)mine["dinosaurTID"]);

            // Leaving goes through a confirmation box.
            card.OnLeaveClick();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "leave confirmation");
            Game.Find<MessageBoxUI>().OnBtnOK();
            game.Until(() => game.Requests("/team/quit") == 1, what: "quit sent");
            Assert.Equal(id, game.Server.Received.Last(r => r.Path == "/team/quit").Form["teamID"]);
            // Leaving frees the dinosaur again.
            Assert.Equal(AnimalStatus.Free, dino.m_rtData.m_animalStatus);
            Assert.False(TribeTeamExploreMgr.Instance.m_exploreTeam[id].membersName.ContainsKey(Me));
            game.Until(() => !Post(game, "/team/getMyTeams", Me)["data"]["teams"].Any(), what: "out of the team on the server");
        }
    }

    [Fact]
    public void TheLeaderInvitesAMemberToHisOpenTeamFromTheCardsInviteMark()
    {
        using (var game = Start())
        {
            var card = ListedTeam(game, byOther: false);
            int other = OtherPlayer(game, "other");
            // The other member must be online on RTM, because the invite list shows only online
            // members.
            SignInRtm(other);
            // Both invite marks are shown on the leader's own card.
            Assert.Equal((true, true), (card.m_imgInvite[0].activeSelf, card.m_imgInvite[1].activeSelf));
            card.OnInviteClick();
            game.Until(() => Members().Any(m => m.isActiveAndEnabled && m.transform.Find("bg/BtnInvite").gameObject.activeSelf), what: "the member to invite");
            // Single: only the online member shows an invite button.
            Members().Single(m => m.isActiveAndEnabled && m.transform.Find("bg/BtnInvite").gameObject.activeSelf).OnBtnInviteClick();
            game.Until(() => game.Requests("/team/invite") == 1, what: "invite sent");
            // The other player sees one invite, sent by the player.
            var invite = Post(game, "/team/listInvite", other)["data"]["invites"].Single();
            Assert.Equal(Me, (int)invite["inviter"]["uid"]);
            game.Frames(10);
            // Still one login: inviting did not return the game to the title.
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    [Fact]
    public void TheLeaderDismissesTheTeamAndItsCardLeavesTheChat()
    {
        using (var game = Start())
        {
            var card = ListedTeam(game, byOther: false);
            string id = TribeTeamExploreMgr.Instance.m_exploreTeam.Keys.Single();
            // On the leader's own card, dissolve shows and join is hidden.
            Assert.Equal((true, false), (card.m_btnDissolve.activeSelf, card.m_btnJoin.activeSelf));
            card.OnBtnDismissClick();
            game.Until(() => game.Requests("/team/dismiss") == 1, what: "dismiss sent");
            Assert.Equal(id, game.Server.Received.Last(r => r.Path == "/team/dismiss").Form["teamID"]);
            // Unity's == treats a destroyed card as null, so this waits for the card to be
            // destroyed.
            game.Until(() => card == null, what: "card gone");
            // Polls the server until its team list is empty.
            game.Until(() => !Post(game, "/team/list", Me)["data"]["teams"].Any(), what: "team gone on the server");
        }
    }

    [Fact]
    public void AskTheTribeForAResourceAndTheCooldownRefusesTheNextAsk()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            // Asks for the first resource offered.
            var icon = AskInChat(game, chat);
            game.Until(() => TribeRequestMgr.Instance.myTribeRequests.Count == 1, what: "ask sent");

            var sent = game.Server.Received.Single(r => r.Path == "/tribe/askFor").Form;
            Assert.Equal((101, "1", "2101"), (icon.Id, sent["type"], sent["itemID"])); // resource 101 asked as its item 2101
            Assert.False(Game.IsOpen<TribeRequestUI>());
            // The ask shows in the chat as the player's own ask card.
            game.Until(() => chat.GetComponentsInChildren<TribeChatItem>().Any(c => c.name == "myAskFor(Clone)"), what: "my ask in the chat");

            // Within the 60-second default cooldown, a second ask is refused before the request
            // window opens.
            chat.OnBtnAskForResource();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "cooldown message");
            Assert.Equal("You can ask again later.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Assert.False(Game.IsOpen<TribeRequestUI>());
            // Only the first ask reached the server.
            Assert.Equal(1, game.Requests("/tribe/askFor"));
        }
    }

    [Fact]
    public void HelpingAnotherMembersAskGivesTheItemAndEarnsCoins()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            // The other member asks for item 2102, and the reply's askFor.id identifies the ask.
            string id = (string)Post(game, "/tribe/askFor", other, "type", "1", "itemID", "2102")["data"]["askFor"]["id"];
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            game.Until(() => chat.GetComponentsInChildren<TribeRequestItem>().Any(c => c.name == "askFor(Clone)"), what: "the other member's ask in the chat");
            // Balances before helping.
            int coins = PlayerMgr.Instance.GetCurrencyValue(Currency.Coin), items = StorageMgr.Instance.GetItemCount(2102);

            chat.GetComponentsInChildren<TribeRequestItem>().First(c => c.name == "askFor(Clone)").OnHelpClick();
            game.Until(() => game.Requests("/tribe/supportAskFor") == 1, what: "support sent");
            // The support request names the ask by its id.
            Assert.Equal(id, game.Server.Received.Last(r => r.Path == "/tribe/supportAskFor").Form["askForID"]);
            // One of the player's 2102 items goes to the helped member.
            Assert.Equal(items - 1, StorageMgr.Instance.GetItemCount(2102));
            Assert.Equal(coins + 30, PlayerMgr.Instance.GetCurrencyValue(Currency.Coin)); // Berries' clanRequestReward 1#30
            var detail = Post(game, "/tribe/queryAskForDetail", other, "askForID", id)["data"]["askForDetail"];
            Assert.Equal(Me, (int)detail["supporters"][0]["uid"]);
        }
    }

    /// <summary>The chat's "+" → Resources (or Wallpapers) → the first item → Send.</summary>
    static TribeRequestIcon AskInChat(Game game, TribeChatUI chat, bool wallpaper = false)
    {
        // Opens the chosen request window, picks its first active icon and sends it.
        if (wallpaper) chat.OnBtnAskForWallPaper(); else chat.OnBtnAskForResource();
        game.Until(() => Game.IsOpen<TribeRequestUI>(), what: "request window");
        var icon = Game.Find<TribeRequestUI>().GetComponentsInChildren<TribeRequestIcon>().First(i => i.isActiveAndEnabled);
        icon.GetComponent<Button>().onClick.Invoke();
        // Waits for the client to record the selected icon's id before sending.
        game.Until(() => TribeRequestUI.RequestItemId == icon.Id, what: "item chosen");
        // The Send button sits beside the icon, under its parent's Select node.
        icon.transform.parent.Find("Select/btnSend").GetComponent<Button>().onClick.Invoke();
        return icon;
    }

    [Fact]
    public void AWallpaperAskSendsItsPieceAndTheNextRequestWindowTakesATap()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            var icon = AskInChat(game, chat, wallpaper: true);
            game.Until(() => game.Requests("/tribe/askFor") == 1, what: "ask sent");
            var sent = game.Server.Received.Single(r => r.Path == "/tribe/askFor").Form;
            Assert.Equal((401, "2", "11401"), (icon.Id, sent["type"], sent["itemID"])); // piece 401 asked as its item 11401
            // After sending, the chosen item id is reset to 0.
            Assert.Equal(0, TribeRequestUI.RequestItemId);
            Assert.False(Game.IsOpen<TribeRequestUI>());

            AskInChat(game, chat); // the resource window: its icon takes the tap
            game.Until(() => game.Requests("/tribe/askFor") == 2, what: "second ask sent");
            // The second ask is a resource ask for item 2101.
            Assert.Equal(("1", "2101"), (game.Server.Received.Last(r => r.Path == "/tribe/askFor").Form["type"], game.Server.Received.Last(r => r.Path == "/tribe/askFor").Form["itemID"]));
        }
    }

    [Fact]
    public void AHelpedAskMustBeClaimedBeforeTheNextAndMyRequestsShowsTheHelp()
    {
        // With a cooldown of 0, the refusal below can only come from the unclaimed help.
        using (var game = Start(askForCD: 0))
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            AskInChat(game, chat);
            game.Until(() => TribeRequestMgr.Instance.myTribeRequests.Count == 1, what: "ask sent");
            // The ask's id as the client holds it.
            string id = TribeRequestMgr.Instance.myTribeRequests[0].request.requestId;
            Post(game, "/tribe/supportAskFor", other, "askForID", id);
            // The push and the follow-up detail together give one supporter.
            game.Until(() => TribeRequestMgr.Instance.myTribeRequests[0].supporters.Count == 1, what: "the help's push and its detail");
            int items = StorageMgr.Instance.GetItemCount(2101);

            chat.OnBtnAskForResource(); // the cooldown is over; the help is not claimed
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "claim first");
            // The ask button is refused until the help is claimed.
            Assert.Equal("Please claim resource first.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Assert.False(Game.IsOpen<TribeRequestUI>());
            Game.Find<MessageBoxUI>().OnBtnOK();

            ui.OnBtnMyRequestClick();
            // Tab 2 is My requests.
            var mine = ui.m_memberTribeItems[2].GetComponentInChildren<TribeChatUI>();
            game.Until(() => mine.GetComponentsInChildren<TribeRequestItem>().Any(c => c.name == "askForReward(Clone)"), what: "the help received");
            var reward = mine.GetComponentsInChildren<TribeRequestItem>().Single(c => c.name == "askForReward(Clone)");
            // The reward card names the helper.
            Assert.Equal("Player" + other, reward.userName.text);

            reward.help.onClick.Invoke();
            game.Until(() => game.Requests("/tribe/gainAskFor") == 1, what: "claim sent");
            // The claim sends the ask's id and the helper's uid.
            Assert.Equal((id, other.ToString()), (game.Server.Received.Last(r => r.Path == "/tribe/gainAskFor").Form["askForID"], game.Server.Received.Last(r => r.Path == "/tribe/gainAskFor").Form["targetUID"]));
            // One 2101 item arrives.
            Assert.Equal(items + 1, StorageMgr.Instance.GetItemCount(2101));
            // Polls the server until the first supporter's help is marked as got.
            game.Until(() => (bool)Post(game, "/tribe/queryAskForDetail", Me, "askForID", id)["data"]["askForDetail"]["supporters"][0]["hasGot"], what: "claimed on the server");
        }
    }

    [Fact]
    public void TheChatHistoryShowsOnReopeningTheWindow()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            // A line from the other member, then one from the player, so the history holds two
            // lines in order.
            RtmHub.PushGroupMessage(gid, other, 99, Line(other, "Player" + other, "Hi there"));
            game.Until(() => ChatLines(ui, "chatOther").Count == 1, what: "the other member's line");
            var chat = ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>();
            chat.m_input.text = "Hello all";
            chat.OnInputEnd();

            ui.OnBtnCloseClick();
            game.Until(() => Game.IsOpen<MainUI>() && TribeUI.Instance == null, what: "window closed");
            ui = OpenTribeWindow(game); // a new window: its lines come from the group's history
            game.Until(() => ChatLines(ui, "chatSelf").Count == 1, what: "the history");
            Assert.Equal(new[] { "Player" + other + ": Hi there" }, ChatLines(ui, "chatOther"));
            Assert.Equal(new[] { PlayerMgr.Instance.playerInfo.m_strName + ": Hello all" }, ChatLines(ui, "chatSelf"));
            var lines = ui.m_memberTribeItems[0].GetComponentsInChildren<TribeChatItem>().Where(c => c.name == "chatOther(Clone)" || c.name == "chatSelf(Clone)").Select(c => c.sentence.text);
            Assert.Equal(new[] { "Hi there", "Hello all" }, lines); // oldest first
            // Still one login throughout.
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    /// <summary>Another member's RTM client signs in (the player's client shows only online members to invite).</summary>
    static void SignInRtm(int uid)
    {
        // A separate RTM client for the other member, connected to the local RTM endpoint, with a
        // processor that ignores every message.
        var cli = new TRtmClient(new TSocketClient("127.0.0.1:13325"), new QuietProcessor());
        // The connect result is ignored, and the Auth call follows straight away.
        cli.AsyncConnect((ok, e) => { });
        // Authenticates as uid, so that member counts as online.
        cli.client.Auth(0, uid, "token", new RtmClientCallback());
    }

    /// <summary>
    /// Receives RTM traffic for the other member's client and drops all of it.
    /// </summary>
    sealed class QuietProcessor : RtmClientProcessor
    {
        public override void KickedOut() { }
        public override void RecvNotify(byte mtype, long from, string message, int time) { }
        public override void RecvMessageBroadcast(long from, byte mtype, string message, long mid, int time) { }
        public override void RecvNotifyBroadcast(long from, byte mtype, string message, int time) { }
        public override void RecvMessage(long from, byte mtype, string message, long mid, int time) { }
        public override void RecvMessageGroup(long group_id, long from, byte mtype, string message, long mid, int time) { }
        public override void RecvNotifyGroup(byte mtype, long group_id, long from, string message, int time) { }
    }

    /// <summary>
    /// The team card on a tab, or null when none is shown; SingleOrDefault throws if there are two.
    /// </summary>
    static TribeTeamExploreItem Card(TribeUI ui, int tab) { return ui.m_memberTribeItems[tab].GetComponentsInChildren<TribeTeamExploreItem>().SingleOrDefault(c => c.name == "teamExplore(Clone)"); }

    /// <summary>From the island (the egg on the dock gathered first): the order board, the Berries order gathered on the
    /// team map "Wild Trail" (world 3, island 1: the starting order of Start(teamOrder: true)), Go: the battle preview opens.</summary>
    static PreBattle.PreBattleUI TeamMapPreview(Game game)
    {
        // Building 1015 is the dock. Tapping it gathers its egg, which comes before the order
        // board here.
        var dock = (Farmland.Dock)Farmland.BuildingMgr.Instance.GetBuilding(1015, 1);
        dock.On_SimpleTap();
        // The egg counts as gathered once the dock has no egg data.
        game.Until(() => DinoEggMgr.Instance.GetBuilidngEggData(dock.buildData.m_rtData.m_id) == null, what: "the egg gathered");
        TeamMapPreviewAgain(game);
        game.Until(() => Game.IsOpen<PreBattle.PreBattleUI>(), what: "the team map's battle preview");
        return Game.Find<PreBattle.PreBattleUI>();
    }

    static void TeamMapPreviewAgain(Game game)
    {
        Game.Find<MainUI>().OnBtnOrder();
        game.Until(() => Game.IsOpen<OrderUI>(), what: "the order board");
        // The order with world 3 is the team-map Berries order set up in Start.
        Game.Find<OrderUI>().m_orderListUI.m_grid.GetComponentsInChildren<OrderItem>().Single(i => i.itemData.m_rtData.m_worldID == 3).OnClickItem();
        Game.Find<OrderUI>().m_orderListUI.OnBtnGo();
    }

    static DinoItemTeamExplore ChooseDinosaur(Game game, PreBattle.PreBattleUI pre)
    {
        // The preview's dinosaur slot opens the dinosaur list.
        pre.transform.Find("DinoSelect/need/select/select").GetComponent<Button>().onClick.Invoke();
        game.Frames(2);
        // Picks the first dinosaur that can go.
        var item = Game.Find<DinoListUI>().GetComponentsInChildren<DinoItemTeamExplore>().First(d => d.active);
        item.OnPointerClick(null);
        Game.Find<DinoListUI>().OnBtnOK();
        game.Frames(2);
        return item;
    }

    /// <summary>The player's tribe, its window closed; the team map's preview → a dinosaur → Go: the open team's card in My requests.</summary>
    static TribeTeamExploreItem CreateTeamOnTheTeamMap(Game game)
    {
        // Creates the player's tribe first, then closes the window so the preview starts from the
        // island.
        var ui = CreateTribeInWindow(game, "Raptors");
        ui.OnBtnCloseClick();
        game.Until(() => Game.IsOpen<MainUI>() && TribeUI.Instance == null, what: "window closed");
        var pre = TeamMapPreview(game);
        ChooseDinosaur(game, pre);
        // Go creates the team and opens the tribe window.
        pre.transform.Find("TeamCreate/BtnGo").GetComponent<Button>().onClick.Invoke();
        // The team's card shows on My requests, tab 2.
        game.Until(() => TribeUI.Instance != null && Card(TribeUI.Instance, 2) != null, what: "the team in My requests");
        return Card(TribeUI.Instance, 2);
    }

    [Fact]
    public void ThePlayerCreatesAPrivateTeamOnTheTeamMapInvitesAMemberAndKicksHim()
    {
        using (var game = Start(dockLevel: 3))
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            SignInRtm(other);
            ui.OnBtnCloseClick();
            game.Until(() => Game.IsOpen<MainUI>() && TribeUI.Instance == null, what: "window closed");
            var pre = TeamMapPreview(game);
            // The preview shows the team map's name.
            Assert.Equal("Wild Trail", pre.transform.Find("Map/name").GetComponent<Text>().text);
            // The create panel shows on the team map.
            Assert.True(pre.transform.Find("TeamCreate").gameObject.activeSelf);
            var item = ChooseDinosaur(game, pre);
            // Private access, sent as accessType 1.
            pre.transform.Find("TeamCreate/status/private").GetComponent<Button>().onClick.Invoke();
            // Dock energy before Go.
            int energy = DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy;
            pre.transform.Find("TeamCreate/BtnGo").GetComponent<Button>().onClick.Invoke();

            game.Until(() => TribeUI.Instance != null && TribeUI.Instance.CurTab == TribeTab.MyRequest && Card(TribeUI.Instance, 2) != null, what: "the team in My requests");
            ui = TribeUI.Instance;
            var sent = game.Server.Received.Single(r => r.Path == "/team/create").Form;
            Assert.Equal(("1", item.DinoData.m_rtData.m_id.ToString(), "3001"), (sent["accessType"], sent["dinosaurID"], sent["mapGroupID"]));
            // Go spends the map's energy cost, read from the group's config.
            Assert.Equal(energy - TribeTeamExploreMgr.Instance.GetMapByGroupId(3001).energy, DockEnergyMgr.Instance.dockEnergyData.CurrentEnergy);
            var card = Card(ui, 2);
            Assert.Equal((PlayerMgr.Instance.playerInfo.m_strName, "Wild Trail"), (card.m_names[0].text, card.m_textTheme.text));
            Assert.Equal((true, true), (card.m_btnStart.activeSelf, card.m_btnDissolve.activeSelf));
            Assert.True(card.m_btnStart.GetComponent<Button>().interactable, "the leader's dinosaur covers the map's tag");
            Assert.Equal(1, game.Requests("/team/getMyTeams"));
            string id = (string)Post(game, "/team/getMyTeams", Me)["data"]["teams"].Single()["id"];

            // Invite: the card's invite mark opens the members with their invite buttons (online members only).
            card.OnInviteClick();
            game.Until(() => ui.CurTab == TribeTab.MyTribe && Members().Any(m => m.isActiveAndEnabled && m.transform.Find("bg/BtnInvite").gameObject.activeSelf), what: "the member to invite");
            Members().Single(m => m.isActiveAndEnabled && m.transform.Find("bg/BtnInvite").gameObject.activeSelf).OnBtnInviteClick();
            game.Until(() => game.Requests("/team/invite") == 1, what: "invite sent");
            // The invite names the other member and the team.
            Assert.Equal((other.ToString(), id), (game.Server.Received.Last(r => r.Path == "/team/invite").Form["targetUID"], game.Server.Received.Last(r => r.Path == "/team/invite").Form["teamID"]));
            string invite = (string)Post(game, "/team/listInvite", other)["data"]["invites"].Single()["inviteId"];

            // The member accepts; the Join_Team push puts him on the card; the leader taps his slot and kicks him.
            Post(game, "/team/operateInvite", other, "inviteId", invite, "option", "1");
            // The member's name fills the card's second slot.
            game.Until(() => card.m_names[1].text == "Player" + other, what: "the member on the card");
            // Tapping the second slot shows the kick button.
            card.OnChangeDinoClick2();
            Assert.True(card.m_kick.activeSelf);
            card.OnBtnKickClick();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "kick confirmation");
            // The confirmation names the member.
            Assert.Equal("Remove from team: Player" + other, Game.Find<MessageBoxUI>().m_txtContent.text);
            Game.Find<MessageBoxUI>().OnBtnOK();
            game.Until(() => game.Requests("/team/kick") == 1, what: "kick sent");
            Assert.Equal(other.ToString(), game.Server.Received.Last(r => r.Path == "/team/kick").Form["memberUID"]);
            // The client drops the member from its team record.
            Assert.False(TribeTeamExploreMgr.Instance.m_exploreTeam[id].membersName.ContainsKey(other));
            game.Until(() => !Post(game, "/team/getMyTeams", other)["data"]["teams"].Any(), what: "the member out of the team on the server");
            // Still one login.
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    /// <summary>
    /// Every member entry in the scene, active or not; callers filter them.
    /// </summary>
    static MyTribeMemberItem[] Members() { return UnityEngine.Object.FindObjectsOfType<MyTribeMemberItem>(); }

    static TribeTeamExploreInviteUI InviteCard(TribeUI ui, int tab) { return ui.m_memberTribeItems[tab].GetComponentsInChildren<TribeTeamExploreInviteUI>().SingleOrDefault(c => c.name == "teamExploreInvite(Clone)"); }

    /// <summary>Another member of the player's tribe makes a private team on map group 3001 and invites the player.</summary>
    static void InvitedBy(Game game, int leader)
    {
        Post(game, "/tribe/join", leader, "tribeID", PlayerMgr.Instance.playerInfo.m_tribeId.ToString());
        Post(game, "/team/create", leader, "accessType", "1", "dinosaurID", "1", "mapGroupID", "3001");
        // The team id comes from the leader's only team.
        Post(game, "/team/invite", leader, "targetUID", Me.ToString(), "teamID", (string)Post(game, "/team/getMyTeams", leader)["data"]["teams"].Single()["id"]);
    }

    [Fact]
    public void APushedTeamInviteShowsInTheChatAndJoiningAcceptsIt()
    {
        using (var game = Start(dockLevel: 3))
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            game.Until(() => game.Requests("/team/list") == 1, what: "the chat's team list asked");
            game.Until(NoRequestPending, what: "the chat's lists answered"); // the chat's history is shown
            int leader = OtherPlayer(game, "leader");
            InvitedBy(game, leader);
            game.Until(() => InviteCard(ui, 0) != null, what: "the invite in the chat");
            var invite = InviteCard(ui, 0);
            Assert.Equal("Player" + leader + " invited you to explore.", invite.transform.Find("bg/text").GetComponent<Text>().text);
            int energy = DockEnergyMgr.Instance.dockEnergyData.m_rtData.m_curEnergy;
            // Join shows the map's cost over the current energy: with 10 energy it reads "Join
            // 2/10".
            Assert.Equal("Join 2/" + energy, invite.transform.Find("bg/btnJoin/Join").GetComponent<Text>().text); // map group 3001 costs 2

            invite.transform.Find("bg/btnJoin").GetComponent<Button>().onClick.Invoke();
            game.Until(() => game.Requests("/team/operateInvite") == 1, what: "accept sent");
            var sent = game.Server.Received.Last(r => r.Path == "/team/operateInvite").Form;
            // option 1 accepts.
            Assert.Equal("1", sent["option"]);
            game.Until(() => Card(ui, 0) != null && Card(ui, 0).m_names[1].text == PlayerMgr.Instance.playerInfo.m_strName, what: "the player on the team's card");
            Assert.Equal("Player" + leader, Card(ui, 0).m_names[0].text);
            // On the joined card, join is hidden and leave shows.
            Assert.Equal((false, true), (Card(ui, 0).m_btnJoin.activeSelf, Card(ui, 0).m_btnLeave.activeSelf));
            var team = Post(game, "/team/getMyTeams", Me)["data"]["teams"].Single();
            // The leader comes first, then the player.
            Assert.Equal(new[] { leader, Me }, team["members"].Select(m => (int)m["player"]["uid"]).ToArray());
            // Accepting consumes the invite.
            Assert.Empty(Post(game, "/team/listInvite", Me)["data"]["invites"]);
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    [Fact]
    public void MyRequestsListTheTeamInvitesAndRejectingOneDropsIt()
    {
        using (var game = Start(dockLevel: 3))
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int leader = OtherPlayer(game, "leader");
            InvitedBy(game, leader);
            game.Until(() => InviteCard(ui, 0) != null, what: "the invite in the chat");
            game.Until(NoRequestPending, what: "the chat's lists answered"); // the chat's history is shown before the player taps the next tab

            ui.OnBtnMyRequestClick();
            game.Until(() => InviteCard(ui, 2) != null, what: "the invite in My requests");
            // My requests fetches the invites once.
            Assert.Equal(1, game.Requests("/team/listInvite"));
            var invite = InviteCard(ui, 2);
            Assert.Equal("Player" + leader + " invited you to explore.", invite.transform.Find("bg/text").GetComponent<Text>().text);
            // The invite's id, expected in the reject request.
            string id = (string)Post(game, "/team/listInvite", Me)["data"]["invites"].Single()["inviteId"];

            invite.transform.Find("bg/btnReject").GetComponent<Button>().onClick.Invoke();
            // The card is destroyed after the reject.
            game.Until(() => game.Requests("/team/operateInvite") == 1 && invite == null, what: "reject sent, the invite gone");
            var sent = game.Server.Received.Last(r => r.Path == "/team/operateInvite").Form;
            // option 2 rejects.
            Assert.Equal((id, "2"), (sent["inviteId"], sent["option"]));
            Assert.Empty(Post(game, "/team/listInvite", Me)["data"]["invites"]);
            // The player joined no team.
            Assert.Empty(Post(game, "/team/getMyTeams", Me)["data"]["teams"]);
        }
    }

    [Fact]
    public void JoiningAnInvitedTeamIsRefusedBelowTheTeamModesDockLevel()
    {
        // Default dock level 1, below the 3 the team mode needs.
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            InvitedBy(game, OtherPlayer(game, "leader"));
            game.Until(() => InviteCard(ui, 0) != null, what: "the invite in the chat");
            InviteCard(ui, 0).transform.Find("bg/btnJoin").GetComponent<Button>().onClick.Invoke();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "refusal");
            Assert.Equal("Upgrade the dock to level 3 to join.", Game.Find<MessageBoxUI>().m_txtContent.text);
            // The join is refused locally, so no answer to the invite is sent.
            Assert.Equal(0, game.Requests("/team/operateInvite"));
        }
    }

    [Fact]
    public void JoiningATeamTheServerFindsFullShowsTheMessageAndTheGameGoesOn()
    {
        using (var game = Start(dockLevel: 3))
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            game.Until(() => game.Requests("/team/list") == 1, what: "the chat's team list asked");
            game.Until(NoRequestPending, what: "the chat's lists answered"); // the chat's history is shown: the team arrives live
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, leader = OtherPlayer(game, "leader");
            Post(game, "/tribe/join", leader, "tribeID", gid.ToString());
            Post(game, "/team/create", leader, "accessType", "0", "dinosaurID", "1", "mapGroupID", "3001");
            game.Until(() => Card(ui, 0) != null, what: "the team in the chat");
            string id = (string)Post(game, "/team/list", leader)["data"]["teams"].Single()["id"];
            // Two more members make three with the leader, which fills the team.
            foreach (var name in new[] { "m1", "m2" })
            {
                int m = OtherPlayer(game, name);
                Post(game, "/tribe/join", m, "tribeID", gid.ToString());
                Post(game, "/team/join", m, "teamID", id);
            }

            Card(ui, 0).OnJoinClick(); // the card still shows two free places
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "the refusal");
            Assert.Equal("This team is full.", Game.Find<MessageBoxUI>().m_txtContent.text);
            // The join still went out with the team's id, and the server refused it.
            Assert.Equal(id, game.Server.Received.Last(r => r.Path == "/team/join").Form["teamID"]);
            Assert.Equal(3, Post(game, "/team/list", leader)["data"]["teams"].Single()["members"].Count());
            // The client does not add the player to its team record.
            Assert.False(TribeTeamExploreMgr.Instance.m_exploreTeam[id].membersName.ContainsKey(Me));
            game.Frames(10);
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    [Fact]
    public void ALeaderWithATeamIsRefusedASecondOneOnTheTeamMap()
    {
        using (var game = Start(dockLevel: 3))
        {
            // Creates the first team through the map's preview.
            CreateTeamOnTheTeamMap(game);
            TribeUI.Instance.OnBtnCloseClick();
            game.Until(() => Game.IsOpen<MainUI>() && TribeUI.Instance == null, what: "window closed");

            TeamMapPreviewAgain(game);
            game.Until(() => Game.IsOpen<PreBattle.PreBattleUI>(), what: "the battle preview again");
            // Closing the preview shows the world map, whose go button asks for the map again.
            Game.Find<PreBattle.PreBattleUI>().transform.Find("BtnClose").GetComponent<Button>().onClick.Invoke();
            game.Until(() => Game.IsOpen<SelectWorldPanel>() && !Game.IsOpen<PreBattle.PreBattleUI>(), what: "the team world map");
            Game.Find<SelectWorldPanel>().transform.Find("island_go").GetComponent<Button>().onClick.Invoke();
            game.Until(() => Game.IsOpen<MessageBoxUI>(), what: "the refusal");
            Assert.Equal("You already created a team on this map.", Game.Find<MessageBoxUI>().m_txtContent.text);
            Assert.False(Game.IsOpen<PreBattle.PreBattleUI>());
            // Only the first create reached the server.
            Assert.Equal(1, game.Requests("/team/create"));
        }
    }

    [Fact]
    public void TheLeaderStartsTheTeamAndTheTeamMapLoadsWithTheTeamsDinosaurs()
    {
        using (var game = Start(dockLevel: 3))
        {
            var card = CreateTeamOnTheTeamMap(game);
            // The request count before Start, used to check that Start sends nothing but map
            // queries.
            int sent = game.Server.Received.Count;

            card.OnStartClick(); // the card's Start button
            game.Until(() => Game.IsOpen<ExploreMainUI>() && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map_Fern_01", what: "the team map with its HUD");
            // The loaded map group is the team's.
            Assert.Equal(3001, ExploreMgr.Instance.CurLevelGroup.tid);
            // The team's three dinosaurs, in slot order.
            Assert.Equal(new[] { 1021, 1022, 1023 }, ExploreTeamMgr.Instance.GetDinoDatas().Select(d => d.m_cfgData.id).ToArray());
            // The first slot's dinosaur is the one played.
            Assert.Same(ExploreTeamMgr.Instance.GetDinoData(0), ExploreMgr.Instance.CurrentDinosaurData);
            Assert.True(ExploreMgr.Instance.CurrentDinosaurGO.activeInHierarchy);
            var stamina = Game.Find<ExploreMainUI>().transform.Find("top/stamina/text").GetComponent<Text>();
            game.Until(() => stamina.text.Length > 0, maxFrames: 60, what: "the HUD's stamina");
            Assert.Equal("200", stamina.text); // the leading dinosaur's full stamina (1021 at level 10)
            Assert.Equal(new string[0], game.Server.Received.Skip(sent).Select(r => r.Path).Where(p => p != "/map/query").ToArray()); // the start sends nothing
            // There is no island while on the map.
            Assert.Null(Core.Instance.CurrentIsland);
        }
    }

    [Fact]
    public void AnotherMemberJoiningThePlayersTeamSpendsNoneOfThePlayersDockEnergy()
    {
        using (var game = Start())
        {
            var card = ListedTeam(game, byOther: false);
            string id = TribeTeamExploreMgr.Instance.m_exploreTeam.Keys.Single();
            // Energy before the other member joins.
            int energy = DockEnergyMgr.Instance.dockEnergyData.m_rtData.m_curEnergy, other = OtherPlayer(game, "other");
            Post(game, "/team/join", other, "teamID", id);
            game.Until(() => TribeTeamExploreMgr.Instance.m_exploreTeam[id].membersName.ContainsKey(other), what: "the member's join pushed");
            // Five more frames for any late change to the energy.
            game.Frames(5);
            Assert.Equal(energy, DockEnergyMgr.Instance.dockEnergyData.m_rtData.m_curEnergy);
        }
    }

    [Fact]
    public void HelpArrivingWhileMyRequestsIsOpenShowsItsClaimCard()
    {
        using (var game = Start())
        {
            var ui = CreateTribeInWindow(game, "Raptors");
            int gid = PlayerMgr.Instance.playerInfo.m_tribeId, other = OtherPlayer(game, "other");
            Post(game, "/tribe/join", other, "tribeID", gid.ToString());
            AskInChat(game, ui.m_memberTribeItems[0].GetComponentInChildren<TribeChatUI>());
            game.Until(() => TribeRequestMgr.Instance.myTribeRequests.Count == 1, what: "ask sent");
            string id = TribeRequestMgr.Instance.myTribeRequests[0].request.requestId;
            ui.OnBtnMyRequestClick();
            // The ask is listed under My requests before any help comes.
            game.Until(() => TribeRequestMgr.Instance.myRequests.ContainsKey(id), what: "my ask in My Requests");

            Post(game, "/tribe/supportAskFor", other, "askForID", id);
            var mine = ui.m_memberTribeItems[2].GetComponentInChildren<TribeChatUI>();
            // The claim card appears while the tab is open.
            game.Until(() => mine.GetComponentsInChildren<TribeRequestItem>().Any(c => c.name == "askForReward(Clone)"), what: "the help's claim card");
            mine.GetComponentsInChildren<TribeRequestItem>().Single(c => c.name == "askForReward(Clone)").help.onClick.Invoke();
            game.Until(() => game.Requests("/tribe/gainAskFor") == 1, what: "claim sent");
            Assert.Equal((id, other.ToString()), (game.Server.Received.Last(r => r.Path == "/tribe/gainAskFor").Form["askForID"], game.Server.Received.Last(r => r.Path == "/tribe/gainAskFor").Form["targetUID"]));
        }
    }
}
