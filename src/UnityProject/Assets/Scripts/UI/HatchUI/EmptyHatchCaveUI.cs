/*
 * Handles the hatch cave screen when the cave holds no egg. It shows the building name, the
 * upgrade state and the initial hatch parameters. Every way out goes through UIMgr.Exit, which
 * triggers OnExit to unload the HatchCave scene. After the homeland is back, AfterBackToHomeland
 * runs whatever follow-up was stored in m_exitCallback. The button handlers therefore set that
 * callback before exiting, to focus the breed house, to start an upgrade or to do nothing.
 */
using Farmland;
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmptyHatchCaveUI : BaseUI
{
    public Text m_txtTitle;
    public List<Text> m_txtParams;

    public Button m_btnUpgrade;
    public GameObject m_redDot;

    private HatchCave m_hatchCave;
    /// <summary>
    /// Set just before each Exit call. AfterBackToHomeland reads it only after the scene unload has
    /// finished.
    /// </summary>
    public System.Action m_exitCallback = null;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // objs[0] must be the HatchCave, since InitUI reads it straight away.
        m_hatchCave = objs[0] as HatchCave;
        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();

        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.UnloadScene("HatchCave", BeforeBackToHomeland, AfterBackToHomeland);
    }

    private void InitUI()
    {
        m_txtTitle.text = m_hatchCave.buildData.m_cfgData.name;
        m_btnUpgrade.interactable = m_hatchCave.buildData.canUpgrade;
        m_redDot.SetActive(RedDotMgr.Instance.IsDot_Building(m_hatchCave.buildData.m_rtData.m_id));
        for (int i = 0; i < m_txtParams.Count; i++)
        {
            // Shows the configured starting parameters, because an empty cave has no egg values.
            // HatchParaInit needs at least as many entries as m_txtParams.
            m_txtParams[i].text = UtilityDataMgr.Instance.ConfigData.HatchParaInit[i].ToString();
        }
    }

    public void OnBtnAddEgg ()
    {
        m_exitCallback = MoveToBreedHouse;
        UIMgr.Instance.Exit();
    }

    public void OnBtnClose ()
    {
        // Clears any pending follow-up so a plain close only returns to the homeland.
        m_exitCallback = null;
        UIMgr.Instance.Exit();
    }

    private void BeforeBackToHomeland()
    {
    }

    private void AfterBackToHomeland()
    {
        Core.Instance.CurrentIsland.Enter();
        UIMgr.Instance.OpenUI(UIResource.MainUI);
        UIMgr.Instance.OpenUI(UIResource.PlayerInfoTopUI);

        // The follow-up runs after the island is entered and the main UIs are open, so camera
        // moves and building upgrades act on the homeland scene.
        if (m_exitCallback != null)
        {
            m_exitCallback();
        }
    }

    private void MoveToBreedHouse()
    {
        var listBreed = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.BREED_HOUSE);
        // When no breed house exists, the camera stays where it is.
        if(listBreed != null && listBreed.Count > 0)
        {
            Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(listBreed[0].gameObject);
        }
    }

    public void OnBtnUpgrade()
    {
        // Checked again here, since the button's interactable state was set only once in InitUI.
        if (m_hatchCave.buildData.canUpgrade)
        {
            BuildingMgr.Instance.OpenBuildingLevelUpUI(UpdateHatchCaveCallback, m_hatchCave);
            m_redDot.SetActive(false);
        }
    }

    /// <summary>
    /// The upgrade request is sent only after the scene has unloaded, through m_exitCallback, and
    /// not while this screen is still open.
    /// </summary>
    private void UpdateHatchCaveCallback()
    {
        m_exitCallback = UpdateHatchCave;
        UIMgr.Instance.Exit();
    }

    private void UpdateHatchCave()
    {
        NetworkingInterface.Instance.SendBuildingUpgrade(m_hatchCave.buildData.m_rtData.m_id);
        m_hatchCave.StartLevelUp();
    }
}
