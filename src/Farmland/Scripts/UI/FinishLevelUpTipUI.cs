/*
 * Shows a building's running upgrade as remaining time, a progress slider and a gem price to
 * finish it at once, and lets the player pay gems to complete it. InitUI must be called first; it
 * stores the building and fixes the total duration that the slider divides by. Update then
 * refreshes the display at most every half second and watches for taps. A tap that misses the
 * finish button, or the remaining time reaching zero, hands the building back to its progress UI.
 * The finish button asks the server to complete the upgrade, and the callback updates the building
 * and deducts the gems.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class FinishLevelUpTipUI : MonoBehaviour
{
    public Text m_txtName;
    public Text m_txtTime;
    public Slider m_slider;
    public Text m_txtPrice;
    public Button m_btnFinish;

    private Farmland.Build m_building;
    /// <summary>
    /// Total upgrade duration, used as the denominator of the progress fraction in UpdateUI.
    /// </summary>
    private float m_totalTime;
    /// <summary>
    /// Gem price fixed when the finish button is pressed, so the callback deducts the same amount
    /// that was sent to the server.
    /// </summary>
    private int m_totalGem;
    /// <summary>
    /// Reused raycast buffer, cleared before each tap test instead of allocating a new list.
    /// </summary>
    List<RaycastResult> m_rayCastResults = new List<RaycastResult>();

    public void InitUI(Farmland.Build bld)
    {
        m_building = bld;
        m_txtName.text = bld.buildData.m_cfgData.name;
        // The price is derived from the remaining time; a price of zero or less shows "Free".
        int time = Singleton<UtilityDataMgr>.Instance.TimeToGems(m_building.buildData.m_rtData.m_leftTime);
        m_txtPrice.text = time > 0 ? time.ToString() : "Free";
        // Default duration from the current upgrade data, replaced below by the next level's
        // duration when the level is within 1..maxLevel and that data exists.
        m_totalTime = m_building.buildData.m_upgradeData.upgradeDuration;
        if (m_building.buildData.m_rtData.m_level > 0 && m_building.buildData.m_rtData.m_level <= m_building.buildData.m_cfgData.maxLevel)
        {
            BuildingUpgradeData upgradeData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(m_building.buildData.m_rtData.m_type, m_building.buildData.m_rtData.m_index, m_building.buildData.m_rtData.m_level + 1);
            if (upgradeData != null)
            {
                m_totalTime = upgradeData.upgradeDuration;
            }
        }
    }

    /// <summary>
    /// Time of the last refresh; it starts at 0, so the first Update refreshes at once whenever at
    /// least half a second of game time has passed.
    /// </summary>
    private float m_startTime;

    void UpdateUI()
    {
        // Throttles the refresh to once every 0.5 seconds.
        if (Time.time - m_startTime >= 0.5f)
        {
            m_startTime = Time.time;
            if (m_building.buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
            {
                m_txtTime.text = Utility.GetTimeBySeconds(m_building.buildData.m_rtData.m_leftTime, true);
                // Example: 30 seconds left of 120 gives a rate of 0.25, so the slider shows 0.75.
                float rate = m_building.buildData.m_rtData.m_leftTime / m_totalTime;
                m_slider.value = (1 - rate);
                int time = Singleton<UtilityDataMgr>.Instance.TimeToGems(m_building.buildData.m_rtData.m_leftTime);
                m_txtPrice.text = time > 0 ? time.ToString() : "Free";
            }
            // Checked outside the Upgrading test, so a finished timer returns to the progress UI
            // whatever the stage.
            if (m_building.buildData.m_rtData.m_leftTime <= 0)
            {
                m_building.m_levelUpProgressUI.InitUI(m_building);
            }
        }
    }

    void Update()
    {
        UpdateUI();
        CheckClick();
    }

    void CheckClick()
    {
        if (Input.GetMouseButtonDown(0))
        {

            PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventData.position = new UnityEngine.Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_rayCastResults.Clear();
            EventSystem.current.RaycastAll(eventData, m_rayCastResults);
            // Only the first hit tagged "mask" is dropped. The break right after Remove is
            // required, because changing a list while a foreach enumerates it throws.
            foreach (RaycastResult rrs in m_rayCastResults)
            {
                if (rrs.gameObject.tag == "mask")
                {
                    m_rayCastResults.Remove(rrs);
                    break;
                }
            }
            // A hit on the finish button returns early so its own handler runs. Any other hit, or
            // no hit at all, closes this tip.
            if (m_rayCastResults.Count > 0)
            {
                for (int i = 0; i < m_rayCastResults.Count; i++)
                {
                    GameObject go = m_rayCastResults[i].gameObject;
                    //如果点击了完成按钮，那么就会走完成接口，不会关闭本ui
					if (go == m_btnFinish.gameObject)
                    {
                        return;
                    }
                }
                m_building.m_levelUpProgressUI.InitUI(m_building);
            }
            else{
				m_building.m_levelUpProgressUI.InitUI(m_building);
			}
        }
    }

    public void SetShow(bool show)
    {
        // Skips SetActive when the object is already in the requested state.
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    public void OnBtnFinishLevelUp()
    {
        // The price is recomputed from the time left at the moment of pressing.
        m_totalGem = Singleton<UtilityDataMgr>.Instance.TimeToGems(m_building.buildData.m_rtData.m_leftTime);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_totalGem))
        {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            return;
        }
        // Sends the building id, the remaining time and the gem price; CompleteLevelUpCallback
        // runs when the reply arrives.
        Singleton<NetworkingInterface>.Instance.SendCompleteNow(CompleteNowType.CompleteUpgradeBuilding, m_building.buildData.m_rtData.m_id, m_building.buildData.m_rtData.m_leftTime, m_totalGem, CompleteLevelUpCallback);
    }

    private void CompleteLevelUpCallback(string strResp)
    {
        // The response string is not read. The building is finished and refreshed before the gems
        // are deducted locally.
        m_building.FinishLevelUpTime();
        m_building.UpdateLevelUpUI();
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_totalGem);
        
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buytime, 
        AnalyticsMgr.GetParam("building", m_building.buildData.m_rtData.m_type * 100 + m_building.buildData.m_rtData.m_index,"diamond",m_totalGem)
        );
    }
}
