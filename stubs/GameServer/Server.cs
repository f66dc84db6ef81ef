// Stand-in for the game's server (entry query, logic routes, notify socket): written from the client's
// NetworkingService, NetworkingInterface and the callbacks that read the answers. Plain in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>One request as the server received it: route path and form fields (query string included).
    /// Messages the client sends on the notify socket are recorded with Path "/notify" and their JSON fields.</summary>
    public class ReceivedRequest
    {
        public string Path;
        public Dictionary<string, string> Form;
    }

    /// <summary>A plain refusal: answered as {"errcode":Code,...} in the layout the client's parser reads.</summary>
    public class GameError : Exception
    {
        public int Code;
        public GameError(int code, string msg) : base(msg) { Code = code; }
    }

    public partial class Server
    {
        // Error codes the client handles (src/Scripts_Windows/Data/GameErrorCode.cs); Refused is any other refusal.
        public const int Refused = 1;
        public const int TribeKick_MemberInTeam = 120015;
        public const int TeamCreate_CreatedTeam = 130001;
        public const int TeamFind_NotFound = 130002;
        public const int TeamOprate_NotMember = 130003;
        public const int TeamJoin_InTeam = 130004;
        public const int TeamJoin_MemberFull = 130005;
        public const int TeamJoin_TeamStart = 130006;
        public const int TeamJoin_PrivateTeam = 130008;
        public const int TeamJoin_OpenTeam = 130009;
        public const int TeamOprate_NotLeader = 130011;
        public const int TeamInviteOprate_NotFoundInvite = 131012;
        public const int TeamKick_KickSelf = 131013;
        public const int TeamInvite_InviteSelf = 131014;
        public const int PlayerRename_Repetition = 50006;

        // Entry query settings (tests of the start's refusals change these before the client asks).
        public int Status = 1;
        public string Ver = "0.61";
        public string MaintNotice = "";
        public string StoreUrl = "http://127.0.0.1/store";
        public string CdnUrl = "";
        public string RtmLocation = "local";
        public int RtmProjectId = 1;
        public int RtmPort = 13325;
        /// <summary>Where each request is logged (Program sets the console); null logs nothing.</summary>
        public TextWriter Log;

        /// <summary>Plain values the server cannot derive (orders, market, goods, map groups, new egg/stone types...):
        /// the "server" object of profile.json, left out of the login answer. Missing keys get plain defaults.</summary>
        public JObject Seeds;

        /// <summary>Changes the starting profile of new players once it is read (a test's own starting state).</summary>
        public Action<JObject> EditProfile;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        readonly int m_askedPort;
        readonly string m_profilePath;
        JObject m_profile;
        HttpListener m_listener;
        readonly object m_gate = new object();
        readonly List<ReceivedRequest> m_received = new List<ReceivedRequest>();
        readonly List<Player> m_players = new List<Player>();
        readonly Dictionary<int, Notify> m_sockets = new Dictionary<int, Notify>();
        int m_nextUid = 10001;

        public Server(int port = 8084, string profilePath = null)
        {
            m_askedPort = port;
            m_profilePath = profilePath ?? Path.Combine(AppContext.BaseDirectory, "profile.json");
            StartRoutes();
            BuildingRoutes();
            DinosaurRoutes();
            EconomyRoutes();
            TribeRoutes();
            ExploreRoutes();
        }

        /// <summary>Every request received so far, oldest first.</summary>
        public List<ReceivedRequest> Received
        {
            get { lock (m_received) { return m_received.ToList(); } }
        }

        public void Start()
        {
            m_profile = JObject.Parse(File.ReadAllText(m_profilePath));
            EditProfile?.Invoke(m_profile);
            if (Seeds == null) Seeds = m_profile["server"] as JObject ?? new JObject();
            m_profile.Remove("server");
            Port = m_askedPort != 0 ? m_askedPort : FreePort();
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(BaseUrl + "/");
            m_listener.Prefixes.Add("http://localhost:" + Port + "/"); // the Boot manifest's entry names localhost
            m_listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var l = m_listener;
            m_listener = null;
            // Notify sockets first, with a close frame: HttpListener.Close would otherwise write the upgrade
            // response headers again onto each open socket ("HTTP/1.1 101..."), which the client reads as a
            // frame (0x48: RSV1 set on a close opcode: "A non data frame is compressed").
            lock (m_sockets)
            {
                foreach (var n in m_sockets.Values)
                {
                    try { n.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000); } catch (Exception) { }
                    n.Socket.Abort();
                }
                m_sockets.Clear();
            }
            if (l != null) l.Close();
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        async Task AcceptLoop()
        {
            while (m_listener != null)
            {
                HttpListenerContext ctx;
                try { ctx = await m_listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        async Task Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.IsWebSocketRequest && path == "/notify")
            {
                await HandleNotify(ctx);
                return;
            }
            Dictionary<string, string> form;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) form = ParseForm(await r.ReadToEndAsync());
            foreach (var kv in ParseForm(ctx.Request.Url.Query.TrimStart('?'))) form[kv.Key] = kv.Value;
            int status = 200;
            string body;
            Func<Req, JObject> route;
            if (!m_routes.TryGetValue(path, out route))
            {
                status = 404;
                body = "not found";
            }
            else
            {
                try
                {
                    JObject data;
                    lock (m_gate) data = route(new Req(this, path, form));
                    body = new JObject { { "errcode", 0 }, { "data", data ?? new JObject() } }.ToString(Formatting.None);
                }
                catch (Exception e)
                {
                    // The client recovers the code from the exception text with Substring(1, len - 3) of the piece
                    // after "errcode": exactly two characters must follow the digits (",\n").
                    int code = e is GameError ? ((GameError)e).Code : Refused;
                    body = "{\"errcode\":" + code + ",\n\"msg\":" + JsonConvert.ToString(e.Message) + "}";
                }
            }
            // Kept once handled, so that what a test reads of the server's state after seeing the request includes it.
            lock (m_received) m_received.Add(new ReceivedRequest { Path = path, Form = form });
            if (Log != null) lock (Log) Log.WriteLine("{0} {1} {2} -> {3}", DateTime.Now.ToString("HH:mm:ss"), path,
                string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value)), body.Length > 300 ? body.Substring(0, 300) + "..." : body);
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static Dictionary<string, string> ParseForm(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (var pair in s.Split('&'))
            {
                if (pair.Length == 0) continue;
                int i = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                d[k] = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
            }
            return d;
        }

        // ---- notify socket: the client sends {"type":99,"uid":n} once open; pushes are {"type":T,...}.
        class Notify
        {
            public WebSocket Socket;
        }

        async Task HandleNotify(HttpListenerContext ctx)
        {
            WebSocket ws;
            try { ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket; }
            catch (Exception) { return; }
            var n = new Notify { Socket = ws };
            var buf = new byte[4096];
            int uid = 0;
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var sb = new StringBuilder();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close) break;
                        sb.Append(Encoding.UTF8.GetString(buf, 0, r.Count));
                    } while (!r.EndOfMessage);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    var msg = JObject.Parse(sb.ToString());
                    lock (m_received) m_received.Add(new ReceivedRequest { Path = "/notify", Form = msg.Properties().ToDictionary(p => p.Name, p => p.Value.ToString()) });
                    if (Log != null) lock (Log) Log.WriteLine("{0} /notify <- {1}", DateTime.Now.ToString("HH:mm:ss"), sb);
                    if ((int)msg["type"] == 99)
                    {
                        uid = (int)msg["uid"];
                        lock (m_sockets) m_sockets[uid] = n;
                    }
                }
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception) { }
            lock (m_sockets) { Notify cur; if (m_sockets.TryGetValue(uid, out cur) && cur == n) m_sockets.Remove(uid); }
        }

        /// <summary>Pushes a notify message to a player's socket, if it is open (in order, one at a time).</summary>
        public void Push(int uid, JObject msg)
        {
            Notify n;
            lock (m_sockets) if (!m_sockets.TryGetValue(uid, out n)) return;
            var bytes = Encoding.UTF8.GetBytes(msg.ToString(Formatting.None));
            if (Log != null) lock (Log) Log.WriteLine("{0} /notify -> {1}: {2}", DateTime.Now.ToString("HH:mm:ss"), uid, msg.ToString(Formatting.None));
            lock (n)
            {
                try { n.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000); }
                catch (Exception) { }
            }
        }

        void Push(IEnumerable<int> uids, JObject msg)
        {
            foreach (var u in uids) Push(u, msg);
        }

        // ---- routes
        readonly Dictionary<string, Func<Req, JObject>> m_routes = new Dictionary<string, Func<Req, JObject>>();

        void On(string path, Func<Req, JObject> handler) { m_routes[path] = handler; }

        /// <summary>The request as handlers see it: form fields and the player named by "uid".</summary>
        public class Req
        {
            public readonly string Path;
            public readonly Dictionary<string, string> Form;
            readonly Server m_server;
            Player m_player;

            public Req(Server s, string path, Dictionary<string, string> form) { m_server = s; Path = path; Form = form; }

            public string S(string k) { string v; return Form.TryGetValue(k, out v) ? v : ""; }
            public int I(string k) { int v; return int.TryParse(S(k), out v) ? v : 0; }
            public bool B(string k) { return S(k).Equals("true", StringComparison.OrdinalIgnoreCase) || S(k) == "1"; }

            public Player P
            {
                get
                {
                    if (m_player == null) m_player = m_server.FindPlayer(I("uid"));
                    if (m_player == null) throw new GameError(Refused, "unknown uid " + S("uid"));
                    return m_player;
                }
            }
        }

        Player FindPlayer(int uid) { return m_players.FirstOrDefault(p => p.Uid == uid); }

        // ---- small JSON helpers shared by the route files
        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        internal static JObject Obj(JObject parent, string key)
        {
            var o = parent[key] as JObject;
            if (o == null) { o = new JObject(); parent[key] = o; }
            return o;
        }

        internal static JArray Arr(JObject parent, string key)
        {
            var a = parent[key] as JArray;
            if (a == null) { a = new JArray(); parent[key] = a; }
            return a;
        }

        static int NextId(IEnumerable<JToken> items)
        {
            int max = 0;
            foreach (var t in items) { int v; if (int.TryParse((string)t["id"], out v) && v > max) max = v; }
            return max + 1;
        }

        /// <summary>"id:n,id:n" as the client writes item lists (Utility.ConvertItemListToNetItems).</summary>
        static List<KeyValuePair<int, int>> ParseItems(string s)
        {
            var list = new List<KeyValuePair<int, int>>();
            foreach (var part in (s ?? "").Split(','))
            {
                var kv = part.Split(':');
                int id, n;
                if (kv.Length == 2 && int.TryParse(kv[0], out id) && int.TryParse(kv[1], out n)) list.Add(new KeyValuePair<int, int>(id, n));
            }
            return list;
        }

        static List<int> ParseIds(string s)
        {
            var list = new List<int>();
            foreach (var part in (s ?? "").Split(',')) { int v; if (int.TryParse(part, out v)) list.Add(v); }
            return list;
        }

        int SeedInt(string key, int fallback)
        {
            var t = Seeds[key];
            return t != null && t.Type == JTokenType.Integer ? (int)t : fallback;
        }
    }
}
