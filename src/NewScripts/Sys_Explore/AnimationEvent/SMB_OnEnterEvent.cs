/*
 * Broadcasts the chosen message through MsgMgr each time the animator enters this state, unless
 * the message is None.
 */
using UnityEngine;

public class SMB_OnEnterEvent : StateMachineBehaviour {

	public MsgType msg;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(msg != MsgType.None)
		{
			MsgMgr.Instance.BroadCast(msg);
		}
	}
}
