// Stand-in for the game server's building and island routes: written from NetworkingInterface's Send* calls and
// the callbacks in BuildingMgr, Build, Field, InternalDecorationUI and Core.
// A building is kept in islandInfo.buildings of its island in the game's BuildingJson form {id, tid, index, level,
// gridX, gridZ, angle, island} plus what BuildingDataMgr.ParseBuildingData reads: upgradeInfo{remainTime} while an
// upgrade is not collected, produceInfo[{resourceID, startAt}], incomeAt, bluePrintId; breedInfo and hatchInfo are
// read by BreedingMgr and HatchEggMgr.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void BuildingRoutes()
        {
            On("/building/buy", r => new JObject { { "newBuilding", NewBuilding(r, 0, true) } });

            On("/building/unpack", r =>
            {
                var bag = Arr(Obj(r.P.Data, "buildingBagInfo"), "decorations");
                var entry = bag.OfType<JObject>().FirstOrDefault(x => (int?)x["tid"] == r.I("buildingTID") && (int?)x["number"] > 0);
                if (entry == null) throw new GameError(Refused, "not in bag");
                entry["number"] = (int)entry["number"] - 1;
                if ((int)entry["number"] == 0) entry.Remove();
                return new JObject { { "newBuilding", NewBuilding(r, 1, false) } };
            });

            On("/building/pack", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                var bag = Arr(Obj(r.P.Data, "buildingBagInfo"), "decorations");
                var entry = bag.OfType<JObject>().FirstOrDefault(x => (int?)x["tid"] == (int)b["tid"]);
                if (entry == null) bag.Add(new JObject { { "tid", b["tid"] }, { "number", 1 } });
                else entry["number"] = (int)entry["number"] + 1;
                b.Remove();
                return null;
            });

            On("/building/delete", r => { r.P.Building(r.I("buildingID")).Remove(); return null; });

            On("/building/move", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                b["gridX"] = r.I("x");
                b["gridZ"] = r.I("z");
                b["angle"] = r.I("angle");
                return null;
            });

            // Unlocking a pre-placed level-0 building and upgrading both start the upgrade, whose duration is the
            // client's config: the server keeps upgradeInfo{remainTime:0} (ready to collect) until the reward is
            // collected, when the level goes up.
            On("/building/unlock", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                b["upgradeInfo"] = new JObject { { "remainTime", 0 } };
                return new JObject { { "newBuilding", b.DeepClone() } };
            });
            On("/building/upgrade", r => { r.P.Building(r.I("buildingID"))["upgradeInfo"] = new JObject { { "remainTime", 0 } }; return null; });
            On("/building/gainUpgradeRewards", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                b["level"] = ((int?)b["level"] ?? 0) + 1;
                b.Remove("upgradeInfo");
                return null;
            });

            // Farm center coins: collecting restarts its production time.
            On("/building/gainBuildingIncome", r =>
            {
                r.P.Building(r.I("buildingID"))["incomeAt"] = Now;
                r.P.AddCurrency("coin", r.I("income"));
                return null;
            });

            // Feed mill: one produceInfo entry per product started; collecting takes the oldest.
            On("/building/growResource", r =>
            {
                Arr(r.P.Building(r.I("buildingID")), "produceInfo").Add(new JObject { { "resourceID", r.I("resourceID") }, { "startAt", Now } });
                return null;
            });
            On("/building/harvestResource", r =>
            {
                var produce = Arr(r.P.Building(r.I("buildingID")), "produceInfo");
                if (produce.Count > 0) produce.RemoveAt(0);
                return null;
            });

            // Crops: the harvest is the field's resource (Seeds.resourceItems maps a resource id to its item id where
            // they differ); Field adds it itself, so "loots" holds only extra drops (none here).
            On("/building/harvestAutoGrowResource", r =>
            {
                r.P.Building(r.I("buildingID"))["incomeAt"] = Now;
                string item = (string)Seeds["resourceItems"]?[r.S("resourceID")] ?? r.S("resourceID");
                int n = r.I("resourceNum");
                if (n > 0) r.P.AddItem(CurrencyItems, int.Parse(item), n);
                return new JObject { { "loots", new JObject() } };
            });

            On("/building/installFurniture", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                int old = (int?)b["bluePrintId"] ?? 0;
                if (old != 0) r.P.AddItem(CurrencyItems, old, 1);
                r.P.AddItem(CurrencyItems, r.I("itemID"), -1);
                b["bluePrintId"] = r.I("itemID");
                return null;
            });
            On("/building/uninstallFurniture", r =>
            {
                var b = r.P.Building(r.I("buildingID"));
                if (((int?)b["bluePrintId"] ?? 0) != 0) r.P.AddItem(CurrencyItems, (int)b["bluePrintId"], 1);
                b["bluePrintId"] = 0;
                return null;
            });

            On("/island/entry", r =>
            {
                var p = r.P;
                int tid = r.I("islandTID");
                if (!p.Islands.ContainsKey(tid))
                    p.Islands[tid] = Seeds["islands"]?[tid.ToString()]?.DeepClone() as JObject ?? new JObject { { "tid", tid }, { "buildings", new JArray() } };
                p.Islands[tid]["tid"] = tid;
                p.IslandTid = tid;
                return new JObject { { "islandInfo", p.Islands[tid].DeepClone() } };
            });

            On("/island/unlockZone", r =>
            {
                var zones = Arr(Obj(r.P.Data, "unlockZonesInfo"), "unlockZones");
                if (!zones.Any(z => (int)z == r.I("zoneID"))) zones.Add(r.I("zoneID"));
                return null;
            });
        }

        JObject NewBuilding(Req r, int level, bool upgrading)
        {
            var p = r.P;
            int island = r.I("island");
            if (!p.Islands.ContainsKey(island)) p.Islands[island] = new JObject { { "tid", island }, { "buildings", new JArray() } };
            var list = Arr(p.Islands[island], "buildings");
            int tid = r.I("buildingTID");
            var b = new JObject
            {
                { "id", NextId(p.Buildings) }, { "tid", tid }, { "index", list.Count(x => (int?)x["tid"] == tid) + 1 },
                { "level", level }, { "gridX", r.I("x") }, { "gridZ", r.I("z") }, { "angle", r.I("angle") }, { "island", island },
            };
            if (upgrading) b["upgradeInfo"] = new JObject { { "remainTime", 0 } };
            list.Add(b);
            return (JObject)b.DeepClone();
        }
    }
}
