/*
 * Drives one tab button's look. InitUI stores the tab and the icon image, and setting Select moves
 * and recolors the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingTabItem : MonoBehaviour
{
    public Color m_clrSelected;
    public Color m_clrUnSelected;
    public RectTransform m_rtIcon;
    private Image m_imgIcon;
    public bool Select
    {
        get
        {
            return m_selected;
        }
        set
        {
            // Equal values return early, so UpdateUI runs only on a change. UpdateUI needs
            // m_imgIcon, which InitUI sets.
            if (m_selected == value)
            {
                return;
            }

            m_selected = value;
            UpdateUI();
        }
    }

    public BuildingTab Tab
    {
        get
        {
            return m_tab;
        }
    }

    public void InitUI(BuildingTab tab,bool selected)
    {
        m_imgIcon = m_rtIcon.GetComponent<Image>();
        m_tab = tab;
        Select = selected;
    }

    private void UpdateUI()
    {
        var pos = m_rtIcon.anchoredPosition;
        if (m_selected)
        {
            pos.y = 0;
            m_imgIcon.color = m_clrSelected;
        }
        else
        {
            // Unselected icons sit 35 units below selected ones, which rest at y = 0.
            pos.y = -35;
            m_imgIcon.color = m_clrUnSelected;
        }
        m_rtIcon.anchoredPosition = pos;
    }

    private bool m_selected;
    private BuildingTab m_tab;
}
