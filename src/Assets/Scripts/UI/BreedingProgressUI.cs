/*
 * Floating panel above a breed house, created and initialised by Open under the building UI root.
 * It follows the building on screen every LateUpdate, but refreshes its content at most once per
 * second. With no breeding data it shows the new-breed button when BreedingMgr has one; during
 * breeding it shows the time left and the progress; once time runs out it shows the finish button.
 * That button sends the result to the first hatch cave and starts egg warm-up only when the cave
 * is built, idle and empty.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;


public class BreedingProgressUI : MonoBehaviour
{
    /// <summary>
    /// Read from the breed house on every access; it is null when no breeding is running.
    /// </summary>
    public Farmland.Data.BreedingData breedingData
    {
        get
        {
            return  m_breedHouse.breedingData;
        }
    }

    public Text m_txtTime;
    public Slider m_progress;
    public Button m_btnFinish;
    public Button m_btnNewBreed;
    public FinishBreedingTipUI m_finishUI;

    public RectTransform m_rtTrans;
    Transform m_bldTrans;
    BreedHouse m_breedHouse;
    /// <summary>
    /// Holds the Time.time of the last content refresh. It starts at 0, so the first refresh waits
    /// until Time.time reaches 1.
    /// </summary>
    float m_startTime; //交配更新间隔

    public static BreedingProgressUI Open(BreedHouse breedHouse)
    {
        // InitUI must run before the first LateUpdate, because UpdateUI uses m_bldTrans and
        // m_breedHouse.
        GameObject uiPrefab = Utility.CreateGameObject("UI/BreedingProgressUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        BreedingProgressUI ui = uiPrefab.GetComponent<BreedingProgressUI>();
        ui.InitUI(breedHouse);
        return ui;
    }

    void Start()
    {
        // As first sibling it is drawn behind the other UI under the same root.
        transform.SetAsFirstSibling();
    }

    //初始化ui
    public void InitUI(BreedHouse breedHouse)
    {
        m_breedHouse = breedHouse;
        m_bldTrans = m_breedHouse.transform;

        // The tip panel is prepared and hidden only while breeding time remains.
        if (breedingData != null && breedingData.m_leftTime > 0)
        {
            m_finishUI.InitUI(breedHouse);
            m_finishUI.SetShow(false);
        }

        SetShow(true);
    }

    void LateUpdate()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        // The position is updated every frame; only the content below is throttled.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_bldTrans.position + Vector3.up * m_breedHouse.m_height);

        // For example, after a refresh at 10.0 the next one happens at Time.time 11.0 or later.
        if (Time.time - m_startTime < 1.0f)
        {
            return;
        }

        if (breedingData != null)
        {
            UpdateBreeding();
        }
        else
        {
            UpdateNewBreeding();
        }

        m_startTime = Time.time;
    }

    /// <summary>
    /// 刷新有新的交配组合
    /// </summary>
    void UpdateNewBreeding()
    {
        string newBreed = Singleton<BreedingMgr>.Instance.GetNewBreed();
        if (!string.IsNullOrEmpty(newBreed))
        {
            m_btnNewBreed.gameObject.SetActive(true);
        }
        else
        {
            m_btnNewBreed.gameObject.SetActive(false);
        }
        m_progress.gameObject.SetActive(false);
        // The finish button is hidden whenever no breeding data exists.
        m_btnFinish.gameObject.SetActive(false);
    }

    /// <summary>
    /// 正在交配中
    /// </summary>
    void UpdateBreeding()
    {
        if (breedingData.m_leftTime > 0)
        {
            //显示交配进度
            DinosaurData maleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(breedingData.m_maleID);
            DinosaurData femaleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(breedingData.m_femaleID);
            // The total duration comes from the config for this male and female config id pair.
            BreedingConfigData breedingCfgData = Singleton<BreedingMgr>.Instance.GetBreedCfgData(maleDino.m_cfgData.id, femaleDino.m_cfgData.id);
            m_txtTime.text = Utility.GetTimeBySeconds(breedingData.m_leftTime, true);
            m_progress.maxValue = 1f;
            // For example, 30 seconds left of a 120 second duration gives t = 0.25 and a slider
            // value of 0.75.
            float t = (float)breedingData.m_leftTime / (float)breedingCfgData.duration;
            m_progress.value = 1f - t;
            m_progress.gameObject.SetActive(true);
            m_btnNewBreed.gameObject.SetActive(false);
        }
        else
        {
            //显示加速按钮
            m_progress.gameObject.SetActive(false);
            m_btnNewBreed.gameObject.SetActive(false);
            m_btnFinish.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 显示快速交配界面
    /// </summary>
    public void ShowFinishLevelUpUI()
    {
        m_finishUI.SetShow(true);
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    /// <summary>
    /// 内置交配结束
    /// </summary>
    public void OnBtnFinishBreeding()
    {
        
        // Only the first hatch cave is considered.
        List<Build> incubates = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HatchCave);
        if (incubates != null && incubates.Count > 0)
        {
            // A cave at level 0, or one that is being upgraded, gets a tip and a camera move to it
            // instead of the eggs.
            if (incubates[0].buildData.m_rtData.m_level == 0)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0159"));
                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(incubates[0].gameObject);
                return;
            }

            if(incubates[0].buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0160"));
                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(incubates[0].gameObject);
                return;
            }

            // The cast expects a HatchCave; any other building type yields null here.
            HatchCave hatchCave = incubates[0] as HatchCave;
            SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(hatchCave.gameObject);
            // Warm-up starts only when the cave holds no animal and has no hatch egg data. Both
            // other cases show the same tip. It passes the cave id and this breed house's id.
            if (hatchCave.dinoData == null)
            {
                HatchEggData hatchEggData = Singleton<HatchEggMgr>.Instance.GetHatchEggData(incubates[0].buildData.m_rtData.m_id);
                if (hatchEggData == null)
                {
                    Singleton<HatchEggMgr>.Instance.StartWarmUpEgg(incubates[0].buildData.m_rtData.m_id, m_breedHouse.buildData.m_rtData.m_id);
                }
                else
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0161"));
                }
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0161"));
            }
        }

    }

    /// <summary>
    /// 打开交配地点
    /// </summary>
    public void OnBtnNewBreed()
    {
        // Looks the building up again by id and calls OpenBreedHouse on that instance.
        Farmland.Build build = Farmland.BuildingMgr.Instance.GetBuildingByID(m_breedHouse.buildData.m_rtData.m_id);
        BreedHouse breedHouse = build as BreedHouse;
        breedHouse.OpenBreedHouse();
    }
}
