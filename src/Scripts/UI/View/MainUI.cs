/*
 * Drives the main screen's buttons and badges from player level and manager state, and routes each
 * button to a UI, a camera move onto a building, or a prompt to switch islands. OnEnter resolves
 * the tribe badge, subscribes five MsgMgr handlers and calls UpdateUI, the refresh that shows or
 * hides buttons by comparing the player level to unlock levels and recomputes every badge. OnExit
 * and OnDestroy detach the same five handlers. When a building's data exists but the building is
 * not loaded, the buttons set IslandSwitcher's focus id and offer Core.SwitchIsland in a message
 * box. Opening exploration starts a black loading screen that a one-shot OnExploreUILoaded handler
 * ends.
 */
using Farmland;
using Farmland.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI : BaseUI
{
	public Image m_imgBuildingRedDot;
	public Text m_txtBuildingCnt;
	public GameObject m_btnExplore;
	public GameObject m_exploreExclamation;
	public GameObject m_exploreRedDot;
	public GameObject m_btnAnimal;
	public GameObject m_btnBuilding;
	public GameObject m_buildGuideArrow;
	public OrderStateUI m_btnOrder;
	public GameObject m_orderRedDot;
	public GameObject m_orderExclamation;
	public GameObject m_orderArrow;
	public GameObject m_questRedDot;
	public Image m_imgQuestBreedIcon;
	public GameObject m_btnDinoMemo;
	public Image m_imgDinoMemoRedDot;
	public AutoHideTipUI m_questTipUI;
	public GameObject m_btnSwitchIsland;
	public GameObject m_btnMOrder;

	public GameObject m_morderRewardWarning;
	public GameObject m_morderNewWarning;
	public Text m_morderNewNum;
	public GameObject m_btnTribe;
	public GameObject m_btnBreeding;

	public GameObject m_btnDailyReward;
	public GameObject m_btnDailyMission;
	public GameObject m_dailyMissionReddot;

	/// <summary>
	/// Set when the order button only moved the camera to an unbuilt or upgrading board; while
	/// true, UpdateOrderRedDot keeps the order arrow hidden. Nothing in this class clears it.
	/// </summary>
	private bool m_clickOrder = false;

	public override void OnEnter(params object[] objs)
	{
		gameObject.SetActive(true);
		// Must come before UpdateUI, which calls UpdateTribeRedDot when the tribe button is
		// active, and that method writes to these two fields.
		m_tribeRequest = transform.Find("bottomRoot/btnClan/imgTribeRedDot").gameObject;
		m_tribeRequestNum = m_tribeRequest.transform.Find("txtTribeRedDot").GetComponent<Text>();
		Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateMOrderNum, ShowEnoughMOrderNum);
		UpdateUI();

		// Every handler attached here is detached in both OnExit and OnDestroy, so all three lists
		// have to stay in step.
		Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateMainUI, UpdateUI);
		Singleton<MsgMgr>.Instance.Attach(MsgType.OpenOrderBoard, OpenOrderBoard);
		Singleton<MsgMgr>.Instance.Attach(MsgType.OpenExplore, OpenExplore);
		Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateBuildingListGuide, UpdateBuildingListGuide);
	}

	public override void OnExit()
	{
		base.OnExit();
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateMainUI, UpdateUI);
		Singleton<MsgMgr>.Instance.Detach(MsgType.OpenOrderBoard, OpenOrderBoard);
		Singleton<MsgMgr>.Instance.Detach(MsgType.OpenExplore, OpenExplore);
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateMOrderNum, ShowEnoughMOrderNum);
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateBuildingListGuide, UpdateBuildingListGuide);

	}

	/// <summary>
	/// Repeats OnExit's detaches to cover the object being destroyed without OnExit having run.
	/// </summary>
	private void OnDestroy()
	{
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateMainUI, UpdateUI);
		Singleton<MsgMgr>.Instance.Detach(MsgType.OpenOrderBoard, OpenOrderBoard);
		Singleton<MsgMgr>.Instance.Detach(MsgType.OpenExplore, OpenExplore);
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateMOrderNum, ShowEnoughMOrderNum);
		Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateBuildingListGuide, UpdateBuildingListGuide);
	}

	/// <summary>
	/// Tribe badge and its count text, resolved by hierarchy path in OnEnter rather than assigned
	/// like the public fields.
	/// </summary>
	private GameObject m_tribeRequest;
	private Text m_tribeRequestNum;

	/// <summary>
	/// Message-handler signature; refreshes the memo badge only when its image is assigned.
	/// </summary>
	private void ReadNewDinos_Handler(params object[] param)
	{
		if (m_imgDinoMemoRedDot != null)
		{
			UpdateDinoMemoRedDot();
		}
	}

	/// <summary>
	/// 动物
	/// </summary>
	public void OnBtnAnimalList()
	{
		// Clicks are ignored while BuildingDataMgr reports CanClick as false; several buttons here
		// share this guard.
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}

		Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, DinoGotoHabitatCallback, null, DinoListType.Normal);
	}

	/// <summary>
	/// Finds the building that houses the dino currently selected in DinoListDataMgr, exits the
	/// current UI, then opens that building's stable UI. The house must be a loaded Stable, because
	/// the results are used without checks.
	/// </summary>
	private void DinoGotoHabitatCallback()
	{
		BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingData (DinoListDataMgr.Instance.CurrentDinoData.m_rtData.m_curHouse);

		Singleton<UIMgr>.Instance.Exit();

		Farmland.Build build = BuildingMgr.Instance.GetBuildingByID (buildingData.m_rtData.m_id);

		Stable stable = build as Stable;

		stable.OpenStableUI ();
	}

	/// <summary>
	/// 岛内设施
	/// </summary>
	public void OnBtnBuildingList()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}

		BuildingListUI.Open();
	}

	/// <summary>
	/// 探险
	/// </summary>
	public void OnBtnExplore()
	{
		OpenExplore();
	}

	public void OpenExplore(params object[] objs)
	{

		Dock dock1 = BuildingMgr.Instance.GetBuilding((int)BuildingType.DOCK, 1) as Dock;
		DinoEggData be1 = dock1 != null ? DinoEggMgr.Instance.GetBuilidngEggData(dock1.buildData.m_rtData.m_id) : null;
		// && binds tighter than ||, so this reads "dock 1 holds a dino, or an egg exists for it".
		// be1 is non-null only when dock1 is, so dock1 is never null inside. In that case the
		// camera only focuses the dock and nothing opens.
		if (dock1 != null && dock1.buildData.DinoData != null || be1 != null)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(dock1.gameObject);
			return;
		}

		ExploreEntryParam param = null;
		// When arguments are given, they must hold at least two boxed ints: the world id, then the
		// island id.
		if (objs != null && objs.Length > 0)
		{
			param = new ExploreEntryParam();
			param.m_world = (int)(objs [0]);
			param.m_island = (int)objs [1];
		}

		BuildingData bd = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.DOCK);

		// A dock above level 0 either has a dino to deal with first, or leads to the explore
		// entry. Level 0 or missing dock data falls to the else branch.
		if(bd != null && bd.m_rtData.m_level > 0)
		{
			if(bd.DinoData != null)
			{
				if(dock1 != null)
				{
					Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(dock1.gameObject);
                    dock1.OpenExploreEntry(param);
				}
				else
				{
					IslandSwitcher.Instance.CameraFocusBuildingID = bd.m_rtData.m_id;
					Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0053"), false);
				}
			}
			else
			{
				// No dino on the dock: the world resets to 0 and the chart comes from the
				// requested world's type minus one (type 2 gives (Chart)1), or stays Common
				// without parameters.
				ExploreMgr.Instance.CurrentWorld = 0;

				Chart chart = Chart.Common;
                if (param != null)
                {
                    chart = (Chart)(ChapterMgr.Instance.GetWorldById(param.m_world).type - 1);
                }

                // Attached before the coroutine starts, so the handler is already listening when
                // the opened explore UI sends its loaded message.
                Singleton<MsgMgr>.Instance.Attach(MsgType.OnExploreUILoaded, FinishLoad);
				GameLoader.Instance.BlackLoading();
				StartCoroutine(ShowExploreUI(chart,param));
            }
		}
		else
		{
			// Dock not built: if it is loaded, show a tip and focus it. If only its data exists,
			// offer an island switch with a different text key. With no dock data at all, nothing
			// happens.
			if(dock1 != null)
			{
				Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0002"));
				Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(dock1.gameObject);
			}
			else if (bd != null)
			{
				IslandSwitcher.Instance.CameraFocusBuildingID = bd.m_rtData.m_id;
				Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0054"), false);
			}
		}
	}

    /// <summary>
    /// Waits half a second of scaled game time before opening the explore entry UI with the chosen
    /// chart and logging the analytics event.
    /// </summary>
    IEnumerator ShowExploreUI(Chart chart, ExploreEntryParam param)
    {
        yield return new WaitForSeconds(0.5f);

        Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreEntryUI, chart, param);
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_explore_entry_icon);
    }

	/// <summary>
	/// Detaching inside the handler makes it fire once for each explore opening, matching the
	/// single Attach in OpenExplore.
	/// </summary>
	private void FinishLoad(params object[] objs)
	{
		GameLoader.Instance.FinishLoading();
		Singleton<MsgMgr>.Instance.Detach(MsgType.OnExploreUILoaded, FinishLoad);
	}

	#region 任务单看板

	/// <summary>
	/// 任务单
	/// </summary>
	public void OnBtnOrder()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}

		OpenOrderBoard();

	}

	/// <summary>
	/// A board above level 0 in upgrade stage Free is usable. If it has a pending dino, that is
	/// collected through CollectEgg when the board is loaded, or an island switch is offered.
	/// Without a dino, OrderUI opens. An unusable but loaded board only gets the camera. Otherwise
	/// an island switch is offered.
	/// </summary>
	public void OpenOrderBoard(params object[] param)
	{
		BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.ORDER_BOARD);
		if (buildingData == null)
		{
			return;
		}
		Farmland.Build build = BuildingMgr.Instance.GetBuilding((int)BuildingType.ORDER_BOARD, 1);
		if (buildingData.m_rtData.m_level > 0 && buildingData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free)
		{
			if (buildingData.DinoData != null)
			{
				if (build != null)
				{
					build.CollectEgg();
				}
				else
				{
					IslandSwitcher.Instance.CameraFocusBuildingID = buildingData.m_rtData.m_id;
					Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0051"), false);
				}
			}
			else
			{
				Singleton<UIMgr>.Instance.OpenUI(UIResource.OrderUI);
			}
		}
		else if(build != null)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
			// Set before UpdateOrderRedDot so that this refresh already hides the order arrow.
			m_clickOrder = true;
			UpdateOrderRedDot();
		}
		else
		{
			IslandSwitcher.Instance.CameraFocusBuildingID = buildingData.m_rtData.m_id;
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0052"), false);
		}
	}
#endregion

	/// <summary>
	/// Forwards to the loaded breeding house's tap handler as if it had been tapped in the world,
	/// with no level or upgrade check. When the breeding house is not loaded, it offers a switch
	/// using the same text key as the order board, Eleme and Tribe prompts.
	/// </summary>
	public void OnBtnBreedingHouse()
	{
		BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.BreedingHouse);
		if (buildingData == null)
		{
			return;
		}
		var building = BuildingMgr.Instance.GetBuildingByID(buildingData.m_rtData.m_id);
		if (building == null)
		{
			IslandSwitcher.Instance.CameraFocusBuildingID = buildingData.m_rtData.m_id;
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0052"), false);
			return;
		}
		building.On_SimpleTap();
	}

	public void OnBtnChangeIsland()
	{
		Core.Instance.SwitchIsland();
	}

	public void OnBtnDailyReward()
	{
		Singleton<UIMgr>.Instance.OpenUI(UIResource.DailyRewardAllUI);
	}

    public void OnBtnDailyMission()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.DailyMissionUI);
    }

	/// <summary>
	/// 朋友
	/// </summary>
	public void OnBtnFriends()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}
		Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0015"));
	}

	/// <summary>
	/// 任务
	/// </summary>
	public void OnBtnQuest()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}

		// With no quests, a localized tip is shown instead of the quest UI.
		if (QuestMgr.Instance.GetQuestCount() > 0)
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.QuestUI);
		}
		else
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0016"));
		}
	}

	/// <summary>
	/// 图鉴
	/// </summary>
	public void OnBtnDinoMemo()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}

		Singleton<UIMgr>.Instance.OpenUI(UIResource.PokedexUI);
	}
		
	/// <summary>
	/// 设置
	/// </summary>
	public void OnBtnSetting()
	{
		Singleton<UIMgr>.Instance.OpenUI(UIResource.SettingPanelUI);
	}

	/// <summary>
	/// 饲喂台
	/// </summary>
	public void OnBtnEleme()
	{
		if (!BuildingDataMgr.Instance.CanClick)
		{
			return;
		}
		OpenEleme();
	}

	/// <summary>
	/// Usable means loaded, above level 0 and in stage Free: focus the building and open ElemeUI.
	/// If it is loaded but not usable, only focus it. If it is not loaded, offer an island switch.
	/// </summary>
	private void OpenEleme()
	{
		BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.Eleme);
		if (buildingData == null)
		{
			return;
		}
		Farmland.Build build = BuildingMgr.Instance.GetBuilding((int)BuildingType.Eleme, 1);

		if (build != null && buildingData.m_rtData.m_level > 0 && buildingData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
			Singleton<UIMgr>.Instance.OpenUI(UIResource.ElemeUI);
		}
		else if(build != null)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
		}
		else
		{
			IslandSwitcher.Instance.CameraFocusBuildingID = buildingData.m_rtData.m_id;

			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0052"), false);
		}
	}

	public void OnBtnTribe()
	{
		OpenTribe();
	}

	private void OpenTribe()
	{
		BuildingData buildingData = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.Tribe);
		if (buildingData == null)
		{
			return;
		}
		Farmland.Build build = BuildingMgr.Instance.GetBuilding((int)BuildingType.Tribe, 1);

		// Same usable test as OpenEleme.
		if (build != null && buildingData.m_rtData.m_level > 0 && buildingData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);

			// A player already in a tribe (non-zero id) first requests the member count with
			// Core's callback. Otherwise MainUI is exited before TribeUI opens.
			if( PlayerMgr.Instance.playerInfo.m_tribeId != 0)
			{
				Singleton<TribeMgr>.Instance.SendToGetTribeMemberNum(PlayerMgr.Instance.playerInfo.m_tribeId, Core.Instance.OpenTribeUICallBack);
			}
			else
			{
				Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
				Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeUI);
			}
		}
		else if(build != null)
		{
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
		}
		else
		{
			IslandSwitcher.Instance.CameraFocusBuildingID = buildingData.m_rtData.m_id;

			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, Core.Instance.SwitchIsland, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0052"), false);
		}
	}

	#region 按钮红点刷新

	/// <summary>
	/// Counts level-1 building slots that are unlocked but not yet built. Candidates are configs
	/// that are not init, have a function other than 10 or 12, and belong to the current island.
	/// For example, with unlock levels 3, 3, 8 and 4 at player level 5, three slots count; if one
	/// of them is built, the badge shows 2.
	/// </summary>
	private void UpdateBuildRedDot()
	{
		int redDotCnt = 0;
		bool hasLockBuilding = false;
		int hasBuildingCnt = 0;

        Dictionary<int, BuildingBaseConfigData> dic = BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
		List<BuildingBaseConfigData> buildList = new List<BuildingBaseConfigData>();
		foreach (BuildingBaseConfigData bbcd in dic.Values)
		{
			if (bbcd.init)
				continue;
			if (bbcd.function == 10 || bbcd.function == 12)
				continue;
			if (bbcd.island != Singleton<IslandDataMgr>.Instance.CurrentIsland.id)
				continue;
            buildList.Add(bbcd);
		}
		for (int i = 0; i < buildList.Count; i++)
		{
			List<BuildingUpgradeData> upgradeList = BuildingDataMgr.Instance.GetBuildingUpgradeDatasByTypeAndLevel(buildList[i].id, 1);
			for (int j = 0; j < upgradeList.Count; j++)
			{
				BuildingUpgradeData bud = upgradeList[j];
				bool show = PlayerMgr.Instance.playerInfo.m_level >= bud.unlockLevel;
				if (!show)
					continue;
				// Becomes true once any unlocked slot is found; it controls whether the building
				// button is visible.
				hasLockBuilding = show;
				BuildingData bd = BuildingDataMgr.Instance.GetBuildingDataByTypeAndIndex(bud.buildingID, bud.buildingIndex);
				int haveBuilding = 0;
				if (bd != null)
					haveBuilding = 1;
				hasBuildingCnt += haveBuilding;
				// Each type-and-index slot can hold one building, so a slot adds 1 when its
				// building data is missing and 0 when it exists.
				int maxCnt = 1;
				redDotCnt += (maxCnt - haveBuilding);
			}
		}

		m_txtBuildingCnt.text = redDotCnt.ToString();
		m_imgBuildingRedDot.gameObject.SetActive(redDotCnt > 0);

		if (!Core.Instance.m_editorMode)
		{
			m_btnBuilding.SetActive(hasLockBuilding);
		}
		else
		{
			m_btnBuilding.SetActive(true);
		}
	}

	private void UpdateDinoMemoRedDot()
	{
		m_imgDinoMemoRedDot.gameObject.SetActive(AchievementMgr.Instance.CanGetReward());
	}

	/// <summary>
	/// World dots take priority and show only the exclamation. Island dots show only the red dot.
	/// At most one of the two is ever active.
	/// </summary>
	private void UpdateExploreRedDot()
	{
		if (RedDotMgr.Instance.IsDot_AnyWorld())
		{
			m_exploreExclamation.SetActive (true);
			m_exploreRedDot.SetActive (false);
		}
		else if(RedDotMgr.Instance.IsDot_AnyIsland())
		{
			m_exploreExclamation.SetActive (false);
			m_exploreRedDot.SetActive (true);
		}
		else
		{
			m_exploreExclamation.SetActive (false);
			m_exploreRedDot.SetActive (false);
		}

	}

	private void UpdateOrderRedDot()
	{
		BuildingData bd = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByType(BuildingType.ORDER_BOARD);
		if (bd == null)
		{
			return;
		}

		// The exclamation check runs first, so all orders finished wins over an enough-order
		// count. With unlock level 5 and an unbuilt board, player level 6 gets the exclamation and
		// level 5 gets the red dot.
		if ((PlayerMgr.Instance.playerInfo.m_level > bd.m_upgradeData.unlockLevel && bd.m_rtData.m_level == 0) || Singleton<OrderDataMgr>.Instance.IsAllFinished())
		{
			m_orderRedDot.SetActive(false);
			m_orderExclamation.SetActive(true);
		}
		else if((PlayerMgr.Instance.playerInfo.m_level == bd.m_upgradeData.unlockLevel && bd.m_rtData.m_level == 0) || Singleton<OrderDataMgr>.Instance.GetEnoughOrderCount() > 0)
		{
			m_orderRedDot.SetActive(true);
			m_orderExclamation.SetActive(false);
		}
		else
		{
			m_orderRedDot.SetActive(false);
			m_orderExclamation.SetActive(false);
		}

		// The arrow is hidden first. It is re-shown only when the board is unlocked but unbuilt,
		// has not been clicked, and some dino is both breed-visible and active.
		m_orderArrow.SetActive(false);
		if (PlayerMgr.Instance.playerInfo.m_level >= bd.m_upgradeData.unlockLevel && bd.m_rtData.m_level == 0 && !m_clickOrder)
		{
			Dictionary<int, DinosaurData> dinos = Singleton<DinosaurDataMgr>.Instance.GetAllDinos();
			foreach (DinosaurData dd in dinos.Values)
			{
				if (dd.BreedVisibal && dd.IsActive)
				{
					m_orderArrow.SetActive(true);
					break;
				}
			}
				
		}
	}

    /// <summary>
    /// Skipped entirely in editor mode. Unlock levels come from the level-1, index-1 upgrade data
    /// or from config. The animal list uses a fixed level 3.
    /// </summary>
    public void UpdateUI(params object[] param)
	{
		if (Core.Instance.m_editorMode)
		{
			return;
		}

		UpdateDinoMemoRedDot();
		UpdateBuildRedDot();
		UpdateBuildingListGuide();

		BuildingUpgradeData explordData = BuildingDataMgr.Instance.GetBuildingUpgradeData (BuildingType.DOCK, 1, 1);
		m_btnExplore.SetActive (PlayerMgr.Instance.playerInfo.m_level >= explordData.unlockLevel);
		UpdateExploreRedDot ();

		BuildingUpgradeData bud = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(BuildingType.ORDER_BOARD, 1, 1);
		m_btnOrder.gameObject.SetActive(PlayerMgr.Instance.playerInfo.m_level >= bud.unlockLevel);
		m_btnOrder.InitUI();
		UpdateOrderRedDot();

		m_btnAnimal.SetActive(PlayerMgr.Instance.playerInfo.m_level >= 3);
		m_btnTribe.SetActive (PlayerMgr.Instance.playerInfo.m_level >= ConfigDataMgr.Instance.tribeJoinPlayerLevel);
		// activeInHierarchy is also false when any parent is inactive, so in that case the tribe
		// badge keeps its old state even though the button was just enabled.
		if( m_btnTribe.activeInHierarchy )
		{
			UpdateTribeRedDot ();
		}
		BuildingUpgradeData bud3 = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(BuildingType.BreedingHouse, 1, 1);
		this.m_btnBreeding.SetActive(PlayerMgr.Instance.playerInfo.m_level >= bud3.unlockLevel);

		RefreshQuestTip();

		// Islands 1 and 2 swap, and any other current id compares against island 1. On island 2,
		// for example, the button shows once the player reaches island 1's unlocklevel.
		int nextIsland = 1;

		if (Singleton<IslandDataMgr>.Instance.CurrentIsland.id == 1)
		{
			nextIsland = 2;
		}
		else if (Singleton<IslandDataMgr>.Instance.CurrentIsland.id == 2)
		{
			nextIsland = 1;
		}

		IslandConfigData icd = IslandDataMgr.Instance.GetIslandConfigData(nextIsland);
		m_btnSwitchIsland.SetActive(PlayerMgr.Instance.playerInfo.m_level >= icd.unlocklevel);

		m_btnDailyReward.SetActive(PlayerMgr.Instance.playerInfo.m_level >= ConfigDataMgr.Instance.dailyRewardUnlockLevel);
        UpdateDailyMission();
    }

    /// <summary>
    /// The badge follows the unclaimed count regardless of whether the button itself is unlocked.
    /// </summary>
    private void UpdateDailyMission()
    {
        m_btnDailyMission.SetActive(PlayerMgr.Instance.playerInfo.m_level >= UtilityDataMgr.Instance.ConfigData.DailyQuestUnlockLevel);
        m_dailyMissionReddot.SetActive(DailyMissionDataMgr.Instance.UnClaimedCnt > 0);
    }

    /// <summary>
    /// A count of zero or less hides the badge; the text is only rewritten when it is shown.
    /// </summary>
    private void UpdateTribeRedDot()
	{
		int requestNums = TribeRequestMgr.Instance.GetMyRequestHelpsNum ();
		if( requestNums > 0 )
		{
			m_tribeRequest.SetActive (true);
			m_tribeRequestNum.text = requestNums.ToString();
		}
		else
		{
			m_tribeRequest.SetActive (false);
		}
	}

	#endregion

	public void UpdateBuildingListGuide(params object[] param)
	{
		m_buildGuideArrow.SetActive(Singleton<BuildingGuideMgr>.Instance.guideBuildData != null);
	}

	/// <summary>
	/// objs[0] must be a dictionary holding both the Complete and Enough keys. Completed orders
	/// take priority and show only the reward warning. Otherwise, Complete 0 and Enough 3 show the
	/// new warning with "3", and both counts at zero hide both warnings.
	/// </summary>
	public void ShowEnoughMOrderNum(params object[] objs)
	{
		Dictionary<ShowMOrderType, int> dicMorderNums = (Dictionary<ShowMOrderType, int>)objs[0];

		if (dicMorderNums[ShowMOrderType.Complete] > 0)
		{
			m_morderRewardWarning.SetActive(true);
			m_morderNewWarning.SetActive(false);
		}
		else
		{
			if (dicMorderNums[ShowMOrderType.Enough] > 0)
			{
				m_morderRewardWarning.SetActive(false);
				m_morderNewWarning.SetActive(true);
				m_morderNewNum.text = dicMorderNums[ShowMOrderType.Enough].ToString();
			}
			else
			{
				m_morderRewardWarning.SetActive(false);
				m_morderNewWarning.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Refreshes the quest tip.
	/// </summary>
	public void RefreshQuestTip()
	{
		if (QuestMgr.Instance.GetFinishedQuestCount() > 0)
		{
			m_questRedDot.SetActive(true);
			m_questTipUI.Open("New Reward");
			m_imgQuestBreedIcon.gameObject.SetActive(false);
		}
		else
		{
			m_questTipUI.SetShow(false);
			m_questRedDot.SetActive(false);
			string ss = QuestMgr.Instance.GetBreedQuestRedDot();
			if (!string.IsNullOrEmpty(ss))
			{
				m_imgQuestBreedIcon.gameObject.SetActive(true);
				m_imgQuestBreedIcon.sprite = ResourceCacheMgr.Instance.LoadSprite(ss);
			}
			else
			{
				m_imgQuestBreedIcon.gameObject.SetActive (false);
			}
		}
	}

}
