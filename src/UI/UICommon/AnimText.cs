/*
 * Shows a number through Utility.NumberToString, either at once through SetText or eased toward a
 * new value through SetValue, which Update approaches from the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimText : MonoBehaviour
{
    public float m_speed;

    bool m_isAnimPlaying = false;
    Text m_txtNumbr;

    float m_currentValue;
    float m_finalValue;

    public void SetText( int val )
    {
        if ( m_txtNumbr == null )
        {
            m_txtNumbr = GetComponent<Text>();
        }

        m_currentValue = val;
        m_finalValue = val;
        m_txtNumbr.text = Utility.NumberToString(val);
        m_isAnimPlaying = false;
    }

    public void SetValue( float val )
    {
        if ( m_txtNumbr == null )
        {
            m_txtNumbr = GetComponent<Text>();
        }
        m_finalValue = val;
        m_isAnimPlaying = true;
    }

    void Update()
    {
        if ( m_isAnimPlaying )
        {
            // Lerp closes a fraction of the remaining gap each frame and slows near the end, so
            // the 0.5 snap is what ends the animation; the displayed value is truncated to int.
            m_currentValue = Mathf.Lerp( m_currentValue, m_finalValue, Time.deltaTime * m_speed );
            if ( (float)Mathf.Abs( m_currentValue - m_finalValue ) < 0.5f )
            {
                m_currentValue = m_finalValue;
                m_isAnimPlaying = false;
            }
            int val = (int)m_currentValue;
			m_txtNumbr.text = Utility.NumberToString(val);
        }
    }
}
