/*
 * Colors slider background segments red up to the current value and grey after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderController2 : MonoBehaviour {

    private Slider m_slider;

    public Image[] m_backgrounds;

    void Start () {
        m_slider = GetComponent<Slider>();
        SliderControl();
    }
    
    void Update () {
    
    }

    /// <summary>
    /// With maxValue 4 and value 1, segment 0 turns red and segments 1 to 3 turn grey.
    /// m_backgrounds needs at least maxValue entries.
    /// </summary>
    public void SliderControl()
    {
        for (int i = 0; i < m_slider.maxValue; i++)
        {
            if (i < m_slider.value)
            {
                m_backgrounds[i].color = Color.red;
            }
            else
            {
                m_backgrounds[i].color = Color.grey;
            }
        }
    }
}
