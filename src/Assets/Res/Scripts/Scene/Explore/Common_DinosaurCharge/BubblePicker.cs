using System;
using UnityEngine;

public class BubblePicker : MonoBehaviour
{
	void OnTriggerStay(Collider col)
	{
		// Bubbles are trigger colliders, so solid contacts are ignored.
		if (!col.isTrigger)
		{
			return;
		}

		if (!col.tag.Equals("Bubble"))
		{
			return;
		}

		col.gameObject.SendMessage("OnTriggered");
	}
}
