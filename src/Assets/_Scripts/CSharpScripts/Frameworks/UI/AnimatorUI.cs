/*
 * Adds Animator triggers to the BaseUI lifecycle: entering, pausing and resuming fire the trigger
 * of the same name, and when an Animator exists, exit teardown waits for OnExitAnimEnd.
 */
using UnityEngine;

public abstract class AnimatorUI : BaseUI
{
    protected Animator m_animator;

    protected AnimatorUI()
    {
    }

    public override void OnEnter(params object[] param)
    {
        base.OnEnter(param);
        OnEnterAnimStart(param);
        
        // Fetched only here, so OnExit, OnPause and OnResume before the first OnEnter act as if
        // there were no Animator.
        m_animator = GetComponent<Animator>();
        if (m_animator != null)
        {
            m_animator.SetTrigger("OnEnter");
        }
    }

    protected virtual void OnEnterAnimStart(params object[] param)
    {
    }

    public virtual void OnEnterAnimEnd()
    {
    }

    public override void OnExit()
    {
        // With an Animator, teardown is deferred: BaseUI.OnExit runs only when OnExitAnimEnd is
        // called.
        if (m_animator != null)
        {
            m_animator.SetTrigger("OnExit");
        }
        else
        {
            base.OnExit();
        }
    }

    public virtual void OnExitAnimEnd()
    {
        base.OnExit();
    }

    public override void OnPause()
    {
        if (m_animator != null)
        {
            // Only the trigger fires here; BaseUI's blur release is not reached.
            m_animator.SetTrigger("OnPause");
        }
    }

    public override void OnResume()
    {
        if (m_animator != null)
        {
            m_animator.SetTrigger("OnResume");
        }
    }
}
