/*
 * Loads a scene from an asset bundle at startup. Start checks that the AssetBundles manager has a
 * current setting and logs it, then runs Initialize to completion before InitializeLevelAsync.
 * After a successful load the named scene is made active and this loader object destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using AssetBundles.Manager;

public class BootLoader : MonoBehaviour {

	public string SceneName;
	public string SceneAssetBundle;
	public bool IsAdditive;
	// Use this for initialization
	IEnumerator Start () {		
		if (AssetBundles.Manager.Settings.CurrentSetting==null)
		{
			Utility.LogErrorFormat("AssetBundles.Manager not initalized in editor. Please set it in ABM first.");
			yield break;
		}


		Utility.LogWarningFormat("ServerURL: {0}",AssetBundles.Manager.Settings.CurrentSetting.ServerURL);
		Utility.LogWarningFormat("Settings.CurrentSetting: {0}", JsonUtility.ToJson(AssetBundles.Manager.Settings.CurrentSetting));

		yield return StartCoroutine(Initialize());
		yield return StartCoroutine(InitializeLevelAsync());
	}
	
	protected IEnumerator Initialize()
	{
		// With no SceneName the manager is not initialized here, but Start still goes on to
		// InitializeLevelAsync.
		if (string.IsNullOrEmpty(SceneName))
		{
			yield break;
		}

		// Keeps this object, and so its running coroutines, alive when a non-additive scene load
		// unloads the current scene.
		DontDestroyOnLoad(gameObject);
		var request = AssetBundles.Manager.AssetBundleManager.Initialize(true);		
		// A null request means there is nothing to wait for.
		if (request != null)
		{
			yield return StartCoroutine(request);
		}
	}	

	protected IEnumerator InitializeLevelAsync()
	{		

		float startTime = Time.realtimeSinceStartup;

		// IsAdditive decides whether the bundle scene is added to the open scenes or replaces
		// them.
		AssetBundleLoadOperation request = AssetBundles.Manager.AssetBundleManager.LoadLevelAsync(SceneAssetBundle, SceneName, IsAdditive);
		if (request == null)
		{
			Utility.LogErrorFormat("Scene Load error: {0},{1},{2}",SceneAssetBundle,SceneName,IsAdditive);
			yield break;
		}

		yield return StartCoroutine(request);
		// The error state is checked only after the load operation has finished.
		if (request.IsError())
		{
			Utility.LogErrorFormat("Scene Load request error: {0},{1},{2}",SceneAssetBundle,SceneName,IsAdditive);
			yield break;
		}

		// The scene is found by SceneName, so the name must match the scene loaded from the
		// bundle.
		UnityEngine.SceneManagement.Scene loadedScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(SceneName);
		UnityEngine.SceneManagement.SceneManager.SetActiveScene(loadedScene);

		float elapsedTime = Time.realtimeSinceStartup - startTime;

		Utility.Log("Finished loading scene " + SceneName  + " in " + elapsedTime + " seconds");

		// Only the success path destroys the loader; the error paths above leave it in place.
		Destroy(gameObject);
	}	
}
