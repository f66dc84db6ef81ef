using UnityEngine;

/// <summary>
/// A defeated map animal is knocked out: it flies off in an arc away from whoever beat it, then leaves the map
/// through its spawnable (back to its spawner, which counts it off and pools it; destroyed if it has no spawner).
/// </summary>
public class KnockOut : MonoBehaviour
{
    public float m_flyDistance = 8f;
    public float m_flyHeight = 3f;
    public float m_flyTime = 1f;

    Vector3 m_startPos;
    Vector3 m_dir;
    float m_timer = -1f;   // < 0: not flying

    public void OnKnockedOut(Transform attacker)
    {
        m_dir = transform.position - attacker.position;
        m_dir.y = 0;
        if (m_dir.sqrMagnitude == 0)
            m_dir = -transform.forward;
        m_dir.Normalize();
        m_startPos = transform.position;
        m_timer = 0f;
    }

    void Update()
    {
        if (m_timer < 0f)
            return;
        m_timer += Time.deltaTime;
        float t = Mathf.Min(m_timer / m_flyTime, 1f);
        transform.position = m_startPos + m_dir * (m_flyDistance * t) + Vector3.up * (4f * m_flyHeight * t * (1f - t));
        if (t < 1f)
            return;

        m_timer = -1f;
        Spawnable spawnable = GetComponent<Spawnable>();
        if (spawnable != null)
            spawnable.UnSpawn(transform.position);
        else
            Destroy(gameObject);
    }
}
