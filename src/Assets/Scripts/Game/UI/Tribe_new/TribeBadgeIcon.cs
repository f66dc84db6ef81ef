/*
 * One selectable badge in the badge list; clicking it moves the selection marker from the previous
 * icon to this one and publishes its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class TribeBadgeIcon : MonoBehaviour {
    public GameObject m_select;
    int m_id;
    public int Id
    {
        get
        {
            return m_id;
        }

        set
        {
            m_id = value;
        }
    }

    public void OnIconClick()
    {
        if (BadgeListUI.curIcon!=null)     BadgeListUI.curIcon.SetSelect(false);

        // Setting BadgeId also invokes BadgeListUI.ChangeIcon.
        BadgeListUI.BadgeId = m_id;
        BadgeListUI.curIcon = this;
        SetSelect(true);
    }

    public void SetSelect(bool select)
    {
        m_select.SetActive(select);
    }
}
