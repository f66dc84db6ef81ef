/*
 * Collects PhantomBody trigger colliders on the target layer that overlap this zone, so HasTarget
 * and ApplyDamage can test and hit them. The list is rebuilt on the first physics step of each
 * frame. One of the *SetTarget calls must pick the layer first, since with a zero mask nothing is
 * collected. PrepareDamagingZone widens the zone to 1.5 on X and Z, and ApplyDamage shrinks it
 * back before hitting.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamagingZone : MonoBehaviour
{
	private int m_fixedUpdateCount;
	private List<Collider> m_targetList;
	private int m_targetLayerMask;

	private void Awake()
	{
		m_targetList = new List<Collider>();
	}

	private void FixedUpdate()
	{
		// Clears only on a frame's first step, the same single step in which OnTriggerStay adds,
		// so the list holds that step's overlaps for the rest of the frame.
		if (m_fixedUpdateCount == 0)
		{
			m_targetList.Clear();
		}

		m_fixedUpdateCount++;
	}

	private void LateUpdate()
	{
		m_fixedUpdateCount = 0;
	}

	void OnTriggerStay(Collider col)
	{
		if (m_fixedUpdateCount != 1)
		{
			return;
		}

		//镜像检查 4.7.3
		if (!col.isTrigger)
		{
			return;
		}

		if (!col.CompareTag("PhantomBody"))
		{
			return;
		}

		if ((m_targetLayerMask & (1 << col.gameObject.layer)) == 0)
		{
			return;
		}

		m_targetList.Add(col);
	}

	public void SetTriggerState(bool b)
	{
		GetComponent<Collider>().enabled = b;
	}

	public void PlantSetTarget()
	{
		m_targetLayerMask = LayerMask.GetMask(new string[] { "Player"});
	}

	public void AISetTarget()
	{
		m_targetLayerMask = LayerMask.GetMask(new string[] { "Player" });
	}

	public void PlayerSetTarget()
	{
		m_targetLayerMask = LayerMask.GetMask(new string[] { "Animal" });
	}

	public void TrapSetTarget()
	{
		m_targetLayerMask = LayerMask.GetMask(new string[] { "Animal" });
	}

	public bool HasTarget(bool forceTrapAnimal = false)
	{
		PhantomBody phantomBody = null;
		for (int i = 0; i < m_targetList.Count; i++)
		{
			phantomBody = m_targetList[i].GetComponent<PhantomBody>();
			if (phantomBody.IsValidTarget(forceTrapAnimal))
			{
				return true;
			}
		}

		return false;
	}

	public void PrepareDamagingZone()
	{
		transform.localScale = new Vector3(1.5f, 1f, 1.5f);
	}

	/// <summary>
	/// Returns true if at least one valid target was damaged; every valid target in the list is
	/// hit, not just the first.
	/// </summary>
	public bool ApplyDamage(int dmg, bool isTrap = false)
	{
		bool suc = false;
		RestoreDamagingZoneSize();

		PhantomBody phantomBody = null;
		for (int i = 0; i < m_targetList.Count; i++)
		{
			phantomBody = m_targetList[i].GetComponent<PhantomBody>();
			if (phantomBody.IsValidTarget(isTrap))
			{
				phantomBody.TakeDamage(dmg);
				suc = true;
			}
		}

		return suc;
	}

	private void RestoreDamagingZoneSize()
	{
		transform.localScale = Vector3.one;
	}
}
