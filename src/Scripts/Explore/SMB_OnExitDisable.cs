/*
 * Disables the Animator component as soon as this state is exited.
 */
using UnityEngine;

public class SMB_OnExitDisable : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.enabled = false;
    }
}
