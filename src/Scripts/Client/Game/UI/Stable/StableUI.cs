/*
 * Runs the stable screen for one animal. On entry it moves the animal's model under a scene root,
 * fills in the name, level and exp widgets, and picks the activity sub-panel that matches the
 * stable's pending activity. Activity buttons hide the main panel and enable a Cinemachine virtual
 * camera. CameraMoveTime seconds later, an Invoke by method name shows the chosen sub-panel.
 * Finishing an activity runs a chain of coroutines: the exp bar animates, growth or level-up
 * effects play, and control returns to the main panel. On exit the stable scene is unloaded and
 * the model is handed back to the stable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using UnityEngine.SceneManagement;
using Cinemachine;

public class StableUI : BaseUI
{
    /// <summary>
    /// Exp bar. InitUI hides it when there is no animal, or when the animal's status is not Free.
    /// </summary>
    public AnimProgressBar m_sliderExp;
    public Text m_txtTotalExp;
    public Text m_txtLevel;
    public Text m_txtName;

    public ActivityMainUI m_mainUI;
    public ActivityFeedUI m_feedUI;
    public ActivityTalkingDinoUI m_talkingDinoUI;
    public ActivityBathUI m_bathUI;
    public ActivitySleepUI m_sleepUI;
    public ActivityFreeRoamingUI m_freeRoamingUI;

    public GameObject m_effLevelUp;
    public GameObject m_effGrowUp;
    public GameObject m_effBabyLevelUp1;
    public GameObject m_effBabyLevelUp2;
    public GameObject m_effAdultLevelUp1;
    public GameObject m_effAdultLevelUp2;

    /// <summary>
    /// Delay used for every Invoke after a camera switch, and for the dream check scheduled in
    /// Start.
    /// </summary>
    public const float CameraMoveTime = 0.1f;
    private GameObject m_stableCamera;
    /// <summary>
    /// Looked up by name on first use and cached. A missing object caches null, so the search
    /// repeats on the next access.
    /// </summary>
    public GameObject StableCamera
    {
        get {
            if(m_stableCamera == null)
            {
                m_stableCamera = GameObject.Find("StableCamera");
            }
            return m_stableCamera; 
        }
    }
    private CinemachineVirtualCamera m_feedCamera;
    /// <summary>
    /// Returns null if the named object is missing. MoveCamera accepts null: it skips enabling a
    /// camera but still schedules its callback.
    /// </summary>
    public CinemachineVirtualCamera feedCamera
    {
        get {
            if (m_feedCamera == null)
            {
                GameObject go = GameObject.Find("FeedCameraPos");
                if (go != null)
                {
                    m_feedCamera = go.GetComponent<CinemachineVirtualCamera>();
                }
            }
            return m_feedCamera; 
        }
    }
    private CinemachineVirtualCamera m_talkingCamera;
    public CinemachineVirtualCamera talkingCamera
    {
        get
        {
            if (m_talkingCamera == null)
            {
                GameObject go = GameObject.Find("TalkingCameraPos");
                if (go != null)
                {
                    m_talkingCamera = go.GetComponent<CinemachineVirtualCamera>();
                }
            }
            return m_talkingCamera;
        }
    }
    private CinemachineVirtualCamera m_sleepCamera;
    public CinemachineVirtualCamera sleepCamera
    {
        get
        {
            if (m_sleepCamera == null)
            {
                GameObject go = GameObject.Find("SleepCameraPos");
                if (go != null)
                {
                    m_sleepCamera = go.GetComponent<CinemachineVirtualCamera>();
                }
            }
            return m_sleepCamera;
        }
    }
    private CinemachineVirtualCamera m_bathCamera;
    public CinemachineVirtualCamera bathCamera
    {
        get
        {
            if (m_bathCamera == null)
            {
                GameObject go = GameObject.Find("BathCameraPos");
                if (go != null)
                {
                    m_bathCamera = go.GetComponent<CinemachineVirtualCamera>();
                }
            }
            return m_bathCamera;
        }
    }
    private CinemachineVirtualCamera m_freeRoamingCamera;
    public CinemachineVirtualCamera freeRoamingCamera
    {
        get
        {
            if (m_freeRoamingCamera == null)
            {
                GameObject go = GameObject.Find("FreeRoamingCameraPos");
                if (go != null)
                {
                    m_freeRoamingCamera = go.GetComponent<CinemachineVirtualCamera>();
                }
            }
            return m_freeRoamingCamera;
        }
    }
    private Transform m_dinoRoot;
    /// <summary>
    /// The Find result is dereferenced directly, so an object with this name must exist in the
    /// loaded scene when this is first read.
    /// </summary>
    public Transform DinoRoot
    {
        get {
            if (m_dinoRoot == null)
            {
                m_dinoRoot = GameObject.Find("DinoRootInScene").transform;
            }
            return m_dinoRoot; 
        }
    }

    private Transform m_modelRoot;
    /// <summary>
    /// Has the same precondition as DinoRoot: the named object must exist on first access.
    /// </summary>
    public Transform modelRoot
    {
        get
        {
            if (m_modelRoot == null)
            {
                m_modelRoot = GameObject.Find("MeshRoot").transform;
            }
            return m_modelRoot;
        }
    }

    private Stable m_stable;
    /// <summary>
    /// The last camera enabled by MoveCamera. The finish flow disables it to leave the activity
    /// view, and the grow-up effect is positioned from it.
    /// </summary>
    private CinemachineVirtualCamera m_curActCamera;

    /// <summary>
    /// Player exp captured before FinishActivityItem runs. AddPlayerExp shows it, or it is cached
    /// when the player has levelled up.
    /// </summary>
    private int m_addPlayerExp;
    /// <summary>
    /// Set by DecorateStable and consumed in AfterBackToHomeland, which rebuilds the stable model.
    /// </summary>
    private bool m_updateModel = false;
    /// <summary>
    /// Scene name captured on entry so OnExit unloads the same scene.
    /// </summary>
    private string m_currentScene;
    /// <summary>
    /// Chosen by GetCurrentActivity. Activity types it does not map leave the previous value in
    /// place.
    /// </summary>
    private ActivityBaseUI m_currentActivityUI;

    void Start()
    {
        // Invoke is called by method name, so renaming UpdateToturialUI silently stops the
        // dream/story check.
        Invoke("UpdateToturialUI",CameraMoveTime);
    }

    /// <summary>
    /// objs[0] must be the Stable. The `as` cast yields null for anything else, and InitUI would
    /// then fail on first use.
    /// </summary>
    public override void OnEnter (params object[] objs)
    {
        base.OnEnter(objs);
        InitUI(objs[0] as Stable);
        if (m_stable.curAnimalData != null)
        {
            // BeforeBackToHomeland clears this flag again when the stable is left.
            m_stable.curAnimalData.m_rtData.m_inStable = true;
        }
        m_currentScene = m_stable.CurrentScene;
    }

    void OnEnable()
    {
        // Handlers are attached only while this object is active. OnDisable and OnDestroy both
        // detach the same five handlers.
        Singleton<MsgMgr>.Instance.Attach(MsgType.BeginActivityResponse, BeginActivityResponse);
        Singleton<MsgMgr>.Instance.Attach(MsgType.DecorateStable, DecorateStable);
        Singleton<MsgMgr>.Instance.Attach(MsgType.BabyDinoGrowUpEnd, BabyDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Attach(MsgType.AdultDinoGrowUpEnd, AdultDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Attach(MsgType.DinoGrowUpEnd, DinoLevelUpEnd);
    }

    void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.BeginActivityResponse, BeginActivityResponse);
        Singleton<MsgMgr>.Instance.Detach(MsgType.DecorateStable, DecorateStable);
        Singleton<MsgMgr>.Instance.Detach(MsgType.BabyDinoGrowUpEnd, BabyDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Detach(MsgType.AdultDinoGrowUpEnd, AdultDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoGrowUpEnd, DinoLevelUpEnd);
    }

    void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.BeginActivityResponse, BeginActivityResponse);
        Singleton<MsgMgr>.Instance.Detach(MsgType.DecorateStable, DecorateStable);
        Singleton<MsgMgr>.Instance.Detach(MsgType.BabyDinoGrowUpEnd, BabyDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Detach(MsgType.AdultDinoGrowUpEnd, AdultDinoLevelUpEnd);
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoGrowUpEnd, DinoLevelUpEnd);
    }

    public override void OnPause()
    {
        base.OnPause();
        PauseUI();
    }

    public override void OnResume()
    {
        base.OnResume();
        ResumeUI();
    }

    /// <summary>
    /// The base exit is deferred to AfterBackToHomeland, so the UI stays registered until the scene
    /// has unloaded. The interaction component that InitAnimal added or enabled is switched off
    /// here.
    /// </summary>
    public override void OnExit()
    {
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        Core.Instance.UnloadScene(m_currentScene, BeforeBackToHomeland, AfterBackToHomeland);
        if(m_stable.dinoAnimCtrl != null)
        {
            DinosaurInteractCtrl ic = m_stable.dinoAnimCtrl.GetComponent<DinosaurInteractCtrl>();
            if(ic != null)
            {
                ic.enabled = false;
            }
        }
    }

    /// <summary>
    /// Also called at the end of the finish flow to refresh the labels and re-pick the activity
    /// panel. For example, an animal that is not Free has its exp bar shown by the first SetActive
    /// and then hidden by the second.
    /// </summary>
    public void InitUI(Stable stable)
    {
        m_stable = stable;
        m_sliderExp.gameObject.SetActive(m_stable.curAnimalData != null);
        if (m_stable.curAnimalData != null)
        {
            InitAnimal();
            GetCurrentActivity();
            m_txtName.text = m_stable.curAnimalData.GetName();
            m_txtLevel.text = (m_stable.curAnimalData.m_rtData.m_level).ToString();
            m_sliderExp.SetText(m_stable.curAnimalData.m_rtData.m_curExp, m_stable.curAnimalData.m_upgradeData.xpToUpgrade);
            m_sliderExp.gameObject.SetActive(m_stable.curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Free);
        }
        m_mainUI.InitUI(stable);
        InitDurationActivity();
    }

    /// <summary>
    /// For a timed (non-Once) activity that has already started or finished, this opens its panel
    /// directly instead of waiting for a button. Only Sleep and FreeRoaming map to a camera. Other
    /// types pass null, and the panel still appears after the delay.
    /// </summary>
    private void InitDurationActivity()
    {
        if (m_stable.activityData == null)
        {          
            return;
        }
        
        ActivityItemData actData = m_stable.activityData;
        if(actData == null)return;
        if(actData.m_actTimeType == ActivityTimeType.Once)
        {
            return;
        }
        
        if(actData.m_start || actData.m_finished)
        {
            CinemachineVirtualCamera cam = null;
            if (actData.m_actType == (int)AnimalActivity.Sleep)
            {
                cam = sleepCamera;
            }
            else if (actData.m_actType == (int)AnimalActivity.FreeRoaming)
            {
                cam = freeRoamingCamera;
            }
            m_mainUI.SetShow(false);
            MoveCamera(cam, true, CameraMoveTime, "SwitchToActivityUI");
        }
    }

    /// <summary>
    /// Maps the stored activity type to the sub-panel that SwitchToActivityUI will show.
    /// </summary>
    private void GetCurrentActivity()
    {
        
        if (m_stable.activityData != null)
        {
            switch ((AnimalActivity)m_stable.activityData.m_actType)
            {
                case AnimalActivity.Feed:
                    m_currentActivityUI = m_feedUI;
                    break;
                case AnimalActivity.Bath:
                    m_currentActivityUI = m_bathUI;
                    break;
                case AnimalActivity.TalkingDino:
                    m_currentActivityUI = m_talkingDinoUI;
                    break;
                case AnimalActivity.Sleep:
                    m_currentActivityUI = m_sleepUI;
                    break;
                case AnimalActivity.FreeRoaming:
                    m_currentActivityUI = m_freeRoamingUI;
                    break;
            }
        }
    }

    /// <summary>
    /// Prefers the animated dinosaur and falls back to the board. Either one is reparented under
    /// DinoRoot with an identity local transform before the stable initialises the animal. The
    /// interaction component is added only once and only when no activity is pending; on later
    /// calls it is re-enabled.
    /// </summary>
    public void InitAnimal()
    {
        Transform tran = null;
        if (m_stable.dinoAnimCtrl != null)
        {
            tran = m_stable.dinoAnimCtrl.transform;
        }
        else
        {
            if (m_stable.board != null)
            {
                tran = m_stable.board.transform;
            }
        }
        if (tran != null)
        {
            tran.SetParent(DinoRoot);
            tran.localScale = Vector3.one;
            tran.localPosition = Vector3.zero;
            tran.localEulerAngles = Vector3.zero;
            m_stable.InitAnimal();
        }

        if (m_stable.dinoAnimCtrl != null)
        {
            if (m_stable.activityData == null)
            {
                DinosaurInteractCtrl ic = m_stable.dinoAnimCtrl.GetComponent<DinosaurInteractCtrl>();
                if (ic == null)
                {
                    ic = m_stable.dinoAnimCtrl.gameObject.AddComponent<DinosaurInteractCtrl>();
                }
                else
                {
                    ic.enabled = true;
                }
            }            
        }
    }

    /// <summary>
    /// Only a dreaming animal whose dream config has a non-zero story id opens the story UI.
    /// EndDreaming is its close callback. The feed camera is enabled with no callback, so no
    /// activity panel follows.
    /// </summary>
    private void UpdateToturialUI()
    {
        if(m_stable != null && m_stable.curAnimalData != null && m_stable.curAnimalData.m_isDreaming)
        {       
            DinoDreamConfigData dreamData = Singleton<DinosaurDataMgr>.Instance.GetDinoDreamConfigData(m_stable.curAnimalData.m_rtData.m_dreamID);
            if(dreamData.storyID != 0)
            {
                StoryConfigData storyData = Singleton<DataMgr>.Instance.GenericSelect<StoryConfigData>(DBQueryAction.select_story_data, dreamData.storyID.ToString());
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, EndDreaming, null, storyData.GetStoryDatas());
                m_mainUI.SetShow(false);
                MoveCamera(feedCamera, true, CameraMoveTime, string.Empty);
            }
        }
    }

    /// <summary>
    /// Closes the story UI, then builds a TalkingDino activity carrying the dream's dino and player
    /// exp. This lets the normal FinishActivity path award the exp.
    /// </summary>
    private void EndDreaming()
    {
        Singleton<UIMgr>.Instance.Exit();
        
        // fake
        ActivityItemData dreamAct = new ActivityItemData();
        dreamAct.m_actType = (int)AnimalActivity.TalkingDino;
        DinoDreamConfigData dreamData = Singleton<DinosaurDataMgr>.Instance.GetDinoDreamConfigData(m_stable.curAnimalData.m_rtData.m_dreamID);
        dreamAct.m_xpForDino = dreamData.dinoXP;
        dreamAct.m_xpForPlayer = dreamData.playerXP;
        dreamAct.m_animalID = m_stable.curAnimalData.m_rtData.m_id;
        m_stable.activityData = dreamAct;
        m_stable.curAnimalData.EndDreaming();

        m_stable.dinoAnimCtrl.SetAnimatorTrigger("happy");

        StartCoroutine("PlayEndDreamAnim");
    }

    /// <summary>
    /// Layer 0's normalized time is at most 1 while the current state is in its first play-through.
    /// Without an animation controller this returns false.
    /// </summary>
    private bool IsAnimPlaying()
    {
        if (m_stable.dinoAnimCtrl == null)
        {
            return false;
        }
        return m_stable.dinoAnimCtrl.animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1;
    }

    /// <summary>
    /// Waits one frame so the "happy" trigger can take effect, then waits until layer 0 reports a
    /// normalized time of at most 1. A star spawns 4 units in front of the stable camera. iTween
    /// calls FinishActivity by name on this object when the star reaches StarFlyTarget.
    /// </summary>
    private IEnumerator PlayEndDreamAnim()
    {
        yield return null;
        while (!IsAnimPlaying())
        {
            yield return null;
        }

        GameObject star = PreHoldEffectMgr.instance.ShowAnimalLvUpStarEffect(StableCamera.transform.position + StableCamera.transform.forward * 4);
        Vector3 targetPos = GameObject.Find("StarFlyTarget").transform.position;
        Hashtable args = new Hashtable();
        args.Add("easeType", iTween.EaseType.easeInExpo);
        args.Add("speed", 2f);
        args.Add("oncomplete", "FinishActivity");
        args.Add("oncompletetarget", this.gameObject);
        args.Add("position", targetPos);
        iTween.MoveTo(star, args);
    }

    
    public void SetShow(bool show)
    {
        // Skips SetActive when the state is already correct, so OnEnable/OnDisable are not fired
        // again.
        if(gameObject.activeSelf == show)return;
        gameObject.SetActive(show);
    }

    public void OnBtnClose()
    {
        // Close requests are ignored while BuildingDataMgr reports that clicks are blocked.
        if (!BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// First callback of the scene unload. It re-enters the island and parents the model under the
    /// stable's own DinoRoot, not this UI's DinoRoot property, with an identity local transform.
    /// </summary>
    private void BeforeBackToHomeland()
    {   
        if (m_stable.curAnimalData != null)
        {
            m_stable.curAnimalData.m_rtData.m_inStable = false;
        }
        Core.Instance.CurrentIsland.Enter();
        Transform tran = null;
        if (m_stable.dinoAnimCtrl != null)
        {
            tran = m_stable.dinoAnimCtrl.transform;
        }
        else
        {
            if (m_stable.board != null)
            {
                tran = m_stable.board.transform;
            }
        }
        if (tran != null)
        {
            tran.SetParent(m_stable.DinoRoot);
            tran.localScale = Vector3.one;
            tran.localPosition = Vector3.zero;
            tran.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Second unload callback. The flag is cleared whether or not a rebuild happened, so a later
    /// exit does not rebuild again.
    /// </summary>
    private void AfterBackToHomeland()
    {
        base.OnExit();
        Core.Instance.CurrentIsland.BackToMainUI();
        if (m_updateModel)
        {
            m_stable.CreateModel();
            HabitatSwitchMgr.Instance.SwitchHabitat(m_stable.buildData, true);
        }
        m_updateModel = false;
    }

    /// <summary>
    /// Does nothing when no activity is pending. Feed from here is always the non-favourite
    /// variant; OnBtnFavorite is the other entry point.
    /// </summary>
    public void OnBtnActivity()
    {
        if (m_stable.activityData == null)
        {
            return;
        }

        switch ((AnimalActivity)m_stable.activityData.m_actType)
        {
            case AnimalActivity.Feed:
                OnBtnNormalFeed();
                break;
            case AnimalActivity.TalkingDino:
                OnBtnTalkingDino();
                break;
            case AnimalActivity.Bath:
                OnBtnBath();
                break;
            case AnimalActivity.FreeRoaming:
                OnBtnFreeRoaming();
                break;
            case AnimalActivity.Sleep:
                OnBtnSleep();
                break;
        }
    }

    public void OnBtnFavorite()
    {       
        // Assumes activityData is set. Unlike OnBtnActivity, there is no null check here.
        m_stable.activityData.m_feedFavourite = true;
        OnBtnFeed();
    }

    private void OnBtnNormalFeed()
    {        
        m_stable.activityData.m_feedFavourite = false;
        OnBtnFeed();
    }

    /// <summary>
    /// Compares stock with the required count. For example, 3 required and 1 held opens the gem
    /// conversion UI for the item id with a shortfall of 2, and BuyFood is its callback. With
    /// enough stock it goes straight to the feed camera and panel.
    /// </summary>
    private void OnBtnFeed()
    {
        int curRealItemCnt = StorageMgr.Instance.GetItemCount(m_stable.activityData.realItemId);
        if (curRealItemCnt < m_stable.activityData.realItemCnt)
        {
            ItemConfigData itemCfgDataByTypeIdAndItemId = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, BuyFood, null,new object[]{itemCfgDataByTypeIdAndItemId.id, m_stable.activityData.realItemCnt - curRealItemCnt});
        }
        else
        {
            // has enough foods
            m_mainUI.SetShow(false);
            MoveCamera(feedCamera, true, CameraMoveTime, "SwitchToActivityUI");
        }

    }

    private void OnBtnBath()
    {
        m_mainUI.SetShow(false);
        MoveCamera(bathCamera, true, CameraMoveTime, "SwitchToActivityUI");
    }

    private void OnBtnSleep()
    {
        // Only sends the start request. The camera and panel change waits for
        // BeginActivityResponse.
        ActivityDataMgr.Instance.StartDuringActivityItem(m_stable.activityData);
    }

    private void OnBtnFreeRoaming()
    {
        ActivityDataMgr.Instance.StartDuringActivityItem(m_stable.activityData);
    }

    /// <summary>
    /// Only FreeRoaming and Sleep are handled. Responses for other activity types are ignored.
    /// </summary>
    private void BeginActivityResponse(params object[] objs)
    {
        switch((AnimalActivity)m_stable.activityData.m_actType)
        {
            case AnimalActivity.FreeRoaming:
                BeginFreeRoaming();
                break;
            case AnimalActivity.Sleep:
                BeginSleep();
                break;
        }
    }

    private void BeginSleep()
    {
        m_mainUI.SetShow(false);

        // The sleep trigger fires before the camera switch, so the animation starts while the view
        // blends.
        m_stable.dinoAnimCtrl.SetAnimatorTrigger("sleep");

        MoveCamera(sleepCamera, true, CameraMoveTime, "SwitchToActivityUI");
    }

    private void BeginFreeRoaming()
    {
        m_mainUI.SetShow(false);
        MoveCamera(freeRoamingCamera, true, CameraMoveTime, "SwitchToActivityUI");
    }

    private void OnBtnTalkingDino()
    {
        m_mainUI.SetShow(false);
        MoveCamera(talkingCamera, true, CameraMoveTime, "SwitchToActivityUI");
    }

    private void BuyFood()
    {   
        
        // Closes the gem conversion UI before the shortfall is recomputed from current storage.
        Singleton<UIMgr>.Instance.Exit();

        {
            int curRealItemCnt = StorageMgr.Instance.GetItemCount(m_stable.activityData.realItemId);
            int needItemCnt = m_stable.activityData.realItemCnt - curRealItemCnt;
            ItemConfigData item = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
            // Cost is shortfall times unit price, raised to 1 when it comes out as 0. For example,
            // 2 needed at price 5 gives 10 diamonds, and 0 needed gives 1.
            int diamondCount = needItemCnt * item.buyPrice.Value;
            if (diamondCount == 0)
                diamondCount = 1;

            // Without enough diamonds the store opens and no purchase request is sent.
            if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, diamondCount))
            {
                Core.Instance.OpenStoreUI();
                return;
            }
            Singleton<NetworkingInterface>.Instance.SendItemBuy(
                    Utility.ConvertItemToNetItem(item.id, needItemCnt), BuyFoodCallback);
        }
    }

    /// <summary>
    /// The response string is not read. The shortfall and cost are recomputed with the same formula
    /// as BuyFood before the currency is deducted and the items are granted locally.
    /// </summary>
    private void BuyFoodCallback(string strResp)
    {
        int curRealItemCnt = StorageMgr.Instance.GetItemCount(m_stable.activityData.realItemId);
        int needItemCnt = m_stable.activityData.realItemCnt - curRealItemCnt;
        ItemConfigData item = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
        int diamondCount = needItemCnt * item.buyPrice.Value;
        if (diamondCount == 0)
            diamondCount = 1;

        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, diamondCount);
        PlayerMgr.Instance.GainItemReward(item.id, needItemCnt);

        m_mainUI.SetShow(false);
        // OnBtnFeed checks the stock again. Once the granted items cover the requirement, it
        // continues to the feed camera; otherwise it opens the conversion UI again.
        OnBtnFeed();
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buyitem_feed, AnalyticsMgr.GetParam(item.name, needItemCnt,"diamond", diamondCount));
    }

    
    /// <summary>
    /// A null camera leaves m_curActCamera unchanged. The callback runs through Invoke by name
    /// after the given number of seconds, and an empty name schedules nothing.
    /// </summary>
    public void MoveCamera(CinemachineVirtualCamera camera, bool enable, float time, string strCallback)
    {
        if (camera != null)
        {            
            m_curActCamera = camera;
            camera.enabled = enable;
        }
        if (!string.IsNullOrEmpty(strCallback))
        {
            Invoke(strCallback, time);
        }
    }

    /// <summary>
    /// Requires m_currentActivityUI to have been chosen by GetCurrentActivity. The panel is shown
    /// before it is initialised with this stable and UI.
    /// </summary>
    private void SwitchToActivityUI()
    {
        m_currentActivityUI.SetShow(true);
        m_currentActivityUI.InitUI(m_stable,this);
    }

    public void FinishActivity()
    {
        StartCoroutine("PlayFinishActivityAnim");
    }

    /// <summary>
    /// Level, exp and max exp are captured before FinishActivityItem updates them. The bar can then
    /// animate from old to new values, with both the old and the new max passed to SetValue.
    /// </summary>
    private IEnumerator PlayFinishActivityAnim()
    {
        int preLevel = m_stable.curAnimalData.m_rtData.m_level;
        int preExp = m_stable.curAnimalData.m_rtData.m_curExp;
        int preMaxExp = m_stable.curAnimalData.m_upgradeData.xpToUpgrade;
        m_addPlayerExp = m_stable.activityData.m_xpForPlayer;
        m_stable.FinishActivityItem();
        m_sliderExp.SetText(preExp, preMaxExp);
        m_sliderExp.SetValue(m_stable.curAnimalData.m_rtData.m_curExp, preMaxExp, m_stable.curAnimalData.m_upgradeData.xpToUpgrade, true);
      
        yield return new WaitForSeconds(0.5f);

        // Checked again after InitUI. If the adult threshold is 10, going from level 9 to 10 runs
        // DinoTransition, going from 10 to 11 runs DinoLevelUp, and no level change disables the
        // activity camera and returns to the main panel.
        if (m_stable.curAnimalData.m_rtData.m_level > preLevel)
        {
            Animator anim = m_sliderExp.GetComponent<Animator>();
            anim.SetTrigger("exp");
        }

        InitUI(m_stable);

        yield return new WaitForSeconds(1);

        if (m_stable.curAnimalData.m_rtData.m_level > preLevel)
        {            
            if (preLevel < Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Adult_Level
            && m_stable.curAnimalData.m_rtData.m_level >= Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Adult_Level)
            {
                StartCoroutine("DinoTransition");
            }
            else
            {
                StartCoroutine("DinoLevelUp");
            }               
        }
        else
        {
            MoveCamera(m_curActCamera, false, CameraMoveTime, "SwitchToMainUI");
        }
    }

    /// <summary>
    /// Disables the activity camera, then waits 0.5 seconds before the growth effects start.
    /// </summary>
    private IEnumerator DinoTransition()
    {
        m_curActCamera.enabled = false;
        yield return new WaitForSeconds(0.5f);
        _DinoGrowUp();
    }

    /// <summary>
    /// Places the grow-up effect 5 units in front of the activity camera, facing it. The two baby
    /// effects destroy themselves after 5 seconds. Rendering then switches from the stable camera
    /// to GrowUpCamera, whose animator trigger starts the sequence that the three GrowUpEnd
    /// handlers continue.
    /// </summary>
    private void _DinoGrowUp()
    {
        m_stable.dinoAnimCtrl.SetAnimatorTrigger("grow");

        GameObject eff = GameObject.Instantiate(m_effGrowUp);
        eff.transform.SetParent(DinoRoot);
        eff.transform.position = m_curActCamera.transform.position + m_curActCamera.transform.forward * 5;
        eff.transform.localScale = Vector3.one;
        eff.transform.LookAt(m_curActCamera.transform);

        GameObject eff1 = GameObject.Instantiate(m_effBabyLevelUp1);
        eff1.AddComponent<AutoDestroy>().m_lifeTime = 5;
        eff1.transform.position = Vector3.zero;
        eff1.transform.localScale = Vector3.one;
        eff1.transform.localEulerAngles = Vector3.zero;

        GameObject eff2 = GameObject.Instantiate(m_effBabyLevelUp2);
        eff2.AddComponent<AutoDestroy>().m_lifeTime = 5;
        eff2.transform.SetParent(m_stable.dinoAnimCtrl.transform.Find("Bip001"));
        eff2.transform.localPosition = Vector3.zero;
        eff2.transform.localScale = Vector3.one;
        eff2.transform.localEulerAngles = Vector3.zero;

        GameObject cameraObj = GameObject.Find("GrowUpCamera");
        cameraObj.GetComponent<Camera>().enabled = true;
        cameraObj.GetComponent<Animator>().SetTrigger("1");
        StableCamera.GetComponent<Camera>().enabled = false;
    }

    /// <summary>
    /// Plays the level-up effect at the model root and waits 2.5 seconds before opening the animal
    /// level-up UI with AnimalLvUpCallback.
    /// </summary>
    private IEnumerator DinoLevelUp()
    {
        GameObject eff = GameObject.Instantiate(m_effLevelUp);
        eff.transform.SetParent(DinoRoot);
        eff.transform.localPosition = Vector3.zero;
        eff.transform.localScale = Vector3.one;
        eff.transform.localEulerAngles = Vector3.zero;

        yield return new WaitForSeconds(2.5f);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.AnimalLevelupUI, AnimalLvUpCallback, null, new object[] { m_stable.curAnimalData });
    }

    /// <summary>
    /// Re-enables the animation controller that PauseUI disables. If the player has also levelled
    /// up, the player exp is cached and the stable closes instead of returning to the main panel.
    /// </summary>
    private void AnimalLvUpCallback()
    {
        ResumeUI();
        if (!PlayerMgr.Instance.playerInfo.IsLevelUp)
        {
            MoveCamera(m_curActCamera, false, CameraMoveTime, "SwitchToMainUI");
        }
        else
        {
            PlayerMgr.Instance.m_cacheExp = m_addPlayerExp;
            OnBtnClose();
        }
    }

    private void SwitchToMainUI()
    {
        StartCoroutine("AddPlayerExp");
    }

    /// <summary>
    /// Without a player level-up, the harvest effect shows the stored player exp rising from the
    /// dinosaur's object. Otherwise the exp is cached and the stable closes. In both cases the main
    /// panel is shown again after 0.2 seconds.
    /// </summary>
    private IEnumerator AddPlayerExp()
    {
        if (!PlayerMgr.Instance.playerInfo.IsLevelUp)
        {           
            ItemConfigData itemCfgDataByTypeIdAndItemId = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Exp, 0);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, m_stable.dinoAnimCtrl.gameObject, itemCfgDataByTypeIdAndItemId.id, m_addPlayerExp);
        }
        else
        {
            PlayerMgr.Instance.m_cacheExp = m_addPlayerExp;
            OnBtnClose();
        }

        yield return new WaitForSeconds(0.2f);
        m_mainUI.SetShow(true);
    }


    /// <summary>
    /// Called from OnPause. It disables the animation controller, if there is one, while another UI
    /// covers this one.
    /// </summary>
    protected void PauseUI()
    {
        if (m_stable.dinoAnimCtrl != null)
        {
            m_stable.dinoAnimCtrl.enabled = false;
        }
    }

    protected void ResumeUI()
    {
        if (m_stable.dinoAnimCtrl != null)
        {
            m_stable.dinoAnimCtrl.enabled = true;
        }
    }

    public void OnBtnDecoration()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.InternalDecorationUI, m_stable);
    }

    /// <summary>
    /// Closes the decoration UI and then the stable. The model rebuild is deferred to
    /// AfterBackToHomeland through the flag.
    /// </summary>
    public void DecorateStable(params object[] param)
    {
        m_updateModel = true;
        Singleton<UIMgr>.Instance.Exit();
        OnBtnClose();
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, but the reference is cleared first so the
    /// stable creates a new model. InitAnimal then reparents that model, and the adult effect is
    /// attached to its "Bip001" child.
    /// </summary>
    private void BabyDinoLevelUpEnd(params object[] param)
    {
        // Replace model
        GameObject.Destroy(m_stable.dinoAnimCtrl.gameObject);
        m_stable.dinoAnimCtrl = null;
        m_stable.InitAnimal();
        InitAnimal();

        m_stable.dinoAnimCtrl.SetAnimatorTrigger("grow");

        GameObject eff2 = GameObject.Instantiate(m_effAdultLevelUp2);
        eff2.AddComponent<AutoDestroy>().m_lifeTime = 5;
        eff2.transform.SetParent(m_stable.dinoAnimCtrl.transform.Find("Bip001"));
        eff2.transform.localPosition = Vector3.zero;
        eff2.transform.localScale = Vector3.one;
        eff2.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Starts the GrowUpCamera's second animation and spawns an effect at the world origin that
    /// destroys itself after 5 seconds.
    /// </summary>
    private void AdultDinoLevelUpEnd(params object[] param)
    {
        GameObject cameraObj = GameObject.Find("GrowUpCamera");
        cameraObj.GetComponent<Camera>().enabled = true;
        cameraObj.GetComponent<Animator>().SetTrigger("2");
        GameObject eff1 = GameObject.Instantiate(m_effAdultLevelUp1);
        eff1.AddComponent<AutoDestroy>().m_lifeTime = 5;
        eff1.transform.position = Vector3.zero;
        eff1.transform.localScale = Vector3.one;
        eff1.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Final growth stage. It opens the same level-up UI and callback as a normal level-up, and
    /// hands rendering back from GrowUpCamera to the stable camera.
    /// </summary>
    private void DinoLevelUpEnd(params object[] param)
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.AnimalLevelupUI, AnimalLvUpCallback, null, new object[] { m_stable.curAnimalData });

        StableCamera.GetComponent<Camera>().enabled = true;

        GameObject cameraObj = GameObject.Find("GrowUpCamera");
        cameraObj.GetComponent<Camera>().enabled = false;
    }
}
