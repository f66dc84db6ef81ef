/*
 * Bootstraps an exploration session when the scene runs without an object tagged Player. Awake
 * makes sure objects named _Core, UIRoot and EventSystem exist, points Core's canvas root at
 * UIRoot/Canvas_Overlay, sizes a GUI style to the screen and initializes DataMgr. Start then reads
 * the dinosaur and map data chosen by the inspector fields, fills ExploreMgr, builds the dinosaur
 * and starts a local exploration. DataMgr.Init in Awake has to run before the Start queries.
 */
using UnityEngine;
using Farmland.Data;
using Newtonsoft.Json;

//This file is just used for test purpose.
public class SimpleLevelLoader : MonoBehaviour
{
	public int m_avatar = 0;
	public int m_type = 1001;
	public int m_level = 10;
	public int m_mapLevel = 1;

	bool m_autoLoad = false;

	GUIStyle style = new GUIStyle ();
	Rect rect = new Rect ();


	void Awake ()
	{
		// When an object tagged Player already exists, auto-load stays false and neither Awake nor
		// Start changes anything.
		if (GameObject.FindGameObjectWithTag ("Player") == null) {
			m_autoLoad = true;
		}

		if (m_autoLoad == true) {
			if (GameObject.Find ("_Core") == null) {
				GameObject goCore = LoadAssetsInEditor ("Assets/Prefab/Other/Specials/BootSceneComponent/_Core.prefab");
				goCore.name = "_Core";
			}
			if (GameObject.Find ("UIRoot") == null) {
				GameObject goCore = LoadAssetsInEditor ("Assets/Prefab/Other/Specials/BootSceneComponent/UIRoot.prefab");
				goCore.name = "UIRoot";
			}


			if (GameObject.Find ("EventSystem") == null) {
				GameObject goEvent = LoadAssetsInEditor ("Assets/Prefab/Other/Specials/BootSceneComponent/EventSystem.prefab");
				goEvent.name = "EventSystem";
			}

			// GameObject.Find must locate Canvas_Overlay under UIRoot, because a null result makes
			// the .transform access throw.
			Core.Instance.m_canvasRoot = GameObject.Find ("UIRoot/Canvas_Overlay").transform;

			int width = Screen.width;
			int height = Screen.height;


			rect.width = width;
			rect.height = height;

			style.alignment = TextAnchor.UpperRight;

			// This is integer math: a screen 1920 pixels high gives 1920 * 2 / 50 = 76.
			style.fontSize = height * 2 / 50;
			style.normal.textColor = new Color (0.0f, 1f, 1f, 1.0f);

			Singleton<DataMgr>.Instance.Init ();
		}

	}

	/// <summary>
	/// Loads the assets in editor.
	/// </summary>
	/// <returns>The assets in editor.</returns>
	/// <param name="path">Path.</param>
	private GameObject LoadAssetsInEditor (string path, Transform parent = null)
	{
		return null;
	}

	void Start ()
	{
		if (m_autoLoad == true) {

			DinosaurBaseConfigData baseCfg = Singleton<DataMgr>.Instance.GenericSelect<DinosaurBaseConfigData> (DBQueryAction.select_dinobase, m_type.ToString ()) as DinosaurBaseConfigData;

			DinosaurUpgradeData upgradeData = Singleton<DataMgr>.Instance.GenericSelect<DinosaurUpgradeData> (DBQueryAction.select_dinolevel, m_type.ToString (), m_level.ToString ()) as DinosaurUpgradeData;


			// Both the base config and the level row must exist; if either query returns null, no
			// session is started.
			if (baseCfg != null && upgradeData!=null) {



				string strScene= UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

				ExploreMgr.Instance.CurLevelGroup = ChapterMgr.Instance.GetLevelGroup (1, 1);
				// The active scene name is quoted before the lookup, so a scene named Forest is
				// passed as 'Forest'.
				ExploreMgr.Instance.CurLevel = Singleton<DataMgr>.Instance.GenericSelect<MapData>(DBQueryAction.select_sp_get_map_by_scene,string.Format("'{0}'",strScene)) as MapData;
				ExploreMgr.Instance.CurDifLevel = Singleton<DataMgr>.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_mapLevel,m_mapLevel) as MapLevelData;

				DinosaurData dino = new DinosaurData ();
				dino.m_cfgData = baseCfg;


				if (m_avatar > 0) {
					upgradeData.avatar = m_avatar;
				}
				dino.m_upgradeData = upgradeData;
				dino.m_rtData = new DinosaurRuntimeData ();

				ExploreMgr.Instance.CurrentDinosaurData =dino;

                dino.CalcDinoBasic();
                dino.CalcDinoTalent();
                ExploreMgr.Instance.StartExplore_Local ();

			}
		}

	}

	private void FixTouchPad ()
	{
		UITouchPad.Instance.SetShow (true);
		Core.Instance.gameLocation = GameLocation.Explore;
	}
}
