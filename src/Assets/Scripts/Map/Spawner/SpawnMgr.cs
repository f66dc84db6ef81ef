/*
 * Scene singleton that coordinates spawners. Awake registers the instance and builds the wall
 * layer mask that spawners test placement points against. FindAllSpawners resets every category
 * list, every weight and the dynamic counter. SelectItemByWeight draws spawners from a list by
 * weighted roll without replacement, initializes the winners and deactivates whatever is left.
 * DynamicAddSpawner builds a one-shot Spawner at runtime and spawns from it at once, while the two
 * effect methods place an explosion effect under the effect manager.
 */
using Farmland.Data;
using UnityEngine;
using System.Collections.Generic;

public class SpawnMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Instance returns null until the component has woken, and the last SpawnMgr to
    /// wake overwrites it.
    /// </summary>
    static private SpawnMgr m_instance;
    public float m_defaultRadius = 2.5f;
    public float m_minSpawnRadius;
    public float m_maxSpawnRadius;

	int m_bubbleWeight = 0;
	int m_powerUpWeight = 0;
	int m_keyWeight = 0;
	int m_treasureWeight = 0;
    int m_trapWeight = 0;

	List<Spawner> m_spawnerList = new List<Spawner>();	//temp
	List<Spawner> m_bubbleList = new List<Spawner>();
	List<Spawner> m_powerUpList = new List<Spawner>();
	List<Spawner> m_keyList = new List<Spawner>();
	List<Spawner> m_treasureList = new List<Spawner>();
    List<Spawner> m_trapList = new List<Spawner>();
    GameObject m_spawnerRoot;

    int m_dynamicSpawnerCount = 0;

    // layer for enemy and plant
    int m_gpoSpawnCheckLayer = 0;

    public static SpawnMgr Instance
    {
        get
        {
            return m_instance;
        }
    }

    void Awake()
	{
		m_instance = this;
		m_spawnerRoot = gameObject;

        // Bitmask with only the Wall layer's bit set, e.g. layer index 8 gives 1 << 8 = 256;
        // spawners pass it to Physics checks so only walls block a placement.
        m_gpoSpawnCheckLayer = 1 << LayerMask.NameToLayer("Wall"); // enemy and plant
    }

	void Update () 
	{
	
	}

	public void FindAllSpawners()
	{
        m_dynamicSpawnerCount = 0;
        m_spawnerList.Clear();
		m_bubbleList.Clear();
		m_powerUpList.Clear();
		m_keyList.Clear();
		m_treasureList.Clear();
        m_trapList.Clear();

        m_bubbleWeight = 0;
        m_powerUpWeight = 0;
        m_keyWeight = 0;
        m_treasureWeight = 0;
        m_trapWeight = 0;
    }

    void SelectItemByWeight(List<Spawner> list, int num, int total_weight, bool polling = true)
	{
        int idx = 0;
		// Stops early once the list is empty, so asking for more than the list holds does no harm.
		for(int i = 0; i < num && list.Count > 0 ; ++i)
		{
            Spawner roll = Roll(list, total_weight, out idx);

            if (roll != null)
            {
                roll.Init();

                if (polling)
                {
                    m_spawnerList.Add(roll);
                }

                //refresh for next roll
                list.RemoveAt(idx);
                // Removing the winner and subtracting its weight keeps the next roll over the
                // remaining spawners only; e.g. weights 3, 5, 2 (total 10) with the 5 picked leave
                // 3, 2 and a total of 5.
                total_weight -= roll.m_chanceOrWeight;
            }
		}

        // remove useless
        for (int i = 0; i < list.Count; ++i)
        {
            // Spawners not chosen are switched off, so they run no Update and never spawn.
            list[i].gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Cumulative-weight pick: with weights 3, 5, 2 and a result of 4, the running sum goes 3 then
	/// 8, so index 1 is returned; if no sum reaches the result, null comes back with idx -1 and the
	/// caller skips that draw.
	/// </summary>
	Spawner Roll(List<Spawner> list, int max, out int idx)
	{
        idx = -1;
		int result = RandomTool.Roll(max);
		int sum = 0;
		for(int i = 0; i < list.Count; ++i)
		{
			sum += list[i].m_chanceOrWeight;
			if(sum >= result)
			{
                idx = i;
				return list[i];
			}
		}
		return null;
	}

	public void DynamicAddSpawner(Vector3 pos, int spawn_id)
	{
        if (m_spawnerRoot == null)
        {
            return;
        }

		GameObject new_spawner = new GameObject("spawner_" + (m_dynamicSpawnerCount++));
		if(m_spawnerRoot != null)
		{
			new_spawner.transform.parent = m_spawnerRoot.transform;
		}
		new_spawner.transform.position = pos;
		Spawner ws = new_spawner.AddComponent<Spawner>();
        // A max limit of 0 makes CheckSpawn return false at once every frame, so this spawner
        // produces only the single batch from the Spawn call below.
        ws.m_maxSpawnLimit = 0;
        ws.m_radius = m_defaultRadius;
        ws.m_loot = spawn_id;
        ws.m_spawnCheckLayer = m_gpoSpawnCheckLayer;
        ws.Init();
        ws.Spawn();
	}

	public void AddSpawnEffect(Vector3 pos)
	{
		if (PreHoldEffectMgr.instance.m_deadExplosionPrefab == null)
		{
			return;
		}

		GameObject effect = GameObject.Instantiate(PreHoldEffectMgr.instance.m_deadExplosionPrefab) as GameObject;
		effect.transform.parent = PreHoldEffectMgr.instance.transform;
		// pos is applied as a local position relative to the effect manager's transform.
		effect.transform.localPosition = pos;
	}

	public void AddUnSpawnEffect(Vector3 pos)
	{
        if (PreHoldEffectMgr.instance.m_deadExplosionPrefab == null)
        {
            return;
        }

        GameObject effect = GameObject.Instantiate(PreHoldEffectMgr.instance.m_deadExplosionPrefab) as GameObject;
        effect.transform.parent = PreHoldEffectMgr.instance.transform;
        effect.transform.localPosition = pos;
    }

    // for gpo spawn check
    public int GetGPOSpawnCheckLayer()
    {
        return m_gpoSpawnCheckLayer;
    }
}
