// Stand-in for UnityEngine.Resources (Unity engine API): written from the game's calls.
// The repository holds no art or prefabs: every path yields a blank placeholder (DESIGN.md), never null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static Resources() { Engine.ResetHooks += () => s_cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)LoadAny(path, typeof(T)); }
        public static Object Load(string path) { return LoadAny(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) { return LoadAny(path, systemTypeInstance); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_asset = LoadAny(path, type) };
            r.Complete();
            return r;
        }
        /// <summary>A folder of assets: the repository holds none, so the folder is empty.</summary>
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        /// <summary>The placeholder for a path: a prefab (GameObject) or a blank asset of the asked type.</summary>
        internal static Object LoadAny(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (type == typeof(Object)) type = GuessType(path);
            bool component = typeof(Component).IsAssignableFrom(type);
            Type key = component ? typeof(GameObject) : type;
            string k = key.FullName + ":" + path;
            if (!s_cache.TryGetValue(k, out Object o) || o == null)
            {
                o = key == typeof(GameObject) ? Placeholders.MakePrefab(path) : Placeholders.Asset(type, path.Substring(path.LastIndexOf('/') + 1));
                s_cache[k] = o;
            }
            return component ? ((GameObject)o).GetComponent(type) : o;
        }

        /// <summary>An untyped load: the asset kind follows the folder the path names.</summary>
        static Type GuessType(string path)
        {
            string p = path.ToLowerInvariant();
            if (p.StartsWith("materials/") || p.Contains("/materials/")) return typeof(Material);
            if (p.StartsWith("textures/") || p.StartsWith("pictures/")) return typeof(Texture2D);
            if (p.StartsWith("sound") || p.StartsWith("audio") || p.StartsWith("music")) return typeof(AudioClip);
            return typeof(GameObject);
        }
    }

    /// <summary>Base of StateMachineBehaviour.</summary>
    public class ScriptableObject : Object { }
}
