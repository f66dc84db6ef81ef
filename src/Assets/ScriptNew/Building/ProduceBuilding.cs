/// <summary>
/// Building whose production tasks drive a harvest prompt and a model animation. InitProduceTasks
/// runs the base setup first, then finds an Animator among the direct children of BuildAnimator.
/// That animator plays only while tasks exist and none of them is finished. UpdateProduceUI opens
/// or refreshes the harvest UI while a finished task exists and destroys it otherwise. A tap hands
/// that finished task to the harvest UI, and DestroySelf removes the UI along with the building.
/// </summary>
public class ProduceBuilding : GuardBuilding {
    private HarvestProductionUI m_harvestUI;
    private UnityEngine.Animator m_animator;
    /// <summary>
    /// True when at least one task in m_listTasks has Finish status, and false for a null or empty
    /// list.
    /// </summary>
    public bool IsProductionFinish {
        get {
            bool isFinish = false;
            if (m_listTasks == null || m_listTasks.Count == 0) {
                return false;
            }
            for (int i = 0; i < m_listTasks.Count; i++) {
                if (m_listTasks[i].m_produceStatus == ProduceStatus.Finish) {
                    isFinish = true;
                    break;
                }
            }
            return isFinish;
        }
    }
    /// <summary>
    /// Returns the first task with Finish status in list order, or null when the list is null,
    /// empty or holds no finished task.
    /// </summary>
    public ProduceTaskData FinishTask {
        get {
            if (m_listTasks == null || m_listTasks.Count == 0) {
                return null;
            }
            for (int i = 0; i < m_listTasks.Count; i++) {
                if (m_listTasks[i].m_produceStatus == ProduceStatus.Finish) {
                    return m_listTasks[i];
                }
            }
            return null;
        }
    }
    public override void InitProduceTasks() {
        base.InitProduceTasks();
        // The animator is searched for once and then cached. The loop stops at the first direct
        // child of BuildAnimator that carries an Animator, so deeper descendants are never
        // checked.
        if ((UnityEngine.Object)m_animator == (UnityEngine.Object)null) {
            for (int i = 0; i < BuildAnimator.transform.childCount; i++) {
                UnityEngine.Transform child = BuildAnimator.transform.GetChild(i);
                m_animator = child.GetComponent<UnityEngine.Animator>();
                if ((UnityEngine.Object)m_animator != (UnityEngine.Object)null) {
                    break;
                }
            }
        }
        if ((UnityEngine.Object)m_animator != (UnityEngine.Object)null) {
            // With no tasks the animation is stopped. Otherwise it runs only while no task is
            // finished: two running tasks enable it, and a single finished task disables it.
            if (m_listTasks == null || m_listTasks.Count == 0) {
                m_animator.enabled = false;
            } else {
                bool flag = FinishTask == null;
                ((UnityEngine.Behaviour)m_animator).enabled = flag;
            }
        }
    }
    protected override void UpdateProduceUI() {
        if (IsProductionFinish) {
            // An existing harvest UI is reinitialised rather than a second one being opened.
            if ((UnityEngine.Object)m_harvestUI == (UnityEngine.Object)null) {
                m_harvestUI = HarvestProductionUI.Open(this);
            } else {
                m_harvestUI.InitUI(this);
            }
        } else if ((UnityEngine.Object)m_harvestUI != (UnityEngine.Object)null) {
            // With no finished task left, the harvest UI object is destroyed and the reference
            // cleared, so the next finish opens a fresh one.
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)m_harvestUI).gameObject);
            m_harvestUI = null;
        }
    }
    public override void On_SimpleTap() {
        SoundMgr.instace.PlaySound(SoundType.OpenUI, false);
        // Edit state, a pointer over UI, or a global click block each end the tap before anything
        // else. The open sound has already played by this point.
        if (buildState == BuildState.Edit) {
            return;
        }
        if (Utility.IsPointerOverUIObject()) {
            return;
        }
        if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick) {
            return;
        }
        // The tap animation flag is set before the editor-mode check, so it is raised even when
        // editor mode then ends the tap.
        if (!m_isTapAnimPlay) {
            m_isTapAnimPlay = true;
        }
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode) {
            return;
        }
        // Upgrade stages take priority over production. Start, Upgrading and Finish each route to
        // the level-up UI, and End swallows the tap.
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
        // A finished task is collected through the harvest UI only when that UI exists. Otherwise
        // the general production UI opens with this building as its argument.
        if (IsProductionFinish && (UnityEngine.Object)m_harvestUI != (UnityEngine.Object)null) {
            m_harvestUI.OnClickProduction(FinishTask);
            return;
        }
        Singleton<UIMgr>.Instance.OpenUI(UIResource.ProduceUI, new object[]{
            this
        });
    }
    protected override void DestroySelf() {
        base.DestroySelf();
        // Cleanup runs after the base teardown has finished.
        if ((UnityEngine.Object)m_harvestUI != (UnityEngine.Object)null) {
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)m_harvestUI).gameObject);
            m_harvestUI = null;
        }
    }
}
