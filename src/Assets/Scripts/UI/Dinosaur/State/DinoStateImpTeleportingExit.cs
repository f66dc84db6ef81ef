/*
 * Exit state for teleporting that cannot be interrupted. param[0] must be a boxed bool: false
 * fires the finish trigger, and true adds no animation.
 */
using UnityEngine;

namespace DinosaurControl
{
    /// <summary>
    /// 传送出-传送门状态
    /// </summary>
    public class DinoStateImpTeleportingExit : DinoStateImpBase
    {
        public DinoStateImpTeleportingExit(DinosaurCtrl c) : base(c) { }

        public override void EnterState(params object[] param)
        {
            base.EnterState(param);
            var jumpFlag = (bool?)param[0];
            if (!jumpFlag.Value)//从动物排队队列跳走,需要触发跳起的动画
                m_ctrl.AnimHandler.SetAnimatorTrigger("finish");
        }

        public override bool IsBreakable()
        {
            return false;
        }
    }
}
