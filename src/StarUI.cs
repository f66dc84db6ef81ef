/*
 * Shows a fractional rating, such as 2.5 stars, by setting the fill amount of each child Image.
 * The child images are gathered lazily the first time the rating is set, so later sets reuse the
 * same list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StarUI : MonoBehaviour
{
    private float m_star;
    private List<Image> m_imgStars = new List<Image>();

    public float star
    {
        get {
            return m_star;
        }
        set
        {
            m_star = value;
            if (m_imgStars.Count == 0)
            {
                GetImgageStars();
            }
            // Star i (zero-based) is full below the whole part, empty above it, and gets the
            // fraction at it; for 2.5, temp is 2, so stars 0 and 1 fill 1, star 2 fills 0.5, and
            // the rest fill 0.
            int temp = (int)m_star;
            for (var i = 0; i < m_imgStars.Count; i++)
            {
                if (i < temp)
                {
                    m_imgStars[i].fillAmount = 1.0f;
                }
                else if (i > temp)
                {
                    m_imgStars[i].fillAmount = 0.0f;
                }
                else
                {
                    m_imgStars[i].fillAmount = m_star - temp;
                }
            }
        }
    }

    private void GetImgageStars()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Children are looked up by their index as a name ("0", "1", …), so list order follows
            // those names rather than hierarchy order.
            var child = transform.Find(i.ToString());
            Image img = child.GetComponent<Image>();
            m_imgStars.Add(img);
        }
    }
}
