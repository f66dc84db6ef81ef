/*
 * Keeps a scroll content rect sized to the sum of its items plus a fixed gap per item, and scrolls
 * it to the bottom when new content arrives.
 */
using UnityEngine;

public class ContentDynamicRegulationLength : MonoBehaviour
{
    public RectTransform m_rect;
    public float m_space;
    float m_length;
    bool m_isBottom = true;

    public void AddLength(float length)
    {
        float ownHeight = transform.parent.GetComponent<RectTransform>().rect.height;
        // The view counts as at the bottom when the content offset is within 1 unit of length
        // minus viewport height, checked before the length grows.
        if (Mathf.Abs(m_rect.anchoredPosition.y- (m_length - ownHeight))<1f)
        {
             m_isBottom = true;
        }
        else
        {
            m_isBottom = false;
        }
        m_length += length;
        m_length += m_space;
        m_rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_length);
        
    }
    public void RemoveLength(float length)
    {
        // Subtracts the same gap that AddLength added, so additions and removals must pair up.
        m_length -= length;
        m_length -= m_space;      
        m_rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_length);
    }

    public void AddWidth(float width)
    {
        // Width shares m_length with the vertical methods, so one instance tracks a single axis.
        m_length += width;
        m_length += m_space;
        m_rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_length);
    }

    public void RemoveWidth(float width)
    {
        m_length -= width;
        m_length -= m_space;
        m_rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_length);

    }

    /// <summary>
    /// enforce==true->无论scroll bar 是否在最底部，强制下滑；false==依据滑动条
    /// </summary>
    public void ResetPositionDown(bool enforce)
    {
        float ownHeight =transform.parent.GetComponent<RectTransform>().rect.height;
        // Content no taller than the parent viewport is left where it is.
        if (m_length > ownHeight)
        {
            if (m_isBottom||enforce)
            {
                m_rect.anchoredPosition = new Vector2(0, m_length - ownHeight);
            }
                
        }
    }

    public void ResetLength()
    {
        m_length = 0;
    }
}
