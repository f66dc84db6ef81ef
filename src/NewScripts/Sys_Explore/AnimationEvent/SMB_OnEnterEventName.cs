/*
 * Broadcasts a message chosen by name, parsing the name into MsgType on state entry and caching
 * the result.
 */
using UnityEngine;

public class SMB_OnEnterEventName : StateMachineBehaviour
{
	public string msg_name;
	private MsgType msg;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(msg == MsgType.None)
		{
			// Parsing ignores case, and a name that resolves to None is parsed again on every
			// entry.
			msg = (MsgType)System.Enum.Parse(typeof(MsgType), msg_name, true);
		}

		if (msg != MsgType.None)
		{
			MsgMgr.Instance.BroadCast(msg);
		}
	}
}
