// Stand-in for the game server, as a program: serves 127.0.0.1 until stopped and logs each request.
// Usage: GameServer [--port N] [--profile path] [--status 0|1] [--ver M.B] [--notice text]
// (the port may also come from the environment variable GAMESERVER_PORT; default 8084).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_PORT"), out var envPort) ? envPort : 8084;
            string profile = null;
            int? status = null;
            string ver = null, notice = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--profile": profile = args[i + 1]; break;
                    case "--status": status = int.Parse(args[i + 1]); break;
                    case "--ver": ver = args[i + 1]; break;
                    case "--notice": notice = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }
            var s = new Server(port, profile) { Log = Console.Out };
            if (status != null) s.Status = status.Value;
            if (ver != null) s.Ver = ver;
            if (notice != null) s.MaintNotice = notice;
            s.Start();
            Console.WriteLine("game server stand-in on " + s.BaseUrl + " (entry: " + s.BaseUrl + "/status/server/query)");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (o, e) => stop.Set();
            stop.WaitOne();
            s.Stop();
            return 0;
        }
    }
}
