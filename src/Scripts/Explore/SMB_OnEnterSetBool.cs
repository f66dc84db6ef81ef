/*
 * Sets the named animator bool to m_state whenever this state is entered.
 */
using UnityEngine;

public class SMB_OnEnterSetBool : StateMachineBehaviour
{
    public bool m_state;
    public string m_paramName = string.Empty;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(m_paramName, m_state);
    }
}
