/*
 * Shared movement state. On entry it finds the foot bones and hooks the animation foot-step events
 * to spawn footprint prefabs chosen by the level environment, and LeaveState unhooks them. On_Drag
 * turns a screen drag into a camera-relative world move vector and hands it to the virtual
 * OnMoveVecChange. The base version of that method only stores the vector, so subclasses decide
 * how movement is applied.
 */
using UnityEngine;
using ExtensionMethods;

namespace DinosaurControl
{
    /// <summary>
    /// 恐龙状态-可移动
    /// </summary>
    public class DinoStateImpMovable : DinoStateImpBase
    {
        protected bool m_isDrag;

        private Transform m_leftFootBone;
        private Transform m_rightFootBone;

        private string m_leftFootBoneName = "Bip001 L Foot";

        private string m_rightFootBoneName = "Bip001 R Foot";

        /// <summary>
        /// The thresholds are in inches and are multiplied by Screen.dpi to get pixels, so the drag
        /// feel is the same across screen densities.
        /// </summary>
        protected float m_stopMoveThresholdByInch = 0.08f;

        protected float m_fullSpeedThresholdByInch = 0.3f;

        /// <summary>
        /// These bound the move length produced from a drag that is past the stop threshold.
        /// </summary>
        protected float m_minDragMoveDist = 0.2f;

        protected float m_maxDragMoveDist = 1f;

        protected Vector3 m_moveVec = Vector3.zero;

        string m_footPrintLeftPath = string.Empty;
        string m_footPrintRightPath = string.Empty;

        public DinoStateImpMovable(DinosaurCtrl c) : base(c) { }

        public override void EnterState(params object[] param)
        {
            base.EnterState(param);

            //寻找骨骼
            m_leftFootBone = m_ctrl.Trans.FindInChild(m_leftFootBoneName);
            m_rightFootBone = m_ctrl.Trans.FindInChild(m_rightFootBoneName);

            // These are paired with the -= in LeaveState, so entering the state again does not
            // stack duplicate handlers.
            m_ctrl.AnimHandler.OnLeftFootStep += OnLeftFootPrint;
            m_ctrl.AnimHandler.OnRightFootStep += OnRightFootPrint;

            //读取脚印特效数据
            var envData = Singleton<ChapterMgr>.Instance.GetMapEnvironment(ExploreMgr.Instance.CurLevel.environmentType);
            // An empty path makes the matching foot-step handler skip spawning a footprint.
            m_footPrintLeftPath = envData.footPrintLeft;
            m_footPrintRightPath = envData.footPrintRight;
        }

        public override void LeaveState()
        {
            m_ctrl.AnimHandler.OnLeftFootStep -= OnLeftFootPrint;
            m_ctrl.AnimHandler.OnRightFootStep -= OnRightFootPrint;

            base.LeaveState();
        }

        /// <summary>
        /// 摇杆方向改变
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="mul"></param>
        public virtual void OnMoveVecChange(Vector3 vec, float mul)
        {
            m_moveVec = vec;
        }

        //拖拽
        public override void On_Drag(Vector2 vec)
        {
            // Set even while falling, before the early return.
            m_isDrag = true;

            //空中不响应拖拽
            if (m_ctrl.MoveHandler.IsFalling())
                return;

            //将拖拽转成移动向量
            float mul = Mathf.InverseLerp(m_stopMoveThresholdByInch * Screen.dpi, m_fullSpeedThresholdByInch * Screen.dpi, vec.magnitude);
            // Example at 100 dpi: the stop and full thresholds are 8 and 30 px. A 19 px drag gives
            // mul 0.5, so len = Lerp(0.2, 1, 0.5) = 0.6. A drag under 8 px gives mul 0, and the
            // vector is zeroed.
            if (mul < 0.05f)
            {
                OnMoveVecChange(Vector3.zero, 0);
                return;
            }

            float len = Mathf.Lerp(m_minDragMoveDist, m_maxDragMoveDist, mul);
            vec = vec.normalized * len;
            // Screen x/y maps to world x/z, rotated about Y by the sum of the camera yaws so that
            // screen-up follows the camera. The second argument ranges from about 0.24 to 1.
            OnMoveVecChange(Quaternion.Euler(0, ExploreMgr.Instance.CameraYawByTrigger + ExploreMgr.Instance.CameraFixedYaw, 0) * new Vector3(vec.x, 0, vec.y), len / m_maxDragMoveDist);
        }

        //抬手
        public override void On_UnDrag(Vector2 p)
        {
            m_isDrag = false;
        }

        void OnLeftFootPrint()
        {
            if (!string.IsNullOrEmpty(m_footPrintLeftPath))
            {
                // A null parent puts the footprint at the scene root, so it stays where it was
                // left while the dinosaur moves on. It copies the dinosaur's rotation and scale.
                var go = Utility.CreateGameObject(m_footPrintLeftPath, null);
                Vector3 pos = m_leftFootBone.position;
                go.transform.position = pos;
                go.transform.eulerAngles = m_ctrl.Trans.eulerAngles;
                go.transform.localScale = m_ctrl.Trans.localScale;
            }
        }

        void OnRightFootPrint()
        {
            if (!string.IsNullOrEmpty(m_footPrintRightPath))
            {
                var go = Utility.CreateGameObject(m_footPrintRightPath, null);
                Vector3 pos = m_rightFootBone.position;
                go.transform.position = pos;
                go.transform.eulerAngles = m_ctrl.Trans.eulerAngles;
                go.transform.localScale = m_ctrl.Trans.localScale;
            }
        }
    }
}
