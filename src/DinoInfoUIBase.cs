/*
 * Base panel that shows one dinosaur's 3D model, stamina and stat bars, and talent stones;
 * subclasses change the button label or add details. Awake runs _Init, which finds children by
 * fixed paths, caches the bars, stone items and stone tip, and hides the info root. InitUI stores
 * the dinosaur, shows the root and rebuilds the model, bars and stones. While the panel is
 * enabled, it listens for stone-click messages and toggles a tip placed at the clicked stone.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DinoInfoUIBase : MonoBehaviour
{
    protected GameObject m_objDino;
    protected Transform m_dinoRoot;
    protected Transform m_dinoInfoRoot;
    protected Transform m_propertyRoot;
    protected FilledProgressBar m_maxStamina;
    protected Image m_talentRoot;
    protected Text m_txtBtnContent;
    protected Button m_btnActive;

    protected TalentStoneTipUI m_stoneTipUI;
    /// <summary>
    /// One fill bar per child of the property root, in child order; UpdateUI writes indices 0 to 3,
    /// so at least four children are needed.
    /// </summary>
    protected List<FilledProgressBar> m_dinoProperty = new List<FilledProgressBar>();
    protected List<Text> m_txtPropertyNames = new List<Text>();
    protected List<DinoTalentStoneItem> m_listStoneItems = new List<DinoTalentStoneItem>();
    /// <summary>
    /// Starting y rotation of the model root, restored by CreateDino so each new model starts at
    /// that angle.
    /// </summary>
    protected float m_initRorate;

    private DinosaurData m_dinoData;

    public DinosaurData dinoData { get { return m_dinoData; } }

    protected virtual void Awake()
    {
        // _Init is virtual, so subclass overrides run their own steps after calling the base
        // lookups.
        _Init();
    }

    protected virtual void _Init()
    {
        m_dinoInfoRoot = transform.Find("dinoInfoRoot");
        m_dinoRoot = transform.Find("dinoInfoRoot/model/dinoRoot");
        m_initRorate = m_dinoRoot.localEulerAngles.y;
        m_txtBtnContent = transform.Find("dinoInfoRoot/details/btnSelect/text").GetComponent<Text>();
        m_btnActive = transform.Find("dinoInfoRoot/details/btnSelect").GetComponent<Button>();
        m_propertyRoot = transform.Find("dinoInfoRoot/details/property");
        for (int i = 0; i < m_propertyRoot.childCount; i++)
        {
            var itemTrans = m_propertyRoot.GetChild(i);
            var property = itemTrans.Find("bg/fill").GetComponent<FilledProgressBar>();
            m_dinoProperty.Add(property);

            // Only the first property row, stamina, has the extra max marker bar.
            if (i == 0)
            {
                m_maxStamina = itemTrans.Find("bg/max").GetComponent<FilledProgressBar>();
            }

            var txtDinoProperty = itemTrans.Find("name").GetComponent<Text>();
            m_txtPropertyNames.Add(txtDinoProperty);
        }

        m_talentRoot = transform.Find("dinoInfoRoot/details/talent").GetComponent<Image>();
        for (int i = 0; i < m_talentRoot.transform.childCount; i++)
        {
            var child = m_talentRoot.transform.GetChild(i);
            m_listStoneItems.Add(child.GetComponent<DinoTalentStoneItem>());
        }

        m_stoneTipUI = transform.Find("TalentStoneTipUI").GetComponent<TalentStoneTipUI>();
        // Stays hidden until InitUI supplies a dinosaur.
        m_dinoInfoRoot.gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        Singleton<MsgMgr>.Instance.Attach(MsgType.DinoListClickStone, OpenTalentStoneTipUI);
    }

    protected virtual void OnDisable()
    {
        // The same handler is detached on disable and again on destroy.
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickStone, OpenTalentStoneTipUI);
    }

    protected virtual void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickStone, OpenTalentStoneTipUI);
    }

    public virtual void InitUI(DinosaurData dino)
    {
        m_dinoData = dino;
        m_dinoInfoRoot.gameObject.SetActive(true);
        UpdateUI();
    }

    /// <summary>
    /// Toggles the tip. A click while it is showing hides it and returns it under this panel.
    /// Otherwise param[0] must be the stone item's Transform and param[1] its TalentStoneData.
    /// </summary>
    private void OpenTalentStoneTipUI(params object[] param)
    {
        if (m_stoneTipUI.IsShow)
        {
            m_stoneTipUI.transform.parent = this.transform;
            m_stoneTipUI.SetShow(false);
        }
        else
        {
            var stoneItemTrans = param[0] as Transform;
            var stoneData = param[1] as TalentStoneData;
            // The tip is parented to the stone first, so zeroing its vertical offsets pins its top
            // and bottom edges to anchors inside the stone. It is then reparented to the panel;
            // assigning transform.parent keeps the world position, so the tip stays where the
            // stone put it.
            m_stoneTipUI.transform.parent = stoneItemTrans;
            RectTransform rtTrans = m_stoneTipUI.GetComponent<RectTransform>();

            var pos = rtTrans.offsetMin;
            pos.y = 0.0f;
            rtTrans.offsetMin = pos;

            pos = rtTrans.offsetMax;
            pos.y = 0.0f;
            rtTrans.offsetMax = pos;

            m_stoneTipUI.transform.parent = this.transform;
            m_stoneTipUI.Init(stoneItemTrans, stoneData);
        }
    }

    private void UpdateUI()
    {
        CreateDino();
        m_btnActive.gameObject.SetActive(true);
        // The label shows current over max stamina, while the marker bar below uses the upgrade
        // data's maxStamina.
        m_txtPropertyNames[0].text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0085") + ": " + dinoData.m_rtData.m_stamina + "/" + dinoData.maxStamina;
        // Bars map raw values to 0..1 between configured minimum and maximum with clamping
        // InverseLerp. For example, min 0, max 200 and stamina 50 give 0.25, and stamina 250 gives
        // 1.
        m_dinoProperty[0].fillAmount = Mathf.InverseLerp(Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Min_Stamina, Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Stamina, dinoData.m_rtData.m_stamina);
        m_maxStamina.fillAmount = Mathf.InverseLerp(Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Min_Stamina, Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Stamina, dinoData.m_upgradeData.maxStamina);
        m_txtPropertyNames[1].text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0084");
        m_dinoProperty[1].fillAmount = Mathf.InverseLerp(Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Min_Boost, Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Boost, dinoData.boostInd);
        m_txtPropertyNames[2].text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0086");
        m_dinoProperty[2].fillAmount = Mathf.InverseLerp(Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Min_Spd, Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Spd, dinoData.speedInd);
        m_txtPropertyNames[3].text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0087");
        m_dinoProperty[3].fillAmount = Mathf.InverseLerp(Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Min_Strength, Singleton<UtilityDataMgr>.Instance.ConfigData.Ind_Max_Strength, dinoData.strengthInd);

        // With no talent slots, the background image and all stone children are hidden.
        if (dinoData.m_rtData.m_talentSlot == null || dinoData.m_rtData.m_talentSlot.Count == 0)
        {
            m_talentRoot.enabled = false;
            for (int i = 0; i < m_talentRoot.transform.childCount; i++)
            {
                m_talentRoot.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            // Child i shows slot i only if that slot has a stone, and children past the slot count
            // are hidden. The background is enabled only when at least one stone is shown, and the
            // layout is marked for rebuild because visible children changed.
            int cnt = 0;
            for (int i = 0; i < m_talentRoot.transform.childCount; i++)
            {
                var trans = m_talentRoot.transform.GetChild(i);
                if (i < dinoData.m_rtData.m_talentSlot.Count)
                {
                    if (dinoData.m_rtData.m_talentSlot[i].stoneData != null)
                    {
                        m_listStoneItems[i].Init(dinoData.m_rtData.m_talentSlot[i].stoneData);
                        cnt++;
                    }
                    trans.gameObject.SetActive(dinoData.m_rtData.m_talentSlot[i].stoneData != null);
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }

            m_talentRoot.enabled = cnt > 0;
            LayoutRebuilder.MarkLayoutForRebuild(m_talentRoot.GetComponent<RectTransform>());
        }
        
    }

    private void CreateDino()
    {
        // Destroy takes effect at frame end, so the old models are still children while the new
        // one is added.
        for (int i = 0; i < m_dinoRoot.childCount; i++)
        {
            Destroy(m_dinoRoot.GetChild(i).gameObject);
        }

        m_dinoRoot.localEulerAngles = Vector3.up * m_initRorate;

        m_objDino = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(dinoData.m_upgradeData.avatar));
        m_objDino.transform.SetParent(m_dinoRoot);
        m_objDino.transform.localScale = Vector3.one;
        m_objDino.transform.localPosition = Vector3.zero;
        m_objDino.transform.localEulerAngles = Vector3.zero;

        // Moves the model and all its children onto the UI layer.
        Utility.ChangeChildrenLayers(m_objDino, LayerMask.NameToLayer("UI"));
    }

    /// <summary>
    /// Does nothing if the prefab has no activity root. It hides the badge when there is no dino or
    /// no activity. A Once activity always shows it; any other type shows it unless the activity
    /// has started and not finished.
    /// </summary>
    protected virtual void ShowActivity()
    {
        var activitRoot = transform.Find("dinoInfoRoot/model/activityRoot");
        if (activitRoot != null)
        {
            var imgActivity = transform.Find("dinoInfoRoot/model/activityRoot/imgActivity").GetComponent<Image>();
            if (m_dinoData == null)
            {
                activitRoot.gameObject.SetActive(false);
            }
            else
            {
                var activityData = Singleton<ActivityDataMgr>.Instance.GetActivityByDinoID(m_dinoData.m_rtData.m_id);
                if (activityData != null)
                {
                    var activitySprite = Singleton<ActivityDataMgr>.Instance.GetActivitySprite(activityData);
                    if (activitySprite != null)
                    {
                        imgActivity.sprite = activitySprite;
                    }

                    if (activityData.m_actTimeType == ActivityTimeType.Once)
                    {
                        activitRoot.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (activityData.m_start && !activityData.m_finished)
                        {
                            activitRoot.gameObject.SetActive(false);
                        }
                        else
                        {
                            activitRoot.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    activitRoot.gameObject.SetActive(false);
                }
            }
        }
    }
}
