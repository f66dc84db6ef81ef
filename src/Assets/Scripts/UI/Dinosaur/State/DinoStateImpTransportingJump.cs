/*
 * Transport jump. EnterState reads the target position and other values, hides the move effect and
 * fires transfer. BeginEjection then times the motion from the clip ending in out_transfer_up and
 * turns off physics. Update moves the dinosaur in a straight line to the target over the clip
 * length, holds it there 0.5 s longer, then EndEjection restores physics and requests the normal
 * state.
 */
using UnityEngine;

namespace DinosaurControl
{
    /// <summary>
    /// 传送中-抛物线跳跃
    /// </summary>
    public class DinoStateImpTransportingJump : DinoStateImpBase
    {
        private Vector3 targetPos;
        private Vector3 dir;
        private float jumpHeight;
        private float gravity;

        private Vector3 startPos;
        private float curTime;
        private float totalTime;
        private float horizontalSpeed;
        private float v0;
        private float moveTime;//此时间前为移动,后为触地后冲撞时间

        public DinoStateImpTransportingJump(DinosaurCtrl c) : base(c) { }

        public override void EnterState(params object[] param)
        {
            base.EnterState(param);
            // Each param must be a boxed value of the cast type. A null makes .Value throw.
            targetPos = ((Vector3?)param[0]).Value;
            dir = ((Vector3?)param[1]).Value;
            jumpHeight = ((float?)param[2]).Value;
            gravity = ((float?)param[3]).Value;

            m_ctrl.MoveHandler.StopMoving();

            // Hidden for the jump; LeaveState shows it again.
            Transform t = m_ctrl.Trans.Find("EffectRoot/move");
            if (t != null)
                t.gameObject.SetActive(false);

            m_ctrl.AnimHandler.SetAnimatorTrigger("transfer");

            BeginEjection();
        }

        public override void LeaveState()
        {
            base.LeaveState();
            Transform t = m_ctrl.Trans.Find("EffectRoot/move");
            if (t != null)
                t.gameObject.SetActive(true);
        }

        //传送不可被打断
        public override bool IsBreakable()
        {
            return false;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            curTime += dt;
            // Checked before the hold phase, so the end step runs exactly once, on the first frame
            // at or past totalTime.
            if (curTime >= totalTime)
            {
                EndEjection();
                return;
            }

            if (curTime > moveTime)
            {
                //撞地后进入冲撞时间,停止移动
                _SetPos(targetPos);
                return;
            }
            // Example: a 1.0 s clip gives moveTime 1.0 and totalTime 1.5. At curTime 0.5 the
            // dinosaur is halfway. From 1.0 to 1.5 it is held at the target, and at 1.5
            // EndEjection runs.
            _SetPos(Vector3.Lerp(startPos, targetPos, curTime / moveTime));
        }

        void _SetPos(Vector3 pos)
        {
            m_ctrl.Trans.position = pos;
        }

        void BeginEjection()
        {
            Vector3 diff = targetPos - m_ctrl.Trans.position;
            diff.y = 0;

            var clip = default(AnimationClip);
            // If no clip name matches, totalTime keeps its old value (0 for a new instance). Then
            // moveTime is 0 and the first Update snaps straight to the target.
            for (int i = 0; i < m_ctrl.AnimHandler.animator.runtimeAnimatorController.animationClips.Length; i++)
            {
                clip = m_ctrl.AnimHandler.animator.runtimeAnimatorController.animationClips[i];
                if (clip.name.EndsWith("out_transfer_up"))
                {
                    totalTime = clip.length;//冲撞的动作时间
                    break;
                }
            }

            curTime = 0;
            moveTime = totalTime;
            totalTime += 0.5f;//冲撞后摇时间

            startPos = m_ctrl.Trans.position;

            // Kinematic with the collider off, and MoveHandler disabled, so physics and movement
            // code do not fight the direct position writes. EndEjection turns them back on.
            m_ctrl.Trans.GetComponent<Rigidbody>().isKinematic = true;
            m_ctrl.Trans.GetComponent<Collider>().enabled = false;
            m_ctrl.MoveHandler.enabled = false;
        }

        void EndEjection()
        {
            // Snaps to the exact target before physics comes back, then stops any queued movement.
            _SetPos(targetPos);
            m_ctrl.Trans.GetComponent<Rigidbody>().isKinematic = false;
            m_ctrl.Trans.GetComponent<Collider>().enabled = true;
            m_ctrl.MoveHandler.enabled = true;
            m_ctrl.MoveHandler.StopMoving();
            m_ctrl.RequestStateChange(DinosaurCtrl.State.normal);
        }
    }
}
