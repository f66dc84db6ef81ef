/*
 * Dash attack state. EnterState takes the target Transform from param[0], stops movement, turns
 * toward the target, fires the QTE_attack trigger and shakes the camera. SpecialDash is called
 * from outside when the QTE succeeds. It fires QTE_success, widens the camera and stuns the target
 * if it has a SpawnableAnimal. Update returns to normal once animator layer 0 reaches idle, and
 * LeaveState resets the trigger and restores the camera distance.
 */
using ch.sycoforge.Decal;
using UnityEngine;

namespace DinosaurControl
{
    /// <summary>
    /// 迅猛龙-闪电扑咬
    /// </summary>
    public class DinoStateImpSpecialDash : DinoStateImpBase
    {
        private Transform target;

        private bool firstFrame;

        private Vector3 dashVec = Vector3.zero;

        public DinoStateImpSpecialDash(DinosaurCtrl c) : base(c) { }

        public override void EnterState(params object[] param)
        {
            base.EnterState(param);
            target = (Transform)param[0];
            m_ctrl.MoveHandler.StopMoving();
            m_ctrl.MoveHandler.SetTargetDir(target.position - m_ctrl.Trans.position);
            m_ctrl.AnimHandler.SetAnimatorTrigger("QTE_attack");
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraShake);
            firstFrame = true;
        }

        public override void LeaveState()
        {
            base.LeaveState();
            // Clears QTE_success if it was set but never consumed, so it cannot carry into a later
            // animation.
            m_ctrl.AnimHandler.animator.ResetTrigger("QTE_success");
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraDistRestore);
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // The check is skipped on the first Update after entry, so an idle state reported
            // before QTE_attack is processed does not end the state at once.
            if (!firstFrame)
            {
                if (m_ctrl.AnimHandler.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
                    m_ctrl.RequestStateChange(DinosaurCtrl.State.normal);
            }
            firstFrame = false;
        }

        /// <summary>
        /// QTE成功,开始冲刺
        /// </summary>
        public void SpecialDash()
        {
            m_ctrl.AnimHandler.SetAnimatorTrigger("QTE_success");
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraShake);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraDistMax, 1.2f);
            // Targets without SpawnableAnimal still get the animation and camera effects but no
            // stun.
            var target = this.target.GetComponent<SpawnableAnimal>();
            if (target != null)
            {
                target.HitBySpecialDash(ExploreMgr.Instance.DinoCtrller.SpecialDashStunTime);//击中后动物短暂僵直，退回迅猛龙怀抱
            }
        }
    }
}
