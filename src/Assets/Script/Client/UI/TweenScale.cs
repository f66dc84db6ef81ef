/*
 * Animates the uniform local scale from m_scales[0] through each later entry at m_speed units per
 * second, reversing direction each time the x scale passes the current target; for scales [1, 1.2,
 * 0.9, 1] it grows past 1.2, shrinks below 0.9, grows past 1 and stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenScale : MonoBehaviour
{
    public List<float > m_scales;
    public float m_speed;

    bool m_isPlaying = false;
    bool m_flagScale;//true : grow false : shrink
    bool m_flagLoop;
    int m_index;

    public void Play()
    {
        if (m_isPlaying)
            return;

        // Needs at least two entries: index 0 is the start value and index 1 the first target.
        m_index = 1;
        m_isPlaying = true;
        transform.localScale = Vector3.one * m_scales[0];
        m_flagScale = m_scales[0] < m_scales[1];
    }

    public void Play(List<float> scales)
    {
        // While playing, the new list is ignored too.
        if (m_isPlaying)
            return;

        m_scales = scales;
        Play();
    }

    void Update()
    {
        if (!m_isPlaying)
            return;

        if(m_flagScale)
        {
            transform.localScale += Vector3.one * Time.deltaTime * m_speed;
            // The scale is not clamped, so it ends slightly past each target.
            if (transform.localScale.x > m_scales[m_index])
            {
                m_flagScale = false;
                if (m_index == m_scales.Count - 1)
                    m_isPlaying = false;
                else
                    m_index += 1;
            }
        }
        else
        {
            transform.localScale -= Vector3.one * Time.deltaTime * m_speed;
            if (transform.localScale.x < m_scales[m_index])
            {
                m_flagScale = true;
                if (m_index == m_scales.Count - 1)
                    m_isPlaying = false;
                else
                    m_index += 1;
            }
        }
    }
}
