/// <summary>
/// Drives a farm building that opens the order screen when tapped and keeps its animation and fire
/// effect in step with whether an order is active. A tap falls through a chain of early returns:
/// edit mode, UI under the pointer, the click lock and editor mode. Then each upgrade stage routes
/// to the level-up progress UI, and a level-0 building flagged init in config shows start, a
/// description or a locked tip. The animation refresh runs at Init and on each
/// UpdateOrderBoardAnimStates broadcast while enabled. Finishing an upgrade requests the order list
/// and refreshes the main UI.
/// </summary>
public class OrderBoard : Farmland.Build {
    /// <summary>
    /// Found lazily under modelRoot by the name FireRoot; while it stays null, each refresh
    /// searches again.
    /// </summary>
    private UnityEngine.Transform m_fireRoot;
    public override void Init() {
        base.Init();
        UpdateAnimStates(new object[0]);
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
        // Set before the editor-mode return, so the flag is raised even when the tap does nothing
        // else.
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
        // Reached only when no upgrade stage returned above, so an upgrading level-0 building goes
        // to the progress UI instead.
        if (buildData.m_cfgData.init && buildData.m_rtData.m_level == 0) {
            // Start is offered only if the building is unlocked and has a progress UI. Otherwise
            // an unlocked location shows the description, and anything else shows a tip.
            if (buildData.IsUnlock && (UnityEngine.Object)m_levelUpProgressUI != (UnityEngine.Object)null) {
                m_levelUpProgressUI.OnBtnStart();
            } else if (IsLocationUnlock) {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.BuildingDescUI, new object[]{this});
            } else {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, new object[]{Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0158")});
            }
            return;
        }
        Singleton<UIMgr>.Instance.OpenUI(UIResource.OrderUI, new object[0]);
    }
    protected override void OnEnable() {
        base.OnEnable();
        Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateOrderBoardAnimStates, new MsgMgr.OnEvent(UpdateAnimStates));
    }
    protected override void OnDisable() {
        base.OnDisable();
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateOrderBoardAnimStates, new MsgMgr.OnEvent(UpdateAnimStates));
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateOrderBoardAnimStates, new MsgMgr.OnEvent(UpdateAnimStates));
    }
    private void UpdateAnimStates(params object[] param) {
        UnityEngine.Animator animator = ((UnityEngine.Component)modelRoot).GetComponentInChildren<UnityEngine.Animator>();
        Farmland.Data.OrderData orderData = Singleton<Farmland.Data.OrderDataMgr>.Instance.orderData;
        // With no order data or at level 0, nothing is touched, so the animator and fire keep
        // their last state.
        if (orderData != null && buildData.m_rtData.m_level > 0) {
            ((UnityEngine.Behaviour)animator).enabled = true;
            if (orderData.m_bActive) {
                animator.SetTrigger("2idle2");
            } else {
                animator.SetTrigger("2idle");
            }
            if ((UnityEngine.Object)m_fireRoot == (UnityEngine.Object)null) {
                m_fireRoot = modelRoot.Find("FireRoot");
            }
            // SetActive is called only when the fire's own active flag differs from the order's
            // active flag.
            if ((UnityEngine.Object)m_fireRoot != (UnityEngine.Object)null && ((UnityEngine.Component)m_fireRoot).gameObject.activeSelf != Singleton<Farmland.Data.OrderDataMgr>.Instance.orderData.m_bActive) {
                ((UnityEngine.Component)m_fireRoot).gameObject.SetActive(Singleton<Farmland.Data.OrderDataMgr>.Instance.orderData.m_bActive);
            }
        }
    }
    protected override void EndLevelUpTime() {
        base.EndLevelUpTime();
        Singleton<Farmland.Data.OrderDataMgr>.Instance.SendQueryOrderList();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI, new object[0]);
    }
}
