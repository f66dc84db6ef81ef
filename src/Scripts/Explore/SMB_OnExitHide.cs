/*
 * Deactivates the animator's whole GameObject when this state is exited.
 */
using UnityEngine;

public class SMB_OnExitHide : StateMachineBehaviour
{
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.gameObject.SetActive(false);	
	}
}
