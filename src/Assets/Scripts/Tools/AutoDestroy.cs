using UnityEngine;

/// <summary>
/// Destroys its game object m_lifeTime seconds (game time) after it was added: short-lived effects and popups.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float m_lifeTime = 1f;

    void Update()
    {
        m_lifeTime -= Time.deltaTime;
        if (m_lifeTime <= 0)
            Destroy(gameObject);
    }
}
