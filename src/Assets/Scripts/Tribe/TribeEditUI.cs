/*
 * Edits an existing tribe inside the UI manager's screen flow. OnEnter takes a single TribeInfo
 * parameter, and InitUI copies its badge, name, description, access type and required level into
 * the widgets. The handlers change that same TribeInfo in place, using the same trimming, clamping
 * and badge-picker toggle rules as the creation form. OnBtnSave writes the description back, sends
 * the edit, stores the tribe as TribeMgr's MyTribe and leaves the screen. Renaming goes through
 * its own request and callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// 部落编辑界面
/// </summary>
public class TribeEditUI : BaseUI
{
    public Text m_tribeName;
    public InputField m_tribeDes;
    public Image m_imgBadge;
    public InputField m_requiredLevel;
    public Animator m_typeAnim;
    public Text m_textBadgeBtn;
    public BadgeListUI m_badgeUI;

    private bool m_isRepeat;
    TribeInfo m_tribe;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // m_tribe is assigned only when exactly one parameter is passed, and the 'as' cast yields
        // null if that parameter is not a TribeInfo; InitUI then reads from whatever m_tribe
        // holds.
        if (objs != null && objs.Length == 1)
        {
            m_tribe = objs[0] as TribeInfo;
        }
        InitUI();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    public void InitUI()
    {
        m_imgBadge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(m_tribe.tribe.badgeId));
        m_tribeName.text = m_tribe.tribe.tribeName;
        m_tribeDes.text = m_tribe.tribe.tribeDescription;
        // Fires the open or close trigger that matches the stored access type, so the toggle
        // animation starts in the right state.
        m_typeAnim.SetTrigger((m_tribe.tribe.accessType == (int)AccessType.Open) ? TypeAnim.open.ToString() : TypeAnim.close.ToString());
        m_requiredLevel.text = m_tribe.tribe.requireLevel.ToString();
    }

    /// <summary>
    /// 部落名称改变
    /// </summary>
    public void OnTribeNameChanged()
    {
    }

    public void OnTribeNameEnd()
    {
    }

    /// <summary>
    /// 检查重名回调
    /// </summary>
    /// <param name="isRepeat">true重复</param>
    public void CheckRepeat(bool isRepeat)
    {
    }

    /// <summary>
    /// 改变图标
    /// </summary>
    /// <param name="id">目标图标id</param>
    private void ChangeBadge(int id)
    {
        m_tribe.tribe.badgeId = id;
        m_imgBadge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(id));
    }

    /// <summary>
    /// 检查部落描述
    /// </summary>
    public void OnTribeDesChanged()
    {
        // The description is cut to the configured maximum length, the same rule as at creation.
        if (m_tribeDes.text.Length > ConfigDataMgr.Instance.tribeMaxDescCharSize)
        {
            m_tribeDes.text = m_tribeDes.text.Substring(0, ConfigDataMgr.Instance.tribeMaxDescCharSize);
        }
    }
    #region 按钮事件

    public void OnBtnClose()
    {
        // It switches only when the state differs, which keeps the animation and accessType in
        // step.
        if (m_tribe.tribe.accessType == (int)AccessType.Open)
        {
            m_typeAnim.SetTrigger(TypeAnim.close.ToString());
            m_tribe.tribe.accessType = (int)AccessType.Deny;
        }
    }

    public void OnBtnOpen()
    {
        if (m_tribe.tribe.accessType == (int)AccessType.Deny)
        {
            m_typeAnim.SetTrigger(TypeAnim.open.ToString());
            m_tribe.tribe.accessType = (int)AccessType.Open;
        }
    }

    /// <summary>
    /// 等级要求加
    /// </summary>
    public void OnBtnRequiredLevelUp()
    {
        // The level stays in 0..99 because it is incremented and then rolled back past 99; for
        // example, 99 stays 99.
        m_tribe.tribe.requireLevel++;
        if (m_tribe.tribe.requireLevel > 99)
        {
            m_tribe.tribe.requireLevel--;
        }
        m_requiredLevel.text = m_tribe.tribe.requireLevel.ToString();
    }

    /// <summary>
    /// 等级要求减
    /// </summary>
    public void OnBtnRequiredLevelDown()
    {
        m_tribe.tribe.requireLevel--;
        if (m_tribe.tribe.requireLevel < 0)
        {
            m_tribe.tribe.requireLevel++;
        }
        m_requiredLevel.text = m_tribe.tribe.requireLevel.ToString();
    }

    /// <summary>
    /// 检查等级限制输入
    /// </summary>
    public void OnLevelInPutChanged()
    {
        string input = m_requiredLevel.text;
        if (input.Length > 0)
        {
            string strnew = input.Substring(input.Length - 1);
            if (!Regex.IsMatch(strnew, @"^[0-9]"))
            {
                m_requiredLevel.text = m_requiredLevel.text.Substring(0, input.Length - 1);
            }
        }
        // An empty field becomes '0' so that int.Parse below has a value, and anything over 99 is
        // clamped to 99 in both the data and the text.
        if (m_requiredLevel.text.Length == 0)
        {
            m_requiredLevel.text = 0.ToString();
        }
        int temp;
        if (m_requiredLevel.text.Length == 2 && !int.TryParse(m_requiredLevel.text, out temp))
        {
            m_requiredLevel.text = 0.ToString();
        }

        m_tribe.tribe.requireLevel = int.Parse(m_requiredLevel.text);
        if (m_tribe.tribe.requireLevel > 99)
        {
            m_tribe.tribe.requireLevel = 99;
            m_requiredLevel.text = 99.ToString();
        }
    }

    public void OnBtnBrowse()
    {
        // The label 'Browse' means the picker is closed. Opening it subscribes ChangeBadge to the
        // static ChangeIcon event and closing it unsubscribes, so the two branches have to stay
        // paired.
        if (m_textBadgeBtn.text == "Browse")
        {
            m_badgeUI.gameObject.SetActive(true);
            if (m_tribe.tribe.badgeId == 0)
            {
                m_tribe.tribe.badgeId = 1;
            }
            m_badgeUI.InitUI(m_tribe.tribe.badgeId);
            m_textBadgeBtn.text = "Confirm";
            BadgeListUI.ChangeIcon += ChangeBadge;
        }
        else
        {
            m_badgeUI.gameObject.SetActive(false);
            m_textBadgeBtn.text = "Browse";
            BadgeListUI.ChangeIcon -= ChangeBadge;
        }
    }

    /// <summary>
    /// 保存编辑好的部落信息
    /// </summary>
    public void OnBtnSave()
    {
        // Only the description is read back from a widget here; access type, level and badge were
        // already written into m_tribe by the handlers. The edited tribe is also stored locally as
        // MyTribe before the screen exits.
        m_tribe.tribe.tribeDescription = m_tribeDes.text;
        TribeMgr.Instance.SendTribeEdit(m_tribe.tribe);
        TribeMgr.Instance.MyTribe.tribe = m_tribe.tribe;
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnChangeName()
    {
        // Sends the name label's text together with the tribe id; the local name is updated only
        // in the callback, after the reply arrives.
        TribeMgr.Instance.SendTribeChangeName(m_tribe.tribe.tribeId, m_tribeName.text, TribeChangeNameCallBack);
    }

    private void TribeChangeNameCallBack(string str)
    {
        // Copies the name into MyTribe and asks TribeMgr to refresh the name displays; the string
        // argument is not read.
        TribeMgr.Instance.MyTribe.tribe.tribeName = m_tribeName.text;
        TribeMgr.Instance.UpdataTribeName();
    }

    public void OnBtnExit()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    #endregion


}
