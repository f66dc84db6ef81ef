// Stand-in for AssetBundles.Manager (the asset bundle manager plugin): written from the game's calls.
// The repository ships no asset bundles: an asset "in a bundle" is the engine's placeholder for its asset name
// (Resources.Load(assetName, type)), and a scene "in a bundle" is loaded from its scene manifest by SceneManager.
// Before Initialize the manager is not set up: loads log an error and return null, as the callers expect.
// Settings.CurrentSetting is a plain setting; null is the "not set up in the editor" case BootLoader reports.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace AssetBundles.Manager
{
    [Serializable]
    public class Settings
    {
        public static Settings CurrentSetting { get; set; } = new Settings();
        public string ServerURL = "";
    }

    /// <summary>An operation a coroutine can wait on (yield return it, or StartCoroutine(it)).</summary>
    public class AssetBundleLoadOperation : IEnumerator
    {
        internal Func<bool> m_isDone = () => true;
        public bool IsDone() { return m_isDone(); }
        public virtual bool IsError() { return false; }
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        internal Object m_asset;
        public T GetAsset<T>() where T : Object { return m_asset as T; }
        public override bool IsError() { return m_asset == null; }
    }

    public static class AssetBundleManager
    {
        static bool s_initialized;
        static AssetBundleManager() { Engine.ResetHooks += () => s_initialized = false; }

        /// <summary>Sets the manager up (there is no bundle manifest to fetch): the returned operation is done.</summary>
        public static AssetBundleLoadOperation Initialize(bool local)
        {
            s_initialized = true;
            return new AssetBundleLoadOperation();
        }

        /// <summary>The asset from its bundle; loadNow asks for it at once (it always is here).</summary>
        public static AssetBundleLoadAssetOperation LoadAsset(string assetBundleName, string assetName, Type type, bool loadNow)
        {
            if (!Ready("LoadAsset " + assetBundleName + "/" + assetName)) return null;
            return new AssetBundleLoadAssetOperation { m_asset = Resources.Load(assetName, type) };
        }

        /// <summary>Loads the scene that the bundle holds: done when SceneManager has loaded it.</summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            if (!Ready("LoadLevelAsync " + assetBundleName + "/" + levelName)) return null;
            AsyncOperation op = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            return new AssetBundleLoadOperation { m_isDone = () => op.isDone };
        }

        static bool Ready(string what)
        {
            if (!s_initialized) Debug.LogError("AssetBundleManager: " + what + " before Initialize");
            return s_initialized;
        }
    }
}
