/*
 * Shows details for one dinosaur viewed in the huge habitat: its level, name, experience toward
 * the next level, and rarity and gender icons. Tapping the rarity, gender or mood icon shows a
 * tip. InitUI(dinoData, dino) must be called before any button is used, because every handler
 * reads the stored data or dinosaur. Going back closes this window, reopens HugeHabitatUI, resets
 * the camera and sends the dinosaur back.
 */
using UnityEngine;
using UnityEngine.UI;

public class HugeHabitatInteractUI : BaseUI
{
    public Button m_btnGoBack;
    public Button m_btnTakePhoto;
    public AnimProgressBar m_sliderExp;
    public Text m_txtLevel;
    public Text m_txtName;
    public Image m_imgRarity;
    public Image m_imgGender;
    public Image m_imgMood;
    public AutoHideTipUI m_autoHideTipUI;

    private DinosaurData dinoData;
    private HugeHabitatDinosaur dino;

    public void InitUI(DinosaurData dinoData, HugeHabitatDinosaur dino)
    {
        this.dinoData = dinoData;
        this.dino = dino;
        InitUI();
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        gameObject.SetActive(true);
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Ignored while BuildingDataMgr.CanClick is false, the same gate that HugeHabitatUI and the
    /// building list panel use.
    /// </summary>
    public void OnBtnGoBack()
    {
        if (!Farmland.Data.BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        UIMgr.Instance.Exit();
        UIMgr.Instance.OpenUI(UIResource.HugeHabitatUI);
        HugeHabitatCameraCtrl.Instance.ResetCamera();
        dino.GoBackHugeHabitat();
    }

    public void OnBtnDetial()
    {
        // Opens the animal detail window with SendDinoCallback, which closes the top window and
        // reactivates the current island's scene root.
        UIMgr.Instance.OpenUI(UIResource.AnimalDetail, SendDinoCallback, null, dinoData, true);
    }

    private void SendDinoCallback()
    {
        UIMgr.Instance.Exit();
        Core.Instance.CurrentIsland.m_sceneRoot.SetActive(true);
    }

    /// <summary>
    /// 更新恐龙信息
    /// </summary>
    private void InitUI()
    {
        m_txtLevel.text = dinoData.m_rtData.m_level.ToString();
        m_txtName.text = dinoData.GetName();
        m_sliderExp.SetText(dinoData.m_rtData.m_curExp, dinoData.m_upgradeData.xpToUpgrade);
        Farmland.Data.AnimalRarity rarityType = (Farmland.Data.AnimalRarity)dinoData.m_cfgData.rarity;
        // Icon paths are built from the enum name, so each AnimalRarity and Gender name needs a
        // sprite under UI/Texture.
        m_imgRarity.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + rarityType);
        Farmland.Data.Gender genderType = (Farmland.Data.Gender)dinoData.m_cfgData.gender;
        m_imgGender.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + genderType);
    }

    public void OnBtnRarity()
    {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_tips_rarity);
        // The shared tip is reparented onto the tapped icon and centred on it before opening, so
        // one tip object serves all three buttons.
        m_autoHideTipUI.rtTrans.SetParent(m_imgRarity.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        Farmland.Data.AnimalRarity rarityType = (Farmland.Data.AnimalRarity)dinoData.m_cfgData.rarity;
        m_autoHideTipUI.Open(rarityType.ToString());
    }

    public void OnBtnGender()
    {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_tips_gender);
        m_autoHideTipUI.rtTrans.SetParent(m_imgGender.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        Farmland.Data.Gender genderType = (Farmland.Data.Gender)dinoData.m_cfgData.gender;
        m_autoHideTipUI.Open(genderType.ToString());
    }

    public void OnBtnMood()
    {
        m_autoHideTipUI.rtTrans.SetParent(m_imgMood.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        DinoMoodConfigData cfgData = Farmland.Data.DinoMoodMgr.Instance.GetDinoMoodConfigData(dinoData.m_rtData.m_mood);
        m_autoHideTipUI.Open(cfgData.name);
    }
}
