// Stand-in for UnityEngine.SceneManagement (Unity engine API): written from the game's calls.
// A scene is loaded from its manifest, <Application.dataPath>/Scenes/<name>.json (plain JSON: root objects with
// name, tag, layer, active, position/rotation/scale, components with the inspector values the code reads ("@path"
// names a scene object, "@path:Type" its component, other strings name assets), children, and "placeholder": false
// for a container whose children the code makes itself). A scene without a
// manifest loads empty. Single loads destroy what is not DontDestroyOnLoad; loads finish at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Build indices here are positions in the ordinal-sorted list of manifest file names in the
    /// scene folder, not the Build Settings order Unity uses, and a name with no manifest gives -1.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1);
        internal static SceneData Assets = new SceneData("<assets>", -2);
        static SceneData s_active;
        static int s_nextHandle = 1;

        public readonly string name;
        public readonly int handle;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded;
        public SceneData(string name, int handle) { this.name = name; this.handle = handle; }

        internal static SceneData Active
        {
            get
            {
                if (s_active == null) { s_active = new SceneData("Untitled", s_nextHandle++) { isLoaded = true }; Loaded.Add(s_active); }
                return s_active;
            }
            set { s_active = value; }
        }
        internal static SceneData Create(string name)
        {
            var s = new SceneData(name, s_nextHandle++);
            Loaded.Add(s);
            return s;
        }
        internal static IEnumerable<GameObject> AllRoots()
        {
            return Loaded.SelectMany(s => s.roots).Concat(DontDestroy.roots).Where(g => !g.m_destroyed).ToArray();
        }
        internal static void ResetAll()
        {
            Loaded.Clear(); s_active = null;
            DontDestroy = new SceneData("DontDestroyOnLoad", -1);
            Assets = new SceneData("<assets>", -2);
            SceneManager.ResetLoads();
        }
    }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }
        public string name { get { return m_data?.name; } }
        public int handle { get { return m_data?.handle ?? 0; } }
        public bool isLoaded { get { return m_data != null && m_data.isLoaded; } }
        public bool IsValid() { return m_data != null; }
        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object o) { return o is Scene s && s.m_data == m_data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }
        static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
        static readonly List<KeyValuePair<SceneData, AsyncOperation>> s_unloads = new List<KeyValuePair<SceneData, AsyncOperation>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in-only setting: the folder of the scene manifests (default: Application.dataPath/Scenes).</summary>
        public static string ManifestFolder { get; set; }
        static string Folder { get { return ManifestFolder ?? Path.Combine(Application.dataPath, "Scenes"); } }

        internal static int BuildIndexOf(string name)
        {
            if (!Directory.Exists(Folder)) return -1;
            var names = Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList();
            return names.IndexOf(name);
        }

        public static Scene GetActiveScene() { return new Scene(SceneData.Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_data == null || !scene.m_data.isLoaded) return false;
            SceneData.Active = scene.m_data;
            return true;
        }
        public static Scene GetSceneByName(string name) { return new Scene(SceneData.Loaded.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity refuses to unload the last loaded scene and returns null with an error, but
            // this stub queues the unload of any valid scene, including the last one.
            if (scene.m_data == null) return null;
            var op = new AsyncOperation();
            s_unloads.Add(new KeyValuePair<SceneData, AsyncOperation>(scene.m_data, op));
            return op;
        }

        static string NameOf(int index)
        {
            var names = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList() : new List<string>();
            // In Unity an out-of-range build index logs an error and loads nothing, but here it
            // becomes a scene name such as "7", which then loads as an empty scene because no
            // manifest has that name.
            return index >= 0 && index < names.Count ? names[index] : index.ToString();
        }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation { m_progress = 0.1f };
            s_pending.Add(new PendingLoad { name = name, mode = mode, op = op });
            return op;
        }

        internal static void ResetLoads() { s_pending.Clear(); s_unloads.Clear(); }

        /// <summary>Called by the frame loop at the start of each frame: finishes queued loads and unloads.</summary>
        internal static void ProcessLoads()
        {
            foreach (var u in s_unloads.ToArray())
            {
                s_unloads.Remove(u);
                Unload(u.Key);
                u.Value.Complete();
            }
            foreach (PendingLoad p in s_pending.ToArray())
            {
                if (!p.op.allowSceneActivation) { p.op.m_progress = 0.9f; continue; }
                s_pending.Remove(p);
                Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Unload(SceneData s)
        {
            foreach (GameObject go in s.roots.ToArray()) Engine.DestroyNow(go);
            s.isLoaded = false;
            SceneData.Loaded.Remove(s);
            if (SceneData.Active == s) SceneData.Active = SceneData.Loaded.FirstOrDefault();
        }

        static void Load(string name, LoadSceneMode mode)
        {
            // Unity logs nothing when a scene loads, but this stub writes one log line for each
            // load.
            Debug.Log("SceneManager: loading scene " + name + " (" + mode + ")");
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in SceneData.Loaded.ToArray()) Unload(old);
            SceneData scene = SceneData.Create(name);
            if (mode == LoadSceneMode.Single || SceneData.Loaded.Count == 1) SceneData.Active = scene;
            string file = Path.Combine(Folder, name + ".json");
            var built = new List<GameObject>();
            if (File.Exists(file))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                    built = Manifest.Build(doc.RootElement, scene);
            }
            scene.isLoaded = true;
            foreach (GameObject go in built) go.ActivateTree();
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }
    }
}
