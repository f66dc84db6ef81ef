/*
 * Acts as the hatch cave screen, switching between three child panels for warming an egg, hatching
 * it and showing the finished dino. OnEnter registers the panels and InitUI picks one from the
 * cave's state. The child panels call the Open methods back to move forward. ShowUI makes sure
 * only one panel is active at a time. On exit the HatchCave scene is unloaded, and an optional
 * callback runs once the homeland is restored.
 */
using Farmland;
using System.Collections.Generic;
using UnityEngine;

public class HatchCaveUI : BaseUI
{
    public EggWarmUpUI m_eggWarmUpUI;
    public HatchEggUI m_hatchEggUI;
    public FinishHatchUI m_finishHatchUI;

    private HatchCave m_hatchCave;
    private System.Action m_callback;
    public System.Action callback
    {
        set { m_callback = value; }
        get { return m_callback; }
    }

    /// <summary>
    /// These are the panels ShowUI toggles, filled in OnEnter before InitUI needs them.
    /// </summary>
    private List<GameObject> m_listUIs = new List<GameObject>();

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        m_hatchCave = objs[0] as HatchCave;

        m_listUIs.Add(m_eggWarmUpUI.gameObject);
        m_listUIs.Add(m_hatchEggUI.gameObject);
        m_listUIs.Add(m_finishHatchUI.gameObject);

        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.UnloadScene("HatchCave", BeforeBackToHomeland, AfterBackToHomeland);
    }

    public void InitUI()
    {
        // The checks run in priority order. A hatched dino wins, then an egg still warming with
        // time left, and then an egg whose time is up. If none of these hold, no panel is shown.
        if (m_hatchCave.dinoData != null)
        {
            OpenFinishHatchEggUI(false);
        }
        else if(m_hatchCave.hatchEggData != null && m_hatchCave.hatchEggData.m_leftTime > 0)
        {
            OpenEggWarmUpUI();
            CreateEgg();
        }
        else if(m_hatchCave.eggData != null)
        {
            OpenHatchEggUI();
            CreateEgg();
        }
    }

    private void ShowUI(GameObject obj)
    {
        // Turns on the matching panel and turns off every other one, so the cave screen shows one
        // stage at a time.
        for(int i = 0; i < m_listUIs.Count; i++)
        {
            if(m_listUIs[i].gameObject == obj)
            {
                m_listUIs[i].gameObject.SetActive(true);
            }
            else
            {
                m_listUIs[i].gameObject.SetActive(false);
            }
        }
    }

    public void OpenEggWarmUpUI()
    {
        m_eggWarmUpUI.InitUI(m_hatchCave, this);
        ShowUI(m_eggWarmUpUI.gameObject);
    }

    public void OpenHatchEggUI()
    {
        m_hatchEggUI.InitUI(m_hatchCave, this);
        ShowUI(m_hatchEggUI.gameObject);
    }

    public void OpenFinishHatchEggUI(bool playAnim)
    {
        m_finishHatchUI.InitUI(m_hatchCave, this, playAnim);
        ShowUI(m_finishHatchUI.gameObject);
    }

    private void BeforeBackToHomeland()
    {
    }

    private void AfterBackToHomeland()
    {
        Core.Instance.CurrentIsland.Enter();
        UIMgr.Instance.OpenUI(UIResource.MainUI);
        UIMgr.Instance.OpenUI(UIResource.PlayerInfoTopUI);

        if (m_callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Swaps the egg model shown under the scene object named eggRoot. Destroy takes effect at the
    /// end of the frame, so childCount stays stable during the loop and every old child is removed.
    /// </summary>
    private void CreateEgg()
    {
        Transform eggRoot = GameObject.Find("eggRoot").transform;
        for (int i = 0; i < eggRoot.childCount; ++i)
        {
            Destroy(eggRoot.GetChild(i).gameObject);
        }

        Utility.CreateGameObject(m_hatchCave.eggData.m_cfgData.prefab, eggRoot);
    }
}
