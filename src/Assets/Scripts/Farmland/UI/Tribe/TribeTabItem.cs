/*
 * Base class for a tab in the tribe window. It swaps the tab's "select" and "unselect" children,
 * which are found by name on first use and then kept. InitUI shows the selected look and Hide
 * shows the unselected one. Subclasses override the virtual hooks they need and fill in the tip
 * and title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落tab栏item
/// </summary>
public class TribeTabItem : MonoBehaviour
{
    private GameObject m_select;
    private GameObject m_unselect;

    protected string m_tip;
    protected string m_title;

    private GameObject Select()
    {
        if (m_select == null)
        {
            m_select = transform.Find("select").gameObject;
        }
        return m_select;
    }

    private GameObject UnSelect()
    {
        if (m_unselect == null)
        {
            m_unselect = transform.Find("unselect").gameObject;
        }
        return m_unselect;
    }

    public virtual void InitUI()
    {
        Select().SetActive(true);
        UnSelect().SetActive(false);
    }
    /// <summary>
    /// tab
    /// </summary>
    public virtual TribeTab Tab
    {
        // Chat is the default. Subclasses override this to name their own tab.
        get { return TribeTab.Chat; }
    }
    /// <summary>
    /// 获取loading提示
    /// </summary>
    /// <returns></returns>
    public string GetTip()
    {
        // Returns whatever a subclass last stored. It stays null until one sets it.
        return m_tip;
    }
    /// <summary>
    /// 获取title
    /// </summary>
    /// <returns></returns>
    public virtual string GetTitle()
    {
        return m_title;
    }
    public virtual void Hide()
    {
        Select().SetActive(false);
        UnSelect().SetActive(true);
    }
    public virtual void UpdateUI(List<TribeInfo> tribes)
    {
    }

    public virtual void UpdateUI(ChatData chat)
    {
    }

    public virtual void ShowHistory(List<ChatData> chats)
    {
    }

    public virtual void RemoveMember(int uid)
    {

    }

    public virtual void AddMember(int uid)
    {

    }

    //用于判断检测重名的返回
    public virtual void CheckRepeat(bool isRepeat)
    {

    }
}
