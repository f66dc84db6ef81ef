// Stand-in for the game server's economy routes: orders, items, market, store, convoys, quests, daily rewards,
// achievements, dock energy. Written from OrderDataMgr/OrderUI, StorageUI, MarketMgr/MarketData, StoreMgr,
// DailyRewardMgr, QuestMgr, AchievementItem and NetworkingInterface.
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
            // seeded from Seeds.market.
            On("/market/query", r => r.P.Market == null ? null : (JObject)r.P.Market.DeepClone());
            On("/market/buy", r =>
            {
                var p = r.P;
                var item = p.Market?.SelectTokens("config.marketItemGroups[*].marketItems[*]").FirstOrDefault(t => (int?)t["id"] == r.I("marketItemID"));
                if (item == null) throw new GameError(Refused, "no market item " + r.S("marketItemID"));
                foreach (var kv in (item["realPrice"] as JObject ?? new JObject()).Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), -(int)kv.Value);
                p.AddItem(CurrencyItems, (int)item["itemID"], 1);
                var info = Arr(p.Market, "info");
                var rec = info.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == (int)item["id"]);
                if (rec == null) info.Add(rec = new JObject { { "id", item["id"] }, { "buyTimes", 0 } });
                rec["buyTimes"] = (int)rec["buyTimes"] + 1;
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

            // Convoys (the Eleme delivery; ElemeMgr is not in the repository): {convoys[{index, remainTime, totalTime,
            // dinosaurs[], crops{}, isSending}]} seeded from Seeds.convoys.
            On("/convoy/query", r => new JObject { { "convoys", r.P.Convoys.DeepClone() } });
            On("/convoy/convoy", r =>
            {
                var p = r.P;
                var c = Convoy(p, r.I("index"));
                if (c == null) throw new GameError(Refused, "no convoy " + r.S("index"));
                var ids = ParseIds(r.S("dinoIds"));
                int time = (int?)c["totalTime"] ?? 0;
                foreach (int id in ids) p.Dino(id)["convoyRemainTime"] = time;
                c["dinosaurs"] = new JArray(ids);
                c["isSending"] = true;
                c["remainTime"] = time;
                return new JObject { { "convoy", c.DeepClone() } };
            });
            On("/convoy/skip", r =>
            {
                var c = Convoy(r.P, r.I("index"));
                if (c == null) throw new GameError(Refused, "no convoy " + r.S("index"));
                c["remainTime"] = 0;
                return new JObject { { "convoy", c.DeepClone() } };
            });
            On("/convoy/gain", r =>
            {
                var p = r.P;
                var c = Convoy(p, r.I("index"));
                if (c == null) throw new GameError(Refused, "no convoy " + r.S("index"));
                var gains = c["crops"] as JObject ?? new JObject();
                foreach (var kv in gains.Properties()) p.AddItem(CurrencyItems, int.Parse(kv.Name), (int)kv.Value);
                foreach (var id in (c["dinosaurs"] as JArray ?? new JArray()))
                {
                    var d = p.Dinos.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == (int)id);
                    if (d != null) d["convoyRemainTime"] = 0;
                }
                c["dinosaurs"] = new JArray();
                c["isSending"] = false;
                c["remainTime"] = 0;
                p.AddStat("convoyCount", 1);
                return new JObject { { "gains", gains.DeepClone() } };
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
            return p.Convoys.OfType<JObject>().FirstOrDefault(c => (int?)c["index"] == index);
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
