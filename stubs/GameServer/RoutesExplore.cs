// Stand-in for the game server's exploration routes (/map/*): written from ExploreMgr, Explore_FailUI,
// ExploreSurvivalMgr/ExploreMap and TribeTeamExploreMgr.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void ExploreRoutes()
        {
            On("/map/entry", r =>
            {
                var d = r.P.Dino(r.I("dinosaurID"));
                foreach (var other in r.P.Dinos) ((JObject)other).Remove("mapGroupID");
                d["mapGroupID"] = r.I("mapGroupID");
                return new JObject { { "dinosaursInfo", new JObject { { "dinosaurs", new JArray(d.DeepClone()) } } } };
            });

            // items: the gathered items as "id:n,..."; stamina: what the dinosaur has left. A run the server did not
            // see start (team, dream) has no dinosaur to answer.
            On("/map/complete", r =>
            {
                var p = r.P;
                foreach (var kv in ParseItems(r.S("items"))) p.AddItem(CurrencyItems, kv.Key, kv.Value);
                var d = ExploringDino(p);
                if (d == null) return null;
                d["stamina"] = r.I("stamina");
                if (r.I("end") == 1) d.Remove("mapGroupID");
                return new JObject { { "dinosaurInfo", d.DeepClone() } };
            });
            On("/map/revive", r => null);
            On("/map/die", r => { EndRun(r.P, 0); return null; });
            On("/map/quit", r => { EndRun(r.P, r.I("stamina")); return null; });

            // Survival map groups: Seeds.mapGroups[{groupID, maps[], remainTime, tags[]}].
            On("/map/query", r => new JObject { { "mapGroups", Seeds["mapGroups"]?.DeepClone() ?? new JArray() } });
        }

        static JObject ExploringDino(Player p)
        {
            return p.Dinos.OfType<JObject>().FirstOrDefault(d => d["mapGroupID"] != null);
        }

        static void EndRun(Player p, int stamina)
        {
            var d = ExploringDino(p);
            if (d == null) return;
            d["stamina"] = stamina;
            d.Remove("mapGroupID");
        }
    }
}
