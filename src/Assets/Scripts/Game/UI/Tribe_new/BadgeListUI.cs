/*
 * Lays out all tribe badge icons in rows cloned from a template and tracks which badge is
 * selected. InitUI clears old rows, then fills each clone's child slots with badges in list order
 * and marks the one matching the given id. Clicks on TribeBadgeIcon update the static BadgeId and
 * curIcon, and the BadgeId setter calls ChangeIcon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BadgeListUI : MonoBehaviour
{
    public GameObject m_iconItemPre;
    private int m_tribe;
    static int badgeId;
    public static int BadgeId
    {
        get
        {
            return badgeId;
        }
        set
        {
            badgeId = value;
            ChangeIcon(badgeId);
        }
    }

    public static TribeBadgeIcon curIcon;

    /// <summary>
    /// InitUI resets this to null, so handlers must subscribe after it runs.
    /// </summary>
    public static System.Action<int> ChangeIcon;

    public void InitUI(int id)
    {
        ChangeIcon = null;
        m_tribe = id;
        // Writes the backing field so ChangeIcon is not invoked during setup.
        badgeId = id;

        Hide();
        //创建所有icon
        List<int> list = Singleton<TribeMgr>.Instance.GetAllBadgeId();
        // Each clone holds one row; 7 badges with 3 slots per row give three rows, the last with
        // two slots hidden.
        for (int i = 0; i < list.Count;)
        {
            //拷贝预景  
            GameObject item = GameObject.Instantiate(m_iconItemPre, m_iconItemPre.transform.parent);
            //显示  
            item.SetActive(true);
            for (int j = 0; j < item.transform.childCount; j++)
            {
                if (i + j >= list.Count)
                {
                    item.transform.GetChild(j).gameObject.SetActive(false);
                }
                else
                {
                    item.transform.GetChild(j).GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(Singleton<TribeMgr>.Instance.GetBadgePath(list[i + j]));
                    item.transform.GetChild(j).GetComponent<TribeBadgeIcon>().Id = list[i + j];
                    if (list[i + j] == m_tribe)
                    {
                        item.transform.GetChild(j).GetComponent<TribeBadgeIcon>().SetSelect(true);
                        curIcon = item.transform.GetChild(j).GetComponent<TribeBadgeIcon>();
                    }
                }

            }
            i += m_iconItemPre.transform.childCount;
        }
    }

    private void Hide()
    {
        // Walks backwards and destroys every sibling of the template while leaving the template
        // itself in place.
        for (int i = m_iconItemPre.transform.parent.childCount - 1; i >= 0; i--)
        {
            if (m_iconItemPre.transform.parent.GetChild(i) != m_iconItemPre.transform)
            {
                Destroy(m_iconItemPre.transform.parent.GetChild(i).gameObject);
            }
        }
    }
}
