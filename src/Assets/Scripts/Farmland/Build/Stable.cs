/*
 * Manages a habitat building that holds at most one dinosaur, which it finds by the building's id.
 * It decides whether to show the animated dinosaur or a status board, and it drives the dinosaur's
 * animator from its mood, dream and current activity. It accrues currency bubbles from the start
 * time of the first produce task, capped by a farm-center parameter, and pays them out on
 * collection. Taps are routed to the upgrade flow, the activity or dream overlays, or an
 * additively loaded interior scene. Init must run InitActivity first, because InitAnimal, InitMood
 * and InitAnimalAnimator all read the m_animalData that InitActivity refreshes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.AI;

public class Stable : Build
{
    /// <summary>
    /// The dinosaur assigned to this building, or null when the habitat is empty. It is re-read in
    /// InitActivity, EndLevelUpTime and CreateStableModel, and nearly every method treats null as
    /// "nothing to show".
    /// </summary>
    private DinosaurData m_animalData;
    public DinosaurData curAnimalData
    {
        get
        {
            return m_animalData;
        }
    }
    private ActivityItemData m_activityData;
    public ActivityItemData activityData
    {
        get { return m_activityData; }
        set { m_activityData = value; }
    }

    /// <summary>
    /// Takes the first FARM_CENTER building on the current island and returns element 3 of its
    /// upgrade mainParams as the bubble cap. It returns 0 only when the lookup itself returns null.
    /// </summary>
    public int BubbleCapacity
    {
        get
        {
            List< BuildingData > centerDatas = BuildingDataMgr.Instance.GetIslandBuildingDatasByFun(BuildingFunction.FARM_CENTER, IslandDataMgr.Instance.CurrentIsland.id);
            if(centerDatas != null)
            {
                return centerDatas[0].m_upgradeData.mainParams[3];
            }
            return 0;
        }
    }

    /// <summary>
    /// Bubbles accrue only while all of these hold: a dinosaur is present, its status is Free, it
    /// is not free roaming, the building is in the Free or Finish upgrade stage, and a produce task
    /// exists. Any failed check yields 0.
    /// </summary>
    public int CurrentBubble
    {
        get
        {
            if(curAnimalData == null)
            {
                return 0;
            }

            if (curAnimalData.m_rtData.m_animalStatus != AnimalStatus.Free)
            {
                return 0;
            }

            if(curAnimalData.IsFreeRoaming)
            {
                return 0;
            }

            if (buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free && buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Finish)
            {
                return 0;
            }

            if (m_listTasks == null || m_listTasks.Count == 0)
            {
                return 0;
            }

            // Elapsed time is measured in local time, so every m_startTime written here
            // (StartProduceTask, CollectProduction) also uses DateTime.Now.
            TimeSpan span = System.DateTime.Now - m_listTasks[0].m_startTime;
            // Example: with BubblePerMin 2 and 90 minutes elapsed, bubble is 180; a capacity of
            // 150 gives 150. Below the cap, the fraction is truncated, so 7.9 becomes 7.
            float bubble = curAnimalData.BubblePerMin * (float)span.TotalMinutes;
            int resultBubble = bubble < BubbleCapacity ? (int)bubble : BubbleCapacity;

            return resultBubble;
        }
    }

    public bool CanCollectBubble
    {
        get
        {
            // The comparison is strictly greater than a fraction of capacity. For example,
            // capacity 150 and HarvestMinProp 0.2 need at least 31 bubbles. With capacity 0,
            // CurrentBubble is also 0, so the result is false.
            return CurrentBubble > (BubbleCapacity * Singleton<UtilityDataMgr>.Instance.ConfigData.HarvestMinProp);
        }
    }

    /// <summary>
    /// Gates opening the dream overlay in UpdateProduceUI. It is cleared when a dinosaur arrives on
    /// level-up and set again in UnlockStoryCallback.
    /// </summary>
    private bool m_canShowDreamUI = true;

    private GameObject m_effMood;
    private StableActivityUI m_activityUI;
    private DreamingUI m_dreamingUI;

    private AnimCtrl m_animCtrl;

    /// <summary>
    /// Status sign shown in place of the animal model while the dinosaur is away or roaming;
    /// InitAnimal keeps it and the model mutually exclusive.
    /// </summary>
    private GameObject m_board;
    /// <summary>
    /// Set once CanDrean starts a dream; no method of this class clears it, so later taps skip the
    /// dream path.
    /// </summary>
    private bool m_firstClick;

    public AnimCtrl dinoAnimCtrl
    {
        get
        {
            return m_animCtrl;
        }
        set
        {
            m_animCtrl = value;
        }
    }

    public GameObject board
    {
        get
        {
            return m_board;
        }
    }

    /// <summary>
    /// Resolves the interior scene from the blueprint item attached to the building. It falls back
    /// to "Stable" when either the item or its blueprint config is missing.
    /// </summary>
    public string CurrentScene
    {
        get
        {
            ItemConfigData itemConfigData = StorageMgr.Instance.GetItemConfigData(m_buildData.m_rtData.m_bluePrintId);
            if (itemConfigData == null)
            {
                return "Stable";
            }
            BluePrintConfigData bluePrintConfigData = InternalDecoDataMgr.Instance.GetBluePrintConfigData(itemConfigData.itemID);
            if (bluePrintConfigData != null)
            {
                return bluePrintConfigData.scene;
            }
            return "Stable";
        }
    }


    /// <summary>
    /// Order matters: InitActivity refreshes the dinosaur and its activity before the animal, mood
    /// effect and animator are built from them.
    /// </summary>
    public override void Init()
    {
        base.Init();
        InitActivity();
        InitAnimal();
        InitMood();
        InitAnimalAnimator();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnDestroy detaches with a fresh delegate of the same method and instance, which compares
        // equal to this one under C# delegate equality.
        MsgMgr.Instance.Attach(MsgType.DurationActivityTimeOut, new MsgMgr.OnEvent(ActivityTimeOut));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MsgMgr.Instance.Detach(MsgType.DurationActivityTimeOut, new MsgMgr.OnEvent(ActivityTimeOut));
    }

    /// <summary>
    /// Reacts to a timed activity ending. param[0] must be a boxed int dinosaur id, and only this
    /// stable's dinosaur with a During-type activity is affected. A finished free roam rebuilds the
    /// scene (board swapped for the animal); any other activity just wakes the animal.
    /// </summary>
    void ActivityTimeOut(params object[] param)
    {
        if (curAnimalData == null)
        {
            return;
        }
        if (activityData == null)
        {
            return;
        }
        if (activityData.m_actTimeType != ActivityTimeType.During)
        {
            return;
        }
        int dinoID = (int)param[0];
        if (dinoID == curAnimalData.m_rtData.m_id)
        {
            if (activityData.m_actType == (int)AnimalActivity.FreeRoaming)
            {
                InitAnimal();
            }
            else
            {
                dinoAnimCtrl.SetAnimatorTrigger("wake");
            }
        }
    }

    /// <summary>
    /// Keeps exactly one mood effect under DinoRoot while the dinosaur's mood config has
    /// interruptActivity set. The effect is destroyed when there is no dinosaur, no mood config, or
    /// a non-interrupting mood.
    /// </summary>
    public void InitMood()
    {
        if (curAnimalData != null)
        {
            DinoMoodConfigData moodData = DinoMoodMgr.Instance.GetDinoMoodConfigData(curAnimalData.m_rtData.m_mood);
            if(moodData != null)
            {
                if(moodData.interruptActivity)
                {
                    if (m_effMood == null)
                    {
                        m_effMood = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effMoodEffect);
                        m_effMood.transform.SetParent(DinoRoot);
                        m_effMood.transform.localPosition = Vector3.zero;
                        m_effMood.transform.localScale = Vector3.one;
                        m_effMood.transform.localEulerAngles = Vector3.zero;
                    }
                }
                else
                {
                    if (m_effMood != null)
                    {
                        GameObject.Destroy(m_effMood);
                    }
                }
            }
            else
            {
                if(m_effMood != null)
                {
                    GameObject.Destroy(m_effMood);
                }
            }
        }
        else
        {
            if (m_effMood != null)
            {
                GameObject.Destroy(m_effMood);
            }
        }
    }

    /// <summary>
    /// Refreshes the dinosaur by building id and, when one exists, its activity. It then ensures
    /// the activity overlay exists.
    /// </summary>
    public void InitActivity()
    {
        m_animalData = DinosaurDataMgr.Instance.GetDinoByBuildingID(buildData.m_rtData.m_id);
        if (m_animalData != null)
        {
            m_activityData = ActivityDataMgr.Instance.GetActivityByDinoID(m_animalData.m_rtData.m_id);
        }
        UpdateActivityUI();
    }

    public void ClearActivity()
    {
        m_activityData = null;
    }


    /// <summary>
    /// Has three outcomes. With no dinosaur, both visuals are removed. When the dinosaur is not
    /// Free, or a free-roaming activity has started and not finished, the board is shown. Otherwise
    /// the animal model is shown. Each branch removes the other visual, so the board and model
    /// never coexist.
    /// </summary>
    public void InitAnimal()
    {
        if (curAnimalData == null)
        {
            if (m_board != null)
            {
                GameObject.Destroy(m_board);
                m_board = null;
            }
            if (m_animCtrl != null)
            {
                GameObject.Destroy(m_animCtrl.gameObject);
                m_animCtrl = null;
            }
            return;
        }

        bool isAlarm = false;
        if(activityData != null && activityData.m_actType == (int)AnimalActivity.FreeRoaming && activityData.m_start && !activityData.m_finished)
        {
            isAlarm = true;
        }

        if (curAnimalData.m_rtData.m_animalStatus != AnimalStatus.Free || isAlarm)
        {
            if (dinoAnimCtrl != null)
            {
                GameObject.Destroy(dinoAnimCtrl.gameObject);
                dinoAnimCtrl = null;
            }
            if (m_board == null)
            {
                CreateBoard();
            }
        }
        else
        {
            if (m_board != null)
            {
                GameObject.Destroy(m_board);
                m_board = null;
            }
            if (dinoAnimCtrl == null)
            {
                CreateAnimal();
            }
        }
    }
    
    /// <summary>
    /// Builds the home model from the avatar named in the dinosaur's upgrade data and adds AnimCtrl
    /// if the prefab lacks one. It places the model at DinoRoot with an identity local transform
    /// before the animator state is applied.
    /// </summary>
    void CreateAnimal()
    {
        GameObject go = DinoUtility.CreateDinosaur_Home(DinosaurDataMgr.Instance.GetDinoAvatar(curAnimalData.m_upgradeData.avatar));
        m_animCtrl = go.GetComponent<AnimCtrl>();
        if (m_animCtrl == null)
        {
            m_animCtrl = go.AddComponent<AnimCtrl>();
        }

        go.transform.parent = DinoRoot;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        InitAnimalAnimator();
    }

    /// <summary>
    /// Payout path: it logs analytics, reports the gain to the server with the dinosaur id, the
    /// farm-center id and the bubble count, grants currency item 2 locally, and plays the harvest
    /// effect.
    /// </summary>
    public override void CollectProduction(ProduceTaskData produce)
    {
        //埋点
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.resource_habitat, AnalyticsMgr.GetParam("id", curAnimalData.m_cfgData.id, "bubble", CurrentBubble));

        ItemConfigData itemConfigData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.Currency, 2);
        List<BuildingData> centerDatas = BuildingDataMgr.Instance.GetIslandBuildingDatasByFun(BuildingFunction.FARM_CENTER, IslandDataMgr.Instance.CurrentIsland.id);
        Singleton<NetworkingInterface>.Instance.SendGainIncome(m_animalData.m_rtData.m_id, centerDatas[0].m_rtData.m_id, CurrentBubble);
        PlayerMgr.Instance.GainItemReward(itemConfigData.id, CurrentBubble);
        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, gameObject, itemConfigData.id, CurrentBubble);
        // Resetting the start time must come after every use of CurrentBubble above; moved
        // earlier, the reported and granted amounts would drop to near zero. The reset is also
        // what restarts accrual from 0.
        produce.m_startTime = System.DateTime.Now;

        SoundMgr.instace.PlaySound(SoundType.HabitatCollectBubble);
        InitProduceTasks();
    }

    /// <summary>
    /// Picks one animator state by priority: an interrupting mood first, then an active dream
    /// (m_dreamID &gt; 0), then the activity type. For example, interrupting mood 3 fires the
    /// trigger "emotion3". It does nothing without a dinosaur or animator, and it logs a warning
    /// when the mood config is missing.
    /// </summary>
    public void InitAnimalAnimator()
    {
        if (curAnimalData == null)
        {
            return;
        }
        if (dinoAnimCtrl == null)
        {
            return;
        }
        DinoMoodConfigData moodData = DinoMoodMgr.Instance.GetDinoMoodConfigData(curAnimalData.m_rtData.m_mood);
        if (moodData == null)
        {
            Utility.LogWarning("not find mood config data " + curAnimalData.m_rtData.m_mood);
            return;
        }
        if (moodData.interruptActivity)
        {
            m_animCtrl.SetAnimatorTrigger("emotion" + curAnimalData.m_rtData.m_mood);
        }
        else if (curAnimalData.m_rtData.m_dreamID > 0)
        {
            dinoAnimCtrl.SetAnimatorTrigger("sleep");
        }
        else if (activityData != null)
        {
            switch ((Farmland.Data.AnimalActivity)activityData.m_actType)
            {
                // Each activity fires its own trigger and resets the matching "full" flag so the
                // animation starts from its unfilled state.
                case Farmland.Data.AnimalActivity.Feed:
                    dinoAnimCtrl.SetAnimatorTrigger("act_Feed");
                    dinoAnimCtrl.SetAnimatorParam("feedFull?", false);
                    break;
                case Farmland.Data.AnimalActivity.TalkingDino:
                    dinoAnimCtrl.SetAnimatorTrigger("act_Talk");
                    dinoAnimCtrl.SetAnimatorParam("talkFull?", false);
                    break;
                case Farmland.Data.AnimalActivity.Bath:
                    dinoAnimCtrl.SetAnimatorTrigger("act_Bath");
                    dinoAnimCtrl.SetAnimatorParam("bathFull?", false);

                    {
                        // Uses the first skinned mesh whose name ends in "male"; a name ending in
                        // "female" also matches.
                        SkinnedMeshRenderer skinnedMesh = null;
                        SkinnedMeshRenderer[] comps = DinoRoot.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                        for (int i = 0; i < comps.Length; ++i)
                        {
                            if (comps[i].name.EndsWith("male"))
                            {
                                skinnedMesh = comps[i];
                                break;
                            }
                        }

                        if (skinnedMesh != null)
                        {
                            string materialName = skinnedMesh.sharedMaterial.name;
                            // Unity suffixes instanced material names with " (Instance)". For
                            // example, "Skin (Instance)" becomes "Skin_bath", loaded from
                            // "Materials/Bath/Skin_bath"; a name without the suffix is used
                            // unchanged.
                            materialName = materialName.Replace(" (Instance)", "_bath");
                            string resPath = "Materials/Bath/" + materialName;
                            UnityEngine.Object obj = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(resPath);
                            Material mtl = obj as Material;

                            UnityEngine.Object[] objs = Resources.LoadAll("Pictures/Bath/" + m_animalData.m_cfgData.genusName + "/");
                            if (objs != null && objs.Length > 0)
                            {
                                // Random.Range with int arguments excludes the upper bound, so any
                                // index from 0 to Length-1 can be picked.
                                Texture2D tex = objs[UnityEngine.Random.Range(0, objs.Length)] as Texture2D;
                                mtl.SetTexture("_MainTex", tex);
                                // The mesh keeps its first material and gains the bath material as
                                // a second layer.
                                Material[] mtls = new Material[2];
                                mtls[0] = skinnedMesh.materials[0];
                                mtls[1] = mtl;
                                skinnedMesh.materials = mtls;
                            }
                        }

                    }
                    break;
                case Farmland.Data.AnimalActivity.Sleep:
                    // The sleep trigger fires only while the sleep activity has started and not
                    // yet finished.
                    if (activityData.m_start && !activityData.m_finished)
                    {
                        dinoAnimCtrl.SetAnimatorTrigger("sleep");
                    }        
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The sound plays before any guard, so even ignored taps make it. Taps are then dropped in
    /// edit state, over UI, while clicks are disabled, or in editor mode. Upgrade stages Start,
    /// Upgrading and Finish go to the level-up UI, and End ignores the tap.
    /// </summary>
    public override void On_SimpleTap()
    {
        SoundMgr.instace.PlaySound(SoundType.OpenUI);
        if (buildState == BuildState.Edit)
        {
            return;
        }

        if (Utility.IsPointerOverUIObject())
        {
            return;
        }

        if (!BuildingDataMgr.Instance.CanClick)
        {
            return;
        }

        if(SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }

        if (!m_isTapAnimPlay)
        {
            m_isTapAnimPlay = true;
        }

        if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Start)
        {
            m_levelUpProgressUI.OnBtnStart();
        }
        else if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
        {
            m_levelUpProgressUI.ShowFinishLevelUpUI();
        }
        else if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish)
        {
            m_levelUpProgressUI.OnBtnFinish();
        }
        else if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.End)
        {
            return;
        }
        else
        {
            // An initial building still at level 0 starts construction if it is unlocked and has a
            // progress UI. Otherwise it shows its description, or a locked tip when its location
            // is still locked.
            if (buildData.m_cfgData.init && buildData.m_rtData.m_level == 0)
            {
                if (buildData.IsUnlock && m_levelUpProgressUI != null)
                {
                    m_levelUpProgressUI.OnBtnStart();
                }
                else
                {
                    if (IsLocationUnlock)
                    {
                        UIMgr.Instance.OpenUI(UIResource.BuildingDescUI, this);
                    }
                    else
                    {
                        UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0158"));
                    }
                }
            }
            else
            {
                // For a built habitat, the order is: the activity overlay when bubbles are
                // collectable or the dinosaur is roaming, then a pending dream, then the interior
                // scene.
                if (m_activityUI != null && curAnimalData != null)
                {
                    if (CanCollectBubble || curAnimalData.IsFreeRoaming)
                    {
                        m_activityUI.OnClick();
                        return;
                    }
                }
                if (CanDrean())
                {
                    return;
                }
                OpenStableUI();
            }
        }
    }

    /// <summary>
    /// The interior scene is loaded additively; AfterGoToStable runs as its completion callback,
    /// leaves the island and main UI, and opens StableUI for this building.
    /// </summary>
    public void OpenStableUI()
    {
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.LoadSceneAddtive(CurrentScene, null, AfterGoToStable);
    }

    public void AfterGoToStable()
    {
        SingletonMonoBehaviour<Core>.Instance.CurrentIsland.Exit();
        UIMgr.Instance.Exit(UIResource.MainUI);
        UIMgr.Instance.OpenUI(UIResource.StableUI, this);
    }

    /// <summary>
    /// Keeps a single produce task per habitat. With none, it registers a new one and reloads the
    /// list through InitProduceTasks. Otherwise it restarts the first task's clock, which zeroes
    /// accrued bubbles.
    /// </summary>
    public void StartProduceTask()
    {
        if (m_listTasks == null || m_listTasks.Count == 0)
        {
            ProduceTaskData data = new ProduceTaskData();
            data.m_buildingID = buildData.m_rtData.m_id;
            data.m_produceStatus = ProduceStatus.Producing;
            data.m_startTime = DateTime.Now;
            BuildingProduceTaskMgr.Instance.AddBuildingProduceTasks(data);
            InitProduceTasks();
        }
        else
        {
            m_listTasks[0].m_produceStatus = ProduceStatus.Producing;
            m_listTasks[0].m_startTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Removal is keyed by the building id stored in the first task, followed by a reload of the
    /// task list.
    /// </summary>
    public void RemoveProduceTask()
    {
        if (m_listTasks != null && m_listTasks.Count > 0)
        {
            BuildingProduceTaskMgr.Instance.RemoveBuildingProduceTasks(listTasks[0].m_buildingID);
            InitProduceTasks();
        }
    }

    /// <summary>
    /// The level is incremented before GetBuildingUpgradeData, so the data fetched is for the new
    /// level. The reward granted just before comes from the previous level's data.
    /// </summary>
    protected override void EndLevelUpTime()
    {
        PlayerMgr.Instance.playerInfo.m_habitatCount++;
        PlayerMgr.Instance.GainItemReward(m_buildData.m_upgradeData.upgradeReward.Key, m_buildData.m_upgradeData.upgradeReward.Value);
        m_buildData.m_rtData.m_level++;
        m_buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.Free;
        m_buildData.m_upgradeData = BuildingDataMgr.Instance.GetBuildingUpgradeData(m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level);

        m_animalData = DinosaurDataMgr.Instance.GetDinoByBuildingID(m_buildData.m_rtData.m_id);
        // When a dinosaur is already assigned, it is registered as new in the pedia and the
        // habitat switch runs with the dream overlay suppressed. Otherwise the model is rebuilt
        // and the unlock story shows only at level 1 when one is configured; every other path
        // calls UnlockStoryCallback directly.
        if (curAnimalData != null)
        {
            PokedexMgr.Instance.AddNewDinoToPedia(curAnimalData.m_cfgData.id);
            PokedexMgr.Instance.SetDinoNew(curAnimalData.m_cfgData.id, true);
            m_canShowDreamUI = false;
            SingletonMonoBehaviour<HabitatSwitchMgr>.Instance.SwitchHabitat(m_buildData, false);
        }
        else
        {
            CreateModel();
            if (m_buildData.m_rtData.m_level == 1)
            {
                BuildingUpgradeData upgradeData = m_buildData.m_upgradeData;
                if (upgradeData.unlockStory != null && upgradeData.unlockStory.Count > 0)
                {
                    ShowUnlockStory();
                }
                else
                {
                    UnlockStoryCallback();
                }
            }
            else
            {
                UnlockStoryCallback();
            }
        }

        BuildingDataMgr.Instance.CanClick = true;
    }

    public override void UpdateBuildingStatus()
    {
        Init();
    }

    /// <summary>
    /// The dream overlay takes precedence. While the dinosaur dreams with a valid config on a built
    /// habitat, the overlay is opened once if allowed and the activity overlay is hidden, and the
    /// method returns. Otherwise the dream overlay is destroyed and the activity overlay is opened
    /// or refreshed when bubbles are collectable, or hidden when there is no dinosaur, no activity,
    /// or the upgrade stage is not Free.
    /// </summary>
    protected override void UpdateProduceUI()
    {
        //更新梦境UI
        if(curAnimalData != null && curAnimalData.m_rtData.m_dreamID > 0 && m_buildData.m_rtData.m_level > 0)
        {
            DinoDreamConfigData dreamData = DinosaurDataMgr.Instance.GetDinoDreamConfigData(curAnimalData.m_rtData.m_dreamID);
            if(dreamData != null)
            {
                if(m_canShowDreamUI && m_dreamingUI == null)
                {
                    m_dreamingUI = DreamingUI.Open(this);

                    if (m_activityUI != null && m_activityUI.IsShow())
                    {
                        m_activityUI.SetShow(false);
                    }
                }
                return;
            }
        }

        if (m_dreamingUI != null)
        {
            GameObject.Destroy(m_dreamingUI.gameObject);
            m_dreamingUI = null;
        }
        if (CanCollectBubble)
        {
            if (m_activityUI == null)
            {
                m_activityUI = StableActivityUI.Open(this);
            }
            else
            {
                m_activityUI.InitUI(this);
            }
        }
        else
        {
            if (curAnimalData == null || activityData == null || buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
            {
                if (m_activityUI != null && m_activityUI.IsShow())
                {
                    m_activityUI.SetShow(false);
                }
            }
            else
            {
                if (!CanCollectBubble && activityData == null)
                {
                    if (m_activityUI != null && m_activityUI.IsShow())
                    {
                        m_activityUI.SetShow(false);
                    }
                }
                else
                {
                    if (m_activityUI == null)
                    {
                        m_activityUI = StableActivityUI.Open(this);
                    }
                    else
                    {
                        m_activityUI.InitUI(this);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Awards player and dinosaur experience first. Athletics is not finished through the manager;
    /// its activity is re-read instead. The closing Init then re-reads the activity in both cases.
    /// </summary>
    public void FinishActivityItem()
    {
        PlayerMgr.Instance.AddExp(activityData.realXpForPlayer);
        DinosaurDataMgr.Instance.AddDinoExp(curAnimalData, activityData.realXpForDino);
        if (m_activityData.m_actType == (int)AnimalActivity.Athletics)
        {
            m_activityData = ActivityDataMgr.Instance.GetActivityByDinoID(m_animalData.m_rtData.m_id);
            UpdateActivityUI();
        }
        else
        {
            ActivityDataMgr.Instance.FinishActivityItem(m_activityData);
        }
        Init();
        SoundMgr.instace.PlaySound(SoundType.FinishActivity);
    }

    /// <summary>
    /// Collects only the first task, and only once the CanCollectBubble threshold is passed.
    /// </summary>
    public void HarvestCurrency()
    {
        if (CanCollectBubble)
        {
            CollectProduction(m_listTasks[0]);
        }

        if(m_activityUI != null)
        {
            UpdateActivityUI();
        }
    }

    /// <summary>
    /// Overlays are destroyed and nulled after the base teardown so no field keeps a reference to a
    /// destroyed overlay.
    /// </summary>
    protected override void DestroySelf()
    {
        base.DestroySelf();
        if (m_activityUI != null)
        {
            GameObject.Destroy(m_activityUI.gameObject);
            m_activityUI = null;
        }
        if (m_dreamingUI != null)
        {
            GameObject.Destroy(m_dreamingUI.gameObject);
            m_dreamingUI = null;
        }
    }

    /// <summary>
    /// Only creates the overlay when none exists; an existing one is not refreshed here.
    /// </summary>
    public void UpdateActivityUI()
    {
        if (m_activityUI == null)
        {
            m_activityUI = StableActivityUI.Open(this);
        }
    }

    /// <summary>
    /// Returns true, after starting the dream, only on the first qualifying tap while the dream
    /// overlay exists. On_SimpleTap then consumes that tap.
    /// </summary>
    public bool CanDrean()
    {
        if(m_firstClick)
        {
            return false;
        }

        if (!BuildingDataMgr.Instance.CanClick)
        {
            return false;
        }

        if(curAnimalData == null)
        {
            return false;
        }

        if(m_dreamingUI != null)
        {
            curAnimalData.StartDream();
            m_firstClick = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restarting production after Init makes bubbles accrue from the moment of the switch.
    /// </summary>
    public void SwitchStable()
    {
        Init();
        StartProduceTask();
    }

    /// <summary>
    /// Only the Free upgrade stage gets the stable-specific model with decorations; the coroutine
    /// is started by name.
    /// </summary>
    public override void CreateModel()
    {
        if (m_buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free)
        {
            StartCoroutine("CreateStableModel");
        }
        else
        {
            base.CreateModel();
        }
    }

    /// <summary>
    /// Rebuilds the model over several frames. The animal (unless roaming) and the board are first
    /// moved under the building's own transform so they are not destroyed with modelRoot's
    /// children.
    /// </summary>
    IEnumerator CreateStableModel()
    {
        m_animalData = DinosaurDataMgr.Instance.GetDinoByBuildingID(buildData.m_rtData.m_id);
        if (dinoAnimCtrl != null && !curAnimalData.IsFreeRoaming)
        {
            dinoAnimCtrl.transform.SetParent(transform);
        }
        if (board != null)
        {
            board.transform.SetParent(transform);
        }

        for (int i = 0; i < modelRoot.childCount; ++i)
        {
            var child = modelRoot.GetChild(i);
            GameObject.Destroy(child.gameObject);
            child = null;
        }

        // Prefab choice: a blueprint's prefab when one is attached, otherwise the unbuilt prefab
        // at level 0 or the current level's upgrade prefab.
        int level = buildData.m_rtData.m_level;
        string prefabPath = string.Empty;
        ItemConfigData bluePrintItem = StorageMgr.Instance.GetItemConfigData(buildData.m_rtData.m_bluePrintId);
        if (bluePrintItem != null)
        {
            BluePrintConfigData cfgData = InternalDecoDataMgr.Instance.GetBluePrintConfigData(bluePrintItem.itemID);
            prefabPath = cfgData.prefab;
        }
        else
        {
            if (level == 0)
            {
                prefabPath = buildData.m_cfgData.prefabUnbuilt;
            }
            else
            {
                prefabPath = buildData.m_upgradeData.prefab;
            }
        }
       
        GameObject bluePrint = Utility.CreateGameObject(prefabPath, modelRoot);
        while (bluePrint == null)
        {
            yield return null;
        }

        // Cleared once the new prefab exists; the animal and board are moved to DinoRoot only
        // after this point.
        m_dinoRoot = null;

        if (buildData.m_rtData.m_listInternalDecos != null)
        {
            // Each internal decoration is spawned under the new model, with a 0.2 s pause after
            // each one that resolves to a config.
            for (int i = 0; i < buildData.m_rtData.m_listInternalDecos.Count; ++i)
            {
                ItemConfigData decoItemData = StorageMgr.Instance.GetItemConfigData(buildData.m_rtData.m_listInternalDecos[i]);
                if (decoItemData != null)
                {
                    InternalDecoCfgData decoCfgData = InternalDecoDataMgr.Instance.GetInternalDecoCfgData(decoItemData.itemID);
                    if (decoCfgData != null)
                    {
                        Utility.CreateGameObject(decoCfgData.prefab, bluePrint.transform);
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }
        }

        // After half-second pauses, the animal and board are moved back under DinoRoot with an
        // identity local transform.
        if (dinoAnimCtrl != null && !curAnimalData.IsFreeRoaming)
        {
            yield return new WaitForSeconds(0.5f);
            dinoAnimCtrl.transform.SetParent(DinoRoot);
            dinoAnimCtrl.transform.localPosition = Vector3.zero;
            dinoAnimCtrl.transform.localRotation = Quaternion.identity;
            dinoAnimCtrl.transform.localScale = Vector3.one;
        }
        if (board != null)
        {
            yield return new WaitForSeconds(0.5f);
            board.transform.SetParent(DinoRoot);
            board.transform.localPosition = Vector3.zero;
            board.transform.localRotation = Quaternion.identity;
            board.transform.localScale = Vector3.one;
        }

        AddModelCollider(bluePrint);
        // The model's camera height, offset and pinch limit are taken from BuildingModelConfig
        // only when the prefab has one; otherwise the previous values stay.
        BuildingModelConfig modelCfg = bluePrint.GetComponent<BuildingModelConfig>();
        if (modelCfg != null)
        {
            m_height = modelCfg.m_height;
            m_offset = modelCfg.m_offset;
            m_maxPinch = modelCfg.m_maxPinch;
        }
        StartCoroutine("_CreateShadow", bluePrint);
    }

    /// <summary>
    /// Acts only when the dinosaur is flagged as not in the stable. It re-anchors the model at
    /// DinoRoot and re-enables both the Animator and AnimCtrl.
    /// </summary>
    public void DinoBackToStable()
    {
        if (dinoAnimCtrl != null && !curAnimalData.m_rtData.m_inStable)
        {
            dinoAnimCtrl.transform.SetParent(DinoRoot);
            dinoAnimCtrl.transform.localPosition = Vector3.zero;
            dinoAnimCtrl.transform.localScale = Vector3.one;
            dinoAnimCtrl.transform.localEulerAngles = Vector3.zero;
            dinoAnimCtrl.animator.enabled = true;
            dinoAnimCtrl.enabled = true;
        }
    }

    /// <summary>
    /// The board's text combines the dinosaur's name with a localized status line. A Free dinosaur
    /// gets text only while roaming, and Guarding also appends the guarded building's name.
    /// Statuses not listed keep the prefab's text.
    /// </summary>
    private void CreateBoard()
    {
        if (m_board == null)
        {
            m_board = GameObject.Instantiate(PreHoldEffectMgr.instance.m_stableBoard);
            m_board.transform.SetParent(DinoRoot);
            m_board.transform.localScale = Vector3.one;
            m_board.transform.localPosition = Vector3.zero;
            m_board.transform.localEulerAngles = Vector3.zero;
            TextMesh text = m_board.GetComponentInChildren<TextMesh>(true);
            if (curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Free)
            {
                if (curAnimalData.IsFreeRoaming)
                {
                    text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0069");
                }
            }
            else if (curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Breeding)
            {
                text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0167");
            }
            else if (curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Explore)
            {
                text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0170");
            }
            else if (curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Guarding)
            {
                BuildingData guardbuildData = BuildingDataMgr.Instance.GetBuildingData(curAnimalData.m_rtData.m_guardBuildingID);
                text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0171") + guardbuildData.m_cfgData.name + "!";
            }
            else if(curAnimalData.m_rtData.m_animalStatus == AnimalStatus.InOrder)
            {
                text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0169");
            }
            else if (curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Sending)
            {
                text.text = curAnimalData.GetName() + "\n" + LocalizationMgr.Instance.GetString("UI_Text_0168");
            }
        }
    }

    public void RefreshStable()
    {
        StartCoroutine("_RefreshStable");
    }

    /// <summary>
    /// Waits frame by frame until the rebuilt model exposes DinoRoot, places the animal or board,
    /// then waits 0.1 s before applying the animator state.
    /// </summary>
    IEnumerator _RefreshStable()
    {
        CreateModel();
        while (DinoRoot == null)
        {
            yield return null;
        }
        InitAnimal();
        yield return new WaitForSeconds(0.1f);
        InitAnimalAnimator();
    }

    /// <summary>
    /// Rebuilds the model, reloads tasks and shows the unlock story in a single step, used on a
    /// habitat's first switch.
    /// </summary>
    public void FirstHabitatSwitch()
    {
        RefreshStable();
        InitProduceTasks();
        ShowUnlockStory();
    }

    /// <summary>
    /// Shows the level reward effect, notifies quests and the main UI, and allows the dream overlay
    /// again after the suppression set in EndLevelUpTime.
    /// </summary>
    protected override void UnlockStoryCallback()
    {
        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, gameObject, m_buildData.m_upgradeData.upgradeReward.Key, m_buildData.m_upgradeData.upgradeReward.Value);
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_building);
        MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        m_canShowDreamUI = true;
    }

}
