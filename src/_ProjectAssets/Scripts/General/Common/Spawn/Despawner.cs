/*
 * Trigger that requests auto-despawn of animals staying in it, optionally filtered by despawn
 * type, and plays an effect when told an animal has despawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class Despawner : MonoBehaviour {

	public GameObject effect;
	public List<int> despawnTypeList = new List<int>();
	
	void OnTriggerStay(Collider col) 
	{
		if (!col.CompareTag ("Animal")) { return; } 
		SpawnableAnimal animal = col.GetComponent<SpawnableAnimal> ();
		if (animal.CanAutoDespawn ()) {
			// An empty type list accepts every despawn type; otherwise the animal's type must be
			// listed.
			if (despawnTypeList.Count < 1) {
				animal.RequestAutoDespawn (gameObject);
			} else if (despawnTypeList.FindIndex (X => X == animal.GetDespawnType ()) >= 0) {
				animal.RequestAutoDespawn (gameObject);
			}
		}
	}

	public void OnAnimalDespawned(){
		if (effect != null) {
			GameObject effectGo = Instantiate (effect);
			effectGo.transform.position = transform.position;
			// The effect copy removes itself via AutoDestroy after 3 seconds.
			AutoDestroy ad = effectGo.AddComponent<AutoDestroy> ();
			ad.m_lifeTime = 3f;
			effectGo.SetActive (true);
		}
	}
}
