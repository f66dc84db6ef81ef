/*
 * Breaks an object by swapping its intact model for an animated broken one, then fades the broken
 * meshes out and destroys the object. OnDestructed must run first; until then Update does nothing.
 */
using UnityEngine;

public class DestructibleWithAnim : MonoBehaviour
{
    public Transform m_before;
    public Transform m_after;
    public int m_strength = 5;
    [Range(0, 1)]
    public float m_fadeBeginTime;
    public float m_fadeSpeed = 1.0f;
    public float m_animSpeed = 1.0f;
    bool m_destructed = false;
    Animation m_anim;
    string m_animName = string.Empty;
    float m_progress = 1.0f;

    public void OnDestructed ()
    {
        if (m_destructed)
        {
            return;
        }
        GetComponent<Collider>().enabled = false;
        m_destructed = true;
        m_before.gameObject.SetActive(false);
        m_after.gameObject.SetActive(true);
        m_anim = m_after.GetComponent<Animation>();
        m_animName = m_anim.clip.name;
        m_anim.Play(m_animName);
        m_anim[m_animName].speed = m_animSpeed;
    }

	void Update () 
	{
        if (!m_destructed)
        {
            return;
        }
        if (m_progress <= 0.0f)
        {
            SelfDestroy();
            return;
        }
        //动画开始消融
        if (!m_anim[m_animName].enabled || m_anim[m_animName].normalizedTime >= m_fadeBeginTime)
        {
            m_progress -= Time.deltaTime * m_fadeSpeed;
            UpdateFade(Time.deltaTime * m_fadeSpeed);
        }
	}

    void UpdateFade(float delta)
    {
        // Renderers are looked up again each frame, and every material's alpha is lowered by the
        // same delta as m_progress.
        MeshRenderer [] rendererList = m_after.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < rendererList.Length; i++)
        {
            Color color = rendererList[i].material.color;
            rendererList[i].material.color = new Color(color.r, color.g, color.b, color.a - delta);
        }
    }

    void SelfDestroy()
    {
        GameObject.Destroy(gameObject);
    }
}
