// Stand-in for the game server's economy routes: orders, items, market, store, convoys, quests, daily rewards,
// achievements, dock energy. Written from OrderDataMgr/OrderUI, StorageUI, MarketMgr/MarketData, StoreMgr,
// DailyRewardMgr, QuestMgr, AchievementItem and NetworkingInterface.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void EconomyRoutes()
        {
            // The order (OrderDataMgr.SendQueryOrderListCallback): {DinosaurId, Require{level,tags[]}, hasBegan,
            // remainTime, totalTime, units[{needItemId,needItemNum,hasCompleted,gotoType,gatherMap[],rewards{}}],
            // extraReward{}}, seeded from Seeds.order; none answers no "order".
            On("/order/query", r =>
            {
                var p = r.P;
                if (p.Order == null) return null;
                if (!((bool?)p.Order["hasBegan"] ?? true))
                {
                    if (Now >= p.OrderCooldownEnd) RestartOrder(p);
                    else p.Order["remainTime"] = p.OrderCooldownEnd - Now;
                }
                return new JObject { { "order", p.Order.DeepClone() } };
            });
            On("/order/exchange", r =>
            {
                var p = r.P;
                var units = p.Order?["units"] as JArray;
                int i = r.I("index");
                if (units == null || i < 0 || i >= units.Count) throw new GameError(Refused, "no order unit " + i);
                var u = units[i];
                u["hasCompleted"] = true;
                int gotoType = (int?)u["gotoType"] ?? 0;
                if (gotoType == 1 || gotoType == 2) p.AddItem(CurrencyItems, (int)u["needItemId"], -(int)u["needItemNum"]);
                foreach (var kv in (u["rewards"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                return null;
            });
            On("/order/gainExtraReward", r =>
            {
                var p = r.P;
                if (p.Order == null) throw new GameError(Refused, "no order");
                var gains = p.Order["extraReward"] as JObject ?? new JObject();
                foreach (var kv in gains.Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                int cd = SeedInt("orderCooldown", 3600);
                p.Order["hasBegan"] = false;
                p.Order["remainTime"] = cd;
                p.Order["totalTime"] = cd;
                p.OrderCooldownEnd = Now + cd;
                return new JObject { { "gains", gains.DeepClone() } };
            });
            On("/order/selectDinosaur", r =>
            {
                if (r.P.Order == null) throw new GameError(Refused, "no order");
                r.P.Dino(r.I("dinosaurID"));
                r.P.Order["DinosaurId"] = r.I("dinosaurID");
                return null;
            });

            // Prices are the client's config; the server moves the items the request names.
            On("/item/sell", r => { foreach (var kv in ParseItems(r.S("items"))) r.P.AddItem(CurrencyItems, kv.Key, -kv.Value); return null; });
            On("/item/buy", r => { foreach (var kv in ParseItems(r.S("items"))) r.P.AddItem(CurrencyItems, kv.Key, kv.Value); return null; });
            On("/item/exchangeBlueprint", r => { foreach (var kv in ParseItems(r.S("items"))) r.P.AddItem(CurrencyItems, kv.Key, kv.Value); return null; });
            On("/item/buyEnergy", r =>
            {
                var ev = Obj(Obj(r.P.Data, "dailyEventInfo"), "event");
                ev["buyEnergyTimes"] = ((int?)ev["buyEnergyTimes"] ?? 0) + 1;
                return null;
            });

            // Market (MarketData's RootObject): {config{marketItemGroups[{marketItems[...]}],startTime,endTime}, info[{id,buyTimes}]}
            // seeded from Seeds.market; an item may carry "tid", the dinosaur or egg type it gives.
            On("/market/query", r => r.P.Market == null ? null : (JObject)r.P.Market.DeepClone());
            On("/market/buy", r =>
            {
                var p = r.P;
                var item = p.Market?.SelectTokens("config.marketItemGroups[*].marketItems[*]").FirstOrDefault(t => (int?)t["id"] == r.I("marketItemID"));
                if (item == null) throw new GameError(Refused, "no market item " + r.S("marketItemID"));
                foreach (var kv in (item["realPrice"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), -(int)kv.Value);
                var info = Arr(p.Market, "info");
                var rec = info.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == (int)item["id"]);
                if (rec == null) info.Add(rec = new JObject { { "id", item["id"] }, { "buyTimes", 0 } });
                rec["buyTimes"] = (int)rec["buyTimes"] + 1;
                // A dinosaur (itemType 5) or an egg (3) waits at the market building; its type is the item's "tid".
                int tid = (int?)item["tid"] ?? (int)item["itemID"];
                switch ((int?)item["itemType"] ?? 0)
                {
                    case 5:
                        var d = p.NewDino(tid, SeedInt("newDinoStamina", 100));
                        d["bid"] = r.I("buildingID");
                        return new JObject { { "newDinosaur", d.DeepClone() } };
                    case 3:
                        var egg = new JObject { { "id", "egg" + p.Uid + "_" + p.NextEgg++ }, { "tid", tid }, { "bid", r.I("buildingID") } };
                        p.Eggs.Add(egg);
                        return new JObject { { "newEgg", egg.DeepClone() } };
                }
                p.AddItem(CurrencyItems, (int)item["itemID"], 1);
                return null;
            });

            // Store goods (StoreItemData) from Seeds.goods. Goods paid with game currency (buyType 1) are granted
            // here; real-money goods only get "cdata" for the payment SDK, which answers unpaid: nothing is granted.
            On("/store/query", r => new JObject { { "goods", r.P.Goods.DeepClone() } });
            On("/store/buy", r =>
            {
                var p = r.P;
                var g = p.Goods.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == r.I("goodId"));
                if (g == null) throw new GameError(Refused, "no goods " + r.S("goodId"));
                if ((int?)g["buyType"] != 1) return new JObject { { "cdata", "order_" + p.Uid + "_" + g["id"] + "_" + Now } };
                foreach (var kv in (g["items"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                if (((int?)g["times"] ?? 0) == 0)
                    foreach (var kv in (g["firstPurchaseReward"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                foreach (var kv in (g["costs"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), -(int)kv.Value);
                g["times"] = ((int?)g["times"] ?? 0) + 1;
                return null;
            });

            // Convoys (ElemeMgr): convoyInfo[{index, status (0 idle, 1 sending, 2 reward, 3 cooling), leftTime,
            // totalTime, maxDinos, dinos[], crops{}}] in the login data; the rewards of a delivery are the convoy's
            // "rewards" {common{}, extra{}, trigger{dino:{}}}, else Seeds.convoyRewards.
            On("/convoy/query", r => new JObject { { "convoyInfo", RefreshConvoys(r.P).DeepClone() } });
            On("/convoy/convoy", r =>
            {
                var p = r.P;
                var c = Convoy(p, r.I("index"));
                if ((int?)c["status"] != 0) throw new GameError(Refused, "convoy " + r.S("index") + " is busy");
                foreach (var kv in (c["crops"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), -(int)kv.Value);
                var ids = ParseIds(r.S("dinoIds"));
                int time = (int?)c["totalTime"] ?? 0;
                int staminaCost = (int?)p.Data["config"]?["convoyStaminaCost"] ?? 0;
                foreach (int id in ids)
                {
                    var d = p.Dino(id);
                    d["stamina"] = ((int?)d["stamina"] ?? 0) - staminaCost;
                }
                c["dinos"] = new JArray(ids);
                SetConvoy(p, c, 1, time);
                return new JObject { { "convoy", RefreshConvoys(p).First(x => x == c).DeepClone() } };
            });
            On("/convoy/skip", r =>
            {
                var c = Convoy(r.P, r.I("index"));
                if ((int?)c["status"] == 3) SetConvoy(r.P, c, 0, 0);
                return new JObject { { "convoy", c.DeepClone() } };
            });
            On("/convoy/gain", r =>
            {
                var p = r.P;
                var c = Convoy(p, r.I("index"));
                if ((int?)c["status"] != 2) throw new GameError(Refused, "convoy " + r.S("index") + " has no reward");
                var rewards = c["rewards"] as JObject ?? Seeds["convoyRewards"] as JObject ?? new JObject();
                var lists = new[] { rewards["common"], rewards["extra"] }.Concat((rewards["trigger"] as JObject ?? new JObject()).Properties().Select(x => x.Value));
                foreach (var list in lists.OfType<JObject>())
                    foreach (var kv in list.Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                foreach (var id in (c["dinos"] as JArray ?? new JArray()))
                {
                    var d = p.Dinos.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == (int)id);
                    if (d != null) d["convoyRemainTime"] = 0;
                }
                c["dinos"] = new JArray();
                SetConvoy(p, c, 3, SeedInt("convoyCooldown", 60));
                p.AddStat("convoyCount", 1);
                return new JObject
                {
                    { "rewards", new JObject { { "common", rewards["common"] ?? new JObject() }, { "extra", rewards["extra"] ?? new JObject() }, { "trigger", rewards["trigger"] ?? new JObject() } } },
                    { "convoy", c.DeepClone() },
                };
            });

            On("/quest/complete", r =>
            {
                var quests = Arr(Obj(r.P.Data, "questsInfo"), "quests");
                if (!quests.Any(q => (int)q == r.I("questID"))) quests.Add(r.I("questID"));
                return null;
            });

            // Daily sign-in: today's gains are Seeds.drawGains; the cumulative rewards are the login's accConfig.
            On("/player/draw", r =>
            {
                var p = r.P;
                var ev = Obj(Obj(p.Data, "dailyEventInfo"), "event");
                if (((int?)ev["login"] ?? 0) >= 1) throw new GameError(Refused, "already drawn today");
                ev["login"] = 1;
                p.AddStat("drawCount", 1);
                var gains = Seeds["drawGains"] as JObject ?? new JObject();
                foreach (var kv in gains.Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                return new JObject { { "gains", gains.DeepClone() } };
            });
            On("/player/gainLoginDaysRewards", r =>
            {
                var p = r.P;
                int days = r.I("days");
                var info = Obj(p.Data, "loginDaysInfo");
                var gots = Arr(info, "gots");
                if (gots.Any(g => (int)g == days) || ((int?)info["days"] ?? 0) < days) throw new GameError(Refused, "reward of day " + days + " not open");
                var cfg = (p.Data["accConfig"] as JObject ?? new JObject()).Properties().Select(x => x.Value).FirstOrDefault(x => (int?)x["day"] == days);
                var gains = cfg?["rewards"] as JObject ?? new JObject();
                foreach (var kv in gains.Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                gots.Add(days);
                return new JObject { { "gains", gains.DeepClone() } };
            });

            On("/achievement/gain", r =>
            {
                var a = Obj(Obj(r.P.Data, "achievementInfo"), r.S("aid"));
                a["Star"] = ((int?)a["Star"] ?? 0) + 1;
                return null;
            });
        }

        static JObject Convoy(Player p, int index)
        {
            var c = RefreshConvoys(p).OfType<JObject>().FirstOrDefault(x => (int?)x["index"] == index);
            if (c == null) throw new GameError(Refused, "no convoy " + index);
            return c;
        }

        static void SetConvoy(Player p, JObject c, int status, int leftTime)
        {
            c["status"] = status;
            c["leftTime"] = leftTime;
            p.ConvoyEnds[(int)c["index"]] = Now + leftTime;
        }

        /// <summary>Counts the sending and cooling timers down (sending ends in reward, cooling in idle).</summary>
        internal static JArray RefreshConvoys(Player p)
        {
            var list = p.Data["convoyInfo"] as JArray;
            if (list == null)
            {
                if (p.Data["convoyInfo"] != null) return new JArray(); // not the list ElemeMgr reads: no convoys
                p.Data["convoyInfo"] = list = new JArray();
            }
            foreach (var c in list.OfType<JObject>())
            {
                int status = (int?)c["status"] ?? 0, index = (int?)c["index"] ?? 0;
                if (status != 1 && status != 3) continue;
                long end;
                if (!p.ConvoyEnds.TryGetValue(index, out end)) p.ConvoyEnds[index] = end = Now + ((int?)c["leftTime"] ?? 0);
                long left = Math.Max(0, end - Now);
                c["leftTime"] = left;
                if (left == 0) c["status"] = status == 1 ? 2 : 0;
                if (status == 1)
                    foreach (var id in (c["dinos"] as JArray ?? new JArray()))
                    {
                        var d = p.Dinos.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == (int)id);
                        if (d != null) d["convoyRemainTime"] = left;
                    }
            }
            return list;
        }

        void RestartOrder(Player p)
        {
            if (p.Order == null) return;
            p.Order["hasBegan"] = true;
            p.Order["remainTime"] = -1;
            foreach (var u in (p.Order["units"] as JArray ?? new JArray())) u["hasCompleted"] = false;
        }
    }
}
