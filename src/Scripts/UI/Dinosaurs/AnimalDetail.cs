/*
 * Detail panel for one animal, given as the first OnEnter parameter. Awake finds child objects and
 * wires the buttons. OnEnter chooses which buttons are shown or clickable, then _Show fills text,
 * sprites, the tag list and the radar coefficients, and places a 3D figure under Point3D. From
 * there the buttons lead to renaming (OnEdit/OnEndEdit write the nickname into the animal's
 * runtime data), selling (OnSell checks, then confirms with SellAnimal), retiring to the huge
 * habitat (OnPutToHugeHabitat checks, then confirms with RetireAnimal), or moving to a village
 * (OnPutToVillage). All of these read the shared m_animal, and SellAnimal sets it to null.
 */
using UnityEngine;
using Farmland;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Farmland.Data;
using ExtensionMethods;


public class AnimalDetail : CallbackUI
{
    public InputField m_input;
    public RadarChart m_radar;
    public Sprite m_common;
    public Sprite m_rare;
    public Sprite m_elite;
    public Sprite m_legend;
    public Sprite m_male;
    public Sprite m_female;

    /// <summary>
    /// OnEdit flips this flag on each press; OnEndEdit always resets it to false.
    /// </summary>
    bool m_editingName = false;   // whether editing the animal name

    private DinosaurData m_animal;
    /// <summary>
    /// Built in Awake from the "Group/tag" container and its "Item" child; _Show fills it with one
    /// entry per tag.
    /// </summary>
    private Farmland.ListView tagListView;


    //3D preview
    private Transform _point3D;


    void Awake()
    {
        Transform tagList = transform.Find("Group/tag");
        Transform tagListItem = tagList.Find("Item");
        tagListView = new Farmland.ListView(tagList, tagListItem);

        // Anchor for the 3D figure created in _Show; OnPause hides it and OnResume shows it again.
        _point3D = transform.FindInChilds("Point3D");

        var btnEdit = transform.Find("Group/name/edit").GetComponent<Button>();
        btnEdit.onClick.AddListener(delegate() { OnEdit(); });

        var btnClose = transform.Find("close").GetComponent<Button>();
        btnClose.onClick.AddListener(delegate() { OnClose(); });

        var btnSell = transform.Find("Group/btnSell").GetComponent<Button>();
        btnSell.onClick.AddListener(delegate() { OnSell(); });

        var btnPutToHugeHabitat = transform.Find("Group/button/Retire").GetComponent<Button>();
        btnPutToHugeHabitat.onClick.AddListener(delegate() { OnPutToHugeHabitat(); });

        // Fires when editing of the field ends; OnEndEdit then saves the field's text as the
        // nickname.
        m_input.onEndEdit.AddListener((str) => OnEndEdit(str));
    }

    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // param[0] must be a DinosaurData; the as cast gives null for anything else.
        m_animal = param[0] as DinosaurData;
        // Optional param[1] is a bool. False hides the rename, retire and sell buttons; true keeps
        // them and enables sell and retire only for a Free animal. Without param[1] nothing here
        // changes those buttons, so they keep their current state.
        if (param.Length > 1) {
            bool canOperate = (bool)param[1]; // whether has operation button
            if (!canOperate) { 
                transform.Find("Group/name/edit").gameObject.SetActive(false);
                transform.Find("Group/button/Retire").gameObject.SetActive(false);
                transform.Find("Group/btnSell").gameObject.SetActive(false);
            } else {
                //sell
                var sellButton = transform.Find("Group/btnSell").GetComponent<Button>();
                sellButton.interactable = m_animal.m_rtData.m_animalStatus == AnimalStatus.Free;
                //put it to hugehabitat or village
                var putButton = transform.Find("Group/button/Retire").GetComponent<Button>();
                putButton.interactable = m_animal.m_rtData.m_animalStatus == AnimalStatus.Free;
            }
        }

        // On the huge-habitat island the Retire button is repurposed: it is relabelled "Village",
        // and its listeners are replaced so it calls OnPutToVillage instead of OnPutToHugeHabitat.
        if (m_animal.GetIslandId() == IslandDataMgr.Instance.GetHugeHabitIsland().id)
        {
            var putButton = transform.Find("Group/button/Retire").GetComponent<Button>();
            putButton.GetComponentInChildren<Text>().text = "Village";
            putButton.onClick.RemoveAllListeners();
            putButton.onClick.AddListener(delegate () { OnPutToVillage(); });
        }

        // Any status other than Free or InActivity hides both buttons, overriding the interactable
        // settings above.
        if (m_animal.m_rtData.m_animalStatus != AnimalStatus.Free && m_animal.m_rtData.m_animalStatus != AnimalStatus.InActivity)
        {
            GameObject obj = transform.Find("Group/btnSell").gameObject;
            obj.SetActive(false);
            obj = transform.Find("Group/button/Retire").gameObject;
            obj.SetActive(false);
        }
        _Show();
    }

    public override void OnResume()
    {
        // OnPause hides only the 3D anchor, not the panel, so resuming turns both back on.
        gameObject.SetActive(true);
        _point3D.gameObject.SetActive(true);
    }

    public override void OnPause()
    {
        _point3D.gameObject.SetActive(false);
    }

    private void _Show()
    {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_detail_info, AnalyticsMgr.GetParam("id", m_animal.m_cfgData.id));
        transform.Find("Group/name/rarity").GetComponent<Image>().sprite = _GetRarity((AnimalRarity)m_animal.m_cfgData.rarity);
        transform.Find("Group/name/text").GetComponent<Text>().text = _GetRarityText((AnimalRarity)m_animal.m_cfgData.rarity);
        //ninckname
        _ShowSpecies();

        //common
        var level = transform.Find("Group/common/level");
        level.Find("text").GetComponent<Text>().text = m_animal.m_rtData.m_level.ToString();
        // Experience bar fill is current exp over the exp needed to level up, e.g. 30 / 120 =
        // 0.25; the casts keep the division in floating point so it does not become 0.
        level.Find("exp_bg/exp_fg").GetComponent<Image>().fillAmount = (float)m_animal.m_rtData.m_curExp / (float)m_animal.m_upgradeData.xpToUpgrade;
        // Per-minute rate times 60 gives an hourly figure, e.g. 2.5 → "150/h". The "###" format
        // rounds to a whole number and prints nothing for 0, giving "/h".
        transform.Find("Group/common/strength/text").GetComponent<Text>().text = (m_animal.BubblePerMin * 60).ToString("###") + "/h";

        //升级
        var resist_slip = transform.Find("Group/common/resist_slip/text");
        resist_slip.GetComponent<Text>().text = "LV." + m_animal.m_upgradeData.iceInd.ToString();
        var resist_force = transform.Find("Group/common/resist_force/text");
        resist_force.GetComponent<Text>().text ="LV." + m_animal.m_upgradeData.windInd.ToString();

        List<BaseViewItem> list = new List<BaseViewItem>();
        // One TagViewItem per configured tag id, cast to DinoTag, in config order.
        for (int i = 0; i < m_animal.m_cfgData.tag.Count; i++)
        {
            list.Add(new TagViewItem((DinoTag)m_animal.m_cfgData.tag[i]));
        }
        tagListView.Display(list);

        Image bg = transform.Find("Group/common/gender").GetComponent<Image>();
        // Gender 1 picks the male sprite and any other value picks female; the label shows the
        // Gender enum name of the same number.
        bg.sprite = m_animal.m_cfgData.gender == 1 ? m_male : m_female;

        Gender gender = (Gender)m_animal.m_cfgData.gender;

        bg.transform.Find("Text").GetComponent<Text>().text = gender.ToString();


        transform.Find("Group/preview/figure").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(m_animal.Icon);
        transform.Find("Group/status/0/value").GetComponent<Text>().text = m_animal.boostInd.ToString() ; 
        transform.Find("Group/status/1/value").GetComponent<Text>().text = m_animal.maxStamina.ToString() ;
        transform.Find("Group/status/2/value").GetComponent<Text>().text = m_animal.speedInd.ToString() ;
        transform.Find("Group/status/3/value").GetComponent<Text>().text = m_animal.load.ToString();
        transform.Find("Group/status/4/value").GetComponent<Text>().text = m_animal.strengthInd.ToString();
        _ShowDashDetail();

        // Each stat is divided by its configured maximum, in the order boost, strength, load,
        // stamina, speed, which maps to RadarChart axes 0..4 (top, then clockwise). Example: boost
        // 30 with max 60 gives 0.5, placing that point halfway out.
        List<float> list1 = new List<float>();
        list1.Add(m_animal.boostInd / Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Boost);
        list1.Add(m_animal.strengthInd / Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Strength);
        list1.Add(m_animal.load / Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Load);
        list1.Add(m_animal.maxStamina / Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Stamina);
        list1.Add(m_animal.speedInd / Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Spd);
        m_radar.SetPropertyCoe(list1);

        // A new figure is created on each _Show. Its renderers move to the "UI" layer, and its
        // local transform is reset so it sits exactly on the Point3D anchor.
        var figure = DinoUtility.CreateDinosaur_Home(DinosaurDataMgr.Instance.GetDinoAvatar(m_animal.m_upgradeData.avatar));
        var ret = figure.GetComponentsInChildren<Renderer>();
        foreach (var r in ret)
        {
            r.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        figure.transform.SetParent(_point3D);
        figure.transform.localPosition = Vector3.zero;
        figure.transform.localRotation = Quaternion.identity;
        figure.transform.localScale = Vector3.one;

        Transform tranSell = transform.Find("Group/btnSell");
        // The sell button is greyed when m_canSell is false but stays clickable; OnSell then shows
        // a tip instead.
        Utility.SetGrayAll(tranSell, !m_animal.m_rtData.m_canSell);
    }
    private void _ShowSpecies()
    {
        Transform species = transform.Find("Group/name/species");

        // With no nickname the input shows the config name and the species label is hidden.
        // Otherwise the input shows the nickname and the label is shown. The last line sets the
        // label to genusName in both cases.
        if (string.IsNullOrEmpty(m_animal.m_rtData.m_strNickName))
        {
            m_input.text = m_animal.m_cfgData.name;
            species.gameObject.SetActive(false);
        }
        else
        {
            m_input.text = m_animal.m_rtData.m_strNickName;
            species.GetComponent<Text>().text = m_animal.m_cfgData.name;
            species.gameObject.SetActive(true);
        }
        species.GetComponent<Text>().text = m_animal.m_cfgData.genusName;
    }


    //boost
    private void _ShowDashDetail()
    {
        // Always opens the boost row's detail view, hiding its expand and collapse toggles, and
        // fills the four boost sub-values; an analytics event is sent on each call.
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_detail_boost);
        var parent = transform.Find("Group/status/0");
        parent.Find("expand").gameObject.SetActive(false);
        parent.Find("collapse").gameObject.SetActive(false);
        parent.Find("detail").gameObject.SetActive(true);
        parent.Find("detail/value").GetComponent<Text>().text = m_animal.boostInd.ToString();
        parent.Find("detail/panel/0/value").GetComponent<Text>().text = m_animal.m_upgradeData.boostSpeed.ToString();
        parent.Find("detail/panel/1/value").GetComponent<Text>().text = m_animal.boostDistance.ToString();
        parent.Find("detail/panel/2/value").GetComponent<Text>().text = m_animal.maxBoost.ToString();
        parent.Find("detail/panel/3/value").GetComponent<Text>().text = m_animal.m_upgradeData.boostRestoreRateStill.ToString();
    }

    /// <summary>
    /// Rarity values outside the four cases give a null sprite here and empty text in
    /// _GetRarityText.
    /// </summary>
    private Sprite _GetRarity(AnimalRarity rarity)
    {
        switch (rarity)
        {
            case AnimalRarity.Common:
                return m_common;
            case AnimalRarity.Rare:
                return m_rare;
            case AnimalRarity.Elite:
                return m_elite;
            case AnimalRarity.Legend:
                return m_legend;
            default:
                return null;
        }
    }

    private string _GetRarityText(AnimalRarity rarity)
    {
        switch (rarity)
        {
            case AnimalRarity.Common:
                return "Common";
            case AnimalRarity.Rare:
                return "Rare";
            case AnimalRarity.Elite:
                return "Elite";
            case AnimalRarity.Legend:
                return "Legend";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The field's current text is saved even when empty; an empty nickname makes _ShowSpecies fall
    /// back to the config name.
    /// </summary>
    void OnEndEdit(string str)
    {
        m_editingName = false;
        m_input.interactable = false;
        m_animal.m_rtData.m_strNickName= m_input.text;
        _ShowSpecies();
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_rename, AnalyticsMgr.GetParam("id", m_animal.m_cfgData.id, "new_name", m_animal.m_rtData.m_strNickName));
    }
    /// <summary>
    /// First press unlocks and focuses the field. A second press locks it and saves the text as
    /// OnEndEdit does, but sends no analytics event.
    /// </summary>
    void OnEdit()
    {
        m_editingName = !m_editingName;
        if (m_editingName)
        {
            m_input.interactable = true;
            m_input.ActivateInputField();
        }
        else
        {
            m_input.interactable = false;
            m_animal.m_rtData.m_strNickName = m_input.text;
			_ShowSpecies();
        }
    }

    private void OnClose() {
        // Closing reports a cancel to the opener's callbacks before calling Exit.
        CancelCallback();
        UIMgr.Instance.Exit();
    }

    void OnPutToHugeHabitat()
    {
        // Checks run in order, each showing a message and returning. The animal must be Free or
        // InActivity, at least 3 animals must be owned, the player level must reach unlockLevel,
        // and the habitat building must not be mid-upgrade. Passing all four opens a confirmation.
        if (m_animal.m_rtData.m_animalStatus != AnimalStatus.Free && m_animal.m_rtData.m_animalStatus != AnimalStatus.InActivity)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), m_animal.GetName() + LocalizationMgr.Instance.GetString("UI_Text_0127"), false);
            return;
        }
        else
        {
            Dictionary<int, DinosaurData> dinos = DinosaurDataMgr.Instance.GetAllDinos();
            // Upgrade record 1010 supplies the unlockLevel used in the messages and the level
            // check below.
            BuildingUpgradeData upgradeData = Singleton<DataMgr>.Instance.GenericSelect<BuildingUpgradeData>(DBQueryAction.select_build_upgrade, 1010);
            // A null dictionary skips this guard; 0 to 2 owned animals block the move.
            if (dinos != null && dinos.Count < 3)
            {
                // The localized text must contain a '*'; it is split there and the unlock level is
                // inserted, e.g. "A*B" with level 5 gives "A5B".
                var strs = LocalizationMgr.Instance.GetString("UI_Text_0093").Split('*');
                UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), strs[0] + upgradeData.unlockLevel + strs[1], false);
                return;
            }
            else
            {
                List<Build> buildings = Farmland.BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitat);

                if (upgradeData.unlockLevel > PlayerMgr.Instance.playerInfo.m_level)
                {
                    var strs = LocalizationMgr.Instance.GetString("UI_Text_0094").Split('*');
                    UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0027"), strs[0] + upgradeData.unlockLevel + strs[1], false);
                    return;
                }
                else
                {
                    // Requires at least one HugeHabitat building; only the first one is checked.
                    Farmland.Data.BuildingData data = buildings[0].buildData;
                    if (data.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
                    {
                        {
                            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0027"), LocalizationMgr.Instance.GetString("UI_Text_0095"), false);
                            return;
                        }
                    }
                    else
                    {
                        string hint = string.Format(LocalizationMgr.Instance.GetString("UI_Text_0128"), m_animal.GetName());
                        // RetireAnimal runs only if the player confirms this box.
                        UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, RetireAnimal, null, m_animal.GetName(), hint, false);
                    }
                }
            }     
        }       
    }

    void OnSell() {
        // Checks in order: m_canSell, then the status being Free or InActivity, then at least 3
        // owned animals (a null dictionary passes). Only then does the confirmation open, showing
        // the sell price and calling SellAnimal on confirm.
        if(m_animal.m_rtData.m_canSell == false)
        {
            //hint
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0163"));
            return;
        }
        //在岛上
        if (m_animal.m_rtData.m_animalStatus != AnimalStatus.Free && m_animal.m_rtData.m_animalStatus != AnimalStatus.InActivity)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), m_animal.GetName() + LocalizationMgr.Instance.GetString("UI_Text_0129"), false);
            return;
        }
        Dictionary<int, DinosaurData> dinos = DinosaurDataMgr.Instance.GetAllDinos();
        if (dinos != null && dinos.Count < 3)
        {
            //prompt : Last animal can not sell
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0026"), false);
            return;
        }
        string description = string.Format(LocalizationMgr.Instance.GetString("UI_Text_0033"), m_animal.GetName());
        UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, SellAnimal, null, m_animal.GetName(), description, CurrencyConfirmType.CurrencyConfirmItem, m_animal.m_upgradeData.sellPrice.Key, m_animal.m_upgradeData.sellPrice.Value);
    }

    void SellAnimal()
    {
        // Exit is called again further down; in between, the reward is granted before any data is
        // removed.
        UIMgr.Instance.Exit();
        PlayerMgr.Instance.GainItemReward(m_animal.m_upgradeData.sellPrice.Key, m_animal.m_upgradeData.sellPrice.Value);
        //analytics
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.activity_sell, AnalyticsMgr.GetParam("id", m_animal.m_cfgData.id, "level", m_animal.m_rtData.m_level));

        //in Huge habitat
        if (m_animal.m_rtData.m_islandId == IslandDataMgr.Instance.GetHugeHabitIsland().id) {
            // When the animal lives on the habitat island, HugeHabitatUI is reopened, and the
            // habitat scene drops the animal and resets its camera.
            UIMgr.Instance.Exit();
            UIMgr.Instance.OpenUI(UIResource.HugeHabitatUI);

            HugeHabitatDinosaurMgr.Instance.RemoveDino(m_animal.m_rtData.m_id);
            HugeHabitatDinosaurMgr.Instance.ShowDinosaur = false;
            HugeHabitatCameraCtrl.Instance.ResetCamera();
        }

        // The house is looked up before the animal's record is removed and m_animal is cleared;
        // from here on m_animal is null, so nothing below may read it.
        BuildingData building = BuildingDataMgr.Instance.GetBuildingData(m_animal.m_rtData.m_curHouse);
        ActivityDataMgr.Instance.RemoveActivity(m_animal.m_rtData.m_id);
        DinosaurDataMgr.Instance.RemoveDino(m_animal.m_rtData.m_id);
        m_animal = null;
        if (building != null)
        {
            // The old house loses its production tasks, and its Stable is re-initialised to
            // reflect the removal.
            BuildingProduceTaskMgr.Instance.RemoveBuildingProduceTasks(building.m_rtData.m_id);
            Farmland.Build b = Farmland.BuildingMgr.Instance.GetBuildingByID(building.m_rtData.m_id);
            if (b != null)
            {
                Stable stable = b as Stable;
                stable.Init();
            }
        }
        SoundMgr.instace.PlaySound(SoundType.Sell, false);
        UIMgr.Instance.Exit();
        OKCallback();

        // When the current island is the habitat island, HugeHabitatUI is opened again after the
        // callback.
        if (IslandDataMgr.Instance.CurrentIsland.id == Farmland.IslandDataMgr.Instance.GetHugeHabitIsland().id)
        {
            UIMgr.Instance.OpenUI(UIResource.HugeHabitatUI);
        }

    }

    void RetireAnimal()  //put it to hugehabitat
    {
        // Status is checked again because this runs only after the confirmation, which may come
        // some time after the first checks.
        if (!m_animal.IsFree) {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, m_animal.GetName() + LocalizationMgr.Instance.GetString("UI_Text_0070"));
            return;
        }
        if (m_animal.IsFreeRoaming) {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(LocalizationMgr.Instance.GetString("UI_Text_0067"), m_animal.GetName()));
            return;
        }
        UIMgr.Instance.Exit();

        // The current house must be captured before m_curHouse is reassigned below; its tasks are
        // dropped now and its Stable re-initialised after the move.
        BuildingData building = BuildingDataMgr.Instance.GetBuildingData(m_animal.m_rtData.m_curHouse);
        Stable stable = null;
        if (building != null)
        {
            BuildingProduceTaskMgr.Instance.RemoveBuildingProduceTasks(building.m_rtData.m_id);
            Farmland.Build b = Farmland.BuildingMgr.Instance.GetBuildingByID(building.m_rtData.m_id);
            if (b != null)
            {
                stable = b as Stable;
            }
        }

        // Local data moves to the first HugeHabitat building and the habitat island first, so
        // RetireDino sends the new house id.
        m_animal.m_rtData.m_curHouse = (BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitat)[0] as Build).buildData.m_rtData.m_id;
        m_animal.m_rtData.m_islandId = IslandDataMgr.Instance.GetHugeHabitIsland().id;

        NetworkingInterface.Instance.RetireDino(m_animal.m_rtData.m_curHouse, m_animal.m_rtData.m_id);
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.hugehabitat_in, AnalyticsMgr.GetParam("dinoId", m_animal.m_cfgData.id, "habitatCount", PlayerMgr.Instance.playerInfo.m_habitatCount));
        ActivityDataMgr.Instance.RemoveActivity(m_animal.m_rtData.m_id);
        if (stable != null) {
            stable.Init();
        }

        UIMgr.Instance.Exit();
        OKCallback();
    }

    void OnPutToVillage()
    {
        // Free stables on the previous island are tried first. If there are any, the panel closes,
        // habitat animals are hidden, and the island switch carries m_animal along. Otherwise a
        // tip explains why, using 0126 when the island is full and 0123 when a stable can still be
        // unlocked.
        List<BuildingData> buildings = BuildingDataMgr.Instance.GetIslandFreeStable(IslandDataMgr.Instance.PreIsland);
        if (buildings != null && buildings.Count > 0)
        {
            UIMgr.Instance.Exit();

            HugeHabitatDinosaurMgr.Instance.ShowDinosaur = false;
            UIEventForCamera.SwitchIsland();
            SingletonMonoBehaviour<Core>.Instance.SwitchIsland(IslandDataMgr.Instance.PreIsland, m_animal);
        }
        else if (BuildingMgr.Instance.CheckFullStable(IslandDataMgr.Instance.PreIsland))  //大岛当前已满
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0126"));
        }
        else
        {
            List<BuildingData> buildings1 = BuildingDataMgr.Instance.GetIslandCanUnlockStable(IslandDataMgr.Instance.PreIsland);
            if (buildings1 != null && buildings1.Count > 0)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0123"));
            }
            else
            {
                //village is all in producing
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0122"));
            }
        }
    }
}
