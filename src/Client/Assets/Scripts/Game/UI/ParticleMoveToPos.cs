using UnityEngine;

/// <summary>
/// Flies a collect effect (HarvestEffectUI: experience, currency, produce) from where it was made to its place on the
/// top bar, speeding up on the way; there it stops emitting and goes once its last particles had time to fade.
/// </summary>
public class ParticleMoveToPos : MonoBehaviour
{
    public float m_flyTime = 0.8f;
    public float m_fadeTime = 1f;

    ParticleSystem m_particle;
    Vector3 m_from;
    Vector3 m_to;
    float m_timer = -1f;    // < 0: not flying
    bool m_stopped;

    public void Play(ParticleSystem particle, Vector3 targetPos)
    {
        m_particle = particle;
        m_from = transform.position;
        m_to = targetPos;
        m_timer = 0f;
        m_stopped = false;
        if (m_particle != null)
            m_particle.Play();
    }

    void Update()
    {
        if (m_timer < 0f)
            return;
        m_timer += Time.deltaTime;
        float t = Mathf.Min(m_timer / m_flyTime, 1f);
        transform.position = Vector3.Lerp(m_from, m_to, t * t);
        if (t < 1f)
            return;
        if (!m_stopped)
        {
            m_stopped = true;
            if (m_particle != null)
                m_particle.Stop();
        }
        if (m_timer >= m_flyTime + m_fadeTime)
            Destroy(gameObject);
    }
}
