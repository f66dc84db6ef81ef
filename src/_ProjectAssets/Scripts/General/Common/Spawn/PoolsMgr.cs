/*
 * Registry of named GameObjectPools, reachable through Instance set in Awake. Start pre-creates
 * one pool per m_prefabList entry. Spawn looks a pool up by name, with one overload creating it on
 * demand from a prefab, and UnSpawnObj returns an object to its pool or destroys it when the name
 * is unknown.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PoolsMgr : MonoBehaviour {

	private static PoolsMgr m_instance;
	public List<PrefabForPooling> m_prefabList = new List<PrefabForPooling>();
    private Dictionary<string, GameObjectPool> m_poolDict = new Dictionary<string, GameObjectPool>();

    /// <summary>
    /// Inspector entry: pool name, prefab and starting copy count.
    /// </summary>
    [Serializable]
	public class PrefabForPooling {
		public string name;
		public Poolable prefab;
		public int initCapacity;
	}

    public static PoolsMgr Instance {
        get {
            return m_instance;
        }
    }

    void Awake() {
        m_instance = this;
    }

    void Start() {
        PreloadPools();
    }

    public void PreloadPools() {
        for (int i = 0; i < m_prefabList.Count; i++) {
            CreatePool(m_prefabList[i].prefab, m_prefabList[i].name, m_prefabList[i].initCapacity);
        }
    }

    private GameObjectPool CreatePool(Poolable prefab, string poolName, int initCapacity) {

        if (prefab == null) {
			Utility.LogWarning ("GameObjectPool.CreatePool called with null prefab");
			return null;
		}

        // Only an empty name falls back to the prefab name and reuses an existing pool; a given
        // name always builds a new pool, and Dictionary.Add throws if that name is already
        // registered.
        if (string.IsNullOrEmpty(poolName)) {
            poolName = prefab.name;
            GameObjectPool existing = null;
            if (m_poolDict.TryGetValue(poolName, out existing)) {
                return existing;
            }
        }

        GameObject go = new GameObject(poolName + "_pool");
        GameObjectPool gpObj = go.AddComponent<GameObjectPool>();
        gpObj.m_poolName = poolName;

        // E.g. an entry with initCapacity 0 pre-creates 4 copies.
        if (initCapacity <= 0) {
            initCapacity = 4;
        }
        gpObj.Init(prefab, initCapacity);
        gpObj.transform.parent = transform;
        gpObj.transform.localPosition = Vector3.zero;
        gpObj.transform.localRotation = Quaternion.identity;
        gpObj.transform.localScale = Vector3.one;

        m_poolDict.Add(poolName, gpObj);
        return gpObj;
    }

    public bool HasPool(string poolName) {
        if (m_poolDict.ContainsKey(poolName)) {
            return true;
        }

        return false;

    }
    
    public GameObject Spawn(string poolName, Poolable prefab, Transform parent = null) {

		GameObjectPool pool = null;
		if (!m_poolDict.TryGetValue (poolName, out pool)) {
			// Lazily created pools start with 4 copies; a null prefab yields no pool, so Spawn
			// returns null.
			pool = CreatePool(prefab, poolName, 4);
		}
		if (pool == null) {
			return null;
		}
		return pool.Spawn (parent);
    }

	public GameObject Spawn(string poolName, Transform parent = null) {

		GameObjectPool pool = null;
		if (!m_poolDict.TryGetValue (poolName, out pool)) {
			return null;
		}
		return pool.Spawn (parent);
	}

    public void UnSpawnObj(Poolable p, string poolName) {

		GameObjectPool pool = null;
		if (!m_poolDict.TryGetValue (poolName, out pool)) {
			// Objects whose pool name is unknown are destroyed rather than kept.
			Destroy(p.gameObject);
		} else {
			pool.UnSpawn (p);
		}
    }
}
