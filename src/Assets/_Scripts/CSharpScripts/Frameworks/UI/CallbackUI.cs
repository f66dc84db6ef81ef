/*
 * Base for dialogs that store an OK action and a cancel action on entry and invoke them from
 * OKCallback and CancelCallback; it must be opened through the OnEnter overload that takes the two
 * actions.
 */
using System;
using UnityEngine;

public class CallbackUI : BaseUI
{
    protected Action m_okCallbacak;
    protected Action m_cancelCallback;

    public CallbackUI()
    {
    }

    public virtual void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(param);
        m_okCallbacak = ok;
        m_cancelCallback = cancel;
    }

    public override void OnEnter(params object[] objs)
    {
        // This overload only logs an error: it neither shows the panel nor stores any callbacks.
        Utility.LogError(m_rscData.Name + "  CallbackUI  OnEnter Error!!!!!!!!!!!! ");
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    protected virtual void OnDestroy()
    {
        m_okCallbacak = null;
        m_cancelCallback = null;
    }

    public virtual void OKCallback()
    {
        if (m_okCallbacak != null)
        {
            m_okCallbacak();
        }
    }

    public virtual void CancelCallback()
    {
        if (m_cancelCallback != null)
        {
            m_cancelCallback();
        }
    }
}
