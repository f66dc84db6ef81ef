// Stand-in for the game server's dinosaur, egg, hatch, talent-stone and pedia routes: written from
// NetworkingInterface and the callbacks in ActivityDataMgr, BreedHouseUI, HatchEggMgr, HatchEggUI, TalentUI,
// UpgradeStoneUI and DinosaurDataMgr.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void DinosaurRoutes()
        {
            On("/dinosaur/sell", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                foreach (var s in Arr(d, "slots")) RemoveStone(r.P, (string)s["stoneId"]);
                d.Remove();
                return null;
            });

            On("/dinosaur/place", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                var b = r.P.Building(r.I("buildingID"));
                d["bid"] = b["id"];
                d["island"] = r.P.IslandOf(b)["tid"];
                d["hasRetired"] = false;
                return null;
            });

            On("/dinosaur/retire", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                d["hasRetired"] = true;
                d["bid"] = r.I("buildingID"); // the huge habitat's gate (AnimalDetail.RetireAnimal); login reads island 101
                d["island"] = 101;
                d["guardBId"] = 0;
                r.P.AddStat("habitatCount", 1);
                return null;
            });

            On("/dinosaur/gainIncome", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                r.P.AddCurrency("buble", r.I("income"));
                d["incomeAt"] = Now;
                return null;
            });

            On("/dinosaur/boring", r =>
            {
                var list = new JArray();
                foreach (int id in ParseIds(r.S("dinosaurIDs")))
                {
                    var d = r.P.Dinos.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == id);
                    if (d == null || (int?)d["moodId"] == 3004) continue; // only the dinos that turn bored now
                    d["moodId"] = 3004; // DinoMood.Boring
                    list.Add(d.DeepClone());
                }
                return new JObject { { "dinosaursInfo", new JObject { { "dinosaurs", list } } } };
            });

            On("/dinosaur/guard", r => { r.P.Building(r.I("buildingID")); r.P.Dino(r.I("dinosaurID"))["guardBId"] = r.I("buildingID"); return null; });
            On("/dinosaur/cancelGuard", r => { r.P.Dino(r.I("dinosaurID"))["guardBId"] = 0; return null; });
            On("/dinosaur/completeDream", r => { r.P.Dino(r.I("dinosaurID"))["dream"] = 0; return null; });

            // Activities (sleep, free roaming...): the dino's "activity" object from its record; started means
            // remainTime <= totalTime (ActivityDataMgr.ParseActivityData), so a finished one is set past totalTime.
            On("/dinosaur/beginActivity", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                var a = Obj(d, "activity");
                a["remainTime"] = (int?)a["totalTime"] ?? 0;
                return new JObject { { "dinosaurInfo", d.DeepClone() } };
            });
            On("/dinosaur/completeActivity", r =>
            {
                var p = r.P;
                var d = p.Dino(r.I("dinosaurID"));
                var a = Obj(d, "activity");
                bool fav = r.B("isFavourite");
                int resId = (int?)a[fav ? "fResID" : "resID"] ?? 0, resN = (int?)a[fav ? "fResAmount" : "resAmount"] ?? 0;
                if (resId != 0 && resN > 0) p.AddItem(CurrencyItems, resId, -resN);
                // The dino levels up past each threshold of Seeds.dinoXpToUpgrade (dinosaurLevel.xpToUpgrade), up to its last level.
                int exp = ((int?)d["exp"] ?? 0) + ((int?)a[fav ? "fXPForDino" : "xpForDino"] ?? 0), level = (int?)d["level"] ?? 1;
                var xpTo = Seeds["dinoXpToUpgrade"] as JObject;
                while (xpTo?[(level + 1).ToString()] != null && exp >= (int)xpTo[level.ToString()]) { exp -= (int)xpTo[level.ToString()]; level++; }
                d["exp"] = exp;
                d["level"] = level;
                d["moodId"] = 1001; // DinoMood.Happy: a done activity cheers the dino up
                var lv = Obj(p.Data, "levelInfo");
                lv["exp"] = ((int?)lv["exp"] ?? 0) + ((int?)a[fav ? "fXPForPlayer" : "xpForPlayer"] ?? 0);
                a["remainTime"] = ((int?)a["totalTime"] ?? 0) + 1;
                return new JObject { { "dinosaurInfo", d.DeepClone() } };
            });

            // Breeding: the pair stays in the breeding house's breedInfo until the egg is taken to the hatch cave.
            On("/dinosaur/breed", r =>
            {
                var p = r.P;
                var b = p.Building(r.I("buildingID"));
                var m = p.Dino(r.I("maleID"));
                var f = p.Dino(r.I("femaleID"));
                b["breedInfo"] = new JObject { { "breedRemainTime", SeedInt("breedTime", 60) }, { "breedDinosaurs", new JArray(m["id"], f["id"]) } };
                return new JObject { { "dinosaursInfo", new JObject { { "dinosaurs", new JArray(m.DeepClone(), f.DeepClone()) } } } };
            });

            // Warm up: the breeding house's egg goes into the hatch cave. The egg type is Seeds.breedEggTid (or the
            // first egg type the player has).
            On("/dinosaur/beginHatch", r =>
            {
                var p = r.P;
                var cave = p.Building(r.I("buildingID"));
                var house = p.Building(r.I("breedingHouseID"));
                house.Remove("breedInfo");
                int tid = SeedInt("breedEggTid", p.Eggs.Select(e => (int?)e["tid"]).FirstOrDefault() ?? 1);
                var egg = new JObject { { "id", "egg" + p.Uid + "_" + p.NextEgg++ }, { "tid", tid }, { "bid", cave["id"] } };
                p.Eggs.Add(egg);
                return PlaceEgg(cave, egg);
            });

            On("/dinosaur/placeEgg", r =>
            {
                var p = r.P;
                var cave = p.Building(r.I("buildingID"));
                var egg = p.Egg(r.S("eggID"));
                egg["bid"] = cave["id"];
                return PlaceEgg(cave, egg);
            });

            On("/dinosaur/sellEgg", r =>
            {
                var p = r.P;
                var egg = p.Egg(r.S("eggID"));
                foreach (var b in p.Buildings.Where(b => (string)(b["hatchInfo"] as JObject)?["eggID"] == (string)egg["id"]).ToList()) b.Remove("hatchInfo");
                egg.Remove();
                return null;
            });

            On("/dinosaur/setHatchTarget", r => { Hatch(r)["targetDinosaurTID"] = r.I("dinosaurTID"); return null; });
            On("/dinosaur/regulateHatchEnv", r =>
            {
                // t/h/i are the changes (RegulateEggParamItem.deltaParam) to the egg's environment.
                var h = Hatch(r);
                foreach (string k in new[] { "t", "h", "i" }) h["env"][k] = (int)h["env"][k] + r.I(k);
                foreach (var kv in ParseItems(r.S("costs"))) r.P.AddItem(CurrencyItems, kv.Key, -kv.Value);
                return null;
            });

            // The shell game (HatchEggUI): 12 shells; each holds the tag (1-based) of one possible child, and three
            // opened shells with the same tag hatch that child. The children are the hatch target, else
            // Seeds.eggChildren[egg tid], else the first dinosaur type the player has.
            On("/dinosaur/queryEgg", r =>
            {
                var h = Hatch(r);
                var shells = Shells(r.P, h);
                return new JObject
                {
                    { "useBirdNum", 0 }, { "hatchs", shells["hatchs"].DeepClone() }, { "pieces", shells["pieces"].DeepClone() },
                    { "tids", shells["tids"].DeepClone() }, { "weights", new JArray(((JArray)shells["tids"]).Select(t => 1)) },
                };
            });
            On("/dinosaur/hatch", r =>
            {
                var p = r.P;
                var cave = p.Building(r.I("buildingID"));
                var h = Hatch(r);
                var shells = Shells(p, h);
                int i = r.I("pieceIndex");
                var pieces = (JArray)shells["pieces"];
                var hatchs = (JArray)shells["hatchs"];
                if (i < 0 || i >= pieces.Count) throw new GameError(Refused, "no shell " + i);
                hatchs[i] = 1;
                int tag = (int)pieces[i];
                JToken newDino = "";
                if (Enumerable.Range(0, pieces.Count).Count(k => (int)pieces[k] == tag && (int)hatchs[k] > 0) >= pieces.Count / 4)
                {
                    var d = p.NewDino((int)shells["tids"][tag - 1], SeedInt("newDinoStamina", 100));
                    d["bid"] = cave["id"];
                    newDino = d.DeepClone();
                    var egg = p.Eggs.OfType<JObject>().FirstOrDefault(e => (string)e["id"] == (string)h["eggID"]);
                    if (egg != null) egg.Remove();
                    cave.Remove("hatchInfo");
                    var records = Obj(p.Islands[p.IslandTid], "hatchRecords");
                    records[(string)egg?["tid"] ?? "0"] = 1;
                }
                return new JObject { { "pieceIndex", i }, { "childrenTag", tag }, { "newDinosaur", newDino } };
            });

            On("/dinosaur/queryEggResult", r => null);
            On("/dinosaur/refreshEggResult", r => null);
            On("/dinosaur/getEggOfBuilding", r =>
            {
                var egg = r.P.Eggs.OfType<JObject>().FirstOrDefault(e => (int?)e["bid"] == r.I("buildingID"));
                if (egg != null) egg["bid"] = 0;
                return null;
            });

            On("/dinosaur/gainSinglePediaReward", r =>
            {
                var pedias = Arr(Obj(r.P.Data, "dinosaurPediaInfo"), "singlePedias");
                var pe = pedias.OfType<JObject>().FirstOrDefault(x => (int?)x["tid"] == r.I("dinosaurTID"));
                if (pe == null) pedias.Add(pe = new JObject { { "tid", r.I("dinosaurTID") } });
                pe["hasGot"] = true;
                return null;
            });
            On("/dinosaur/gainGenusPediaReward", r => null);
            On("/dinosaur/queryPedias", r => new JObject { { "dinosaurPediaInfo", Obj(r.P.Data, "dinosaurPediaInfo").DeepClone() } });

            // Talent stones: {id, tid, power} in talentStoneInfo.talentStones; a dino's slots[i] = {stoneId, lastTickAt}.
            On("/talent/equipStone", r =>
            {
                var p = r.P;
                var d = p.Dino(r.I("dinosaurID"));
                var slots = Arr(d, "slots");
                int slot = r.I("slot");
                while (slots.Count <= slot) slots.Add(new JObject { { "stoneId", "" }, { "lastTickAt", 0 } });
                string old = (string)slots[slot]["stoneId"];
                if (!string.IsNullOrEmpty(old) && old != r.S("stoneID")) RemoveStone(p, old);
                slots[slot] = new JObject { { "stoneId", r.S("stoneID") }, { "lastTickAt", Now } };
                return null;
            });
            On("/talent/unloadStone", r =>
            {
                foreach (var s in r.P.Dinos.SelectMany(d => Arr((JObject)d, "slots")).Where(s => (string)s["stoneId"] == r.S("stoneID")).ToList())
                    s["stoneId"] = "";
                return null;
            });
            // The new stone's type is Seeds.identifyStoneTid, else the first stone type the player has.
            On("/talent/identifyStone", r =>
            {
                var p = r.P;
                p.AddItem(CurrencyItems, r.I("itemID"), -System.Math.Max(1, r.I("itemNum")));
                p.AddCurrency("coin", -SeedInt("identifyStoneCoins", 100)); // the stone's authenticateCost (config: 1#100, coins)
                int tid = SeedInt("identifyStoneTid", p.Stones.Select(s => (int?)s["tid"]).FirstOrDefault() ?? 1);
                var stone = new JObject { { "id", "stone" + p.Uid + "_" + p.NextStone++ }, { "tid", tid }, { "power", 0 } };
                p.Stones.Add(stone);
                return new JObject { { "newTalentStone", stone.DeepClone() } };
            });
            On("/talent/upgradeStone", r =>
            {
                var p = r.P;
                var stone = p.Stones.OfType<JObject>().FirstOrDefault(s => (string)s["id"] == r.S("stoneID"));
                if (stone == null) throw new GameError(Refused, "no stone " + r.S("stoneID"));
                var costs = r.S("costs").Split(',').Where(c => c.Length > 0).ToList();
                foreach (var c in costs) RemoveStone(p, c);
                stone["power"] = ((int?)stone["power"] ?? 0) + costs.Count;
                return new JObject { { "talentStone", stone.DeepClone() } };
            });
        }

        static void RemoveStone(Player p, string id)
        {
            var s = p.Stones.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == id);
            if (s != null) s.Remove();
        }

        JObject PlaceEgg(JObject cave, JObject egg)
        {
            var h = new JObject
            {
                { "buildingID", cave["id"] }, { "eggID", egg["id"] }, { "targetDinosaurTID", 0 },
                { "remainTime", SeedInt("hatchTime", 60) }, { "regulateCDRemainTime", 0 },
                { "env", new JObject { { "t", 0 }, { "h", 0 }, { "i", 0 } } },
            };
            cave["hatchInfo"] = h;
            return new JObject { { "newEgg", egg.DeepClone() }, { "hatchInfo", h.DeepClone() } };
        }

        JObject Hatch(Req r)
        {
            var h = r.P.Building(r.I("buildingID"))["hatchInfo"] as JObject;
            if (h == null) throw new GameError(Refused, "no egg in building " + r.S("buildingID"));
            return h;
        }

        JObject Shells(Player p, JObject hatch)
        {
            var s = hatch["shells"] as JObject;
            if (s != null) return s;
            int target = (int?)hatch["targetDinosaurTID"] ?? 0;
            var egg = p.Eggs.OfType<JObject>().FirstOrDefault(e => (string)e["id"] == (string)hatch["eggID"]);
            JArray tids = target > 0 ? new JArray(target)
                : Seeds["eggChildren"]?[(string)egg?["tid"] ?? ""] as JArray
                ?? new JArray(p.Dinos.Select(d => (int?)d["tid"]).FirstOrDefault() ?? 1);
            int k = System.Math.Min(tids.Count, 4);
            s = new JObject
            {
                { "tids", new JArray(tids.Take(k)) },
                { "pieces", new JArray(Enumerable.Range(0, 12).Select(i => i % k + 1)) },
                { "hatchs", new JArray(Enumerable.Range(0, 12).Select(i => 0)) },
            };
            hatch["shells"] = s;
            return s;
        }
    }
}
