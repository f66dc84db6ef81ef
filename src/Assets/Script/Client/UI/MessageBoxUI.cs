/*
 * Fills a message box from OnEnter's parameters, where the third parameter picks a text-only
 * layout or one with a picture, and closes it through UIMgr after the OK or Cancel callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxUI : CallbackUI
{
    public Text m_txtTitle;
    public Text m_txtContent;
    public Image m_image;

    /// <summary>
    /// Expects a title, then content, then a bool or a Sprite; the type test is exact, so any other
    /// third value leaves the texts and image untouched.
    /// </summary>
    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        string strTitle = (string)param[0];
        string strContent = (string)param[1];

        if (param[2].GetType() == typeof(bool))
        {
            bool quitToLobby = (bool)param[2];

            // True replaces the passed strings with localized ones looked up by key.
            if (quitToLobby)
            {
                strTitle = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0034");
                strContent = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0035");
            }

            InitUI(strTitle, strContent);
        }
        else if (param[2].GetType() == typeof(Sprite))
        {
            Sprite sprite = param[2] as Sprite;

            InitUI(strTitle, strContent, sprite);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public void InitUI(string strTitle, string strContent)
    {
        m_txtTitle.text = strTitle;
        m_txtContent.text = strContent;
        m_txtContent.alignment = TextAnchor.MiddleCenter;
        m_image.gameObject.SetActive(false);

        // As the last sibling, the box draws above the other children of its parent.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
    }

    public void InitUI(string strTitle, string strContent, Sprite sprite)
    {
        m_txtTitle.text = strTitle;
        m_txtContent.text = strContent;
        m_txtContent.alignment = TextAnchor.LowerCenter;

        m_image.sprite = sprite;
        m_image.gameObject.SetActive(true);

        transform.SetSiblingIndex(transform.parent.childCount - 1);
    }

    public void OnBtnOK()
    {
        // The callback runs before Exit, while the box is still open.
        OKCallback();
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnCancel()
    {
        CancelCallback();
        Singleton<UIMgr>.Instance.Exit();
    }
}
