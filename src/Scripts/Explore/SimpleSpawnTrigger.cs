/*
 * Spawns only once. The first time a Player collider is inside this trigger, it initialises the
 * ProjectorSpawner on this object if needed and calls Spawn.
 */
using UnityEngine;

public class SimpleSpawnTrigger : MonoBehaviour
{
    bool m_triggered;
    
    void OnTriggerStay(Collider col)
    {
        if(m_triggered)
        {
            return;
        }

        if(!col.CompareTag("Player"))
        {
            return;
        }

        // The flag is set before looking for the spawner, so a missing spawner still uses up the
        // one trigger.
        m_triggered = true;

        var spawner = GetComponent<ProjectorSpawner>();

        if(null != spawner)
        {
            if(!spawner.IsInitialized())
            {
                spawner.Init();
            }
            spawner.Spawn();
        }
    }

}
