/*
 * On state entry, sets the animator parameter at index 0 to 0 and the one at index 1 to m_flowId.
 */
using UnityEngine;

public class OnEnterAnimFlow : StateMachineBehaviour
{
	public int m_flowId;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger(animator.GetParameter(0).nameHash, 0);
		animator.SetInteger(animator.GetParameter(1).nameHash, m_flowId);
	}
}
