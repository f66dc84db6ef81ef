/*
 * Spawnable that hops up and falls back to its starting height on spawn, then marks spawning
 * finished.
 */
using UnityEngine;

public class GPO_DefaultBorn : Spawnable
{
    float m_origHeight;
    float m_offset;

    float m_curTime;

    float m_totalTime;

    public float m_gravity = 20f;
    public float m_height = 2f;

    public override void Init()
    {
        base.Init();

        m_offset = 0f;

        m_origHeight = transform.position.y;

        m_curTime = 0;
        m_totalTime = Mathf.Sqrt(m_height * 2 / m_gravity);
    }

    public virtual void Update()
    {
        if (m_isSpawning && m_autoFinishSpawning)
        {
            m_curTime += Time.deltaTime;
            if (m_curTime > m_totalTime * 2)
            {
                m_offset = 0;
                MarkFinishSpawn();
            }
            else
            {
                // The launch speed g·T peaks at m_height after T = √(2h/g) and returns to 0 at 2T.
                // With g 20 and h 2, T ≈ 0.447 s and the peak offset is 4 − 2 = 2.
                m_offset = m_gravity * m_totalTime * m_curTime - (0.5f) * m_gravity * m_curTime * m_curTime;
            }

            transform.position = new Vector3(transform.position.x, m_origHeight + m_offset, transform.position.z);
        }
    }
}
