/*
 * Image fill bar that eases toward a target amount instead of jumping to it. Setting fillAmount
 * clamps the value to 0..1 and starts the animation; Update then lerps the image's fill each frame
 * until it is close enough to snap.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilledProgressBar : MonoBehaviour
{
    Image m_imgFilled;
    public Image imgFilled
    {
        get
        {
            if (m_imgFilled == null)
            {
                m_imgFilled = GetComponent<Image>();
            }
            return m_imgFilled;
        }
    }
    bool m_isPlaying;
    float m_targetAmount;
    public float fillAmount
    {
        set
        {
            float val = value;
            if (value > 1)
            {
                val = 1f;
            }
            if (value < 0)
            {
                val = 0f;
            }
            // Nothing starts when the clamped value already equals the displayed fill, for example
            // setting 1.5 on a bar already at 1.
            if (imgFilled.fillAmount != val)
            {
                m_targetAmount = val;
                m_isPlaying = true;
            }
        }
    }

    void Update()
    {
        if (!m_isPlaying)
        {
            return;
        }
        // Works on a 0..1000 scale. With unscaled time the bar still moves while Time.timeScale is
        // 0. For example, going from 0.2 to 0.8 at a 0.02 s frame, t is 0.1, so the fill goes 200
        // → 260, which is 0.26.
        float fillAmount = imgFilled.fillAmount * 1000;
        fillAmount = Mathf.Lerp(fillAmount, m_targetAmount * 1000, Time.unscaledDeltaTime * 5f);
        imgFilled.fillAmount = fillAmount / 1000;
        // Snaps once the gap is at most 5 on that scale, which is 0.005 of the full bar.
        if (Mathf.Abs(m_targetAmount - imgFilled.fillAmount) * 1000 <= 5.0f)
        {

            imgFilled.fillAmount = m_targetAmount;
            m_isPlaying = false;
        }
    }

}
