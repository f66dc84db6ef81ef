// Test helper: starts the game as the player does (server stand-in in-process, the Boot scene, frames stepped
// with a fixed delta), and lets a test act as a player would and read what the screen and the server show.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly GameServer.Server Server;
    public readonly string Persistent;
    static readonly string s_src = FindSrc();

    public Game(Action<GameServer.Server> configure = null, bool start = true)
    {
        // Statics left by the previous test's game are dropped before anything of this one is
        // created, so no leftover singleton or static event subscriber answers for it.
        FreshProcess();
        Engine.Reset();
        Debug.Echo = false;
        lock (Debug.Lines) { Debug.Lines.Clear(); Debug.Errors.Clear(); }
        // Time moves only by the delta each Engine.Frame is given, so a wait is counted in frames,
        // not wall-clock time.
        Time.SteppedClock = true;
        UnityEngine.Random.seed = 1; // the same random draws each run (animal AI, loot throws)
        UnityEngine.Application.dataPath = s_src;
        UnityEngine.Application.streamingAssetsPath = Path.Combine(s_src, "StreamingAssets");
        // A new persistent directory per test, so nothing an earlier test saved is read back.
        Persistent = Path.Combine(Path.GetTempPath(), "dino-tests", Guid.NewGuid().ToString("N"));
        UnityEngine.Application.persistentDataPath = Persistent;
        SystemInfo.deviceUniqueIdentifier = "test-device-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Port 0 asks for a free port; PointCoreAtServer reads the one in use from Server.Port
        // when Boot loads.
        Server = new GameServer.Server(0);
        // Runs before Start, so profile edits are in place before the first request is answered.
        configure?.Invoke(Server);
        Server.Start();
        // Subscribed before LoadScene, so the Boot scene's own load event is caught.
        SceneManager.sceneLoaded += PointCoreAtServer;
        if (start) SceneManager.LoadScene("Boot");
    }

    /// <summary>The Boot manifest names localhost:8084; tests run the server on a free port.</summary>
    void PointCoreAtServer(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Boot") return;
        foreach (ServerAddress a in UnityEngine.Object.FindObjectOfType<Core>().ServerAddresses)
            a.Address = a.Address.Replace("localhost:8084", "127.0.0.1:" + Server.Port);
    }

    /// <summary>Steps frames (1/30 s each) until the condition holds; network replies are waited for in real time.</summary>
    public void Until(Func<bool> condition, int maxFrames = 3000, string what = null)
    {
        // The condition is checked before each frame, so one that already holds costs no frame;
        // 3000 frames is 100 s of game time.
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return;
            Engine.Frame(1f / 30f);
            // A short sleep every fourth frame gives the in-process server time to answer.
            if (i % 4 == 0) Thread.Sleep(1);
        }
        Assert.True(condition(), "timed out waiting for " + (what ?? "condition") + "\nerrors:\n" + string.Join("\n", Debug.Errors.Take(10)));
    }

    /// <summary>Steps the given number of frames of 1/30 s.</summary>
    public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(1f / 30f); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    public static bool IsOpen<T>() where T : MonoBehaviour { var t = Find<T>(); return t != null && t.isActiveAndEnabled; }

    /// <summary>Every route the server received, by path.</summary>
    public int Requests(string path) { return Server.Received.Count(r => r.Path == path); }

    public void Dispose()
    {
        // Unsubscribed first, so a later test's Boot load never calls into this stopped game.
        SceneManager.sceneLoaded -= PointCoreAtServer;
        Server.Stop();
        Engine.Reset();
        // A directory that cannot be deleted is left behind rather than failing the test.
        try { Directory.Delete(Persistent, true); } catch (IOException) { }
    }

    /// <summary>Each test is a new start of the program: the game's and plugins' singletons and static event
    /// subscribers of the previous test's game are dropped, as a new process would not have them.</summary>
    static void FreshProcess()
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Assembly asm in new[] { typeof(Core).Assembly, typeof(iTween).Assembly })
            foreach (Type t in asm.GetTypes())
            {
                // Static fields of an open generic type cannot be set.
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsLiteral && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name.ToLowerInvariant().Contains("instance")))
                        f.SetValue(null, null);
                // A Singleton<> keeps its instance on the closed generic base, which DeclaredOnly
                // on t does not reach.
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                        b.GetField("_instance", flags).SetValue(null, null);
            }
    }

    static string FindSrc()
    {
        // A non-empty DINO_SRC takes precedence over the directory search.
        if (Environment.GetEnvironmentVariable("DINO_SRC") is string env && env.Length > 0) return env;
        // Walks up from the test output directory and then from the working directory to the
        // folder holding Assembly-CSharp.csproj, and uses its "src" folder.
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
                if (File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) return Path.Combine(dir, "src");
        throw new DirectoryNotFoundException("repository root (or set DINO_SRC)");
    }
}
