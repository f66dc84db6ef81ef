/*
 * Tribe search tab. OnSearchNameChanged filters the input as it is typed: a leading '#' switches
 * to id search, which allows only digits after it, and name search allows only letters and digits.
 * Text is also capped at ConfigDataMgr.tribeMaxNameCharSize. OnBtnSearch clears the old results,
 * then sends an id query or a name search through TribeMgr. UpdateUI turns a result list into
 * rows, or a single not-found row. Each added or removed row changes the list parent's length
 * through SendMessage.
 */
using Farmland.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class TribeSearchUI : MonoBehaviour
{
    public GameObject m_teamItemPre;
    public GameObject m_teamItemNotFound;
    public InputField m_searchName;//只可以输入a-zA-Z0-9

    /// <summary>
    /// Set only when the first typed character decides the mode. It then rules how each later
    /// character is checked.
    /// </summary>
    private bool m_isSearchById;
    private GameObject m_btnClear;

    /// <summary>
    /// 相关元素初始化
    /// </summary>
    private void Awake()
    {
        m_btnClear = transform.Find("bg/searchPre/clear").gameObject;
        m_btnClear.SetActive(false);
    }
    /// <summary>
    /// 隐藏UI
    /// </summary>
    public void Hide()
    {
        m_searchName.text = string.Empty;
        ClearSearchResults();
    }
    /// <summary>
    /// 更新部落item ui
    /// </summary>
    /// <param name="tribes"></param>
    public void UpdateUI(List<TribeInfo> tribes)
    {
        if (tribes == null || tribes.Count == 0)
        {
            Instantiate(m_teamItemNotFound, m_teamItemNotFound.transform.parent).SetActive(true);
            // The not-found row grows the list by the height of the normal row template, not its
            // own height.
            m_teamItemPre.transform.parent.gameObject.SendMessage("AddLength", m_teamItemPre.gameObject.GetComponent<RectTransform>().rect.height);
        }
        else
        {
            for (int i = 0; i < tribes.Count; i++)
            {
                GameObject item = Instantiate(m_teamItemPre, m_teamItemPre.transform.parent);
                item.GetComponent<TribeItem>().Init(tribes[i]);
                item.SetActive(true);
                m_teamItemPre.transform.parent.gameObject.SendMessage("AddLength", m_teamItemPre.gameObject.GetComponent<RectTransform>().rect.height);
            }
        }
    }
    /// <summary>
    /// 清楚搜索结果
    /// </summary>
    private void ClearSearchResults()
    {
        // Only active children are destroyed, and each one shrinks the list by one template
        // height. The inactive templates stay.
        for (int i = m_teamItemPre.transform.parent.childCount - 1; i >= 0; i--)
        {
            if (m_teamItemPre.transform.parent.GetChild(i).gameObject.activeInHierarchy)
            {
                Destroy(m_teamItemPre.transform.parent.GetChild(i).gameObject);
                m_teamItemPre.transform.parent.gameObject.SendMessage("RemoveLength", m_teamItemPre.gameObject.GetComponent<RectTransform>().rect.height);
            }
        }
    }
    /// <summary>
    /// 清除搜素按钮回调
    /// </summary>
    public void OnBtnX()
    {
        m_searchName.text = string.Empty;
    }
    /// <summary>
    /// 搜索框文字改变回调
    /// </summary>
    public void OnSearchNameChanged()
    {
        string searchName = m_searchName.text;
        // This pattern checks only the first character. A bad first character clears the field but
        // leaves the id mode as it was.
        if (searchName.Length == 1)
        {
            if (searchName == "#")
            {
                m_isSearchById = true;
            }
            else if (!Regex.IsMatch(searchName, "^[a-zA-Z0-9]"))
            {
                m_searchName.text = string.Empty;
            }
            else
            {
                m_isSearchById = false;
            }
        }
        if (searchName.Length > 1 && searchName.Length <= Singleton<ConfigDataMgr>.Instance.tribeMaxNameCharSize)
        {
            // searchName was read before any edit, so this takes the newest typed character. In id
            // mode "#12a" loses the 'a' and becomes "#12".
            string endStr = searchName.Substring(m_searchName.text.Length - 1);
            if (m_isSearchById)
            {
                if (!Regex.IsMatch(endStr, "^[0-9]"))
                {
                    m_searchName.text = m_searchName.text.Substring(0, searchName.Length - 1);
                }
            }
            else
            {
                if (!Regex.IsMatch(endStr, "^[a-zA-Z0-9]"))
                {
                    m_searchName.text = m_searchName.text.Substring(0, searchName.Length - 1);
                }
            }
        }
        // With a limit of 10, an 11th character is cut off here.
        if (searchName.Length > Singleton<ConfigDataMgr>.Instance.tribeMaxNameCharSize)
        {
            m_searchName.text = m_searchName.text.Substring(0, searchName.Length - 1);
        }
        if (m_searchName.text.Length == 0)
        {
            SetClearActive(false);
        }
        else
        {
            SetClearActive(true);
        }
    }

    private void SetClearActive(bool active)
    {
        // Skips SetActive when the button already has that state.
        if (m_btnClear.activeInHierarchy == active)
        {
            return;
        }
        m_btnClear.SetActive(active);
    }

    public void OnBtnSearch()
    {
        ClearSearchResults();
        if (m_searchName.text.Length > 0 && m_searchName.text.Length <= Singleton<ConfigDataMgr>.Instance.tribeMaxNameCharSize)
        {
            string search = m_searchName.text;
            if (search.Substring(0, 1) == "#")
            {
                int id;
                // A lone "#" parses an empty string, which fails, so the player gets the invalid
                // id message box instead of a query.
                if (int.TryParse(search.Substring(1), out id))
                {
                    Singleton<TribeMgr>.Instance.SendTribeQuery(id);
                }
                else
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0096"), false);
                }
            }
            else
            {
                if (Regex.IsMatch(search, "^[a-zA-Z0-9]"))
                {
                    Singleton<TribeMgr>.Instance.SendTribeSearch(search);
                }
            }
        }
    }
}
