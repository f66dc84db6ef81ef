/*
 * Drives the talent screen in its own scene: it switches among the main, list, filter and
 * stone-detail panels, shows the chosen dino under DinoRoot, and runs the effects for identifying
 * and equipping stones. Shared selection state lives in TalentDataMgr (current dino, slot,
 * unidentified stone, show type), and OnEnter and OnExit reset it. Identifying is a tap sequence
 * in Update: taps one and two play crack stages, and tap three sends the identify request.
 * IdentifyCallback then charges the cost, parses the new stone and opens its detail after four
 * seconds. Equipping plays dino, stone and camera triggers and adds an exposure material to the
 * dino's renderers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Farmland;
using Farmland.Data;
using Newtonsoft.Json;
// 天赋界面
public class TalentUI : BaseUI
{
    /// <summary>
    /// Animator controller of the dino built by CreateDino; it is replaced each time a dino is
    /// created.
    /// </summary>
    private AnimCtrl m_dinoAnimCtrl;
    /// <summary>
    /// The unidentified stone shown in the scene; taps in Update count only when the ray hits this
    /// object.
    /// </summary>
    private GameObject m_objStone;
    /// <summary>
    /// Counts taps on the current unidentified stone and is reset when a new stone is spawned.
    /// </summary>
    private int m_tapCnt;
    private GameObject m_dinoRoot;
    
    public TalentMainUI m_talentMainUI;
    public TalentListUI m_talentListUI;
    public TalentFilterUI m_talentFilterUI;
    public TalentStoneDetailUI m_talentStoneDetailUI;
    public GameObject m_btnRoot;
    public GameObject m_btnClose;
    public GameObject m_btnBack;
    public GameObject m_clickEffect;
    public GameObject m_equipEffect;
    public Material m_effExposure;

    /// <summary>
    /// Invoke counts scaled time, so 0.15 seconds at scale 0.2 lasts about 0.75 real seconds.
    /// </summary>
    public float m_timeScaleParam = 0.2f;
    public float m_time = 0.15f;

    /// <summary>
    /// The same pair, used for the slow-down in ShowEquipSucEffect.
    /// </summary>
    public float m_equipTimeScaleParam = 0.2f;
    public float m_equipTime = 0.15f;

    /// <summary>
    /// Rate of change of _power per second in the exposure coroutines; at 1, going from 0 to 1
    /// takes about one second.
    /// </summary>
    public float m_exposureSpeed = 1f;

    public AnimCtrl dinoAnimCtrl { get { return m_dinoAnimCtrl; } }
    public GameObject objStone { get { return m_objStone; } }

    /// <summary>
    /// Found by name on first use and cached for later calls.
    /// </summary>
    public GameObject DinoRoot
    {
        get
        {
            if (m_dinoRoot == null)
            {
                m_dinoRoot = GameObject.Find("DinoRootInScene");
            }
            return m_dinoRoot;
        }
    }

    // 从外部打开天赋界面
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        // Selection state is cleared before InitUI so the panels do not start with a slot or stone
        // from a previous visit.
        TalentDataMgr.Instance.CurrentSlotData = null;
        TalentDataMgr.Instance.CurrentUnidentifyStone = null;
        TalentDataMgr.Instance.SetDefaultFilter();

        InitUI();

        // The caller sets ShowType. None leaves no dino chosen; Dino builds TalentDataMgr's
        // current dino and goes straight to the main panel.
        if (TalentDataMgr.Instance.ShowType == ShowTalentType.None)
        {
            TalentDataMgr.Instance.CurrentDinoData = null;
        }
        else if (TalentDataMgr.Instance.ShowType == ShowTalentType.Dino)
        {
            m_btnRoot.SetActive(false);
            CreateDino();
            OpenTalentMainUI();
        }

    }

    public override void OnExit()
    {
        // Clears all shared talent state so the next OnEnter starts from defaults.
        TalentDataMgr.Instance.CurrentDinoData = null;
        TalentDataMgr.Instance.CurrentSlotData = null;
        TalentDataMgr.Instance.CurrentUnidentifyStone = null;
        TalentDataMgr.Instance.ShowType = ShowTalentType.None;
        TalentDataMgr.Instance.SetDefaultFilter();

        GameLoader.Instance.BlackLoading();
        // base.OnExit and opening MainUI wait for AfterBackToHomeland, which is passed as
        // UnloadScene's second callback.
        Core.Instance.UnloadScene("Talent",BeforeBackToHomeland,AfterBackToHomeland);
    }
    void BeforeBackToHomeland()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < DinoRoot.transform.childCount;++i)
        {
            GameObject.Destroy(DinoRoot.transform.GetChild(i).gameObject);
        }
        Core.Instance.CurrentIsland.Enter();
    }

    void AfterBackToHomeland()
    {
        base.OnExit();
        UIMgr.Instance.OpenUI(UIResource.MainUI);
    }

    /// <summary>
    /// Returns to the entry state: the button root and close button are shown, every panel is
    /// hidden, pending coroutines and invokes are stopped, and everything under DinoRoot is
    /// removed.
    /// </summary>
    public void InitUI()
    {
        m_btnRoot.SetActive(true);
        m_btnClose.SetActive(true);
        m_btnBack.SetActive(false);
        m_talentStoneDetailUI.SetShow(false);
        m_talentListUI.SetShow(false);
        m_talentMainUI.SetShow(false);
        m_talentFilterUI.SetShow(false);
        StopAllCoroutines();
        CancelInvoke();
        for (int i = 0; i < DinoRoot.transform.childCount; ++i)
        {
            GameObject.Destroy(DinoRoot.transform.GetChild(i).gameObject);
        }
    }
    private void OnEnable()
    {
        // Slot picks from the main panel arrive as SelectTalentSlot messages, handled by
        // OnSelectSlot.
        MsgMgr.Instance.Attach(MsgType.SelectTalentSlot,OnSelectSlot);
    }
    private void OnDestroy()
    {
        MsgMgr.Instance.Detach(MsgType.SelectTalentSlot,OnSelectSlot);
    }

   

    /// <summary>
    /// Callback from DinoListUI: takes the dino picked there, resets slot and filter, rebuilds the
    /// model, then opens the main panel for that dino.
    /// </summary>
    void OnDinoChange()
    {
        m_btnRoot.SetActive(false);

        TalentDataMgr.Instance.CurrentSlotData = null;
        TalentDataMgr.Instance.CurrentDinoData = DinoListDataMgr.Instance.CurrentDinoData;
        TalentDataMgr.Instance.SetDefaultFilter();
        CreateDino();

        UIMgr.Instance.Exit();
        OpenTalentMainUI();
    }

    private void CreateDino()
    {
        // Only one dino model is kept, so any older one is destroyed first.
        if (m_dinoAnimCtrl != null)
        {
            GameObject.Destroy(m_dinoAnimCtrl.gameObject);
            m_dinoAnimCtrl = null;
        }

        if (TalentDataMgr.Instance.CurrentDinoData != null)
        {
            // The model comes from the avatar in the dino's upgrade data and is placed at
            // DinoRoot's origin with unit scale.
            GameObject dino = DinoUtility.CreateDinosaur_Home(DinosaurDataMgr.Instance.GetDinoAvatar(TalentDataMgr.Instance.CurrentDinoData.m_upgradeData.avatar));
            dino.transform.parent = DinoRoot.transform;
            dino.transform.localPosition = Vector3.zero;
            dino.transform.localRotation = Quaternion.identity;
            dino.transform.localScale = Vector3.one;
            m_dinoAnimCtrl = dino.GetComponent<AnimCtrl>();
        }
    }

    private void OnSelectSlot(params object[] param)
    {
        // Locked slots and payloads that are not slots are ignored; an unlocked slot becomes
        // current and the identified-stone list opens for it.
        TalentSlotData slotData = param[0] as TalentSlotData;
        if (slotData != null && slotData.m_bUnlock)
        {
            TalentDataMgr.Instance.CurrentSlotData = slotData;
            // 打开选择石头界面
            OpenTalentList(true);
        }
    }

    // 打开天赋界面主界面
    public void OpenTalentMainUI()
    {
        m_btnRoot.SetActive(false);
        m_talentMainUI.InitUI(this);
    }

    // 打开天赋石列表
    public void OpenTalentList(bool identify)
    {
        // identify true lists identified stones for a slot; false lists unidentified stones to
        // identify.
        m_talentListUI.InitUI(this, identify);
    }

    // 刷新天赋界面
    public void UpdateTalentList()
    {
        m_talentListUI.UpdateTalentList();
    }

    // 打开筛选界面
    public void OpenTalentFilter()
    {
        m_talentFilterUI.InitUI(this);
    }

    // 打开天赋石详细界面
    public void OpenTalentStoneDetailUI(TalentStoneData stoneData)
    {
        m_talentStoneDetailUI.InitUI(stoneData, this);
    }

    // 选中未鉴定天赋石
    public void OnSelectUnidentifyStone()
    {
        // 先删除场景中已有的物体
        for(int i = 0; i < DinoRoot.transform.childCount; ++i)
        {
            GameObject.Destroy(DinoRoot.transform.GetChild(i).gameObject);
        }
        
        // With no stone chosen, the button root comes back and nothing is spawned.
        if (TalentDataMgr.Instance.CurrentUnidentifyStone == null)
        {
            m_btnRoot.SetActive(true);
            return;
        }

        // A new stone starts the tap sequence over.
        m_tapCnt = 0;

        m_objStone = Utility.CreateGameObject(TalentDataMgr.Instance.CurrentUnidentifyStone.m_cfgData.prefab,DinoRoot.transform);

        m_btnBack.SetActive(true);
    }

    public void OnBtnDino()
    {
        // 打开选择龙界面
        TalentDataMgr.Instance.ShowType = ShowTalentType.Dino;
        UIMgr.Instance.OpenUI(UIResource.DinoListUI, OnDinoChange, null, DinoListType.Talent);
    }

    public void OnBtnUnidentifyStone()
    {
        // 打开选择石头界面,设置列表类型为未鉴定道具
        TalentDataMgr.Instance.ShowType = ShowTalentType.Stone;
        m_btnRoot.SetActive(false);
        OpenTalentList(false);
    }

    public void OnBtnClose()
    {
        Time.timeScale = 1;
        CancelInvoke();
        StopAllCoroutines();
        UIMgr.Instance.Exit();
    }

    // 重新在鉴定界面鉴定其他石头
    public void OnBtnBack()
    {
        // 需要刷新天赋数据
        TalentDataMgr.Instance.InitData();

        // InitUI clears the spawned objects and panels, then the unidentified list opens again.
        InitUI();

        OnBtnUnidentifyStone();
    }

    // 鉴定天赋石
    public void IdentifyStone()
    {
        // The request uses the id of the item config whose item id under TalentStoneUnidentified
        // matches the chosen stone.
        UnidentifiedStoneData itemCfgData = TalentDataMgr.Instance.CurrentUnidentifyStone;
        ItemConfigData itemdata = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.TalentStoneUnidentified, itemCfgData.m_id);
        NetworkingInterface.Instance.SendIdentifyStone(itemdata.id,IdentifyCallback);
    }

    void IdentifyCallback(string strResp)
    {
        //扣除费用
        UnidentifiedStoneData itemCfgData = TalentDataMgr.Instance.CurrentUnidentifyStone;
        // The cost is applied only after the response: the Key of authenticateCost names an item
        // config whose itemID is used as the currency, and its Value is the amount. One
        // unidentified stone is also removed.
        ItemConfigData itemCostData = StorageMgr.Instance.GetItemConfigData(itemCfgData.m_cfgData.authenticateCost.Key);
        PlayerMgr.Instance.ConsumeCurrency((Currency)itemCostData.itemID, itemCfgData.m_cfgData.authenticateCost.Value);
        TalentDataMgr.Instance.ConsumeUnidentifiedStone(itemCfgData.m_id, 1);

        //解析鉴定出来的天赋石
        var respObj = JsonConvert.DeserializeObject(strResp) as Newtonsoft.Json.Linq.JObject;
        // The response JSON must hold a newTalentStone node, which is serialized back to text and
        // parsed into a TalentStoneData.
        var newStoneNode = respObj["newTalentStone"];
        TalentStoneData stoneData = TalentDataMgr.Instance.ParseTalentStoneData(newStoneNode.ToString());

        // The string overload of StartCoroutine passes stoneData as the coroutine's single
        // argument.
        StartCoroutine("_OpenIdentifyStoneDetail", stoneData);

        // 鉴定石头后的动画
        m_objStone.transform.GetChild(0).GetComponent<Animator>().SetTrigger("broken");
        GameObject.Find("TalentCamera").GetComponent<Animator>().SetTrigger("c3");
        
        Utility.CreateGameObject(stoneData.m_cfgData.prefab, DinoRoot.transform);


        // Only the back button stays, so the player can go on to another stone through OnBtnBack.
        m_btnRoot.SetActive(false);
        m_btnClose.SetActive(false);
        m_btnBack.SetActive(true);


        Time.timeScale = m_timeScaleParam;
        // Cancelling first keeps a single pending reset, so each new slow-down lasts the full
        // m_time.
        CancelInvoke("ResetTimeScale");
        Invoke("ResetTimeScale", m_time);

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.talent_identify, AnalyticsMgr.GetParam("id", stoneData.m_cfgData.id, "rarity", stoneData.m_cfgData.rarity,"tag",stoneData.m_cfgData.tag));

        // 分析鉴定任务
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Identify_stone, itemCostData.id.ToString());
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Identify_stone_daily, itemCostData.id.ToString());
    }

    // 读条，打开鉴定石头的详细界面
    IEnumerator _OpenIdentifyStoneDetail(TalentStoneData stoneData)
    {
        // WaitForSeconds counts scaled time, so the slow-down stretches this wait slightly.
        yield return new WaitForSeconds(4);
        OpenTalentStoneDetailUI(stoneData);
    }

    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            if(m_objStone!=null)
            {
                if(m_tapCnt > 3)
                {
                    return;
                }

                // A tap counts only if the raycast hits the stone object's own collider; hits on
                // its children or other objects do not count.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit) &&
                    GameObject.ReferenceEquals(hit.collider.gameObject, m_objStone))
                {
                    m_tapCnt++;
                    // 第一次点击n 第二次裂 第三次碎
                    Animator animStone = m_objStone.transform.GetChild(0).GetComponent<Animator>();
                    // Taps 1 and 2 fire crack1/crack2, tag stage1/stage2 and camera c1/c2, with a
                    // brief slow-down and a click effect. Tap 3 sends the identify request, whose
                    // callback plays the break and c3.
                    if (m_tapCnt == 3)
                    {
                        IdentifyStone();
                    }
                    else
                    {
                        animStone.SetTrigger("crack" + m_tapCnt);
                        Animator animTag = animStone.transform.Find("mod_scn_gpo_animaltag").GetComponent<Animator>();
                        animTag.SetTrigger("stage" + m_tapCnt);
                        GameObject.Find("TalentCamera").GetComponent<Animator>().SetTrigger("c" + m_tapCnt);
                        
                        Time.timeScale = m_timeScaleParam;
                        CancelInvoke("ResetTimeScale");
                        Invoke("ResetTimeScale", m_time);
                        CreateGameObject(m_clickEffect, DinoRoot.transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab as a child with zero local position and rotation and unit scale.
    /// </summary>
    GameObject CreateGameObject(GameObject prefab, Transform parent)
    {
        GameObject ins = GameObject.Instantiate(prefab);
        ins.transform.SetParent(parent);
        ins.transform.localPosition = Vector3.zero;
        ins.transform.localEulerAngles = Vector3.zero;
        ins.transform.localScale = Vector3.one;
        return ins;
    }

    void ResetTimeScale()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Called from TalentStoneDetailUI after TalentDataMgr.EquipStone. It needs a dino model from
    /// CreateDino, since dinoAnimCtrl is used directly. It closes the detail and list panels,
    /// refreshes the main panel, then plays the equip sequence.
    /// </summary>
    public void OnEquipStone(TalentStoneData stoneData)
    {
        m_talentStoneDetailUI.SetShow(false);
        m_talentListUI.SetShow(false);
        m_talentMainUI.InitUI(this);

        dinoAnimCtrl.SetAnimatorTrigger("equip_talent");

        GameObject cubeRoot = Utility.CreateGameObject(stoneData.m_cfgData.prefab, DinoRoot.transform);
        cubeRoot.transform.GetChild(0).GetComponent<Animator>().SetTrigger("spirit_fusion");

        CreateGameObject(m_equipEffect, DinoRoot.transform);
        // The rotation and slow-down follow two scaled seconds later in ShowEquipSucEffect.
        Invoke("ShowEquipSucEffect",2f);

        AddDinoEquipMaterial();

        GetComponent<Animator>().SetTrigger("equip_stone");
    }

    void ShowEquipSucEffect()
    {
        DinoRoot.GetComponent<Animator>().SetTrigger("rotation");
        GameObject.Find("TalentMeshRoot").GetComponent<Animator>().SetTrigger("hides");

        Time.timeScale = m_equipTimeScaleParam;
        CancelInvoke("ResetTimeScale");
        Invoke("ResetTimeScale",m_equipTime);
    }

    /// <summary>
    /// Raises _power from 0 to above 1 at m_exposureSpeed per second; the WaitUntil predicate takes
    /// one step each frame.
    /// </summary>
    void ExposureIn()
    {
        m_effExposure.SetFloat("_power",0);
        StartCoroutine(_ExposureInCo());
    }

    IEnumerator _ExposureInCo()
    {
        yield return new WaitUntil(()=> {
            float power = m_effExposure.GetFloat("_power") + Time.deltaTime * m_exposureSpeed;
            m_effExposure.SetFloat("_power",power);
            return power > 1;
        });
        yield return null;
    }

    /// <summary>
    /// The reverse of ExposureIn: lowers _power from 1 to below 0.
    /// </summary>
    void ExposureOut()
    {
        m_effExposure.SetFloat("_power",1);
        StartCoroutine(_ExposureOutCo());
    }

    IEnumerator _ExposureOutCo()
    {
        yield return new WaitUntil(()=> {
            float power = m_effExposure.GetFloat("_power") - Time.deltaTime * m_exposureSpeed;
            m_effExposure.SetFloat("_power",power);
            return power<0;
        });
        yield return null;
    }

    /// <summary>
    /// Adds the shared exposure material as an extra slot on each dino renderer that has fewer than
    /// three materials; for example, two materials become three, and renderers that already have
    /// three are skipped. Because sharedMaterials is used, one _power value drives every renderer.
    /// </summary>
    void AddDinoEquipMaterial()
    {
        m_effExposure.SetFloat("_power",0);
        Renderer[] rends = dinoAnimCtrl.GetComponentsInChildren<Renderer>();
        foreach(var r in rends)
        {
            // 某个恐龙的最大材质数量
            Material[] shared = r.sharedMaterials;
            if(shared.Length<3)
            {
                Material[] mats = new Material[shared.Length + 1];
                Array.Copy(shared, mats, shared.Length);
                mats[shared.Length] = m_effExposure;
                r.sharedMaterials = mats;
            }
        }
    }
}
