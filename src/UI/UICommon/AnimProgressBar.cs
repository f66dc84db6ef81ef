/*
 * Drives a slider and a "value/total" label, either set at once or animated toward a target. The
 * animated SetValue stores the target and totals, and Update then moves the bar upward each frame
 * by deltaTime*maxValue, so a full bar takes about one second. If the total changes, or stays the
 * same while the new value is below the current one, the bar first fills to the old total, wraps
 * to zero with the new total as maximum, and then fills to the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimProgressBar : MonoBehaviour {

    public Slider m_slider;
    public Text m_txtNumber;

    float m_targetValue;
    float m_preTotal;
    float m_afterTotal;
    bool m_isAnimPlaying = false;

    /// <summary>
    /// False while filling toward the old total, true once the bar has wrapped to zero and is
    /// filling toward the target.
    /// </summary>
    bool m_flag = false;

	// Use this for initialization
	void Start () {
        m_slider.wholeNumbers = false;
	}

    public void SetText( string strText )
    {
        m_txtNumber.text = strText;
        m_isAnimPlaying = false;
    }

    public void SetText( float val, float total )
    {
        m_targetValue = val;
        m_afterTotal = total;
		
		m_txtNumber.text = val + "/" + total;
        m_slider.maxValue = total;
        m_slider.value = val;
        m_isAnimPlaying = false;
    }

    public int GetValue()
    {
        return (int)m_targetValue;
    }

    public void SetValue( float val ,int preTotal, int afterTotal, bool animPlay = true )
    {
        if ( animPlay == false )
        {
            SetText( val, afterTotal );
        }
        else
        {
            m_targetValue = val;
            m_preTotal = preTotal;
            m_afterTotal = afterTotal;
            m_isAnimPlaying = true;
            m_flag = false;

            if ( preTotal != afterTotal )
            {
                m_slider.maxValue = preTotal;
            }
            else
            {
                m_slider.maxValue = afterTotal;
            }
        }
    }

    void Update()
    {
        if ( m_isAnimPlaying )
        {
            // Equal totals with the bar above the target also take the wrap path, because Update
            // only ever adds to the slider value.
            if ( m_preTotal != m_afterTotal || (m_preTotal == m_afterTotal && m_slider.value > m_targetValue) )
            {
                if ( m_flag == false )
                {
                    // Arrival is judged within one thirtieth of maxValue, since steps of
                    // deltaTime*maxValue rarely land exactly. For example, with preTotal 100,
                    // afterTotal 200 and target 50, the bar fills to within 3.3 of 100, resets to
                    // 0 with max 200, then snaps to 50 once within 6.7 of it.
                    if ( Mathf.Abs( m_slider.value - m_preTotal ) <= ( m_slider.maxValue / 30.0f ) )
                    {
                        m_slider.value = 0;
                        m_slider.maxValue = m_afterTotal;
                        m_flag = true;
                    }
                    else
                    {
                        m_slider.value = m_slider.value + Time.deltaTime * m_slider.maxValue;
                    }
                }
                else
                {
                    if ( Mathf.Abs( m_slider.value - m_targetValue ) <= ( m_slider.maxValue / 30.0f ) )
                    {
                        m_slider.value = m_targetValue;
                        m_flag = false;
                        m_isAnimPlaying = false;
                    }
                    else
                    {
                        m_slider.value = m_slider.value + Time.deltaTime * m_slider.maxValue;
                    }
                }
            }
            else
            {
                if ( Mathf.Abs( m_slider.value - m_targetValue ) <= (m_slider.maxValue / 30.0f) )
                {
                    m_slider.value = m_targetValue;
                    m_flag = false;
                    m_isAnimPlaying = false;
                }
                else
                {
                    m_slider.value = m_slider.value + Time.deltaTime * m_slider.maxValue;
                }
            }
            m_txtNumber.text = (int)m_slider.value + "/" + m_slider.maxValue;
        }
    }
}
