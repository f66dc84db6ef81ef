// Stand-in for the game server's start and core routes: entry query, account entry, login, RTM token, GM and
// dev routes, rename, complete-now. Written from GameQueryServer.cs, NetworkingService and PlayerMgr.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        JObject CurrencyItems
        {
            get { return Seeds["currencyItems"] as JObject ?? new JObject { { "1", "coin" }, { "2", "buble" }, { "3", "diamond" }, { "4", "bird" } }; }
        }

        void StartRoutes()
        {
            On("/status/server/query", r => new JObject
            {
                { "server", new JObject
                    {
                        { "status", Status }, { "ver", Ver }, { "storeUrl", StoreUrl }, { "cdnUrl", CdnUrl },
                        { "logicUrl", BaseUrl }, { "maintNotice", MaintNotice },
                        { "rtm", new JObject { { "location", RtmLocation }, { "projectID", RtmProjectId }, { "host", "127.0.0.1" }, { "port", RtmPort } } },
                    }
                },
            });

            // Each pid (device or SDK account) maps to one uid. The sign is not checked.
            On("/account/entry", r =>
            {
                string pid = r.S("pid");
                var p = m_players.FirstOrDefault(x => x.Pid == pid);
                bool isNew = p == null;
                if (isNew) m_players.Add(p = NewPlayer(pid));
                return new JObject { { "uid", p.Uid }, { "isNew", isNew }, { "token", p.Token } };
            });

            On("/player/login", r => r.P.LoginData("ws://127.0.0.1:" + Port + "/notify"));
            On("/rtm/getToken", r => new JObject { { "token", r.P.Token } });
            On("/system/graylog", r => null);
            On("/platform/bind", r => null);
            On("/gm/exec", r => null);

            On("/dev/checkCurrency", r => null);
            On("/dev/addDinosaurExp", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                d["exp"] = (int)d["exp"] + r.I("exp");
                return null;
            });
            On("/dev/cost", r => { foreach (var kv in ParseItems(r.S("items"))) r.P.AddItem(CurrencyItems, kv.Key, -kv.Value); return null; });
            On("/dev/gain", r => { foreach (var kv in ParseItems(r.S("items"))) r.P.AddItem(CurrencyItems, kv.Key, kv.Value); return null; });

            On("/player/rename", r =>
            {
                string name = r.S("name");
                if (m_players.Any(x => x != r.P && x.Name == name)) throw new GameError(PlayerRename_Repetition, "name taken");
                r.P.Data["name"] = name;
                r.P.AddStat("renameCount", 1);
                return null;
            });

            // completeType: CompleteNowType (src/Scripts_Windows/Data/CompleteNowType.cs); targetID is the building,
            // dinosaur or convoy the timer belongs to.
            On("/player/completeNow", r =>
            {
                var p = r.P;
                p.AddCurrency("diamond", -r.I("diamond"));
                int target = r.I("targetID");
                switch (r.I("completeType"))
                {
                    case 2: p.Building(target)["upgradeInfo"] = new JObject { { "remainTime", 0 } }; break;
                    case 3: RestartOrder(p); break;
                    case 4: { var bi = p.Building(target)["breedInfo"] as JObject; if (bi != null) bi["breedRemainTime"] = 0; break; }
                    case 5: { var c = Convoy(p, target); if ((int?)c["status"] == 3) SetConvoy(p, c, 0, 0); break; }
                    case 10: { var c = Convoy(p, target); if ((int?)c["status"] == 1) SetConvoy(p, c, 1, 0); break; }
                    case 6: { var a = p.Dino(target)["activity"] as JObject; if (a != null) a["remainTime"] = 0; break; }
                    case 8: { var h = p.Building(target)["hatchInfo"] as JObject; if (h != null) h["remainTime"] = 0; break; }
                    case 9:
                        {
                            var d = p.Dino(target);
                            int recover = Math.Max(1, (int?)p.Data["config"]?["staminaRecoverTime"] ?? 1);
                            d["stamina"] = (int)d["stamina"] + (r.I("remainTime") + recover - 1) / recover;
                            break;
                        }
                }
                return null;
            });
        }

        Player NewPlayer(string pid)
        {
            var p = new Player { Uid = m_nextUid++, Pid = pid, Token = Guid.NewGuid().ToString("N").Substring(0, 16) };
            p.Data = (JObject)m_profile.DeepClone();
            var island = p.Data["islandInfo"] as JObject ?? new JObject();
            p.Data.Remove("islandInfo");
            int tid = (int?)island["tid"] ?? SeedInt("islandTid", 1);
            island["tid"] = tid;
            p.Islands[tid] = island;
            p.IslandTid = tid;
            if (string.IsNullOrEmpty((string)p.Data["name"])) p.Data["name"] = "Player" + p.Uid;
            if (p.Data["tribe"] == null) p.Data["tribe"] = 0;
            p.Order = Seeds["order"]?.DeepClone() as JObject;
            p.Market = Seeds["market"]?.DeepClone() as JObject;
            p.Goods = Seeds["goods"]?.DeepClone() as JArray ?? new JArray();
            return p;
        }
    }
}
