/*
 * While the dinosaur dashes, reacts to solid colliders in this trigger: a wall returns it to
 * normal, an allowed destructible is broken, and an attackable animal is stunned for DashStunTime
 * while the dinosaur stops and switches to attack.
 */
using UnityEngine;

public class BoostDetector : MonoBehaviour
{
	private int layer_wall;
	private int layer_destructible;
	private int layer_destructible_ex;

	/// <summary>
	/// Counts FixedUpdate steps since the last LateUpdate; OnTriggerStay acts only when it is 1,
	/// the first physics step of a rendered frame, so several physics steps in one frame give at
	/// most one pass.
	/// </summary>
	private int m_fixedUpdateCount;
	private void FixedUpdate()
	{
		m_fixedUpdateCount++;
	}

	private void LateUpdate()
	{
		m_fixedUpdateCount = 0;
	}

	void Start()
	{
		layer_wall = LayerMask.NameToLayer("Wall");
		layer_destructible = LayerMask.NameToLayer("Destructible");
		layer_destructible_ex = LayerMask.NameToLayer("Destructible_ex");
	}

	void OnTriggerStay(Collider col)
	{
		if (m_fixedUpdateCount != 1)
		{
			return;
		}

		//镜像检查 4.7.3
		if (col.isTrigger)
		{
			return;
		}

		if (ExploreMgr.Instance.DinoCtrller == null)
		{
			return;
		}

		if (ExploreMgr.Instance.DinoCtrller.IsDash())
		{
			if (col.gameObject.layer == layer_wall)
			{
				ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.normal, true);
			}
			else if (col.gameObject.layer == layer_destructible || col.gameObject.layer == layer_destructible_ex)
			{
				if (col.GetComponent<DestructibleFracture>() != null)
				{
					DestructibleFracture df = col.GetComponent<DestructibleFracture>();
					if (!df.isDamagingFoliage
						|| ExploreMgr.Instance.DinoCtrller.IsPreventFoliageDamage())
					{
						if(ExploreMgr.Instance.DinoCtrller.CanInteractWithDestructible(df.type))
						{
							df.OnDestructed();
						}
					}
				}
			}
			else if (col.CompareTag("Animal"))
			{
				SpawnableAnimal animal = col.GetComponent<SpawnableAnimal>();
				if (animal != null && animal.CanBeAttacked())
				{
					animal.DizzyOnBoosted(ExploreMgr.Instance.DinoCtrller.DashStunTime);
					ExploreMgr.Instance.DinoCtrller.StopMoving();
					ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.attack, true);
				}
			}
		}
	}
}
