/*
 * Spawner that gives each spawned animal a random uniform scale and hands out its waypoint list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalSpawner : Spawner {

	public float m_scaleMin = 1;
	public float m_scaleMax = 1;
	public List<Transform> m_wawPosList = new List<Transform>();

	public override void OnSpawn(Spawnable s)
	{
		s.transform.localScale = Vector3.one * UnityEngine.Random.Range (m_scaleMin, m_scaleMax);
		s.OnSpawn(this);
		SpawnMgr.Instance.AddSpawnEffect (s.transform.position + Vector3.up);
	}

	/// <summary>
	/// Clears the caller's list and fills it with the waypoint references.
	/// </summary>
	public void GetWayPos(List<Transform> list){
		list.Clear ();
		list.AddRange (m_wawPosList);
	}

}
