/*
 * Trigger that breaks destructible objects touched by non-trigger colliders on the Destructible
 * layers when the Init flag for the object's type (1, 2 or 3) is positive.
 */
using UnityEngine;

public class AnimalBoostDetector : MonoBehaviour
{
	private int layerMask_destructible;
	private int foliageInteractA;
	private int foliageInteractB;
	private int foliageInteractC;

	public void Init(int a, int b, int c)
	{
		foliageInteractA = a;
		foliageInteractB = b;
		foliageInteractC = c;
		layerMask_destructible = LayerMask.GetMask(new string[] { "Destructible", "Destructible_ex" });
	}

	void OnTriggerStay(Collider col)
	{
		//镜像检查 4.7.3
		if (col.isTrigger)
		{
			return;
		}

		// Layer-bit test: the collider's layer must be one of the two in the mask.
		if ((layerMask_destructible & (1 << col.gameObject.layer)) == 0)
		{
			return;
		}

		DestructibleFracture df = col.GetComponent<DestructibleFracture>();
		if (df != null)
		{
			if (foliageInteractA > 0 && df.type == 1
				|| foliageInteractB > 0 && df.type == 2
				|| foliageInteractC > 0 && df.type == 3)
			{
				df.OnDestructed();
			}
		}
	}
}
