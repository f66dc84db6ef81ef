/*
 * Asks non-trigger colliders tagged Animal inside the trigger to despawn, passing a bitmask of
 * allowed AI states.
 */
using UnityEngine;

public class DespawnArea : MonoBehaviour {

	public AIState[] conditions;

	private int statesMask;
	// Use this for initialization
	void Start () {
		statesMask = 0;
		for ( int i = 0; i < conditions.Length; i++) {
			// Each state sets the bit at its int value, e.g. values 0 and 2 give mask 5.
			statesMask |= 1 << ((int)conditions [i]);
		}
	}

	void OnTriggerStay(Collider col) 
	{
		if (col.isTrigger) { return; }
		if (!col.CompareTag ("Animal")) { return; } 

		col.SendMessage("OnDespawn",statesMask,SendMessageOptions.DontRequireReceiver);
	}
}
