/*
 * Runs the breeding house panel, where the player picks a male and a female, sees the breeding
 * time and pays to start. Each pick goes through DinoListUI, whose callback reads the chosen
 * animal from DinoListDataMgr and rebuilds the matching model under a scene object. OnBtnOK stores
 * the pair's config in m_breedCfgData. This config is used by the confirm chain, in which
 * ConfirmBreed either pays in currency or goes to gem conversion, UseGemToBreed buys through the
 * network, and each path ends in StartBreeding. The server response then records the breeding and
 * closes the panel. OnExit destroys the models and unloads the BreedHouse scene back to the
 * island.
 */
using System;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Script.Farmland.Data;

public class BreedHouseUI : BaseUI 
{
    public GameObject m_addMale;
    public GameObject m_addFemale;
    public GameObject m_exchangeMale;
    public GameObject m_exchangeFemale;

    public GameObject m_maleNewBorn;
    public GameObject m_femaleNewBorn;
    public Text m_txtTime;
    public Text m_txtTip;
    public GameObject m_btnOK;
    public List<Image> m_maleTags;
    public List<Image> m_femaleTags;


    /// <summary>
    /// Comes from the first OnEnter argument. It supplies the building's runtime id for the breed
    /// request and receives InitProduceTasks once breeding starts.
    /// </summary>
    BreedHouse m_breedHouse;

    DinosaurData m_male;
    DinosaurData m_female;

    AnimCtrl m_maleAnimal;
    AnimCtrl m_femaleAnimal;

    public DinosaurData Male
    {
        get { return m_male; }
    }

    public DinosaurData Female
    {
        get { return m_female; }
    }

    /// <summary>
    /// Set in OnBtnOK and read by ConfirmBreed, UseGemToBreed and BuyCurrencyCallback, so those
    /// callbacks are valid only after OnBtnOK.
    /// </summary>
    BreedingConfigData m_breedCfgData;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        BreedHouse _breedHouse=objs[0] as BreedHouse;
        InitUI(_breedHouse);
    }

    /// <summary>
    /// Hides the add buttons while another UI covers the panel. OnResume brings them back through
    /// UpdateMale and UpdateFemale, which show them only for empty slots.
    /// </summary>
    public override void OnPause()
    {
        m_addMale.SetActive(false);
        m_addFemale.SetActive(false);
    }

    public override void OnResume()
    {
        UpdateMale();
        UpdateFemale();
    }

    public override void OnExit()
    {
        base.OnExit();
        if (m_maleAnimal != null)
        {
            UnityEngine.Object.Destroy(m_maleAnimal.gameObject);
        }
        if (m_femaleAnimal != null)
        {
            UnityEngine.Object.Destroy(m_femaleAnimal.gameObject);
        }
        // Starts a black loading screen before the scene unload. The two methods passed to
        // UnloadScene re-enter the island and open the main UIs.
        GameLoader.Instance.BlackLoading();
        Core.Instance.UnloadScene("BreedHouse", BeforeBackToHomeland, AfterBackToHomeland);
        MsgMgr.Instance.BroadCast(MsgType.BreedingHouseExit);
    }

    public void InitUI(BreedHouse breedHouse)
    {
        m_breedHouse = breedHouse;
        m_male = null;
        m_female = null;
        m_maleAnimal = null;
        // Only the references are cleared. The models from an earlier session were destroyed in
        // OnExit.
        m_femaleAnimal = null;
        UpdateMale();
        UpdateFemale();
        UpdateTime();
    }

    void UpdateMale()
    {
        m_addMale.SetActive(m_male == null);
        m_exchangeMale.SetActive(m_male != null);
        // Show New sign when breed.
        string breedID = BreedingMgr.Instance.GetNewBreed();
        // Both new-born markers are driven by the same pending-breed id. UpdateFemale repeats
        // this, so either method alone keeps them correct.
        m_maleNewBorn.SetActive(!string.IsNullOrEmpty(breedID));
        m_femaleNewBorn.SetActive(!string.IsNullOrEmpty(breedID));

        if(m_male!=null)
        {
            // Writes one sprite per config tag into m_maleTags by index. Slots past the tag count
            // keep their earlier sprites.
            for (int i = 0; i < m_male.m_cfgData.tag.Count; i++)
            {
                DinoTag tag = (DinoTag)(m_male.m_cfgData.tag[i]);
                m_maleTags[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag); 
            }
        }
    }

    void UpdateFemale()
    {
        m_addFemale.SetActive(m_female == null);
        m_exchangeFemale.SetActive(m_female != null);
        // Show New sign when breed.
        string breedID = BreedingMgr.Instance.GetNewBreed();
        m_maleNewBorn.SetActive(!string.IsNullOrEmpty(breedID));
        m_femaleNewBorn.SetActive(!string.IsNullOrEmpty(breedID));

        if (m_female != null)
        {
            for (int i = 0; i < m_female.m_cfgData.tag.Count; i++)
            {
                DinoTag tag = (DinoTag)(m_female.m_cfgData.tag[i]);
                m_femaleTags[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag);
            }
        }
    }

    void UpdateTime()
    {
        // Until both slots are filled, the time reads zero, the OK button is hidden and the tip is
        // shown.
        if(m_male==null || m_female == null)
        {
            m_txtTime.text = "00:00:00";
            m_btnOK.SetActive(false);
            m_txtTip.gameObject.SetActive(true);

        }
        else
        {
            BreedingConfigData cfg = BreedingMgr.Instance.GetBreedCfgData(m_male.m_cfgData.id, m_female.m_cfgData.id);
            float timeDownMale= m_male.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Breeding_TimeDown);
            float timeDownFemale = m_female.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Breeding_TimeDown);
            // Each parent's talent value scales the base duration and is rounded up separately.
            // For example, a base of 3600 with a male value of -0.1 and a female value of 0 gives
            // 3600 - 360 + 0 = 3240 seconds.
            int duration = cfg.duration + Mathf.CeilToInt(cfg.duration * timeDownMale) + Mathf.CeilToInt(cfg.duration * timeDownFemale);
            m_txtTime.text = Utility.GetTimeBySeconds(duration);
            m_btnOK.SetActive(true);
            m_txtTip.gameObject.SetActive(false);
        }       
    }

    public void OnClickMale()
    {
        List<DinosaurData> findMales = new List<DinosaurData>();
        // Only animals that can breed, are male and are in the Free status qualify. Animals set to
        // Breeding in StartBreedingCallback drop out of this list.
        Singleton<DinosaurDataMgr>.Instance.GetDinosByFilter(findMales, new AnimalFilterData(AnimalFilterOption.CanBreed, 1), new AnimalFilterData(AnimalFilterOption.Gender, (int)Gender.Male), new AnimalFilterData(AnimalFilterOption.AnimalStatus, (int)AnimalStatus.Free));
        if(findMales.Count==0)
        {
            // The story is shown only while the player has never bred. Its callback points the
            // camera at an existing animal of the type looked up in MoveToFirstMale.
            if(PlayerMgr.Instance.playerInfo.m_breedCnt == 0)
            {
                StoryConfigData cfg=Singleton<DataMgr>.Instance.GenericSelect<StoryConfigData>(DBQueryAction.select_story_data, "1007");
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, MoveToFirstMale, null, cfg.GetStoryDatas());
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI,Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0006"));
            }

        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, OnSelectMale,null, DinoListType.Breeding, Gender.Male);
        }    
    }

    void MoveToFirstMale()
    {
        // Closes the story UI first. The camera moves and this panel closes only when the first
        // animal of that type has a resolvable current building. Otherwise nothing more happens,
        // unless there is no animal at all, in which case a tip is shown.
        Singleton<UIMgr>.Instance.Exit();
        List<DinosaurData> dinoMales = Singleton<DinosaurDataMgr>.Instance.GetDinosByType(1001);
        if (dinoMales != null&&dinoMales.Count>0)
        {
            Farmland.Build stableBuild = Farmland.BuildingMgr.Instance.GetBuildingByID(dinoMales[0].m_rtData.m_curHouse);
            if (stableBuild != null)
            {
                Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(stableBuild.gameObject);
                OnBtnClose();
            }
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0007"));
        }
    }

    void MoveToFirstFemale()
    {
        Singleton<UIMgr>.Instance.Exit();
        // Same flow as MoveToFirstMale, with its own type id and tip.
        List<DinosaurData> dinoMales = Singleton<DinosaurDataMgr>.Instance.GetDinosByType(1002);
        if (dinoMales != null && dinoMales.Count > 0)
        {
            Farmland.Build stableBuild = Farmland.BuildingMgr.Instance.GetBuildingByID(dinoMales[0].m_rtData.m_curHouse);
            if (stableBuild != null)
            {
                Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(stableBuild.gameObject);
                OnBtnClose();
            }
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0008"));
        }
    }

    public void OnClickFemale()
    {
        List<DinosaurData> findFemales = new List<DinosaurData>();
        Singleton<DinosaurDataMgr>.Instance.GetDinosByFilter(findFemales, new AnimalFilterData(AnimalFilterOption.CanBreed, 1), new AnimalFilterData(AnimalFilterOption.Gender, (int)Gender.Female), new AnimalFilterData(AnimalFilterOption.AnimalStatus, (int)AnimalStatus.Free));
        if (findFemales.Count == 0)
        {
            if (PlayerMgr.Instance.playerInfo.m_breedCnt == 0)
            {
                StoryConfigData cfg = Singleton<DataMgr>.Instance.GenericSelect<StoryConfigData>(DBQueryAction.select_story_data, "1006");
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, MoveToFirstFemale, null, cfg.GetStoryDatas());
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0009"));
            }
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, OnSelectFemale,null, DinoListType.Breeding, Gender.Female);
        }        
    }

    public void OnBtnOK()
    {
        // Looks up the config for this species pair. Male and Female must both be set, which
        // UpdateTime ensures by showing the OK button only then.
        m_breedCfgData = BreedingMgr.Instance.GetBreedCfgData(Male.m_cfgData.id, Female.m_cfgData.id);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, ConfirmBreed, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0036"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0040"), CurrencyConfirmType.CurrencyConfirmItem, m_breedCfgData.cost.Key, m_breedCfgData.cost.Value);
        SoundMgr.instace.PlaySound(SoundType.ClickBreeding);
    }

    void ConfirmBreed()
    {
        Singleton<UIMgr>.Instance.Exit();
        ItemData consume = new ItemData(m_breedCfgData.cost.Key, m_breedCfgData.cost.Value);
        // When the currency is enough, the request is sent and the currency is deducted right
        // away, without waiting for the server callback.
        if (PlayerMgr.Instance.IsCurrencyEnough((Currency)(consume.m_cfgData.itemID), consume.m_rtData.m_cnt))
        {
            StartBreeding();
            PlayerMgr.Instance.ConsumeCurrency((Currency)(consume.m_cfgData.itemID), consume.m_rtData.m_cnt);
        }
        else
        {
            // The ok action of the conversion UI is UseGemToBreed.
            Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, UseGemToBreed, null, consume.m_cfgData.id, consume.m_rtData.m_cnt);
        }
    }

    public void UseGemToBreed()
    {
        Singleton<UIMgr>.Instance.Exit();
        ItemData consume = new ItemData(m_breedCfgData.cost.Key, m_breedCfgData.cost.Value);
        // The gem cost is derived from the same cost pair. With too few diamonds, the store opens
        // and breeding is not started.
        int needGems = Utility.CurrencyConvertToGem((Currency)(consume.m_cfgData.itemID), consume.m_rtData.m_cnt);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, needGems))
        {
            Core.Instance.OpenStoreUI();
            return;
        }
        string itemStr = Utility.ConvertItemToNetItem(m_breedCfgData.cost.Key, m_breedCfgData.cost.Value);
        Singleton<NetworkingInterface>.Instance.SendItemBuy(itemStr, BuyCurrencyCallback);
    }

    void BuyCurrencyCallback(string strResp)
    {
        // The response string is not read. The diamond cost is recomputed from m_breedCfgData and
        // deducted locally before the breed request is sent.
        ItemData consume = new ItemData(m_breedCfgData.cost.Key, m_breedCfgData.cost.Value);
        int needGems = Utility.CurrencyConvertToGem((Currency)(consume.m_cfgData.itemID), consume.m_rtData.m_cnt);
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, needGems);
        StartBreeding();
    }

    public void OnSelectMale()
    {
        // The list UI leaves its selection in DinoListDataMgr. A null selection or an inactive
        // animal only refreshes the slots and keeps the previous male.
        DinosaurData relMale = DinoListDataMgr.Instance.CurrentDinoData;
        if(relMale == null)
        {
            UpdateMale();
            UpdateFemale();
            return;
        }
        if (!relMale.IsActive)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0059"));
            UpdateMale();
            UpdateFemale();
            return;
        }

        // The model is rebuilt only when the species changes or no male was set. Picking another
        // animal of the same config id keeps the current model, and m_male still switches.
        bool isDirty = false;
        if(m_male == null)
        {
            isDirty = true;
        }
        else if(m_male.m_cfgData.id != relMale.m_cfgData.id)
        {
            isDirty = true;
        }

        m_male = relMale;
        UpdateMale();
        UpdateTime();
        if (isDirty)
        {
          
            if (m_maleAnimal != null)
            {
                UnityEngine.Object.Destroy(m_maleAnimal.gameObject);
                m_maleAnimal = null;
            }

            UnityEngine.GameObject obj = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(m_male.m_upgradeData.avatar));
            // The parent is found by object name in the loaded scene. If it is missing, the model
            // stays unparented, and the local reset then places it at the world origin.
            UnityEngine.GameObject maleRoot = UnityEngine.GameObject.Find("maleRoot");
            if(maleRoot != null)
                obj.transform.SetParent(maleRoot.transform);
            obj.transform.localPosition = UnityEngine.Vector3.zero;
            obj.transform.localScale = UnityEngine.Vector3.one;
            obj.transform.localEulerAngles = UnityEngine.Vector3.zero;

            m_maleAnimal = obj.GetComponent<AnimCtrl>();
            m_maleAnimal.SetAnimatorTrigger("breed");
            // This Exit is reached only when the model was rebuilt.
            Singleton<UIMgr>.Instance.Exit();
      

        }
    }

    public void OnSelectFemale()
    {
        // Mirrors OnSelectMale for the female slot and model.
        DinosaurData relMale = DinoListDataMgr.Instance.CurrentDinoData;
        if (relMale == null)
        {
            UpdateMale();
            UpdateFemale();
            return;
        }
        if (!relMale.IsActive)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0059"));
            UpdateMale();
            UpdateFemale();
            return;
        }

        bool isDirty = false;
        if (m_female== null)
        {
            isDirty = true;
        }
        else if (m_female.m_cfgData.id != relMale.m_cfgData.id)
        {
            isDirty = true;
        }

        m_female = relMale;
        UpdateFemale();
        UpdateTime();
        if (isDirty)
        {

            if (m_femaleAnimal != null)
            {
                UnityEngine.Object.Destroy(m_femaleAnimal.gameObject);
                m_femaleAnimal = null;
            }

            UnityEngine.GameObject obj = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(m_female.m_upgradeData.avatar));
            UnityEngine.GameObject femaleRoot = UnityEngine.GameObject.Find("femaleRoot");
            if (femaleRoot != null)
                obj.transform.SetParent(femaleRoot.transform);
            obj.transform.localPosition = UnityEngine.Vector3.zero;
            obj.transform.localScale = UnityEngine.Vector3.one;
            obj.transform.localEulerAngles = UnityEngine.Vector3.zero;
            m_femaleAnimal = obj.GetComponent<AnimCtrl>();
            m_femaleAnimal.SetAnimatorTrigger("breed");
        }
        // Here Exit runs whether or not the model was rebuilt.
        Singleton<UIMgr>.Instance.Exit();
    }

    public void StartBreeding()
    {
        // Sends the building's runtime id and both animals' runtime ids. StartBreedingCallback
        // does the local bookkeeping.
        Singleton<NetworkingInterface>.Instance.SendDinoBreed(m_breedHouse.buildData.m_rtData.m_id, Male.m_rtData.m_id, Female.m_rtData.m_id, StartBreedingCallback);
    }

    void StartBreedingCallback(string strResp)
    {
        // An empty response, or one that does not parse to a JSON object, stops here with nothing
        // recorded.
        if(string.IsNullOrEmpty(strResp))
        {
            return;
        }
        JObject jsonResp = JsonConvert.DeserializeObject(strResp) as JObject;
        if(jsonResp == null)
        {
            return;
        }
        JToken dinosaursInfo = jsonResp["dinosaursInfo"];
        if(dinosaursInfo != null)
        {
            JArray dinoArr = dinosaursInfo["dinosaurs"] as JArray;
            if(dinoArr != null)
            {
                for(int i = 0; i < dinoArr.Count; ++i)
                {
                    DinosaurData dinoData = Singleton<DinosaurDataMgr>.Instance.ParseDinoData(dinoArr[i]);
                    Singleton<ActivityDataMgr>.Instance.ParseActivityData(dinoArr[i]);
                    // Each returned animal replaces the stored parent of its gender, and any
                    // non-male is taken as the female. Without a dinosaurs array, the selected
                    // animals remain.
                    if (dinoData.m_cfgData.gender == (int)Gender.Male)
                    {
                        m_male = dinoData;
                    }
                    else
                    {
                        m_female = dinoData;
                    }
                }
            }
        }

        BreedingData breedingData = new BreedingData();
        breedingData.m_id = m_breedHouse.buildData.m_rtData.m_id;
        breedingData.m_maleID = Male.m_rtData.m_id;
        breedingData.m_femaleID = Female.m_rtData.m_id;
        // The end time is now plus the m_totalTime the new BreedingData holds, since no field is
        // assigned to it here.
        breedingData.m_endTime = DateTime.Now.AddSeconds(breedingData.m_totalTime);
        BreedingMgr.Instance.AddBreedingData(breedingData);
        // Raising the count turns off the first-time story path in OnClickMale and OnClickFemale.
        PlayerMgr.Instance.playerInfo.m_breedCnt++;
        Male.SetAnimalStatus(AnimalStatus.Breeding);
        Female.SetAnimalStatus(AnimalStatus.Breeding);

        m_breedHouse.InitProduceTasks();
        OnBtnClose();
        // Reads Male and Female after they may have been replaced by the server's data.
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.breeding_breed, AnalyticsMgr.GetParam("male", Male.m_cfgData.id, "female", Female.m_cfgData.id));
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    void BeforeBackToHomeland()
    {
        // Passed to UnloadScene in OnExit. It re-enters the current island.
        Core.Instance.CurrentIsland.Enter();
    }

    void AfterBackToHomeland()
    {
        // Passed to UnloadScene in OnExit. It opens the main UI and the player info bar.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.PlayerInfoTopUI);
    }
}
