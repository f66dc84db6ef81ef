/*
 * Brackets a feeding animation state. It calls FeedAnimStart on entry and FeedAnimEnd on exit on
 * the nearest FeedDinoCtrller on the animator or its parents, and does nothing if there is none.
 */
using UnityEngine;

public class SMB_FeedDino : StateMachineBehaviour
{

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		var fdc = animator.GetComponentInParent<FeedDinoCtrller>();
		if(null != fdc)
		{
			fdc.FeedAnimStart();
		}
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var fdc = animator.GetComponentInParent<FeedDinoCtrller>();
        if (null != fdc)
        {
            fdc.FeedAnimEnd();
        }
    }
}
