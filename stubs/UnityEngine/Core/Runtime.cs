// Stand-in for Unity's runtime statics (Time, Application, Debug, SystemInfo, Screen, PlayerPrefs, GUIUtility,
// RenderSettings) and the inspector attributes (Unity engine API): written from the game's calls.
// Paths and the device id are settings that the player host and tests give.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_realOffset;
        public static float time { get; private set; }
        static float s_deltaTime;
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : s_deltaTime; } private set { s_deltaTime = value; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        internal static bool inFixedTimeStep;
        /// <summary>Real time in the player; in tests it follows the stepped frames, so timers never wait on the clock.</summary>
        public static float realtimeSinceStartup { get { return SteppedClock ? unscaledTime : (float)(s_clock.Elapsed.TotalSeconds - s_realOffset); } }
        /// <summary>Stand-in-only setting: realtimeSinceStartup follows the frames instead of the wall clock.</summary>
        public static bool SteppedClock { get; set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; frameCount = 0; timeScale = 1f;
            s_realOffset = s_clock.Elapsed.TotalSeconds;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        static string s_dataPath = Directory.GetCurrentDirectory();
        static string s_persistent = Path.Combine(Path.GetTempPath(), "dino-island", "persistent");
        static string s_streaming;

        /// <summary>Setting: the game's asset folder (src/ of the repository); scene manifests are read from dataPath/Scenes.</summary>
        public static string dataPath { get { return s_dataPath; } set { s_dataPath = value; } }
        /// <summary>Setting: defaults to dataPath/StreamingAssets.</summary>
        public static string streamingAssetsPath { get { return s_streaming ?? Path.Combine(s_dataPath, "StreamingAssets"); } set { s_streaming = value; } }
        /// <summary>Setting: where PlayerPrefs and the game's saved files live.</summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(s_persistent); return s_persistent; } set { s_persistent = value; } }
        /// <summary>
        /// platform, identifier and version are settable here with fixed defaults; Unity's are
        /// read-only and report the running build and device.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying { get { return true; } }
        public static string identifier { get; set; } = "com.dino.island";
        public static string version { get; set; } = "0.61";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>URLs the game asked to open (nothing is opened here).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.RequestQuit(); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Stand-in-only: errors and exceptions logged so far (tests read them).</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Stand-in-only: every line logged (tests read them); the console gets them too when Echo is on.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo { get; set; } = true;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (Lines)
            {
                Lines.Add(text);
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(text);
            }
            if (Echo) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
    }

    public static class SystemInfo
    {
        /// <summary>Setting: the device id the player host or a test gives.</summary>
        public static string deviceUniqueIdentifier { get; set; } = "dino-device-0001";
        /// <summary>
        /// A fixed text in this stub; Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }


    /// <summary>A fixed screen: 1280 x 720 at 160 dpi.</summary>
    public static class Screen
    {
        /// <summary>
        /// width, height and dpi can be set here and start at fixed values; Unity's are read-only
        /// and follow the real display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
    }


    /// <summary>PlayerPrefs kept in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                try { s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception) { s_values = null; }
                return s_values ?? (s_values = new Dictionary<string, string>());
            }
        }
        static PlayerPrefs() { Engine.ResetHooks += () => s_values = null; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        /// <summary>
        /// Only an explicit Save writes the file in this stub; Unity also writes PlayerPrefs to
        /// disk when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    /// <summary>
    /// systemCopyBuffer is only a string kept in memory here; Unity's reads and writes the
    /// operating system clipboard.
    /// </summary>
    public static class GUIUtility
    {
        /// <summary>The clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static float fogDensity { get; set; }
    }

    // ---- inspector attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    /// <summary>
    /// The header text is discarded in this stub; Unity's HeaderAttribute keeps it in its header
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}
