/*
 * Deactivates its GameObject at Start unless RandomTool.Roll(100) is at most chance.
 */
using UnityEngine;

public class AutoTurnOff : MonoBehaviour {

	public int chance;

	void Start () {
		if (RandomTool.Roll(100) > chance) {
			gameObject.SetActive (false);
		}
	}
	
}
