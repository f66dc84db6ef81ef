/*
 * Runs the dinosaur list screen as a CallbackUI. OnEnter hands its parameters to DinoListDataMgr,
 * adds the DinoInfoUI variant that matches the list type, and fills the item list. While the
 * object is active it listens for DinoListClickDinoItem; each message redraws the title, the
 * rarity background and the info panel for the clicked dinosaur. OnExit clears the shared
 * DinoListDataMgr state, so the data manager must be initialised before InitUI runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Farmland.Data;

/// <summary>
/// OK and Exit buttons call the callbacks given to OnEnter. Exit also pops this screen through
/// UIMgr.
/// </summary>
public class DinoListUI : CallbackUI
{
    public DinoItemListUI m_dinoItemListUI;
    DinoInfoUIBase m_dinoInfo;

    Text m_txtName;
    Image m_imgRarity;

    void Awake()
    {
        // Both lookups use fixed child paths under this object, so renaming "imgTitle" or
        // "txtName" in the prefab breaks them.
        m_txtName = transform.Find("imgTitle/txtName").GetComponent<Text>();
        m_imgRarity = transform.Find("imgTitle").GetComponent<Image>();
    }
    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // This must run before InitUI, because InitDinoInfoUI reads dinoListType from the data
        // manager.
        Singleton<DinoListDataMgr>.Instance.InitParams(param);
        InitUI();
    }
    public override void OnPause()
    {
        base.OnPause();
        // Deactivating also fires OnDisable, which detaches the click listener. A paused list
        // therefore ignores item clicks until OnResume reactivates it.
        gameObject.SetActive(false);
    }
    public override void OnResume()
    {
        base.OnResume();
        gameObject.SetActive(true);
    }
    public override void OnExit()
    {
        base.OnExit();
        Singleton<DinoListDataMgr>.Instance.Clear();
    }
    void InitUI()
    {
        InitDinoInfoUI();
        UpdateDinoList();
    }
    void OnEnable()
    {
        // The subscription follows the active state, so pause and resume detach and re-attach the
        // listener.
        Singleton<MsgMgr>.Instance.Attach(MsgType.DinoListClickDinoItem, UpdateUI);
    }
    void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickDinoItem, UpdateUI);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Detaches again on destroy. The same Detach call also runs from OnDisable.
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickDinoItem, UpdateUI);
    }

    /// <summary>
    /// Handles DinoListClickDinoItem and expects a DinosaurData as the first argument. The rarity
    /// number from config is cast to AnimalRarity, and the enum name becomes part of the sprite
    /// path: "UI/Texture/DinoList/" + name + "Bg". m_dinoInfo must already be set by
    /// InitDinoInfoUI.
    /// </summary>
    void UpdateUI(params object[] param)
    {
        DinosaurData data = param[0] as DinosaurData;
        Farmland.Data.AnimalRarity rarity = (Farmland.Data.AnimalRarity)data.m_cfgData.rarity;
        m_imgRarity.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/DinoList/" + rarity + "Bg");
        m_txtName.text = data.m_cfgData.name;
        m_dinoInfo.InitUI(data);
    }
    void UpdateDinoList()
    {
        m_dinoItemListUI.InitUI();
    }

    public void OnBtnOK()
    {
        OKCallback();
    }

    public void OnBtnExit()
    {
        CancelCallback();
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnDetail()
    {
        if (Singleton<DinoListDataMgr>.Instance.CurrentDinoData != null)
        {
            // UpdateDinoList is passed as the OK callback, so the list rebuilds when the detail
            // screen confirms. The button does nothing while no dinosaur is selected.
            Singleton<UIMgr>.Instance.OpenUI(UIResource.AnimalDetail, UpdateDinoList, null, new object[] { Singleton<DinoListDataMgr>.Instance.CurrentDinoData });
        }
    }
    /// <summary>
    /// Adds a new info component to the "DinoInfoUI" child according to the list type. The seven
    /// task-style types share the explore panel. A type with no case adds no component and leaves
    /// m_dinoInfo unchanged.
    /// </summary>
    void InitDinoInfoUI()
    {
        Transform dinoInfoTrans = transform.Find("DinoInfoUI");
        switch (Singleton<DinoListDataMgr>.Instance.dinoListType)
        {
            case DinoListType.Normal:
                {
                    m_dinoInfo = dinoInfoTrans.gameObject.AddComponent<DinoInfoUINormal>();
                    break;
                }
            case DinoListType.HugeHabit:
                {
                    m_dinoInfo = dinoInfoTrans.gameObject.AddComponent<DinoInfoUIHugeHabitat>();
                    break;
                }
            case DinoListType.Breeding:
            case DinoListType.Explore:
            case DinoListType.BuildingGuard:
            case DinoListType.Talent:
            case DinoListType.TeamExplore:
            case DinoListType.SurvivalExplore:
            case DinoListType.Order:
                {
                    m_dinoInfo = dinoInfoTrans.gameObject.AddComponent<DinoInfoUIExplore>();
                    break;
                }
            case DinoListType.TeamExploreChangeDino:
                {
                    m_dinoInfo = dinoInfoTrans.gameObject.AddComponent<DinoInfoUIExploreChangeDino>();
                    break;
                }
            case DinoListType.Eleme:
                {
                    m_dinoInfo = dinoInfoTrans.gameObject.AddComponent<DinoInfoUIEleme>();
                    break;
                }
        }
    }
}
