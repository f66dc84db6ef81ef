/*
 * Spawner whose placed objects may carry their own Spawner; each such child gets this spawn root
 * and spawner type, and the spawnable's param becomes its loot key.
 */
using UnityEngine;

public class SupervisorSpawner : Spawner
{
	public override GameObject SpawnOne(GameObject obj, MapSpawnableData sd, Vector3 pos)
	{
        GameObject go = base.SpawnOne(obj, sd, pos);
        if (go != null)
        {
            Spawner script = go.gameObject.GetComponent<Spawner>();
            if (script != null)
            {
				script.m_spawnRoot = m_spawnRoot;
                script.m_loot = sd.para;
                script.m_spawnerType = m_spawnerType;
			}
		}

        return go;
	}
}
