/*
 * Base for spawned objects: it keeps a back-reference to its Spawner, which handles unspawning,
 * and flags spawning as in progress until MarkFinishSpawn. SpawnElement is a plain type, id, count
 * and weight record.
 */
using UnityEngine;

public class Spawnable : MonoBehaviour {

    [HideInInspector]
    public Spawner m_spawner;
    [HideInInspector]
    public int m_type = 0;
    [HideInInspector]
    public int m_spawnableId = 0;
    [HideInInspector]
    public int m_goiType = 0;
    [HideInInspector]
    public bool m_isSpawning = false;
    [HideInInspector]
    public int m_param = 0;
    [HideInInspector]
    public bool m_autoFinishSpawning = true;

    public void OnSpawn(Spawner sp) {
        m_spawner = sp;
        m_isSpawning = true;
        Init();
    }

    public void UnSpawn(Vector3 pos) {

        // Without a spawner the object is destroyed instead of returned.
        if (m_spawner == null) {
            Destroy(gameObject);
            return;
        }

        m_spawner.UnSpawn(this, pos);
        ResetParam();
    }

    public void ForceUnSpawn() {
        m_spawner.ForceUnSpawn(this);
        ResetParam();
    }

    public void MarkFinishSpawn() {
        m_isSpawning = false;
    }

    /// <summary>
    /// Leaves m_spawner and m_goiType unchanged.
    /// </summary>
    private void ResetParam() {

        m_type = 0;
        m_spawnableId = 0;
        m_isSpawning = false;
        m_autoFinishSpawning = true;
        m_param = 0;
    }

    /// <summary>
    /// Called from OnSpawn after the spawner and flag are set, for subclasses to override.
    /// </summary>
    public virtual void Init() {

    }
}
public class SpawnElement
{
    public int type;
    public int id;
    public int num;
    public int weight;
}
