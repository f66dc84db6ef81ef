/*
 * Clears the named trigger on every frame this state updates, so the trigger cannot stay pending.
 */
using UnityEngine;

public class SMB_OnUpdateResetTrigger : StateMachineBehaviour
{
    public string m_paramName = string.Empty;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger(m_paramName);
    }
}
