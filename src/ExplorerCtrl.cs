/*
 * Drives the player's creature during exploration. It turns touch-pad drags into camera-relative
 * movement, runs dashes that aim at attackable animals, and passes attack, hurt and idle requests
 * to the animator. It also tracks stealth, boost locks, camera areas and the slowdown from
 * carrying too much. InitForExplorer must run first: it fetches the creature's movement,
 * animation, damage-zone and phantom components and subscribes to attack animation events and
 * gathering changes, and Uninstall removes those subscriptions. Touch input is subscribed
 * separately, by LogicLockOff or when a dash finishes, and dropped by LogicLockOn or BeginDash.
 * m_moveVec is shared state written by drags, dashes, target moves and collision checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExplorerCtrl : MonoBehaviour
{
    /// <summary>
    /// Raised by InterruptCharging whenever the player starts moving by drag or an enemy is
    /// detected, so listeners can cancel a charge in progress.
    /// </summary>
    public static event System.Action OnInterruptCharging;

    public int m_strength = 10;
    /// <summary>
    /// Drag length, in world units, that maps to full speed; the ratio dragLen / m_maxDragMoveDist
    /// becomes the speed multiplier.
    /// </summary>
    public float m_maxDragMoveDist = 1f;
    public float m_minDragMoveDist = 0.2f;
    /// <summary>
    /// Drag thresholds in inches, converted to pixels with Screen.dpi in On_Drag.
    /// </summary>
    public float m_stopMoveThresholdByInch = 0.1f;
    public float m_fullSpeedThresholdByInch = 1f;
    public float m_autoBoostThresholdByInch = 2f;
    public float m_autoBoostAngle = 20f;
    public float m_doubleTapInterval = 0.2f;
    public float m_doubleTapTolerateByInch = 0.5f;
    public float m_longTapDuration = 0.5f;
    public float m_dashAutoTrackAngle = 90f;
    /// <summary>
    /// Radius of the auto-aim search in _GetDashTarget, and the distance BeginDash divides by dash
    /// speed to get the dash time.
    /// </summary>
    public float m_dashDistance;

    //own-------------------------------
    protected AnimCtrl m_animCtrl;
    protected RigidMovementCtrl m_rigidMovementCtrl;
    protected DinosaurData m_animalData;
    protected Transform m_animalTrans;
    private Vector3 m_moveVec = Vector3.zero;
    private Vector3 m_dashVec = Vector3.zero;
    private Ray m_naviRay;
    /// <summary>
    /// Bit mask of the Wall and Ground layers, built in InitForExplorer and used by the raycast in
    /// CheckCollision.
    /// </summary>
    private int m_collisionLayer;

    private bool m_isLocked, m_isDashing, m_isCharging, m_attackSucceed;
    /// <summary>
    /// Counters rather than flags, so nested lock or stealth sources stack; each Lock or Enter must
    /// be paired with an Unlock or Leave.
    /// </summary>
    private int m_lockBoostSignal, m_stealthSignal; //加速屏蔽标志
    private bool m_isTouching, m_isDrag, m_isMove;
    /// <summary>
    /// Positive while a dash is active; FinishDashWithParam sets it to -1, and IsBoosting tests it
    /// against zero.
    /// </summary>
    private float m_dashTimer;
    /// <summary>
    /// Camera-yaw areas the creature is currently inside, in entry order; the first one decides the
    /// camera settings.
    /// </summary>
    private List<CameraYawArea> m_cameraYawList;
    private float m_aiLostCoe = 1;//AI丢失概率因子
    /// <summary>
    /// Speed factor from overload, recomputed on gathering changes and applied only on the next
    /// SetSpeedMultiply call.
    /// </summary>
    private float m_overloadSpdCoe = 1;
    private DamagingZone m_dmgZone;
    private PhantomBody m_phantomBody;

    //-----------------------------------------------------------1.初始化
    public void InitForExplorer()
    {
        // Clearing on every init drops areas left over from a previous run.
        if (null == m_cameraYawList) m_cameraYawList = new List<CameraYawArea>();
        m_cameraYawList.Clear();
        m_aiLostCoe = 1f;
        m_overloadSpdCoe = 1f;

        var dinosaur = ExploreMgr.Instance.CurrentDinosaurGO;
        m_rigidMovementCtrl = dinosaur.GetComponent<RigidMovementCtrl>();
        m_animCtrl = dinosaur.GetComponent<AnimCtrl>();
        m_animalTrans = dinosaur.transform;
        m_animalData = ExploreMgr.Instance.CurrentDinosaurData;

        //初始化探索的碰撞层级，墙与地面
        int wall = LayerMask.NameToLayer("Wall");
        int ground = LayerMask.NameToLayer("Ground");
        // Each layer index becomes one bit, so the raycast hits either walls or ground.
        m_collisionLayer = (1 << wall | 1 << ground);

        m_dmgZone = dinosaur.GetComponentInChildren<DamagingZone>();
        // Points the damage zone and phantom body at the player side before the attack events
        // below can fire.
        m_dmgZone.PlayerSetTarget();
        m_phantomBody = dinosaur.GetComponentInChildren<PhantomBody>();
        m_phantomBody.SetLogicOwnerAsPlayer();

        m_animCtrl.OnAttackTriggered_Begin += OnAttackAnimBegin;
        m_animCtrl.OnAttackTriggered_HitPoint += OnAttackAnimTriggeredHitPoint;
        m_animCtrl.OnAttackTriggered_Freeze += OnAnimEvent_Attack_Freeze;

        ExploreMgr.OnGatheringChange += OnGatheringChange;
    }

    public void Uninstall()
    {
        m_animCtrl.OnAttackTriggered_Begin -= OnAttackAnimBegin;
        m_animCtrl.OnAttackTriggered_HitPoint -= OnAttackAnimTriggeredHitPoint;
        m_animCtrl.OnAttackTriggered_Freeze -= OnAnimEvent_Attack_Freeze;

        ExploreMgr.OnGatheringChange -= OnGatheringChange;
        // Also drops touch input, in case it is still subscribed when the controller is removed.
        UnRegisterCallBack();
    }

    private void RegisterCallBack()
    {
        UITouchPadInterface.OnInput_SingleTap += On_SingleTap;
        UITouchPadInterface.OnInput_DoubleTap += On_DoubleTap;
        UITouchPadInterface.OnInput_LongTap += On_LongTap;
        UITouchPadInterface.OnInput_SecondTouch += On_SecondTouch;
        UITouchPadInterface.OnInput_Drag += On_Drag;
        UITouchPadInterface.OnInput_UnDrag += On_UnDrag;
    }

    private void UnRegisterCallBack()
    {
        UITouchPadInterface.OnInput_SingleTap -= On_SingleTap;
        UITouchPadInterface.OnInput_DoubleTap -= On_DoubleTap;
        UITouchPadInterface.OnInput_LongTap -= On_LongTap;
        UITouchPadInterface.OnInput_SecondTouch -= On_SecondTouch;
        UITouchPadInterface.OnInput_Drag -= On_Drag;
        UITouchPadInterface.OnInput_UnDrag -= On_UnDrag;
    }

    private void On_SingleTap(Vector2 p)
    {
        TryDash();
    }

    private void On_DoubleTap(Vector2 p)
    {
        TryDash();
    }

    private void On_LongTap(Vector2 p)
    {
        TryDash();
    }

    private void On_SecondTouch(Vector2 p)
    {
        TryDash();
    }

    private void On_Drag(Vector2 vec)
    {
        m_isDrag = true;
        // m_isDrag is set before this early return, so IsFree reports the player as busy even
        // while falling.
        if (m_rigidMovementCtrl.IsFalling())
            return;

        // Maps drag length to 0..1 between the stop and full-speed thresholds. At 160 dpi these
        // are 16 and 160 pixels, so an 88-pixel drag gives (88-16)/144 = 0.5.
        float lenInch = Mathf.InverseLerp(m_stopMoveThresholdByInch * Screen.dpi, m_fullSpeedThresholdByInch * Screen.dpi, vec.magnitude);
        // Drags under 5% of that range, about 23 pixels at 160 dpi, count as no input and stop the
        // run animation.
        if (lenInch < 0.05f)
        {
            m_moveVec = Vector3.zero;
            SetAnimatorParam("run?", false);
        }
        else
        {
            // For 0.5 this gives Lerp(0.2, 1, 0.5) = 0.6 world units, which becomes a speed
            // multiplier of 0.6 / 1 = 0.6 before overload.
            float dragLen = Mathf.Lerp(m_minDragMoveDist, m_maxDragMoveDist, lenInch);
            vec = vec.normalized * dragLen;
            // Screen x/y become world x/z, then they are turned by the trigger yaw plus the fixed
            // camera yaw, so dragging up moves the creature along the camera's view.
            m_moveVec = Quaternion.Euler(0, ExploreMgr.Instance.CameraYawByTrigger + ExploreMgr.Instance.CameraFixedYaw, 0) * new Vector3(vec.x, 0, vec.y);
            SetSpeedMultiply(dragLen / m_maxDragMoveDist);
            SetAnimatorParam("run?", true);
            InterruptCharging();
        }
    }

    private void On_UnDrag(Vector2 p)
    {
        m_isDrag = false;
    }

    private void SetAnimatorParam(string p, bool b)
    {
        m_animCtrl.SetAnimatorParam(p, b);
    }

    private void SetAnimatorParam(string p, float value)
    {
        m_animCtrl.SetAnimatorParam(p, value);
    }

    private void SetAnimatorTrigger(string t)
    {
        m_animCtrl.SetAnimatorTrigger(t);
    }

    private bool GetAnimatorBool(string b)
    {
        return m_animCtrl.GetAnimatorBool(b);
    }

    //检测是否有碰撞发生
    public bool CheckCollision()
    {
        // Only tests when there is a move direction; with no movement the previous block? value is
        // left as it is.
        if (m_moveVec.sqrMagnitude != 0)
        {
            Ray ray = new Ray()
            {
                origin = m_animalTrans.position + Vector3.up,
                direction = m_moveVec
            };
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1f, m_collisionLayer, QueryTriggerInteraction.Ignore))
            {
                // A hit cancels the current move vector, so the caller must not apply it this
                // frame.
                m_moveVec = Vector3.zero;
                SetAnimatorParam("block?", true);
                return true;
            }
            else
            {
                SetAnimatorParam("block?", false);
            }
        }
        return false;
    }

    /// <summary>
    /// Comparer for List.Sort that orders transforms nearest-first from the creature's current
    /// position.
    /// </summary>
    public int SortByDist(Transform a, Transform b)
    {
        var pos = m_animalTrans.position;
        return Vector3.Distance(pos, a.position).CompareTo(Vector3.Distance(pos, b.position));
    }

    private bool _GetDashTarget(ref Transform trans)
    {
        trans = null;
        // An angle below 1 degree turns auto-aim off, so the dash goes straight ahead.
        if (m_dashAutoTrackAngle < 1f) return false;

        int dinoLayer = LayerMask.NameToLayer("Dino_Explore");
        int animalLayer = LayerMask.NameToLayer("OffensiveAnimal");
        Collider[] cols = Physics.OverlapSphere(m_animalTrans.position, m_dashDistance, 1<<dinoLayer | 1<<animalLayer, QueryTriggerInteraction.Ignore);
        if (cols.Length < 1) return false;

        List<Transform> list = new List<Transform>();
        for (int i = 0; i < cols.Length; ++i)
        {
            Collider col = cols[i];
            // Only solid colliders tagged Animal whose SpawnableAnimal reports CanBeAttacked are
            // kept as candidates.
            if (col.isTrigger || !col.CompareTag("Animal")) continue;
            SpawnableAnimal sa = col.GetComponent<SpawnableAnimal>();
            if (sa != null && sa.CanBeAttacked()) list.Add(col.transform);
        }
        if (list.Count < 1) return false;

        // Nearest-first sorting makes the loop below return the closest candidate that lies inside
        // the aim cone.
        list.Sort(SortByDist);
        for (int i = 0; i < list.Count; ++i)
        {
            Vector3 vec = list[i].position - m_animalTrans.position;
            // Vector3.Angle returns 0..180 degrees, so the default of 90 accepts anything in front
            // of the creature.
            float angle = Vector3.Angle(m_animalTrans.forward, vec);
            if (angle > m_dashAutoTrackAngle) continue;
            trans = list[i];
            return true;
        }
        return false;
    }

    //------------------------攻击
    public bool IsAttack()
    {
        return m_animCtrl._CheckAnimState(AnimCtrl.State.attack);
    }

    //-----------------------逻辑锁定
    public bool IsLogicLocked()
    {
        return m_isLocked;
    }

    public void LogicLockOn()
    {
        // Disabling the movement controller freezes physics movement, and dropping touch callbacks
        // stops drags from changing m_moveVec while locked.
        m_isLocked = true;
        m_rigidMovementCtrl.enabled = false;
        UnRegisterCallBack();
    }

    public void LogicLockOff()
    {
        m_isLocked = false;
        m_rigidMovementCtrl.enabled = true;
        RegisterCallBack();
    }

    public void InterruptCharging()
    {
        if (null != OnInterruptCharging)
            OnInterruptCharging();
    }

    //-----------------------播放动画
    public void PlayEvadeFaill()
    {

    }

    public void PlayEvadeSuccess()
    {
    }

    public void PlayIdle()
    {
        SetAnimatorTrigger("back_to_idle");
    }

    public void PlayWin()
    {
        SetAnimatorTrigger("finish");
    }

    public void PlayDig()
    {
        SetAnimatorTrigger("dig_enter");
    }

    public void FinishDig()
    {
        SetAnimatorTrigger("dig_exit");
    }

    public void PlayHurt()
    {
        // During a dash the hurt animation is reached through FinishDashWithParam, which also ends
        // the dash state and removes the dash effect.
        if (IsBoosting())
        {
            FinishDashWithParam("injury");
        }
        else
        {
            SetAnimatorTrigger("injury");
        }
    }

    public void PlayBounceBack()
    {
        // Only a dashing creature bounces back; it shows a localized tip and ends the dash with
        // the bounce animation.
        if (IsBoosting())
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0023"));
            FinishDashWithParam("bounce_back");
        }
    }

    public void PlayDie()
    {
        SetAnimatorTrigger("die");
    }

    public void PlayAttack()
    {
        if (IsBoosting())
        {
            FinishDashWithParam("attack_dash");
        }
        else
        {
            SetAnimatorTrigger("attack");
        }
    }

    public void PlaySpecialIdle()
    {
        m_animCtrl.RequestPlayAnim(AnimCtrl.State.sp_loop_1);
    }

    public void ResetSignal()
    {
        // Clears stacked boost locks and stealth entries at once, for use when the counters may be
        // unbalanced.
        m_lockBoostSignal = 0;
        m_stealthSignal = 0;
    }

    //加速
    public bool IsLockBoost()
    {
        return m_lockBoostSignal > 0;
    }

    public void LockBoost()
    {
        ++m_lockBoostSignal;
    }

    public void UnlockBoost()
    {
        --m_lockBoostSignal;
    }

    //潜行
    public bool IsStealth()
    {
        return m_stealthSignal > 0;
    }

    public void EnterStealthArea(float aiLostCoe)
    {
        // The coefficient is that of the most recently entered area, and leaving any area sets it
        // back to 1.
        m_aiLostCoe = aiLostCoe;
        ++m_stealthSignal;
    }

    public void LeaveStealthArea()
    {
        m_aiLostCoe = 1;
        --m_stealthSignal;
    }

    public float GetLostCoe()
    {
        return m_aiLostCoe;
    }

    public bool IsCharging()
    {
        return m_isCharging;
    }

    public void SetCharging(bool b)
    {
        m_isCharging = b;
    }

    public bool IsBoosting()
    {
        return m_dashTimer > 0f;
    }

    public bool IsFree()
    {
        // Free means the player is not dragging and the animator does not have lock_move set.
        return !m_isDrag && !GetAnimatorBool("lock_move");
    }

    public bool IsAutoMove()
    {
        return m_isMove && !m_isTouching && !m_isDashing;
    }

    public void SetSpeedMultiply(float mul)
    {
        // Overload slowdown is folded into every speed change, e.g. drag 0.6 × overload 0.7 =
        // 0.42.
        mul *= m_overloadSpdCoe;
        m_rigidMovementCtrl.SetSpeedMultiply(mul);
    }

    public bool HasReachTarget()
    {
        return m_rigidMovementCtrl.HasReachTarget();
    }

    public void SetTargetDir(Vector3 dir)
    {
        m_rigidMovementCtrl.SetTargetDir(dir);
    }

    public bool IsRotating()
    {
        return m_rigidMovementCtrl.IsRotating();
    }

    public void SetTargetPos(Vector3 pos)
    {
        // Clears the drag vector so that steering toward a target position is not mixed with old
        // drag input.
        m_moveVec = Vector3.zero;
        m_rigidMovementCtrl.SetTargetPos(pos);
        SetAnimatorParam("run?", true);
    }

    public void StopMoving()
    {
        m_moveVec = Vector3.zero;
        m_rigidMovementCtrl.StopMoving();
        SetAnimatorParam("run?", false);
    }

    //冲刺
    public void BeginDash()
    {
        m_isDashing = true;
        // The dash lasts distance / speed seconds, e.g. 6 / 12 = 0.5 s.
        m_dashTimer = m_dashDistance / m_rigidMovementCtrl.GetDashSpeed();
        m_rigidMovementCtrl.BeginDash();

        Transform target = null;
        if (_GetDashTarget(ref target))
        {
            m_dashVec = target.position - m_animalTrans.position;
            // The aim vector is flattened so that a target above or below does not tilt the dash.
            m_dashVec.y = 0;
            m_dashVec.Normalize();
        }
        else
        {
            m_dashVec = m_animalTrans.forward;
        }

        m_moveVec = m_dashVec;

        SetAnimatorTrigger("dash_enter");
        SetAnimatorParam("run?", true);
        // Touch input is dropped for the dash; FinishDashWithParam subscribes it again.
        UnRegisterCallBack();

		GameObject dashEffObj = PreHoldEffectMgr.instance.ShowDashEffect(m_animalTrans, Vector3.zero);
        // The name lets FinishDashWithParam find the effect through Transform.Find, which only
        // matches a direct child of the creature.
        dashEffObj.name = "dash_eff";
    }

    public void FinishDashWithParam(string param)
    {
        // A negative timer makes IsBoosting false at once, whatever time was left.
        m_dashTimer = -1;
        m_rigidMovementCtrl.StopDash();
        SetAnimatorTrigger(param);
        RegisterCallBack();

        Transform dashEff = m_animalTrans.Find("dash_eff");
        if (dashEff != null)
        {
            Destroy(dashEff.gameObject);
        }
    }

    private bool TryDash()
    {
        return false;
    }

    //调试---------------------------------------------------------------------------
    private void CheckEditorCommand()
    {


    }

    //-------------------------------------------攻击
    private void OnAttackAnimBegin()
    {
        m_dmgZone.PrepareDamagingZone();
    }

    private void OnAttackAnimTriggeredHitPoint()
    {
        // Stores whether this hit connected so the later freeze event can decide whether to pause.
        m_attackSucceed = m_dmgZone.ApplyDamage(0, false);
    }

    private void OnAnimEvent_Attack_Freeze()
    {
        // The freeze happens only after a hit that connected, and clearing the flag limits it to
        // one freeze per hit.
        if (!m_attackSucceed) return;

        m_attackSucceed = false;
        // Pauses scaled time; the coroutine restores it, because yield return null still advances
        // once per rendered frame.
        Time.timeScale = 0f;
        StartCoroutine(_AttackFreezeEffectCo());
    }

    private IEnumerator _AttackFreezeEffectCo()
    {
        // Waits about twice the number of frames in 0.1 s at the current frame time, e.g.
        // 0.1/0.0166 = 6 → 12 frames.
        int count = (int)(0.1 / Time.deltaTime) * 2;
        while (count > 0)
        {
            count -= 1;
            yield return null;
        }
        Time.timeScale = 1f;
    }

    //-------------------------------警觉
    public void EnemyDetected()
    {
        // Ignored while the animator locks movement, unless a dash is running, in which case
        // PlayAttack turns the dash into an attack.
        if (GetAnimatorBool("lock_move") && m_dashTimer <= 0f)
            return;

        InterruptCharging();
        PlayAttack();
    }

    //闪避
    public void TryEvadeAnimalAttack()
    {
        // Locks logic and stops movement until EvadeSuccess or EvadeFail unlocks it.
        LogicLockOn();
        StopMoving();
    }

    public void EvadeSuccess()
    {
        LogicLockOff();
        PlayEvadeSuccess();
    }

    public void EvadeFail()
    {
        LogicLockOff();
        PlayEvadeFaill();
    }

    //镜头触发器
    public void OnCameraYawTriggerEnter(CameraYawArea cam)
    {
        m_cameraYawList.Add(cam);
        if (m_cameraYawList.Count > 0)
        {
            CameraYawArea area = m_cameraYawList[0];
            ExploreMgr.Instance.CameraYawByTrigger = area.m_cameraYaw;
            var fwScript = Camera.main.GetComponent<SmoothFollowEx>();
            fwScript.m_distanceMin = area.m_distanceMin;
            fwScript.m_distanceMax = area.m_distanceMax;
            fwScript.m_heightMin = area.m_heightMin;
            fwScript.m_heightMax = area.m_heightMax;
        }
    }

    public void OnCameraYawTriggerExit(CameraYawArea cam)
    {
        m_cameraYawList.Remove(cam);
        // When the last area is left, the yaw and camera limits last applied stay in effect.
        if (m_cameraYawList.Count > 0)
        {
            CameraYawArea area = m_cameraYawList[0];
            ExploreMgr.Instance.CameraYawByTrigger = area.m_cameraYaw;
            var fwScript = Camera.main.GetComponent<SmoothFollowEx>();
            fwScript.m_distanceMin = area.m_distanceMin;
            fwScript.m_distanceMax = area.m_distanceMax;            
            fwScript.m_heightMin = area.m_heightMin;
            fwScript.m_heightMax = area.m_heightMax;
        }
    }

    private void OnGatheringChange()
    {
        Dictionary<int, int> temp = ExploreMgr.Instance.GetGatheringRecord();
        int itemCount = 0;
        // Adds the counts of all gathered item kinds together, whatever the item type.
        foreach (int count in temp.Values)
        {
            itemCount += count;
        }
        int overLoad = itemCount - ExploreMgr.Instance.CurrentDinosaurData.load;
        if (overLoad > 0)
        {
            // Each item over capacity removes a fixed share of speed, clamped to the configured
            // minimum, e.g. load 10, 13 items, 0.1 per item → 0.7.
            m_overloadSpdCoe = 1.0f - overLoad * Singleton<UtilityDataMgr>.Instance.ConfigData.Const_Load_SpeedDecrease;
            if(m_overloadSpdCoe < Singleton<UtilityDataMgr>.Instance.ConfigData.Const_Load_SpeedMin)
            {
                m_overloadSpdCoe = Singleton<UtilityDataMgr>.Instance.ConfigData.Const_Load_SpeedMin;
            }
        }
        else
        {
            m_overloadSpdCoe = 1.0f;
        }
    }
}
