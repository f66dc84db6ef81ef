/*
 * Detail panel for a farm center. OnEnter receives the building as its first argument, fills the
 * tips, upgrade button and red dot, and focuses the island camera on the building until OnExit
 * releases the focus. While the panel is open, Update refreshes the stored-coin slider and its
 * count text about once per second.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class FarmCenterUI : BaseUI
{
    public Slider m_sliderCoin;
    public Text m_txtCoin;
    public Text m_txtGirlTip;
    public Text m_txtCoinTip;
    public Button m_btnUpgrade;
    public Image m_imgRedDot;

    FarmCenter m_farmCenter;
    float m_startTime;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        // Expects the opener to pass the FarmCenter as the first argument.
        FarmCenter farmCenter = objs[0] as FarmCenter;
        InitUI(farmCenter);

        Core.Instance.CurrentIsland.m_playModeCamera.FocusOn(farmCenter.gameObject, farmCenter.m_maxPinch, farmCenter.m_offset);
    }

    void InitUI(FarmCenter farmCenter)
    {
        m_farmCenter = farmCenter;

        m_txtCoinTip.text = m_farmCenter.buildData.m_upgradeData.text2;
        m_txtGirlTip.text = m_farmCenter.buildData.m_upgradeData.text1;
        m_btnUpgrade.interactable = farmCenter.buildData.canUpgrade;
        m_imgRedDot.gameObject.SetActive(RedDotMgr.Instance.IsDot_Building(farmCenter.buildData.m_rtData.m_id));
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

        Core.Instance.CurrentIsland.m_playModeCamera.OutFocus(true);
    }

    void UpdateUI()
    {
        // maxValue is set before value because Slider clamps value to its range; for example, 120
        // coins against a capacity of 500 reads "120/500".
        m_sliderCoin.maxValue = (float)m_farmCenter.capacity;
        m_sliderCoin.value = m_farmCenter.CurrentCoin;
        m_txtCoin.text = m_sliderCoin.value + "/" + m_sliderCoin.maxValue;
        m_startTime = Time.time;
    }

    /// <summary>
    /// m_startTime starts at 0, so the first refresh waits until Time.time passes one second, and
    /// refreshes then repeat about every second.
    /// </summary>
    void Update()
    {
        if (Time.time - m_startTime > 1.0f)
        {
            UpdateUI();
            m_startTime = Time.time;
        }
    }

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }

    public void OnBtnUpgrade()
    {
        // Hands OnBtnClose to the level-up UI as its callback and clears the red dot at once.
        BuildingMgr.Instance.OpenBuildingLevelUpUI(OnBtnClose, m_farmCenter);
        m_imgRedDot.gameObject.SetActive(false);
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
