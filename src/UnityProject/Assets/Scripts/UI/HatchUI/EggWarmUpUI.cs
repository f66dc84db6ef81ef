/*
 * Drives the warm-up panel that is shown while an egg is incubating in a hatch cave. HatchCaveUI
 * calls InitUI and gives it the cave and itself as owner. UpdateUI then fills the timer, the egg
 * and target-dino parameters, the possible offspring and the controls that depend on building
 * level. Buttons switch between the warm-up root, the regulate sub-panel and the dino browser, and
 * the close handlers restore the root. Selling or speeding up the egg opens a CurrencyConfirmUI
 * whose confirm action runs SellEgg or SpeedUpCallback. Update keeps the progress bar moving, and
 * once the time runs out it hands control back to HatchCaveUI.OpenHatchEggUI.
 */
using Farmland;
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EggWarmUpUI : BaseUI
{
    public Text m_txtTime;
    public Slider m_sliderTime;

    public List<Text> m_eggParam;
    public List<Text> m_dinoParam;

    public Image m_imgDino;
    public GameObject m_btnAdd;

    public GameObject m_dinoInfo;

    public Button m_btnRegulate;
    public Text m_txtRegulateTime;

    public List<BreedChildItem> m_listChildren;

    public RegulateEggUI m_regulateUI;
    public BrowseDinoUI m_browseDinoUI;

    public GameObject m_wampUpRoot;

    private HatchCave m_hatchCave;
    private HatchCaveUI m_hatchCaveUI;
    public HatchCave hatchCave
    {
        get { return m_hatchCave; }
    }

    /// <summary>
    /// Time.time of the last text refresh in Update. It starts at zero, so the first Update past
    /// one second of game time refreshes at once.
    /// </summary>
    private float m_startTime;
    /// <summary>
    /// Gem cost saved in SpeedUpCallback so CompleteCallback can deduct the same amount after the
    /// server replies.
    /// </summary>
    private int m_costDiamond;

    /// <summary>
    /// Must run before the panel is shown, because Update and every handler read m_hatchCave and
    /// m_hatchCaveUI. It always opens on the warm-up root with both sub-panels hidden.
    /// </summary>
    public void InitUI(HatchCave hatchCave, HatchCaveUI hatchCaveUI)
    {
        m_hatchCave = hatchCave;
        m_hatchCaveUI = hatchCaveUI;
        m_regulateUI.gameObject.SetActive(false);
        m_browseDinoUI.gameObject.SetActive(false);
        m_wampUpRoot.SetActive(true);
        UpdateUI();
    }

    private void UpdateUI()
    {
        m_txtTime.text =Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftTime);
        m_sliderTime.maxValue = 1;
        // Progress is the fraction of hatch time that has passed, and the float cast avoids
        // integer division. For example, hatchTime 3600 with 900 seconds left gives 1 - 0.25 =
        // 0.75.
        m_sliderTime.value = 1 - ((float)m_hatchCave.hatchEggData.m_leftTime / m_hatchCave.eggData.m_cfgData.hatchTime);

        // This loop follows the count of hatch params, so m_eggParam needs at least that many Text
        // slots.
        for (int i = 0; i < m_hatchCave.hatchEggData.m_hatchParams.Count; i++)
        {
            m_eggParam[i].text = m_hatchCave.hatchEggData.m_hatchParams[i].ToString();
        }

        for (int i = 0; i < m_dinoParam.Count; i++)
        {
            // With no target dino chosen yet, the dino parameter labels are blanked rather than
            // left holding old values.
            if (m_hatchCave.hatchEggData.targetDino != null)
            {
                m_dinoParam[i].text = m_hatchCave.hatchEggData.targetDino.hatchPara[i].ToString();
            }
            else
            {
                m_dinoParam[i].text = string.Empty;
            }
        }

        List<DinosaurBaseConfigData> dinoCfgList = HatchEggMgr.Instance.GetPossibleDino(m_hatchCave.hatchEggData);
        // Offspring slots beyond the number of possible dinos are hidden, and extra possible dinos
        // beyond the slot count are not shown.
        for (int i = 0; i < m_listChildren.Count; i++)
        {
            if (i < dinoCfgList.Count)
            {
                m_listChildren[i].InitUI(dinoCfgList[i]);
                m_listChildren[i].gameObject.SetActive(true);
            }
            else
            {
                m_listChildren[i].gameObject.SetActive(false);
            }
        }

        if (m_hatchCave.hatchEggData.targetDino != null)
        {
            m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(m_hatchCave.hatchEggData.targetDino.iconBaby);
        }

        // The add-button container appears only once the cave reaches the resource-quality unlock
        // level. The button inside it shows only while no target dino is chosen, so it gives way
        // to the dino image after a choice.
        m_btnAdd.transform.parent.gameObject.SetActive(m_hatchCave.buildData.m_rtData.m_level >= UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1);
        m_btnAdd.SetActive(m_hatchCave.hatchEggData.targetDino == null && !(m_hatchCave.buildData.m_rtData.m_level < UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1));

        m_dinoInfo.SetActive(m_hatchCave.buildData.m_rtData.m_level >= UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1);
        m_imgDino.gameObject.SetActive(m_hatchCave.hatchEggData.targetDino != null);

        m_btnRegulate.gameObject.SetActive(m_hatchCave.buildData.m_rtData.m_level >= UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1);
        // Regulating needs both a chosen target dino and the regulate cooldown to have run out.
        m_btnRegulate.interactable = m_hatchCave.hatchEggData.m_leftRegulateTime <= 0 && m_hatchCave.hatchEggData.targetDino != null;
    }

    public void OnBtnAllChildren()
    {
        List<DinosaurBaseConfigData> listDino = new List<DinosaurBaseConfigData>();
        for (int i = 0; i < m_hatchCave.eggData.m_cfgData.allChildren.Count; i++)
        {
            listDino.Add(DinosaurDataMgr.Instance.GetDinoBaseCfgData(m_hatchCave.eggData.m_cfgData.allChildren[i]));
        }

        // Opens the browser with false, in a mode that hides the warm-up root. OnBtnSelectDino
        // passes true and leaves the root visible underneath.
        m_browseDinoUI.InitUI(m_hatchCave.hatchEggData, this,false);

        m_browseDinoUI.gameObject.SetActive(true);
        m_wampUpRoot.SetActive(false);
        m_regulateUI.gameObject.SetActive(false);
    }

    public void OnBtnSelectDino()
    {
        List<DinosaurBaseConfigData> listDino = new List<DinosaurBaseConfigData>();
        for (int i = 0; i < m_hatchCave.eggData.m_cfgData.allChildren.Count; i++)
        {
            listDino.Add(DinosaurDataMgr.Instance.GetDinoBaseCfgData(m_hatchCave.eggData.m_cfgData.allChildren[i]));
        }

        m_browseDinoUI.InitUI(m_hatchCave.hatchEggData, this, true);

        m_browseDinoUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// The regulate panel makes itself visible in its own InitUI, since this handler only hides the
    /// other two views.
    /// </summary>
    public void OnBtnRegulate()
    {
        m_regulateUI.InitUI(this);
        m_wampUpRoot.SetActive(false);
        m_browseDinoUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Asks for confirmation first. The object array passes the title, the formatted message, the
    /// confirm type, and the sell price's currency key and amount, and SellEgg runs only when the
    /// player confirms.
    /// </summary>
    public void OnBtnSell()
    {
        ItemConfigData config = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Egg, m_hatchCave.eggData.m_cfgData.id);

        var str = string.Format(LocalizationMgr.Instance.GetString("UI_Text_0033"), m_hatchCave.eggData.m_cfgData.name);
        UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, new System.Action(this.SellEgg), null, new object[]
        {
            m_hatchCave.eggData.m_cfgData.name,
            str,
            CurrencyConfirmType.CurrencyConfirmItem,
            config.sellPrice.Key,
            config.sellPrice.Value
        });
    }

    private void SellEgg ()
    {
        // Closes the confirmation dialog before the sell goes through. OnBtnClose at the end then
        // exits this UI as well.
        UIMgr.Instance.Exit();

        NetworkingInterface.Instance.SendEggSell(m_hatchCave.hatchEggData.m_eggID);

        ItemConfigData config = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Egg, m_hatchCave.eggData.m_cfgData.id);
        // The reward is granted locally right after sending the sell request, without waiting for
        // a reply.
        PlayerMgr.Instance.GainItemReward(config.sellPrice.Key, config.sellPrice.Value);
        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, new object[]
        {
            Utility.Screen_Center,
            config.sellPrice.Key,
            config.sellPrice.Value
        });
        SoundMgr.instace.PlaySound(SoundType.Sell);

        // Both the egg record and the cave's hatch record are removed before InitProduceTasks and
        // CreateModel run, so those two rebuild the cave with the egg gone.
        DinoEggMgr.Instance.RemoveEgg(m_hatchCave.eggData.m_rtData.m_id);
        HatchEggMgr.Instance.RemoveHatchEggData(m_hatchCave.buildData.m_rtData.m_id);

        m_hatchCave.InitProduceTasks();
        m_hatchCave.CreateModel();

        OnBtnClose();
    }

    /// <summary>
    /// Only the regulate button is refreshed here, since regulating changes the cooldown and not
    /// the other fields. Closing the browser calls the full UpdateUI instead, because a new target
    /// dino can change most of the panel.
    /// </summary>
    public void OnBtnCloseRegulateUI()
    {
        m_regulateUI.gameObject.SetActive(false);
        m_browseDinoUI.gameObject.SetActive(false);
        m_wampUpRoot.SetActive(true);
        m_btnRegulate.gameObject.SetActive(m_hatchCave.buildData.m_rtData.m_level >= UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1);
        m_btnRegulate.interactable = m_hatchCave.hatchEggData.m_leftRegulateTime <= 0 && m_hatchCave.hatchEggData.targetDino != null;
    }

    public void OnBtnCloseBrowseDinoUI()
    {
        m_regulateUI.gameObject.SetActive(false);
        m_browseDinoUI.gameObject.SetActive(false);
        m_wampUpRoot.SetActive(true);
        UpdateUI();
    }

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }

    private void BeforeBackToHomeland()
    {
        Core.Instance.CurrentIsland.Enter();
    }

    private void AfterBackToHomeland()
    {
        UIMgr.Instance.OpenUI(UIResource.MainUI);
        UIMgr.Instance.OpenUI(UIResource.PlayerInfoTopUI);
    }

    /// <summary>
    /// The price shown here is only for display. SpeedUpCallback computes it again at confirm time.
    /// </summary>
    public void OnBtnFinishHatch()
    {
        int leftTime = m_hatchCave.hatchEggData.m_leftTime;
        m_costDiamond = UtilityDataMgr.Instance.TimeToGems(leftTime);

        UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI,
            new System.Action(this.SpeedUpCallback),
            null,
            new object[]
            {
                LocalizationMgr.Instance.GetString("UI_Text_0027"),
                LocalizationMgr.Instance.GetString("UI_Text_0066"),
                CurrencyConfirmType.CurrencyConfirmTime,
                leftTime,
                true
            });
    }

    private void SpeedUpCallback()
    {
        UIMgr.Instance.Exit();

        // Left time is read again because it can fall while the dialog is open, so the cost
        // charged matches the time actually skipped.
        int leftTime = m_hatchCave.hatchEggData.m_leftTime;
        m_costDiamond = UtilityDataMgr.Instance.TimeToGems(leftTime);
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_costDiamond))
        {
            NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteHatchEggTime, m_hatchCave.buildData.m_rtData.m_id, leftTime, m_costDiamond, CompleteCallback);
        }
        else
        {
            // When gems are short, the store opens and no request is sent.
            Core.Instance.OpenStoreUI();
        }
    }

    /// <summary>
    /// The response text is not used. Any reply deducts the saved cost, marks the end time as now,
    /// rebuilds the cave's tasks and moves on to the hatch panel.
    /// </summary>
    private void CompleteCallback(string strResp)
    {
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_costDiamond);

        m_hatchCave.hatchEggData.m_endTime = System.DateTime.Now;
        m_hatchCave.InitProduceTasks();
        m_hatchCaveUI.OpenHatchEggUI();
    }

    private void Update()
    {
        // Once the timer reaches zero, control passes to the hatch panel. ShowUI then deactivates
        // this object, which stops Update from running again.
        if (m_hatchCave.hatchEggData.m_leftTime <= 0)
        {
            m_hatchCaveUI.OpenHatchEggUI();
        }
        // The slider moves every frame, but the text labels below refresh at most once per second.
        m_sliderTime.value = 1 - ((float)m_hatchCave.hatchEggData.m_leftTime / m_hatchCave.eggData.m_cfgData.hatchTime);

        if (Time.time - m_startTime < 1)
        {
            return;
        }

        if(m_hatchCave.hatchEggData.m_leftRegulateTime > 0)
        {
            m_txtRegulateTime.text = Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftRegulateTime);
        }
        else
        {
            m_txtRegulateTime.text = string.Empty;
        }
        m_txtTime.text = Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftTime);

        m_startTime = Time.time;
    }
}
