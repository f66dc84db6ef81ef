/*
 * Spawner that launches each spawned object from its own position along an arcing iTween path to a
 * random point on a ring around it. Update takes one queued request at a time and tries a fresh
 * random point each frame until the area is free, then waits a random delay. OnSpawn starts the
 * tween with physics off, and OnSpawnFinish restores physics and marks the spawn finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectorSpawner : Spawner {

	public float m_minRadius = 4;
	public float m_maxRadius = 6;
	public float m_maxDelayTime = 0.3f;
	public float m_minDelayTime;
	public float m_tweenSpeed = 15;
	public float m_height = 2;

	public iTween.EaseType m_easeType = iTween.EaseType.linear;

	private float m_spawnDelay;

	public override void Update()
	{
		if (m_spawnRequestList.Count > 0) {
			// The delay starts at 0, so the first request spends one frame counting down before it
			// spawns.
			if (m_spawnDelay < 0) {
				KeyValuePair<GameObject, MapSpawnableData> kv = m_spawnRequestList[0];
				Collider c = kv.Key.GetComponent<Collider> ();
				float radius = UnityEngine.Random.Range (m_minRadius, m_maxRadius);
				float angle = UnityEngine.Random.Range (0, 2 * Mathf.PI);

				// Point on the horizontal ring, e.g. angle 0 and radius 5 puts it 5 units along
				// +X.
				Vector3 randomPos = new Vector3 (Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius) + transform.position;
				// Trigger colliders are checked against SpawnMgr's layer and solid ones against
				// m_spawnCheckLayer; a blocked point leaves the request queued for the next frame.
				if (c.isTrigger) {
					if (IsCollisionFreeArea (c, randomPos, SpawnMgr.Instance.GetGPOSpawnCheckLayer ())) {
						SpawnOne (kv.Key, kv.Value, randomPos);
						m_spawnRequestList.RemoveAt (0);
						m_spawnDelay = UnityEngine.Random.Range (m_minDelayTime, m_maxDelayTime);
					}
					else {
						return;
					}
				} else {
					if (IsCollisionFreeArea (c, randomPos, m_spawnCheckLayer)) {
						SpawnOne (kv.Key, kv.Value, randomPos);
						m_spawnRequestList.RemoveAt (0);
						m_spawnDelay = UnityEngine.Random.Range (m_minDelayTime, m_maxDelayTime);
					} 
					else {
						return;
					}
				}

			} else {
				m_spawnDelay -= Time.deltaTime;
			}
		}

	}

	public override void OnSpawn(Spawnable s)
	{
		s.m_autoFinishSpawning = false;


		//show move effect
		Vector3[] paths = new Vector3[3];
		// The path is built from the object's current position, which is its target, before it is
		// moved back onto the spawner; the middle point lifts the arc by m_height.
		paths[0] = transform.position;
		paths[1] = (s.gameObject.transform.position + transform.position) * 0.5f + Vector3.up * m_height;
		paths[2] = s.gameObject.transform.position;

		Hashtable tt = new Hashtable();
		tt.Add("easeType", m_easeType);
		tt.Add("speed", m_tweenSpeed);
		tt.Add("oncomplete", "OnSpawnFinish");
		tt.Add("oncompletetarget", this.gameObject);
		tt.Add("oncompleteparams", s);


		tt.Add("path", paths);
		iTween.MoveTo (s.gameObject, tt);

		base.OnSpawn (s);
		s.transform.forward = s.gameObject.transform.position - transform.position;
		s.transform.position = transform.position;
		s.GetComponent<Spawnable> ().enabled = false;
		s.GetComponent<Collider> ().enabled = false;
		if(s.GetComponent<Rigidbody>()) s.GetComponent<Rigidbody> ().isKinematic = true;

	}

	void OnSpawnFinish(Spawnable s) {
		s.GetComponent<Spawnable> ().enabled = true;
		s.GetComponent<Collider> ().enabled = true;
		if(s.GetComponent<Rigidbody>()) s.GetComponent<Rigidbody> ().isKinematic = false;
		if (s is SpawnableAnimal) {
			SpawnableAnimal sa = s as SpawnableAnimal;
			sa.SetHomePos (s.transform.position);
		}
		s.MarkFinishSpawn ();
	}
}
