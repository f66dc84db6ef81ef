/*
 * Dock screen for the exploration boat: it shows dock energy and level, one chart per exploration
 * map mode, upgrade and energy-purchase buttons, and a tip with energy recovery times. OnEnter
 * hides the dock's own full indicator, binds the buttons, builds the UI and focuses the camera;
 * OnExit removes the tip subscription, restores the indicator and releases the focus. Choosing an
 * unlocked chart starts a black loading screen, closes this UI and opens the exploration entry UI,
 * and FinishLoad ends the loading once the entry UI reports that it has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class ExploreBoatUI : BaseUI
{
    public Slider m_sliderEnergy;
    public Text m_txtEnergy;
    public Text m_txtLevel;
    public GameObject m_chartPre;
    public GameObject m_imgRedDot;

    Dock m_dock;
    float m_startTime;

    Button m_btnUpgrade;

    GameObject m_tips;
    Text m_nextTip;
    Text m_fullyTip;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        // Expects the Dock as the first argument.
        Dock dock = objs[0] as Dock;
        dock.ShowDockFullUI(false);
        m_btnUpgrade = transform.Find("btnLevelUp").GetComponent<Button>();

        m_tips = transform.Find("energy/Tips").gameObject;
        m_nextTip = m_tips.transform.Find("bg/nextTime").GetComponent<Text>();
        m_fullyTip = m_tips.transform.Find("bg/fullyTime").GetComponent<Text>();

        Button btn = transform.Find("energy").GetComponent<Button>();
        // Listeners are cleared before adding so that re-entering does not stack duplicate
        // handlers on the same button.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(OnShowTipsClick);
        // A click on the panel background or on the chart area closes the energy tip.
        btn = transform.GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(HideTips);
        btn = transform.Find("chart").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(HideTips);

        InitUI(dock);

        Core.Instance.CurrentIsland.m_playModeCamera.FocusOn(dock.gameObject, dock.m_maxPinch, dock.m_offset);
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
        SetShow(true);
    }

    public override void OnExit()
    {
        base.OnExit();
        HideTips();
        m_dock.ShowDockFullUI(true);

        Core.Instance.CurrentIsland.m_playModeCamera.OutFocus(true);
    }

    void InitUI(Dock dock)
    {
        m_dock = dock;

        var data = DockEnergyMgr.Instance.dockEnergyData;
        if (data != null)
        {
            m_txtEnergy.text = data.CurrentEnergy. ToString() + "/" + data.MaxEnergy;
            // The float cast keeps the ratio fractional: 30 of 60 energy gives 0.5 for the slider.
            m_sliderEnergy.value = (float)data.CurrentEnergy / data.MaxEnergy;
        }

        m_txtLevel.text = "Dock Lv" + m_dock.buildData.m_rtData.m_level;

        Button btn = transform.Find("energy/EnergyAdd").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(BuyEnergy);

        StartCoroutine(InitCharts());
        m_imgRedDot.SetActive(RedDotMgr.Instance.IsDot_Building(m_dock.buildData.m_rtData.m_id));

        m_btnUpgrade.interactable = m_dock.buildData.canUpgrade;
    }

    /// <summary>
    /// Waits frame by frame until ExploreMgr has map modes, then clones the hidden chart template
    /// once per mode under the same parent.
    /// </summary>
    IEnumerator InitCharts()
    {
        var charts = ExploreMgr.Instance.MapMode;
        while (charts.Count == 0)
        {
            yield return null;
            charts = ExploreMgr.Instance.MapMode;
        }

        for (int i = 0; i < charts.Count; i ++)
        {
            GameObject go = Instantiate(m_chartPre, m_chartPre.transform.parent);
            go.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(charts[i].icon);
            go.transform.Find("name").GetComponent<Text>().text = charts[i].name;
            // Charts that need a higher dock level stay locked and get no click handler; unlocked
            // ones open their mode by list index.
            if (m_dock.buildData.m_rtData.m_level < charts[i].unlockDockLevel)
            {
                go.transform.Find("lock").gameObject.SetActive(true);
            }
            else
            {
                go.transform.Find("lock").gameObject.SetActive(false);
                // Copies i so each lambda captures its own index instead of the shared loop
                // variable, which would end at charts.Count.
                int modeId = i;
                go.GetComponent<Button>().onClick.AddListener(() => OnBtnExploreClick(modeId));
            }
            go.SetActive(true);
        }
    }

    void UpdateUI()
    {
        var data = DockEnergyMgr.Instance.dockEnergyData;
        if (data != null)
        {
            m_txtEnergy.text = data.CurrentEnergy.ToString() + "/" + data.MaxEnergy;
            m_sliderEnergy.value = (float)data.CurrentEnergy / data.MaxEnergy;
        }
        m_txtLevel.text = "Dock Lv" + m_dock.buildData.m_rtData.m_level;
    }

    /// <summary>
    /// m_startTime starts at 0, so refreshes begin once Time.time passes one second and then run
    /// about once a second.
    /// </summary>
    void Update()
    {
        if (Time.time - m_startTime > 1.0f)
        {
            UpdateUI();
            m_startTime = Time.time;
        }
    }

    void OnBtnExploreClick(int id)
    {
        HideTips();
        // Mode index 2 only shows a message box and never starts exploration.
        if (id == 2)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty,
                LocalizationMgr.Instance.GetString("UI_Text_0141"), false);
            return;
        }
        if (id == 2 &&
            PlayerMgr.Instance.playerInfo.m_tribeId == 0)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"),
                LocalizationMgr.Instance.GetString("UI_Text_0132"), false);
            return;
        }

        // The load listener is attached before loading starts so the entry UI's loaded message is
        // not missed.
        ExploreMgr.Instance.CurrentWorld = 0;
        MsgMgr.Instance.Attach(MsgType.OnExploreUILoaded, FinishLoad);
        GameLoader.Instance.BlackLoading();
        StartCoroutine(ShowExploreUI(id));
    }

    /// <summary>
    /// The half-second wait lets the black loading screen come up before this UI exits and the
    /// entry UI opens with the chosen mode index.
    /// </summary>
    IEnumerator ShowExploreUI(int id)
    {
        yield return new WaitForSeconds(0.5f);
        UIMgr.Instance.Exit();
        UIMgr.Instance.OpenUI(UIResource.ExploreEntryUI, id);

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_explore_entry_icon);
    }

    void FinishLoad(params object[] objs)
    {
        GameLoader.Instance.FinishLoading();
        // Detaching here makes FinishLoad run once for each exploration start.
        MsgMgr.Instance.Detach(MsgType.OnExploreUILoaded, FinishLoad);
    }

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();

        HideTips();
    }

    public void OnBtnUpgrade()
    {
        HideTips();
        // At max level the max-level screen opens instead of the upgrade flow.
        if (m_dock.buildData.m_rtData.m_level == m_dock.buildData.m_cfgData.maxLevel)
        {
            UIMgr.Instance.OpenUI(UIResource.BuildingMaxLevelUpUI, m_dock);
            return;
        }
        // Reads the data for the next level (current + 1) to check its player-level requirement;
        // for example, dock level 3 looks up level 4.
        var nextData = BuildingDataMgr.Instance.GetBuildingUpgradeData(m_dock.buildData.m_rtData.m_type,
            m_dock.buildData.m_rtData.m_index, m_dock.buildData.m_rtData.m_level + 1);
        // 是否可以升级
        if (PlayerMgr.Instance.playerInfo.m_level < nextData.unlockLevel)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty,
                string.Format(LocalizationMgr.Instance.GetString("UI_Text_0136"), nextData.unlockLevel), false);
            return;
        }

        BuildingMgr.Instance.OpenBuildingLevelUpUI(OnBtnClose, m_dock);
        m_imgRedDot.gameObject.SetActive(false);
    }

    void BuyEnergy()
    {
        HideTips();
        if (DockEnergyMgr.Instance.CheckBuyEnergy())
        {
            DockEnergyMgr.Instance.ShowBuyEnergyUI(null);
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"),
                LocalizationMgr.Instance.GetString("UI_Text_0241"), false);
        }
    }

    void OnShowTipsClick()
    {
        // Clicking the energy bar toggles the tip; the guards here and in HideTips keep ShowTips
        // subscribed at most once.
        if (m_tips.activeInHierarchy)
        {
            HideTips();
            return;
        }
        m_tips.SetActive(true);
        
        int time2,time = DockEnergyMgr.Instance.GetRecoverTime(out time2);
        int timeNext = DockEnergyMgr.Instance.GetNextTime();
        if (time == 0)
        {
            m_fullyTip.text = Utility.GetTimeBySeconds(0, true);
        }
        else
        {
            // Example: time 600, time2 100 and timeNext 50 give 550 seconds, shown as the time
            // until energy is full.
            m_fullyTip.text = Utility.GetTimeBySeconds(time - time2 + timeNext, true);
        }
        m_nextTip.text = Utility.GetTimeBySeconds(timeNext, true);

        // Keeps both times live while the tip is open; HideTips removes the handler, and OnExit
        // calls HideTips so no handler outlives the screen.
        DockEnergyMgr.Instance.ShowEnergyTipsAction += ShowTips;
    }

    void HideTips()
    {
        if (!m_tips.activeInHierarchy)
        {
            return;
        }
        m_tips.SetActive(false);

        DockEnergyMgr.Instance.ShowEnergyTipsAction -= ShowTips;
    }

    void ShowTips(int recoverTime, int nextTime)
    {
        m_fullyTip.text = Utility.GetTimeBySeconds(recoverTime, true);
        m_nextTip.text = Utility.GetTimeBySeconds(nextTime, true);
    }

    void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }
}
