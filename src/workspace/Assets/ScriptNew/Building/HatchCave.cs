/// <summary>
/// Hatching building that looks up its egg, hatch progress and dinosaur by its runtime id, querying
/// the managers on every access. A tap passes the usual edit, UI, click and upgrade-stage gates. A
/// level-0 initial building is handled through the unlock or description UIs. Otherwise the tap
/// loads the hatch scene additively, exiting the island and main UIs before the load and choosing
/// the empty or filled hatch UI after it. InitProduceTasks keeps a progress UI alive while a
/// dinosaur or a running hatch exists. The model helpers add the egg prefab or egg effect under
/// DinoRoot after a half-second delay.
/// </summary>
public class HatchCave : Farmland.Build {
    private HatchEggProgressUI m_progressUI;
    /// <summary>
    /// Nothing is cached here: each read queries the manager again, so these values follow the
    /// current manager state.
    /// </summary>
    public HatchEggData hatchEggData {
        get {
            return Singleton<HatchEggMgr>.Instance.GetHatchEggData(m_buildData.m_rtData.m_id);
        }
    }
    public DinoEggData eggData {
        get {
            return Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(m_buildData.m_rtData.m_id);
        }
    }
    public DinosaurData dinoData {
        get {
            return Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(m_buildData.m_rtData.m_id);
        }
    }
    public override void On_SimpleTap() {
        SoundMgr.instace.PlaySound(SoundType.OpenUI, false);
        if (buildState == Farmland.Build.BuildState.Edit) {
            return;
        }
        if (Utility.IsPointerOverUIObject()) {
            return;
        }
        if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick) {
            return;
        }
        if (!m_isTapAnimPlay) {
            m_isTapAnimPlay = true;
        }
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode) {
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == Farmland.Data.BuildingUpgradeStage.Start) {
            m_levelUpProgressUI.OnBtnStart();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == Farmland.Data.BuildingUpgradeStage.Upgrading) {
            m_levelUpProgressUI.ShowFinishLevelUpUI();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == Farmland.Data.BuildingUpgradeStage.Finish) {
            m_levelUpProgressUI.OnBtnFinish();
            return;
        }
        if (buildData.m_rtData.m_upgradeStage == Farmland.Data.BuildingUpgradeStage.End) {
            return;
        }
        // This covers a configured initial building still at level 0. If it is unlocked and has a
        // level-up UI, the upgrade starts. If only its location is unlocked, the description UI
        // opens. In every other case a localized lock tip is shown.
        if (buildData.m_cfgData.init && buildData.m_rtData.m_level == 0) {
            if (buildData.IsUnlock && (UnityEngine.Object)m_levelUpProgressUI != (UnityEngine.Object)null) {
                m_levelUpProgressUI.OnBtnStart();
            } else if (IsLocationUnlock) {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.BuildingDescUI, new object[]{this});
            } else {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, new object[]{Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0158")});
            }
            return;
        }
        OpenHatchCaveUI();
    }
    public void OpenHatchCaveUI() {
        // A black loading screen covers the switch. BeforeGoToHatchCave and AfterGoToHatchCave are
        // passed to LoadSceneAddtive as the before and after callbacks.
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        SingletonMonoBehaviour<Core>.Instance.LoadSceneAddtive("HatchCave", new System.Action(BeforeGoToHatchCave), new System.Action(AfterGoToHatchCave));
    }
    private void BeforeGoToHatchCave() {
        SingletonMonoBehaviour<Core>.Instance.CurrentIsland.Exit();
        Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
        Singleton<UIMgr>.Instance.Exit(UIResource.PlayerInfoTopUI);
    }
    private void AfterGoToHatchCave() {
        // The empty UI is chosen only when no dinosaur, hatch record or egg is tied to this
        // building.
        if (dinoData == null && hatchEggData == null && eggData == null) {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.EmptyHatchCaveUI, new object[]{this});
        } else {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HatchCaveUI, new object[]{this});
        }
    }
    protected override UnityEngine.GameObject CreateFreeModel() {
        UnityEngine.GameObject gameObject = base.CreateFreeModel();
        // Any pending egg spawn is cancelled first, so rebuilding the model twice within 0.5
        // seconds schedules only one egg.
        CancelInvoke("CreateEggModel");
        if (eggData != null) {
            Invoke("CreateEggModel", 0.5f);
        }
        return gameObject;
    }
    private void CreateEggModel() {
        // eggData is read again at spawn time, half a second after the spawn was scheduled.
        UnityEngine.GameObject gameObject = Utility.CreateGameObject(eggData.m_cfgData.prefab, DinoRoot);
        if ((UnityEngine.Object)gameObject != (UnityEngine.Object)null) {
            // Puts the egg and all of its children on the Build layer.
            Utility.ChangeChildrenLayers(gameObject, UnityEngine.LayerMask.NameToLayer("Build"));
        }
    }
    public void CreateEggEffect() {
        // Delayed by 0.5 seconds through Invoke, like the egg model. Unlike the egg, this effect
        // is not cancelled by CreateFreeModel.
        Invoke("_CreateEggEffect", 0.5f);
    }
    private void _CreateEggEffect() {
        UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(PreHoldEffectMgr.instance.m_effEgg);
        // The effect is parented under DinoRoot and reset to zero offset, unit scale and no
        // rotation, so it sits at DinoRoot's origin.
        gameObject.transform.SetParent(DinoRoot);
        gameObject.transform.localPosition = UnityEngine.Vector3.zero;
        gameObject.transform.localScale = UnityEngine.Vector3.one;
        gameObject.transform.localEulerAngles = UnityEngine.Vector3.zero;
    }
    public override void InitProduceTasks() {
        base.InitProduceTasks();
        // A progress UI is shown when a dinosaur is present or a hatch still has time left. A
        // hatch at zero left time, or no data at all, removes the UI.
        if (dinoData != null) {
            if ((UnityEngine.Object)m_progressUI == (UnityEngine.Object)null) {
                m_progressUI = HatchEggProgressUI.OpenUI(this);
            } else {
                m_progressUI.InitUI(this);
            }
        } else if (hatchEggData != null && hatchEggData.m_leftTime > 0) {
            if ((UnityEngine.Object)m_progressUI == (UnityEngine.Object)null) {
                m_progressUI = HatchEggProgressUI.OpenUI(this);
            } else {
                m_progressUI.InitUI(this);
            }
        } else if ((UnityEngine.Object)m_progressUI != (UnityEngine.Object)null) {
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)m_progressUI).gameObject);
            m_progressUI = null;
        }
    }
    protected override void DestroySelf() {
        base.DestroySelf();
        // Destroys the progress UI's object after the base teardown.
        if ((UnityEngine.Object)m_progressUI != (UnityEngine.Object)null) {
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)m_progressUI).gameObject);
        }
    }
}
