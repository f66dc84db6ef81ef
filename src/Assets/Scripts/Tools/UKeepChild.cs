/*
 * When destroyed, reactivates child2Kept and detaches it from its parent.
 */
using UnityEngine;

public class UKeepChild : MonoBehaviour
{

	public Transform child2Kept;

	void OnDestroy ()
	{
		if (child2Kept != null) {

			child2Kept.gameObject.SetActive (true);
			child2Kept.parent = null;
		}
	}
}
