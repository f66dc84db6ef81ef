// Stand-in for the game server's tribe, tribe-request (ask for / support) and team-explore routes, with their
// notify pushes: written from TribeMgr, TribeRequestMgr, TribeTeamExploreMgr and NetMessageDispatcher.
// Tribes, requests and teams are shared by all players of this server.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rtm.Rpc;

namespace GameServer
{
    public partial class Server
    {
        // Notify message types (MSG_S_TO_C in src/CSharp/Common/GlobalEnums.cs).
        const int JoinTribe = 10000, ExitTribe = 10001, RequestTribe = 10003, SupportTribe = 10004;
        const int CreateTeam = 30000, DismissTeam = 30001, JoinTeam = 30002, QuitTeam = 30003, InviteTeam = 30004,
            ChangeTeam = 30005, KickTeam = 30006, SelectDinoTeam = 30007;

        // tribe: {id, name, desc, badge, accessType, requireLevel, captainUID, memberUIDs[], updateAt, requests[{uid, requestAt}]}
        readonly List<JObject> m_tribes = new List<JObject>();
        readonly List<JObject> m_askFors = new List<JObject>();
        readonly List<JObject> m_teams = new List<JObject>();
        readonly List<JObject> m_invites = new List<JObject>();
        // Tribe ids are the RTM group ids; the RTM hub is one per process, so ids stay unique across servers.
        static int s_nextTribe = 1;
        int m_nextAskFor = 1, m_nextTeam = 1, m_nextInvite = 1;

        void TribeRoutes()
        {
            On("/tribe/create", r =>
            {
                var p = r.P;
                if (p.Tribe != 0) throw new GameError(Refused, "already in a tribe");
                if (m_tribes.Any(t => (string)t["name"] == r.S("name"))) throw new GameError(Refused, "tribe name taken");
                PayConfigCost(p, "tribeCreateCosts");
                var t = new JObject
                {
                    { "id", s_nextTribe++ }, { "name", r.S("name") }, { "desc", r.S("desc") }, { "badge", r.I("badge") },
                    { "accessType", r.I("accessType") }, { "requireLevel", r.I("requireLevel") }, { "captainUID", p.Uid },
                    { "memberUIDs", new JArray(p.Uid) }, { "updateAt", Now }, { "requests", new JArray() },
                };
                m_tribes.Add(t);
                p.Tribe = (int)t["id"];
                RtmHub.AddGroupMembers(p.Tribe, new long[] { p.Uid });
                return new JObject { { "tribe", TribeFull(t) } };
            });

            On("/tribe/edit", r =>
            {
                var t = CaptainTribe(r.P);
                t["desc"] = r.S("desc");
                t["badge"] = r.I("badge");
                t["accessType"] = r.I("accessType");
                t["requireLevel"] = r.I("requireLevel");
                return null;
            });

            On("/tribe/changeName", r =>
            {
                var t = CaptainTribe(r.P);
                if (m_tribes.Any(x => x != t && (string)x["name"] == r.S("name"))) throw new GameError(Refused, "tribe name taken");
                if ((string)t["name"] != r.S("name")) PayConfigCost(r.P, "tribeChangeNameCosts");
                t["name"] = r.S("name");
                return null;
            });

            On("/tribe/isRepeatName", r => new JObject { { "isRepeat", m_tribes.Any(t => (string)t["name"] == r.S("name")) } });

            // An open tribe (accessType 0) takes the player at once; a closed one keeps the request for the captain.
            On("/tribe/join", r =>
            {
                var p = r.P;
                var t = TribeById(r.I("tribeID"));
                if (t == null || p.Tribe != 0) throw new GameError(Refused, "cannot join");
                if (p.Level < (int)t["requireLevel"]) throw new GameError(Refused, "level too low");
                if (((JArray)t["memberUIDs"]).Count >= ((int?)p.Data["config"]?["tribeMaxMembersSize"] ?? 50)) throw new GameError(Refused, "tribe full");
                if ((int)t["accessType"] == 0)
                {
                    AddMember(t, p);
                    return new JObject { { "hasJoined", true }, { "tribe", TribeFull(t) } };
                }
                var reqs = (JArray)t["requests"];
                if (!reqs.Any(x => (int)x["uid"] == p.Uid)) reqs.Add(new JObject { { "uid", p.Uid }, { "requestAt", Now } });
                return new JObject { { "hasJoined", false }, { "tribe", TribeFull(t) } };
            });

            On("/tribe/queryJoin", r =>
            {
                var t = TribeById(r.I("tribeID"));
                var list = new JArray();
                foreach (var q in (JArray)(t?["requests"] ?? new JArray()))
                {
                    var who = FindPlayer((int)q["uid"]);
                    if (who != null) list.Add(new JObject { { "level", who.Level }, { "name", who.Name }, { "requestAt", q["requestAt"] }, { "uid", who.Uid.ToString() } });
                }
                return new JObject { { "requests", list } };
            });

            // option 1 accepts the request, any other value rejects it.
            On("/tribe/operateJoin", r =>
            {
                var t = CaptainTribe(r.P);
                var reqs = (JArray)t["requests"];
                var q = reqs.FirstOrDefault(x => (int)x["uid"] == r.I("joinUID"));
                if (q == null) throw new GameError(Refused, "no such request");
                q.Remove();
                var who = FindPlayer(r.I("joinUID"));
                if (r.I("option") == 1 && who != null && who.Tribe == 0)
                {
                    AddMember(t, who);
                    Push(who.Uid, new JObject { { "type", JoinTribe }, { "data", new JObject { { "tribeID", t["id"] } } } });
                }
                return null;
            });

            On("/tribe/query", r =>
            {
                var t = TribeById(r.I("tribeID"));
                return t == null ? new JObject { { "exist", false } } : new JObject { { "exist", true }, { "tribe", TribeFull(t) } };
            });

            On("/tribe/search", r => new JObject
            {
                { "tribes", new JArray(m_tribes.Where(t => ((string)t["name"]).IndexOf(r.S("name"), StringComparison.OrdinalIgnoreCase) >= 0).Select(TribeSimple)) },
            });
            On("/tribe/queryRecommendList", r => new JObject
            {
                { "tribes", new JArray(m_tribes.Where(t => (int)t["id"] != r.P.Tribe).Take(10).Select(TribeSimple)) },
            });

            On("/tribe/quit", r =>
            {
                var p = r.P;
                var t = TribeById(p.Tribe);
                if (t == null) throw new GameError(Refused, "not in a tribe");
                var members = (JArray)t["memberUIDs"];
                if ((int)t["captainUID"] == p.Uid && members.Count > 1) throw new GameError(Refused, "the captain cannot leave");
                RemoveMember(t, p.Uid);
                return null;
            });

            On("/tribe/kick", r =>
            {
                var t = CaptainTribe(r.P);
                int m = r.I("memberUID");
                if (m == r.P.Uid || !((JArray)t["memberUIDs"]).Any(x => (int)x == m)) throw new GameError(Refused, "not a member");
                if (TeamsOf(m).Any()) throw new GameError(TribeKick_MemberInTeam, "member is in a team");
                RemoveMember(t, m);
                Push(m, new JObject { { "type", ExitTribe }, { "data", new JObject { { "tribeID", t["id"] } } } });
                return null;
            });

            On("/tribe/demise", r =>
            {
                var t = CaptainTribe(r.P);
                int m = r.I("memberUID");
                if (!((JArray)t["memberUIDs"]).Any(x => (int)x == m)) throw new GameError(Refused, "not a member");
                t["captainUID"] = m;
                return null;
            });

            On("/tribe/explore", r => null);

            // ---- ask for items: {id, uid, name, type, itemID, itemNum, atTime, supporterIds[], supportRewards{}},
            // with supporters[{uid, name, atTime, hasGot}] in the detail. itemNum is Seeds.askForItemNum.
            On("/tribe/askFor", r =>
            {
                var p = r.P;
                var t = TribeById(p.Tribe);
                if (t == null) throw new GameError(Refused, "not in a tribe");
                var a = new JObject
                {
                    { "id", "ask" + m_nextAskFor++ }, { "uid", p.Uid }, { "name", p.Name }, { "type", r.I("type") },
                    { "itemID", r.I("itemID") }, { "itemNum", SeedInt("askForItemNum", 3) }, { "atTime", Now },
                    { "supporterIds", new JArray() }, { "supportRewards", new JObject() }, { "supporters", new JArray() },
                    { "tribeID", t["id"] },
                };
                m_askFors.Add(a);
                Push(Members(t).Where(u => u != p.Uid), new JObject { { "type", RequestTribe }, { "data", new JObject { { "askFor", AskFor(a) } } } });
                return new JObject { { "askFor", AskFor(a) } };
            });
            On("/tribe/queryAskFor", r => new JObject { { "askFors", new JArray(m_askFors.Where(a => (int)a["tribeID"] == r.P.Tribe).Select(AskFor)) } });
            On("/tribe/queryMyAskFor", r => new JObject
            {
                { "askFors", new JArray(m_askFors.Where(a => (int)a["uid"] == r.P.Uid && (r.I("type") == 0 || (int)a["type"] == r.I("type"))).Select(AskFor)) },
            });
            On("/tribe/queryAskForDetail", r =>
            {
                var a = AskForById(r.S("askForID"));
                var d = AskFor(a);
                d["supporters"] = a["supporters"].DeepClone();
                return new JObject { { "askForDetail", d } };
            });
            On("/tribe/supportAskFor", r =>
            {
                var p = r.P;
                var a = AskForById(r.S("askForID"));
                var ids = (JArray)a["supporterIds"];
                if ((int)a["uid"] == p.Uid || (int)a["tribeID"] != p.Tribe || ids.Count >= (int)a["itemNum"]) throw new GameError(Refused, "cannot support");
                p.AddItem(CurrencyItems, (int)a["itemID"], -1);
                ids.Add(p.Uid);
                ((JArray)a["supporters"]).Add(new JObject { { "uid", p.Uid }, { "name", p.Name }, { "atTime", Now }, { "hasGot", false } });
                Push((int)a["uid"], new JObject { { "type", SupportTribe }, { "data", new JObject { { "askFor", AskFor(a) } } } });
                return new JObject { { "askFor", AskFor(a) } };
            });
            On("/tribe/gainAskFor", r =>
            {
                var p = r.P;
                var a = AskForById(r.S("askForID"));
                var s = ((JArray)a["supporters"]).FirstOrDefault(x => (int)x["uid"] == r.I("targetUID"));
                if ((int)a["uid"] != p.Uid || s == null || (bool)s["hasGot"]) throw new GameError(Refused, "nothing to gain");
                s["hasGot"] = true;
                p.AddItem(CurrencyItems, (int)a["itemID"], 1);
                return new JObject { { "askFor", AskFor(a) }, { "gains", new JObject { { a["itemID"].ToString(), 1 } } } };
            });

            // ---- teams: {id, accessType (0 open), createAt, beginAt, creator, require{groupID},
            // members[{player{uid,name}, dinosaurID, dinosaurTID}], tribeID}. Seeds.teamMaxMembers caps a team.
            On("/team/create", r =>
            {
                var p = r.P;
                var t = TribeById(p.Tribe);
                if (t == null) throw new GameError(Refused, "not in a tribe");
                if (m_teams.Any(x => (int)x["creator"] == p.Uid)) throw new GameError(TeamCreate_CreatedTeam, "team already created");
                if (TeamsOf(p.Uid).Any()) throw new GameError(TeamJoin_InTeam, "already in a team");
                int did = r.I("dinosaurID");
                var team = new JObject
                {
                    { "id", "team" + m_nextTeam++ }, { "accessType", r.I("accessType") }, { "createAt", Now }, { "beginAt", 0 },
                    { "creator", p.Uid }, { "require", new JObject { { "groupID", r.I("mapGroupID") } } },
                    { "members", new JArray(TeamMember(p, did)) }, { "tribeID", t["id"] },
                };
                m_teams.Add(team);
                // A private team is shown to its leader only (as the client's own team list keeps it).
                Push(r.I("accessType") == 0 ? Members(t) : new[] { p.Uid }, new JObject { { "type", CreateTeam }, { "data", new JObject { { "team", team.DeepClone() } } } });
                return null;
            });
            On("/team/edit", r =>
            {
                var team = LeaderTeam(r);
                team["accessType"] = r.I("open");
                Push(TeamUids(team), new JObject { { "type", ChangeTeam }, { "team", team.DeepClone() } });
                return null;
            });
            On("/team/invite", r =>
            {
                var p = r.P;
                var team = TeamById(r.S("teamID"));
                if (r.I("targetUID") == p.Uid) throw new GameError(TeamInvite_InviteSelf, "invite self");
                if (!TeamUids(team).Contains(p.Uid)) throw new GameError(TeamOprate_NotMember, "not a member");
                var inv = new JObject
                {
                    { "inviteId", "invite" + m_nextInvite++ }, { "createAt", Now }, { "inviter", new JObject { { "uid", p.Uid }, { "name", p.Name } } },
                    { "mapGroupID", team["require"]["groupID"] }, { "teamID", team["id"] }, { "targetUID", r.I("targetUID") },
                };
                m_invites.Add(inv);
                Push(r.I("targetUID"), new JObject { { "type", InviteTeam }, { "data", new JObject { { "invite", inv.DeepClone() } } } });
                return null;
            });
            On("/team/join", r =>
            {
                var team = TeamById(r.S("teamID"));
                if ((int)team["accessType"] != 0) throw new GameError(TeamJoin_PrivateTeam, "private team");
                JoinTeamOf(r.P, team);
                return new JObject { { "teamID", team["id"] } };
            });
            On("/team/listInvite", r => new JObject { { "invites", new JArray(m_invites.Where(i => (int)i["targetUID"] == r.P.Uid).Select(i => i.DeepClone())) } });
            // option 1 accepts (the answer is the team), 2 rejects.
            On("/team/operateInvite", r =>
            {
                var inv = m_invites.FirstOrDefault(i => (string)i["inviteId"] == r.S("inviteId") && (int)i["targetUID"] == r.P.Uid);
                if (inv == null) throw new GameError(TeamInviteOprate_NotFoundInvite, "no invite");
                m_invites.Remove(inv);
                if (r.I("option") != 1) return null;
                var team = TeamById((string)inv["teamID"]);
                JoinTeamOf(r.P, team);
                return (JObject)team.DeepClone();
            });
            On("/team/kick", r =>
            {
                var team = LeaderTeam(r);
                int m = r.I("memberUID");
                if (m == r.P.Uid) throw new GameError(TeamKick_KickSelf, "kick self");
                var entry = ((JArray)team["members"]).FirstOrDefault(x => (int)x["player"]["uid"] == m);
                if (entry == null) throw new GameError(TeamOprate_NotMember, "not a member");
                var uids = TeamUids(team);
                entry.Remove();
                Push(uids, new JObject { { "type", KickTeam }, { "data", new JObject { { "teamID", team["id"] }, { "memberUID", m } } } });
                return null;
            });
            On("/team/quit", r =>
            {
                var team = TeamById(r.S("teamID"));
                var entry = ((JArray)team["members"]).FirstOrDefault(x => (int)x["player"]["uid"] == r.P.Uid);
                if (entry == null) throw new GameError(TeamOprate_NotMember, "not a member");
                entry.Remove();
                Push(TeamUids(team), new JObject { { "type", QuitTeam }, { "data", new JObject { { "teamID", team["id"] }, { "uid", r.P.Uid } } } });
                return null;
            });
            On("/team/selectDinosaur", r =>
            {
                var p = r.P;
                var team = TeamById(r.S("teamID"));
                var entry = ((JArray)team["members"]).FirstOrDefault(x => (int)x["player"]["uid"] == p.Uid);
                if (entry == null) throw new GameError(TeamOprate_NotMember, "not a member");
                int did = r.I("dinosaurID");
                int tid = did == 0 ? 0 : (int)p.Dino(did)["tid"];
                entry["dinosaurID"] = did;
                entry["dinosaurTID"] = tid;
                Push(TeamUids(team).Where(u => u != p.Uid), new JObject
                {
                    { "type", SelectDinoTeam }, { "data", new JObject { { "teamID", team["id"] }, { "uid", p.Uid }, { "dinosaurTID", tid } } },
                });
                return null;
            });
            On("/team/dismiss", r =>
            {
                var team = LeaderTeam(r);
                m_teams.Remove(team);
                m_invites.RemoveAll(i => (string)i["teamID"] == (string)team["id"]);
                Push(TeamUids(team).Where(u => u != r.P.Uid), new JObject { { "type", DismissTeam }, { "teamID", team["id"] } });
                return null;
            });
            On("/team/list", r => new JObject { { "teams", new JArray(m_teams.Where(t => (int)t["tribeID"] == r.P.Tribe).Select(t => t.DeepClone())) } });
            On("/team/getMyTeams", r => new JObject { { "teams", new JArray(TeamsOf(r.P.Uid).Select(t => t.DeepClone())) } });
        }

        JObject TribeById(int id) { return m_tribes.FirstOrDefault(t => (int)t["id"] == id); }

        JObject CaptainTribe(Player p)
        {
            var t = TribeById(p.Tribe);
            if (t == null || (int)t["captainUID"] != p.Uid) throw new GameError(Refused, "not the captain");
            return t;
        }

        static IEnumerable<int> Members(JObject tribe) { return ((JArray)tribe["memberUIDs"]).Select(x => (int)x).ToList(); }

        void AddMember(JObject t, Player p)
        {
            ((JArray)t["memberUIDs"]).Add(p.Uid);
            t["updateAt"] = Now;
            p.Tribe = (int)t["id"];
            RtmHub.AddGroupMembers(p.Tribe, new long[] { p.Uid });
            RtmHub.PushGroupMessage(p.Tribe, p.Uid, 52, new JObject { { "name", p.Name }, { "type", 1 }, { "uid", p.Uid } }.ToString(Newtonsoft.Json.Formatting.None));
        }

        void RemoveMember(JObject t, int uid)
        {
            var members = (JArray)t["memberUIDs"];
            var m = members.FirstOrDefault(x => (int)x == uid);
            if (m != null) m.Remove();
            var who = FindPlayer(uid);
            if (who != null) who.Tribe = 0;
            RtmHub.PushGroupMessage((int)t["id"], uid, 52, new JObject { { "name", who?.Name }, { "type", 2 }, { "uid", uid } }.ToString(Newtonsoft.Json.Formatting.None));
            RtmHub.RemoveGroupMembers((int)t["id"], new long[] { uid });
            if (members.Count == 0) m_tribes.Remove(t);
        }

        void PayConfigCost(Player p, string key)
        {
            foreach (var kv in (p.Data["config"]?[key] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), -(int)kv.Value);
        }

        JObject TribeFull(JObject t)
        {
            var members = new JArray();
            foreach (int uid in Members(t))
            {
                var m = FindPlayer(uid);
                if (m != null) members.Add(new JObject { { "uid", m.Uid }, { "name", m.Name }, { "level", m.Level }, { "star", (int?)m.Data["star"] ?? 0 } });
            }
            return new JObject
            {
                { "id", t["id"] }, { "name", t["name"] }, { "desc", t["desc"] }, { "badge", t["badge"] }, { "accessType", t["accessType"] },
                { "requireLevel", t["requireLevel"] }, { "captainUID", t["captainUID"] }, { "members", members },
            };
        }

        static JObject TribeSimple(JObject t)
        {
            return new JObject
            {
                { "id", t["id"] }, { "name", t["name"] }, { "badge", t["badge"] }, { "requireLevel", t["requireLevel"] },
                { "membersCount", ((JArray)t["memberUIDs"]).Count }, { "updateAt", t["updateAt"] },
            };
        }

        JObject AskForById(string id)
        {
            var a = m_askFors.FirstOrDefault(x => (string)x["id"] == id);
            if (a == null) throw new GameError(Refused, "no request " + id);
            return a;
        }

        static JObject AskFor(JObject a)
        {
            var d = (JObject)a.DeepClone();
            d.Remove("supporters");
            d.Remove("tribeID");
            return d;
        }

        static JObject TeamMember(Player p, int dinoId)
        {
            int tid = 0;
            if (dinoId != 0) tid = (int)p.Dino(dinoId)["tid"];
            return new JObject { { "player", new JObject { { "uid", p.Uid }, { "name", p.Name } } }, { "dinosaurID", dinoId }, { "dinosaurTID", tid } };
        }

        static List<int> TeamUids(JObject team) { return ((JArray)team["members"]).Select(m => (int)m["player"]["uid"]).ToList(); }

        IEnumerable<JObject> TeamsOf(int uid) { return m_teams.Where(t => TeamUids(t).Contains(uid)).ToList(); }

        JObject TeamById(string id)
        {
            var t = m_teams.FirstOrDefault(x => (string)x["id"] == id);
            if (t == null) throw new GameError(TeamFind_NotFound, "no team " + id);
            return t;
        }

        JObject LeaderTeam(Req r)
        {
            var t = TeamById(r.S("teamID"));
            if ((int)t["creator"] != r.P.Uid) throw new GameError(TeamOprate_NotLeader, "not the leader");
            return t;
        }

        void JoinTeamOf(Player p, JObject team)
        {
            if (TeamsOf(p.Uid).Any()) throw new GameError(TeamJoin_InTeam, "already in a team");
            if ((int)team["beginAt"] > 0) throw new GameError(TeamJoin_TeamStart, "team started");
            if (((JArray)team["members"]).Count >= SeedInt("teamMaxMembers", 3)) throw new GameError(TeamJoin_MemberFull, "team full");
            var uids = TeamUids(team);
            ((JArray)team["members"]).Add(TeamMember(p, 0));
            Push(uids, new JObject { { "type", JoinTeam }, { "data", new JObject { { "teamID", team["id"] }, { "player", new JObject { { "uid", p.Uid }, { "name", p.Name } } } } } });
        }
    }
}
