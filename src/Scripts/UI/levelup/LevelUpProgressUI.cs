/*
 * Shows a building's upgrade state as a floating widget that follows the building on screen. Open
 * creates the prefab under the building UI root. InitUI then uses the upgrade stage to choose
 * whether the progress bar, the start button or the finish button is visible. Each LateUpdate
 * refreshes the countdown while upgrading and moves the widget above the building. The start
 * button runs an unlock flow: the player confirms the cost, and if the currency is short, the flow
 * offers a gem conversion that buys the currency over the network and then pays in diamonds.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class LevelUpProgressUI : MonoBehaviour
{
	public Text m_txtTime;
	public Slider m_progress;
	public Button m_btnStart;
	public Button m_btnFinish;
	public FinishLevelUpTipUI m_finishUI;
	public RectTransform m_rtTrans;

	Farmland.Build m_building;
	Transform m_bldTrans;
	/// <summary>
	/// Y of SceneRoot, subtracted from the building position so the projection ignores the scene's
	/// vertical offset.
	/// </summary>
	float m_sceneLevel;

	public static LevelUpProgressUI Open(Farmland.Build bld)
	{
		var obj = Utility.CreateGameObject("UI/LevelUpProgressUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
		var ui = obj.GetComponent<LevelUpProgressUI>();
		ui.InitUI(bld);
		return ui;
	}

	public void InitUI(Farmland.Build bld)
	{
		// Read once here; the widget assumes the scene root does not move vertically afterwards.
		m_sceneLevel = GameObject.Find("SceneRoot").transform.position.y;

		m_building = bld;
		// The slider holds a 0..1 fraction of elapsed upgrade time, set in UpdateUI.
		m_progress.maxValue = 1;
		// For a stage value not handled below, the controls keep whatever visibility they already
		// had.
		if(m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Start)
		{
			m_progress.gameObject.SetActive(false);
			m_btnStart.gameObject.SetActive(true);
			m_btnFinish.gameObject.SetActive(false);		// hide it
		}
		else if (m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading ||
			m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.End)
		{
			m_progress.gameObject.SetActive(true);
			m_btnStart.gameObject.SetActive(false);
			m_btnFinish.gameObject.SetActive(false);		// hide it
		}
		else if (m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish)
		{
			m_progress.gameObject.SetActive(false);
			m_btnStart.gameObject.SetActive(false);
			m_btnFinish.gameObject.SetActive(true);
		}

		m_finishUI.InitUI(bld);
		m_finishUI.SetShow(false);

		m_bldTrans = m_building.GetComponent<Transform>();

		// Goes behind the other building widgets; ShowFinishLevelUpUI moves it to the end so it
		// draws on top.
		this.transform.SetAsFirstSibling();
		SetShow(true);
	}

	#region event

	public void OnBtnStart()
	{
		// Ignores the press while more than one finger is down.
		if (Input.touchCount > 1)
		{
			return;
		}

		// Only acts for config-initial buildings still at level 0; otherwise the button does
		// nothing.
		if (m_building.buildData.m_cfgData.init && m_building.buildData.m_rtData.m_level == 0)
		{
			// unlock building 
			// check is location unlock 
			if (!m_building.IsLocationUnlock)
			{
				UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0065"));
				return;
			}

			// ConfirmUnlock runs on confirm; the cost is passed as item key plus count.
			UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, ConfirmUnlock, null, 
				m_building.buildData.m_cfgData.name,
				m_building.buildData.m_upgradeData.unlockDesc, 
				CurrencyConfirmType.CurrencyConfirmItem,
				m_building.buildData.m_upgradeData.upgradeCost.Key, 
				m_building.buildData.m_upgradeData.upgradeCost.Value);
		}
	}

	public void OnBtnFinish()
	{
		if (Input.touchCount > 1)
		{
			return;
		}

		m_building.SendGainUpgradeReward();

		// 关闭
		SetShow(false);
	}

	void ConfirmUnlock()
	{
		UIMgr.Instance.Exit();

		ItemData unlockCost = new ItemData(m_building.buildData.m_upgradeData.upgradeCost.Key, m_building.buildData.m_upgradeData.upgradeCost.Value);

		// The cost item's id is cast directly to Currency, so unlock costs must use currency item
		// ids.
		var currency = (Currency)unlockCost.m_cfgData.itemID;

		if (Farmland.Data.PlayerMgr.Instance.IsCurrencyEnough(currency, unlockCost.m_rtData.m_cnt))
		{
			m_building.UnlockBuilding();
			Farmland.Data.PlayerMgr.Instance.ConsumeCurrency(currency, unlockCost.m_rtData.m_cnt);
		}
		else
		{
			// 金币不能宝石转换 
			UIMgr.Instance.OpenUI(UIResource.GemConvertUI, CurrencyConvert, null,
				unlockCost.m_cfgData.id,
				unlockCost.m_rtData.m_cnt);
		}
	}

	void CurrencyConvert()
	{
		UIMgr.Instance.Exit();

		ItemData unlockCost = new ItemData(m_building.buildData.m_upgradeData.upgradeCost.Key, m_building.buildData.m_upgradeData.upgradeCost.Value);

		var currency = (Currency)unlockCost.m_cfgData.itemID;
		// Converts the full unlock cost, not just the shortfall, into a diamond price.
		int price = Utility.CurrencyConvertToGem(currency, unlockCost.m_rtData.m_cnt);
		if (!Farmland.Data.PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, price))
		{
			// Too few diamonds opens the store and leaves the building locked.
			SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
		}
		else
		{
			string costList = Utility.ConvertItemToNetItem(unlockCost.m_cfgData.id, unlockCost.m_rtData.m_cnt);

			// BuyCurrencyCallback runs when the purchase reply arrives; the reply text is not
			// examined.
			NetworkingInterface.Instance.SendItemBuy(costList, BuyCurrencyCallback);
		}
	}

	void BuyCurrencyCallback(string strResp)
    {
		ItemData unlockCost = new ItemData(m_building.buildData.m_upgradeData.upgradeCost.Key, m_building.buildData.m_upgradeData.upgradeCost.Value);

		var currency = (Currency)unlockCost.m_cfgData.itemID;
		int price = Utility.CurrencyConvertToGem(currency, unlockCost.m_rtData.m_cnt);
		// The diamond price is recomputed from the current upgrade data rather than carried over
		// from CurrencyConvert.
		Farmland.Data.PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, price);

		m_building.UnlockBuilding();
	}
	#endregion

	void UpdateUI()
	{
		if (m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
		{
			m_txtTime.text = Utility.GetTimeBySeconds(m_building.buildData.m_rtData.m_leftTime, true);

			// Example: 30 s left of a 120 s upgrade gives t = 0.25, so the bar shows 0.75.
			float t = (float)m_building.buildData.m_rtData.m_leftTime/m_building.buildData.m_upgradeData.upgradeDuration;
			m_progress.value = 1 - t;
		}
		else
		{
			// The activeSelf check avoids calling SetActive every frame once the upgrade has left
			// the Upgrading stage.
			if (m_progress.gameObject.activeSelf)
			{
				m_progress.gameObject.SetActive(false);
			}
		}

		// 跟随bld 而动
		m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_bldTrans.position - new Vector3(0, m_sceneLevel, 0) + Vector3.up * m_building.m_height);	// 此坐标是相对屏幕中点的， 设置parent 后 是需要减去parent.position 才是覆盖的
	}

	/// <summary>
	/// Runs after all Update calls, so the widget tracks the building's position for this frame.
	/// </summary>
	void LateUpdate()
	{
		UpdateUI();
	}

	/// <summary>
	/// Swaps every control for the finish tip and raises the widget above its siblings.
	/// </summary>
	public void ShowFinishLevelUpUI()
	{
		m_progress.gameObject.SetActive(false);
		m_btnFinish.gameObject.SetActive(false);
		m_btnStart.gameObject.SetActive(false);
		m_finishUI.SetShow(true);

		transform.SetAsLastSibling();
	}

	public void SetShow(bool show)
	{
		if (gameObject.activeSelf == show)
		{
			return;
		}
		gameObject.SetActive(show);
	}
}
