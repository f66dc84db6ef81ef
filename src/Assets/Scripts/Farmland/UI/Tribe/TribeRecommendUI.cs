/*
 * Recommended tribes tab with pull-to-refresh. InitUI clears old rows, then clones the template
 * once per tribe and asks the list parent to grow by one row height per clone.
 * OnScrollValueChanged reads the list's y offset: a pull to between 55 and 150 shows a growing,
 * fading tip, and a pull beyond 150 arms m_refresh. Once the list is released back above -5,
 * Refresh asks TribeMgr for a new list.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落推荐tab
/// </summary>
public class TribeRecommendUI : MonoBehaviour
{
    public GameObject m_teamItem;
    public RectTransform m_dragTip;
    public Text m_dragText;
    private Color m_tipColor;
    private bool m_refresh;

    public void InitUI(List<TribeInfo> tribes)
    {
        Hide();
        for (int i = 0; i < tribes.Count; i++)
        {
            GameObject item = Instantiate(m_teamItem, m_teamItem.transform.parent);
            item.SetActive(true);
            TribeItem teamItem = item.GetComponent<TribeItem>();
            teamItem.Init(tribes[i]);
            m_teamItem.transform.parent.gameObject.SendMessage("AddLength", m_teamItem.gameObject.GetComponent<RectTransform>().rect.height);
        }
        // The tip's base colour is saved here. Later fades are computed from it, so InitUI must
        // run before scrolling.
        m_tipColor = m_dragTip.gameObject.GetComponent<Text>().color;
    }

    public void OnScrollValueChanged()
    {
        float change = m_teamItem.transform.parent.GetComponent<RectTransform>().anchoredPosition.y;
        if (change < -55 && change > -150)
        {
            m_dragText.text = "The drop-down refresh";
            m_dragTip.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (-change));
            // At change -100 the tip is 100 tall and its alpha rises by 100/150, about 0.67.
            m_dragTip.gameObject.GetComponent<Text>().color = m_tipColor + new Color(0, 0, 0, -change / 150);
        }
        if (change < -150 && change > -180)
        {
            m_refresh = true;
            m_dragText.text = "Release to refresh";
            // Blends toward white. At change -165 the factor is (165-150)/30 = 0.5, halfway there.
            m_dragTip.gameObject.GetComponent<Text>().color = (-change - 150) / 30 * (Color.white - m_tipColor) + m_tipColor;
        }
        if (change < -180)
        {
            m_refresh = true;
            m_dragTip.gameObject.GetComponent<Text>().color = Color.white;
        }

        if (m_refresh)
        {
            // The refresh fires only after an armed pull springs back to within 5 of the top. The
            // flag is reset so it fires once.
            if (change > -5)
            {
                m_refresh = false;
                Refresh();
            }
        }
    }
    /// <summary>
    /// 刷新
    /// </summary>
    private void Refresh()
    {
        Singleton<TribeMgr>.Instance.SendQueryRecommendList();
    }
    public void Hide()
    {
        Transform parent = m_teamItem.transform.parent;
        // Stops at index 1, so the child at index 0 is never destroyed.
        for (int i = parent.childCount - 1; i > 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
        if (parent.gameObject.activeInHierarchy)
        {
            // SendMessage on an inactive object does not reach its scripts, so the reset is
            // skipped while the list is hidden.
            parent.gameObject.SendMessage("ResetLength");
        }
    }
}
