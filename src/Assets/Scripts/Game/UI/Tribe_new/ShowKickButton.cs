/*
 * Toggles a shared kick button beside the clicked member row.
 */
using UnityEngine;

public class ShowKickButton : MonoBehaviour
{
    public GameObject m_btnKick;
    public float m_originalPostionY;

    public void OnMemberClick()
    {
        Vector2 pos = m_btnKick.GetComponent<RectTransform>().anchoredPosition;
        // Moves the button to the row's offset plus m_originalPostionY; a repeat click on the same
        // row leaves the position unchanged and hides it, any other click shows it.
        m_btnKick.GetComponent<RectTransform>().anchoredPosition= new Vector2(pos.x,
            transform.parent.parent.GetComponent<RectTransform>().anchoredPosition.y + m_originalPostionY);

        if (pos == m_btnKick.GetComponent<RectTransform>().anchoredPosition &&m_btnKick.activeInHierarchy)
        {
            m_btnKick.SetActive(false);
        }
        else
        {
            m_btnKick.SetActive(true);
        }
              
    }
}
