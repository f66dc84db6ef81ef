using UnityEngine;

/// <summary>
/// Hides its game object m_lifeTime seconds after it is shown, then goes (the next showing adds a new one).
/// </summary>
public class AutoHide : MonoBehaviour
{
    public float m_lifeTime = 1f;

    void Update()
    {
        m_lifeTime -= Time.deltaTime;
        if (m_lifeTime > 0)
            return;
        gameObject.SetActive(false);
        Destroy(this);
    }
}
