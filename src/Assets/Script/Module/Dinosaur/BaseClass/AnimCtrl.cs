//========== 动画播放控制 ==========

using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimCtrl : MonoBehaviour
{
    /// <summary>
    /// The integer values are written to the animator's first parameter and read back from its
    /// second. _CheckAnimState compares member names with layer-0 state names, so both the values
    /// and the names must match the animator controller.
    /// </summary>
    public enum State
    {
        none = 0,
        idle = 1,
        walk = 2,
        run = 3,
        dash = 4,
        dig = 5,
        attack = 6,
        alert = 7,
        hurt = 8,
        die = 9,
        dizzy = 10,        // 晕眩状态
        flaw_qte = 11,        // qte 状态
        despawn_1 = 12,     // 野龙离去:下潜
        despawn_2 = 13,        // 野龙离去:上浮
        dizzy_special_dash = 14,

        sleep = 15,    // 补眠

        // 特殊动作，一次性，不改变状态，执行完毕后回到正常状态
        sp_once_1 = 101,

        sp_once_2 = 102,
        sp_once_3 = 103,

        // 特殊动作，循环，可以 set false 以退出动作
        sp_loop_1 = 201,
        sp_loop_2 = 202,
        sp_loop_3 = 203,
    }


    protected Animator m_animator;

    /// <summary>
    /// Last requested state; on objects tagged Animal, LateUpdate overwrites it each frame with the
    /// animator's second parameter.
    /// </summary>
    protected State m_curState;
    
    public Animator animator { get { return m_animator; } }

    public event Action OnAttackTriggered_Begin;
    public event Action OnAttackTriggered_Qte;
    public event Action OnAttackTriggered_HitPoint;
    public event Action OnAttackTriggered_End;
    public event Action OnAttackTriggered_Freeze;

    public event Action OnLeftFootStep;
    public event Action OnRightFootStep;

    private void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
        AnimEvent evt = GetComponentInChildren<AnimEvent>();
        if (evt != null) evt.SetAnimCtrl(this);

        m_animEventList = new List<Action>();

        // 只有龙需要 动作状态机
        useAnimFlowCtrl = (this.gameObject.CompareTag("Animal"));
    }

    /// <summary>
    /// FIFO queue filled by AddEvent and drained in LateUpdate, so handlers run in LateUpdate, not
    /// at the moment AddEvent is called. Each entry is the delegate as it stood when queued: later
    /// subscriptions don't change it, and an event with no subscribers queues null, which is
    /// skipped.
    /// </summary>
    private List<Action> m_animEventList;
    private bool useAnimFlowCtrl;

    /// <summary>
    /// The queue drains before the animator checks, so queued handlers still run when the animator
    /// is missing or inactive.
    /// </summary>
    void LateUpdate()
    {
        
        // 动画事件
        while (m_animEventList.Count > 0)
        {
            var evt = m_animEventList[0];
            if (evt != null) evt();

            m_animEventList.RemoveAt(0);
        }
        
        if (m_animator == null) return;
        if (!m_animator.gameObject.activeSelf) return;

        // Syncs m_curState from the animator's second integer parameter, so a later
        // RequestPlayAnim for that same state is skipped.
        if (useAnimFlowCtrl && m_animator.parameterCount > 1 && m_animator.GetParameter(1) != null)
        {
            var fromstate = (State)m_animator.GetInteger(m_animator.GetParameter(1).nameHash);

            m_curState = fromstate;
        }
    }


    /// <summary>
    /// Ignored when the state is already current. For Animal objects the state's number goes into
    /// parameter 0, so run writes 3; other objects only record the state.
    /// </summary>
    public void RequestPlayAnim(State r)
    {
        if (m_curState == r) return;
        m_curState = r;

        if (this.gameObject.CompareTag("Animal"))
        {
            m_animator.SetInteger(m_animator.GetParameter(0).nameHash, (int)r);
        }
    }

    public bool CheckCurAnimState(State state)
    {
        return (m_curState == state);
    }

    public void AddEvent(string evt)
    {
        // Strings with no matching case are ignored.
        switch (evt)
        {
            case "attack_begin": m_animEventList.Add(OnAttackTriggered_Begin); break;
            case "attack_qte": m_animEventList.Add(OnAttackTriggered_Qte); break;
            case "attack": m_animEventList.Add(OnAttackTriggered_HitPoint); break;
            case "attack_end": m_animEventList.Add(OnAttackTriggered_End); break;
            case "attack_freeze": m_animEventList.Add(OnAttackTriggered_Freeze); break;
            case "Lfoot": m_animEventList.Add(OnLeftFootStep); break;
            case "Rfoot": m_animEventList.Add(OnRightFootStep); break;
        }
    }

    public void SetAnimSpeed(float spd)
    {
        m_animator.speed = spd;
    }

    /// <summary>
    /// The bool and int setters read first and write only on change; the float setter and the
    /// trigger always write.
    /// </summary>
    public void SetAnimatorParam(string p, bool b)
    {
        if (m_animator.GetBool(p) != b) m_animator.SetBool(p, b);
    }

    public void SetAnimatorParam(string p, int val)
    {
        if (m_animator.GetInteger(p) != val) m_animator.SetInteger(p, val);
    }

    public void SetAnimatorParam(string p, float value)
    {
        m_animator.SetFloat(p, value);
    }

    public void SetAnimatorTrigger(string t)
    {
        m_animator.SetTrigger(t);
    }

    public bool GetAnimatorBool(string b)
    {
        return m_animator.GetBool(b);
    }

    public bool _CheckAnimState(State state)
    {
        return m_animator.GetCurrentAnimatorStateInfo(0).IsName(state.ToString());
    }
}
