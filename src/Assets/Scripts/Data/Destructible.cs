/*
 * Removes a destroyed object by blinking its child meshes and then destroying it. OnDestructed
 * disables the collider and gathers the renderers once, and Update runs the blink only after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class Destructible : MonoBehaviour
{
    public int m_strength = 5;
    public float m_blinkInterval = 0.5f;
    public int m_blinkCount = 4;
    int m_curBlinkCount;
    float m_blinkTimer;
    bool m_destructed;
	List<MeshRenderer> m_meshRendererList;
    bool m_flag = true;

    public void OnDestructed()
    {
        if (m_destructed)
        {
            return;
        }
        GetComponent<Collider>().enabled = false;
        m_destructed = true;
        m_meshRendererList = new List<MeshRenderer>();
        GetComponentsInChildren<MeshRenderer>(m_meshRendererList);
    }

    void Update()
    {
		if(m_destructed)
		{
            if (m_curBlinkCount < m_blinkCount)
            {
                m_blinkTimer += Time.deltaTime;
                bool flag = false;
                // Each cycle hides the meshes for the first half interval and shows them for the
                // second, then counts up. With 0.5 and 4, timer 0.1 hides, 0.3 shows, 0.5 starts
                // cycle 1, and the object is destroyed after about 2 seconds.
                if (m_blinkTimer < m_curBlinkCount * m_blinkInterval + m_blinkInterval * 0.5f)
                {
                    flag = false;
                }
                else if (m_blinkTimer < m_curBlinkCount * m_blinkInterval + m_blinkInterval)
                {
                    flag = true;
                }
                else
                {
                    m_curBlinkCount++;
                }
                //If screen flag change , do something
                if (m_flag != flag)
                {
                    // m_flag starts true, so the first destroyed frame hides the meshes; renderers
                    // are touched only when the state changes.
                    m_flag = flag;
                    for (int i = 0; i < m_meshRendererList.Count; i++)
                    {
                        m_meshRendererList[i].enabled = m_flag;
                        
                    }
                }
            }
            else
            {
                SelfDestroy();
            }
        }
    }

    void SelfDestroy()
    {
        GameObject.Destroy(gameObject);
    }
}
