/*
 * Spawns the prefab as a child at the animator's origin when the state is entered, and destroys it
 * when the state is exited. A non-empty clipName limits spawning to that clip.
 */
using UnityEngine;

public class SMB_Lifetime_Effect : StateMachineBehaviour
{
	public string clipName;
	public GameObject prefab;
	private GameObject eff;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (null != prefab) {
			if (!string.IsNullOrEmpty (clipName)) {
				// During a transition, the entering state's clip is found in the next clip info,
				// so that clip is the one checked.
				AnimatorClipInfo[] clips = animator.IsInTransition (layerIndex) ? animator.GetNextAnimatorClipInfo (layerIndex) : animator.GetCurrentAnimatorClipInfo (layerIndex);
				if (clips.Length == 0 || clipName != clips [0].clip.name) {
					return;
				}
			}

			// Only one instance is tracked, so a second entry before exit replaces the reference.
			eff = GameObject.Instantiate (prefab) as GameObject;
			eff.transform.parent = animator.transform;
			eff.transform.localPosition = Vector3.zero;
			eff.transform.localRotation = Quaternion.identity;
		}
	}
	
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		if (null != eff) {
			Object.Destroy (eff);
		}
    }
}
