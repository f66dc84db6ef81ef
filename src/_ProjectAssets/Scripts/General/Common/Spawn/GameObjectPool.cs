/*
 * Pool of inactive copies of one Poolable prefab, kept as children of this object. Init must run
 * first, since it creates the list and pre-creates the copies. Spawn hands out the first copy not
 * in use and grows the pool when all are busy; UnSpawn takes a copy back, resets its transform and
 * deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour {

	public string m_poolName;

    Poolable m_prefab;
    List<Poolable> m_objList;
	int m_initCapacity;
	
	public void Init(Poolable prefab, int count) {
		m_prefab = prefab;
		m_objList = new List<Poolable> ();
		m_initCapacity = count;
		for (int i = 0; i < count; i++) {
			CreateNew (true);
        }
	}

	public GameObject CreateNew(bool init) {
		if (!init) {
            Utility.LogWarning("GameObjectPool.Create New after PrePopulate : " + m_prefab.name);
		}

        GameObject go = Object.Instantiate(m_prefab.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
        // Copies are numbered by list index, e.g. pool name Coin gives Coin_0, Coin_1.
        go.name = m_poolName + "_" + m_objList.Count;
        go.SetActive(false);
        go.transform.parent = transform;
        Poolable p = go.GetComponent<Poolable>();
		p.Pool = m_poolName;
        m_objList.Add(p);

        return go;
    }

	/// <summary>
	/// Linear scan; the object is reparented with a zeroed local transform but not activated, so
	/// the caller activates it.
	/// </summary>
	public GameObject Spawn(Transform parent) {
        GameObject go = null;
        for (int i = 0; i < m_objList.Count; i++) {
            if (!m_objList[i].IsWorking) {
                m_objList[i].IsWorking = true;
                go = m_objList[i].gameObject;
                break;
            }
        }
        if (go == null) {
            go = CreateNew(false);
            go.GetComponent<Poolable>().IsWorking = true;
        }
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

	public bool UnSpawn(Poolable p) {
        if (p == null) {
			return false;
		}

		p.transform.parent = transform;
		p.transform.localPosition = Vector3.zero;
		p.transform.localRotation = Quaternion.identity;
        p.gameObject.SetActive(false);
		p.IsWorking = false;

		return true;
    }
}
