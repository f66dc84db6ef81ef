/*
 * Turns icons on or off to match a Slider value, as a stepped meter.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderController : MonoBehaviour {

    private Slider m_slider;
    public GameObject[] m_icons;

    void Start () {
        m_slider = GetComponent<Slider>();
        SliderControl();
    }
    
    void Update () {
    
    }

    /// <summary>
    /// With maxValue 5 and value 3, icons 0 to 2 are shown and 3 to 4 are hidden. m_icons needs at
    /// least maxValue entries.
    /// </summary>
    public void SliderControl()
    {
        for (int i = 0; i < m_slider.maxValue; i++)
        {
            if (i < m_slider.value)
            {
                m_icons[i].SetActive(true);
            }
            else
            {
                m_icons[i].SetActive(false);
            }
        }
    }
}
