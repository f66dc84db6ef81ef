/*
 * Links an AnimCtrl and forwards event strings to its AddEvent queue, dropping them until a link
 * is set.
 */
using UnityEngine;

public class AnimEvent : MonoBehaviour
{
    private AnimCtrl m_animCtrl;

    private void RaiseEvent(string evt)
    {
        if (m_animCtrl != null) m_animCtrl.AddEvent(evt);
    }

    public void SetAnimCtrl(AnimCtrl ctrl)
    {
        m_animCtrl = ctrl;
    }
}
