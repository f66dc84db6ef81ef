/*
 * Pushes its reward id into every active child Bubble once at Start, then disables itself.
 */
using UnityEngine;

public class BubbleSpawner : Spawner {

	public int m_rewardId;

	public void Start(){
		Bubble[] tmpArray = GetComponentsInChildren<Bubble> ();
		for (int i = 0; i < tmpArray.Length; i++) {
			tmpArray [i].OnForceSetRewardId (m_rewardId);
		}

		enabled = false;
	}

}
