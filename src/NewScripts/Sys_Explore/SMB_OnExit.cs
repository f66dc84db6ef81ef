/*
 * Broadcasts the chosen message through MsgMgr when the animator leaves this state, unless the
 * message is None.
 */
using UnityEngine;

public class SMB_OnExit : StateMachineBehaviour{

	public MsgType m_msgType;

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

			if(m_msgType != MsgType.None)
		{
			MsgMgr.Instance.BroadCast(m_msgType);
		}
	}
}
