#define ENABLED_SPRITE_ATLAS

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if ENABLED_SPRITE_ATLAS
using UnityEngine.SceneManagement;
#endif
using AssetBundles.Manager;
using ExtensionMethods;
using System.Text.RegularExpressions;
using System.Linq;

public class ResourceCacheMgr : SingletonMonoBehaviour<ResourceCacheMgr>
{
    public enum ResourceLoadingEvent
    {
        Initialize,
        Request,
        Response
    }

    public delegate void OnResourceLoadingEvent(string asset, ResourceCacheMgr.ResourceLoadingEvent loadingEvent);

    public enum CacheMode
    {
        None,
        CacheNoFlush,
        CacheWithFlushAll,
        CacheWithLRU, // Not implemented yet
    }

    public enum LoadSource
    {
        ResourcesOnly,
        ResourcesBeforeAssetBundle,
        AssetBundleOnly,
        AssetBundleBeforeResources
    }

    public enum LoadMode
    {
        Synchronize,
        Asynchronous,
    }

    public ResourceCacheMgr.OnResourceLoadingEvent OnResourceLoadingEventHandler;

    private readonly Dictionary<string, UnityEngine.Object> _cachedObjects = new Dictionary<string, UnityEngine.Object>();

    public ResourceCacheMgr.LoadSource LoadSourceSetting = ResourceCacheMgr.LoadSource.AssetBundleBeforeResources;

    public ResourceCacheMgr.LoadMode LoadModeSetting = ResourceCacheMgr.LoadMode.Asynchronous;

    public ResourceCacheMgr.CacheMode CacheModeSetting = ResourceCacheMgr.CacheMode.CacheNoFlush;

    public void Initialize()
    {
        this.OnResourceLoadingEventHandler.InvokeSafe(null, ResourceCacheMgr.ResourceLoadingEvent.Initialize);

        switch (LoadSourceSetting)
        {
            case ResourceCacheMgr.LoadSource.ResourcesOnly:
                break;

            case ResourceCacheMgr.LoadSource.ResourcesBeforeAssetBundle:
            case ResourceCacheMgr.LoadSource.AssetBundleOnly:
            case ResourceCacheMgr.LoadSource.AssetBundleBeforeResources:
                Utility.LogWarning("AssetBundleManager.Initialize()");
                AssetBundleManager.Initialize(true);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void Flush(bool callSystemGC)
    {
        switch (CacheModeSetting)
        {
            case ResourceCacheMgr.CacheMode.None:
            case ResourceCacheMgr.CacheMode.CacheNoFlush:
            case ResourceCacheMgr.CacheMode.CacheWithLRU:
                break;

            case ResourceCacheMgr.CacheMode.CacheWithFlushAll:
                _cachedObjects.Clear();
                Resources.UnloadUnusedAssets();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (callSystemGC)
            System.GC.Collect();
    }

    private void CacheAndCallback<T>(string path, T obj, Action<T> callback)
        where T : UnityEngine.Object
    {
        if (CacheModeSetting != ResourceCacheMgr.CacheMode.None && obj != null)
        {
            if (_cachedObjects.ContainsKey(path) == false)
                _cachedObjects.Add(path, obj);
        }

        callback.InvokeSafe(obj);
    }

    public void LoadAssetAsync<T>(string path, Action<T> callback)
        where T : UnityEngine.Object
    {
        Utility.LogWarningFormat("LoadAssetAsync: {0}", path);

        if (string.IsNullOrEmpty(path))
        {
            callback.InvokeSafe(null);
            return;
        }

        UnityEngine.Object cache;
        if (_cachedObjects.TryGetValue(path, out cache) && cache is T)
        {
            this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Request);

            callback.InvokeSafe(cache as T);

            this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Response);
            return;
        }

        switch (LoadSourceSetting)
        {
            case ResourceCacheMgr.LoadSource.ResourcesOnly:
                this.LoadAssetByResourcesAsync<T>(path, (obj1) =>
                {
                    this.CacheAndCallback(path, obj1, callback);
                });
                break;

            case ResourceCacheMgr.LoadSource.ResourcesBeforeAssetBundle:
                this.LoadAssetByResourcesAsync<T>(path, (obj1) =>
                {
                    if (obj1 != null)
                    {
                        this.CacheAndCallback(path, obj1, callback);
                        return;
                    }

                    this.LoadAssetByAssetBundleAsync<T>(path, (obj2) =>
                   {
                       this.CacheAndCallback(path, obj2, callback);
                   });
                });
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleOnly:
                this.LoadAssetByAssetBundleAsync<T>(path, (obj1) =>
                {
                    this.CacheAndCallback(path, obj1, callback);
                });
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleBeforeResources:
                this.LoadAssetByAssetBundleAsync<T>(path, (obj1) =>
                {
                    if (obj1 != null)
                    {
                        this.CacheAndCallback(path, obj1, callback);
                        return;
                    }

                    this.LoadAssetByResourcesAsync<T>(path, (obj2) =>
                    {
                        this.CacheAndCallback(path, obj2, callback);
                    });
                });
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public UnityEngine.Object Load(string path)
    {
        return LoadAsset<UnityEngine.Object>(path);
    }

    public Sprite LoadSprite(string path)
    {
        return LoadAsset<Sprite>(path);
    }

    private T LoadAsset<T>(string path)
        where T : UnityEngine.Object
    {
        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Request);

        if (string.IsNullOrEmpty(path))
            return null;

        UnityEngine.Object cached;
        if (_cachedObjects.TryGetValue(path, out cached) && cached is T)
            return cached as T;

        UnityEngine.Object value = null;

        switch (this.LoadSourceSetting)
        {
            case ResourceCacheMgr.LoadSource.ResourcesOnly:
                value = ResourceCacheMgr.LoadAssetByResources<T>(path);
                break;

            case ResourceCacheMgr.LoadSource.ResourcesBeforeAssetBundle:
                value = (UnityEngine.Object)ResourceCacheMgr.LoadAssetByResources<T>(path) ?? this.LoadAssetByAssetBundle<T>(path);
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleOnly:
                value = this.LoadAssetByAssetBundle<T>(path);
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleBeforeResources:
                value = (UnityEngine.Object)this.LoadAssetByAssetBundle<T>(path) ?? ResourceCacheMgr.LoadAssetByResources<T>(path);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (CacheModeSetting != ResourceCacheMgr.CacheMode.None && value != null && cached == null)
            _cachedObjects[path] = value;

        return value as T;
    }

    private IEnumerator IteratorLoad<T>(string path, Action<T> callback)
        where T : UnityEngine.Object
    {
        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Request);

        ResourceRequest loadRequest = Resources.LoadAsync<T>(path);

        yield return loadRequest;

        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Response);

        callback.InvokeSafe(loadRequest.asset as T);
    }

    private void LoadAssetByResourcesAsync<T>(string path, Action<T> callback)
        where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
        {
            callback.InvokeSafe(null);
            return;
        }

        if (LoadModeSetting == ResourceCacheMgr.LoadMode.Synchronize)
        {
            callback.InvokeSafe(LoadAssetByResources<T>(path));
            return;
        }

        StartCoroutine(IteratorLoad<T>(path, callback));
    }

    private static T LoadAssetByResources<T>(string path)
        where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
            return null;

        return Resources.Load<T>(path);
    }

    private T LoadAssetByAssetBundle<T>(string path)
        where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
            return null;

        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Request);

        // Load Asset Bundle.
        Regex regex = new Regex(@".*/(.*)");
        Match match = regex.Match(path);
        if (match.Success == true == false)
            return null;

        string assetBundleName = string.Format("{0}", match.Groups[1].Value.ToLower());
        string assetName = path.Split('/').Last();
        float startTime = Time.realtimeSinceStartup;
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAsset(assetBundleName, assetName, typeof(T), true);
        if (request == null)
            return null;

        T returnValue = request.GetAsset<T>();
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Utility.Log(assetName + (returnValue == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");

        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Response);

        return returnValue;
    }

    private IEnumerator IteratorRequest<T>(string path, Action<T> callback) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
        {
            callback.InvokeSafe(null);
            yield break;
        }

        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Request);

        // Load Asset Bundle.
        Regex regex = new Regex(@".*/(.*)");
        Match match = regex.Match(path);
        if (match.Success == true == false)
        {
            callback.InvokeSafe(null);
            yield break;
        }

        string assetBundleName = string.Format("{0}", match.Groups[1].Value.ToLower());
        string assetName = path.Split('/').Last();
        float startTime = Time.realtimeSinceStartup;
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAsset(assetBundleName, assetName, typeof(T), false);
        if (request == null)
        {
            callback.InvokeSafe(null);
            yield break;
        }
        yield return request;
        T returnValue = request.GetAsset<T>();
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Utility.Log(assetName + (returnValue == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");

        this.OnResourceLoadingEventHandler.InvokeSafe(path, ResourceCacheMgr.ResourceLoadingEvent.Response);

        callback.InvokeSafe(returnValue);
    }

    private void LoadAssetByAssetBundleAsync<T>(string path, Action<T> callback)
        where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
        {
            callback.InvokeSafe(null);
            return;
        }

        if (this.LoadModeSetting == ResourceCacheMgr.LoadMode.Synchronize)
        {
            callback.InvokeSafe(this.LoadAssetByAssetBundle<T>(path));
            return;
        }

        StartCoroutine(IteratorRequest<T>(path, callback));
    }

    public IEnumerator IteratorLoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        bool done = false;

        LoadSceneAsync(sceneName, mode, () =>
        {
            done = true;
        }
        );

        yield return new WaitUntil(() => done);
    }

    public void LoadSceneAsync(string sceneName, LoadSceneMode mode, Action callback)
    {
        Utility.LogWarningFormat("LoadSceneAsync: {0}", sceneName);

        if (string.IsNullOrEmpty(sceneName))
        {
            callback.InvokeSafe();
            return;
        }

        switch (LoadSourceSetting)
        {
            case ResourceCacheMgr.LoadSource.ResourcesOnly:
                LoadSceneBySceneManagerAsync(sceneName, mode, callback);
                break;

            case ResourceCacheMgr.LoadSource.ResourcesBeforeAssetBundle:
                LoadSceneBySceneManagerAsync(sceneName, mode, callback);
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleOnly:
                LoadSceneByAssetBundleAsync(sceneName, mode, callback);
                break;

            case ResourceCacheMgr.LoadSource.AssetBundleBeforeResources:
                LoadSceneByAssetBundleAsync(sceneName, mode, callback);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void LoadSceneBySceneManagerAsync(string sceneName, LoadSceneMode mode, Action callback)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            callback.InvokeSafe();
            return;
        }

        StartCoroutine(IteratorLoadSceneBySceneManagerAsync(sceneName, mode, callback));
    }

    public IEnumerator IteratorLoadSceneBySceneManagerAsync(string sceneName, LoadSceneMode mode, Action callback)
    {
        this.OnResourceLoadingEventHandler.InvokeSafe(sceneName, ResourceCacheMgr.ResourceLoadingEvent.Request);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, mode);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        this.OnResourceLoadingEventHandler.InvokeSafe(sceneName, ResourceCacheMgr.ResourceLoadingEvent.Response);

        callback.InvokeSafe();
    }

    public void LoadSceneByAssetBundleAsync(string sceneName, LoadSceneMode mode, Action callback)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            callback.InvokeSafe();
            return;
        }

        // Load Asset Bundle.
        string sceneAssetBundle = "scene_" + sceneName.ToLower();
        string levelName = sceneName;

        StartCoroutine(IteratorLoadSceneByAssetBundleAsync(sceneAssetBundle, levelName, mode == LoadSceneMode.Additive, callback));
    }

    public IEnumerator IteratorLoadSceneByAssetBundleAsync(string sceneAssetBundle, string levelName, bool isAdditive, Action callback)
    {
        this.OnResourceLoadingEventHandler.InvokeSafe(levelName, ResourceCacheMgr.ResourceLoadingEvent.Request);

        float startTime = Time.realtimeSinceStartup;
        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(sceneAssetBundle, levelName, isAdditive);
        if (request == null)
        {
            callback.InvokeSafe();
            yield break;
        }

        yield return StartCoroutine(request);
        if (request.IsError())
        {
            callback.InvokeSafe();
            yield break;
        }

#if ENABLED_SPRITE_ATLAS
        Scene loadedScene = SceneManager.GetSceneByName(levelName);
        SceneManager.SetActiveScene(loadedScene);
#endif

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Utility.Log("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");

        this.OnResourceLoadingEventHandler.InvokeSafe(levelName, ResourceCacheMgr.ResourceLoadingEvent.Response);

        callback.InvokeSafe();
    }
}
