// Stand-in for the game server's player records: one JObject per player, seeded from profile.json (the `data`
// of /player/login for a new player), changed by the routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player
    {
        public int Uid;
        public string Pid;
        public string Token;
        /// <summary>The login data, less islandInfo (kept per island in Islands).</summary>
        public JObject Data;
        public Dictionary<int, JObject> Islands = new Dictionary<int, JObject>();
        public int IslandTid;
        /// <summary>State of answers that are not part of the login data.</summary>
        public JObject Order, Market;
        public long OrderCooldownEnd;
        public JArray Goods;
        public Dictionary<int, long> ConvoyEnds = new Dictionary<int, long>();
        public int NextEgg = 1, NextStone = 1;

        public JArray Dinos { get { return Arr(Obj(Data, "dinosaursInfo"), "dinosaurs"); } }
        public JArray Eggs { get { return Arr(Obj(Data, "eggsInfo"), "eggs"); } }
        public JArray Stones { get { return Arr(Obj(Data, "talentStoneInfo"), "talentStones"); } }
        public JObject Items { get { return Obj(Obj(Data, "itemsInfo"), "allItems"); } }
        public JObject Currency { get { return Obj(Data, "currencyInfo"); } }
        public JObject Statistics { get { return Obj(Data, "statistics"); } }
        public IEnumerable<JObject> Buildings { get { return Islands.Values.SelectMany(i => Arr(i, "buildings").OfType<JObject>()); } }
        public string Name { get { return (string)Data["name"]; } }
        public int Level { get { return (int?)Obj(Data, "levelInfo")["level"] ?? 1; } }
        public int Tribe { get { return (int?)Data["tribe"] ?? 0; } set { Data["tribe"] = value; } }

        public JObject Dino(int id)
        {
            var d = Dinos.OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == id);
            if (d == null) throw new GameError(Server.Refused, "no dinosaur " + id);
            return d;
        }

        public JObject Building(int id)
        {
            var b = Buildings.FirstOrDefault(x => (int?)x["id"] == id);
            if (b == null) throw new GameError(Server.Refused, "no building " + id);
            return b;
        }

        public JObject IslandOf(JObject building)
        {
            return Islands.Values.First(i => Arr(i, "buildings").Contains(building));
        }

        public JObject Egg(string id)
        {
            var e = Eggs.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == id);
            if (e == null) throw new GameError(Server.Refused, "no egg " + id);
            return e;
        }

        public void AddStat(string key, int n) { Statistics[key] = ((int?)Statistics[key] ?? 0) + n; }

        /// <summary>Adds (or with a negative n takes) an item; the currency items go to currencyInfo.</summary>
        public void AddItem(JObject currencyItems, int id, int n)
        {
            string cur = (string)currencyItems[id.ToString()];
            if (cur != null)
            {
                Currency[cur] = ((int?)Currency[cur] ?? 0) + n;
                return;
            }
            if (id == 5) { AddExp(currencyItems, n); return; } // experience (ItemType.Exp), as PlayerMgr.AddExp counts it
            int v = ((int?)Items[id.ToString()] ?? 0) + n;
            if (v > 0) Items[id.ToString()] = v;
            else Items.Remove(id.ToString());
        }

        /// <summary>Experience into levelInfo; each threshold of levelConfig passed grants that level's rewards and energy.</summary>
        void AddExp(JObject currencyItems, int n)
        {
            var lv = Obj(Data, "levelInfo");
            int exp = ((int?)lv["exp"] ?? 0) + n;
            JToken cfg;
            while ((cfg = Data["levelConfig"]?[Level.ToString()]) != null && Data["levelConfig"]?[(Level + 1).ToString()] != null && exp >= (int)cfg["xpToUpgrade"])
            {
                exp -= (int)cfg["xpToUpgrade"];
                lv["level"] = Level + 1;
                foreach (var kv in (cfg["rewards"] as JObject ?? new JObject()).Properties()) AddItem(currencyItems, int.Parse(kv.Name), (int)kv.Value);
                var dock = Obj(Data, "dockEnergyInfo");
                dock["curEnergy"] = ((int?)dock["curEnergy"] ?? 0) + ((int?)cfg["energy"] ?? 0);
            }
            lv["exp"] = exp;
        }

        public void AddCurrency(string key, int n) { Currency[key] = ((int?)Currency[key] ?? 0) + n; }

        /// <summary>The /player/login data: the record with the run-time fields filled in.</summary>
        public JObject LoginData(string notifyUrl)
        {
            Server.RefreshConvoys(this);
            var d = (JObject)Data.DeepClone();
            d["islandInfo"] = Islands[IslandTid].DeepClone();
            d["uid"] = Uid;
            d["name"] = Name;
            d["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            d["utcTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            d["notifyURL"] = notifyUrl;
            return d;
        }

        /// <summary>A dinosaur as ParseDinoData and ParseActivityData read it.</summary>
        public JObject NewDino(int tid, int stamina)
        {
            var d = new JObject
            {
                { "id", NextIdOf(Dinos) }, { "tid", tid }, { "level", 1 }, { "exp", 0 }, { "stamina", stamina },
                { "bid", 0 }, { "moodId", 2001 }, { "canSell", true }, { "incomeAt", 0 }, { "guardBId", 0 }, { "dream", 0 },
                { "lastRecoveredAt", 0 }, { "convoyRemainTime", 0 }, { "island", 0 }, { "hasRetired", false },
                { "groupLastTickAt", 0 }, { "slots", new JArray() }, { "activity", new JObject() },
            };
            Dinos.Add(d);
            return d;
        }

        static int NextIdOf(JArray a)
        {
            int max = 0;
            foreach (var t in a) { int v; if (int.TryParse((string)t["id"], out v) && v > max) max = v; }
            return max + 1;
        }

        static JObject Obj(JObject parent, string key) { return Server.Obj(parent, key); }

        static JArray Arr(JObject parent, string key) { return Server.Arr(parent, key); }
    }
}
