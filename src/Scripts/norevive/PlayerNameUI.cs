/*
 * Name entry screen. The input is cleaned on each change and again on OK. A non-empty result is
 * sent as a rename request; when the reply arrives, this screen closes and the completion screen
 * opens with the name.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Text.RegularExpressions;
public class PlayerNameUI : BaseUI
{
    private Text m_chars;
    private InputField m_name;
    private string m_playerName;

    private void Init()
    {
        m_chars = transform.Find("imgBg/Text").GetComponent<Text>();
        // The hint shows the configured maximum name length.
        m_chars.text = "Up to " + Singleton<ConfigDataMgr>.Instance.nameLength + " characters";

        m_name = transform.Find("imgBg/InputField").GetComponent<InputField>();
        Button btnOk = transform.Find("imgBg/btnOK").GetComponent<Button>();
        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(BtnOkClick);
    }

    private void OnDestroy()
    {
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        Init();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void BtnOkClick()
    {
        if (!CheckMaskWord())
        {
            // If nothing usable remains after cleaning, a message box is shown and no request is
            // sent.
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0137"), false);
            return;
        }
        // The name is kept in a field because the rename callback needs it after the input is
        // cleared.
        m_playerName = m_name.text;
        m_name.text = string.Empty;
        Singleton<NetworkingInterface>.Instance.SendPlayerRename(m_playerName,RenameCallBack); 
    }

    private void RenameCallBack(string strResp){
        Singleton<UIMgr>.Instance.Exit();
        Singleton<UIMgr>.Instance.OpenUI(UIResource.PlayerNameCompleteUI,m_playerName);
    }

    /// <summary>
    /// Cleans the text as it is typed; the result is ignored here.
    /// </summary>
    public void OnInputChanged()
    {
        CheckMaskWord();
    }

    private  bool CheckMaskWord()
    {
        //输入纯符号不生效
        string str = m_name.text;
        // Keeps only ASCII letters and CJK characters from 一 to 龥, so digits, spaces and symbols
        // are removed.
        str = Regex.Replace(str, @"[^a-zA-Z一-龥]", string.Empty);
        // Example with a length of 8: "ab12 cdefghij" is filtered to "abcdefghij", then cut to
        // "abcdefgh".
        if(str.Length > Singleton<ConfigDataMgr>.Instance.nameLength)
        {
            str = str.Substring(0, Singleton<ConfigDataMgr>.Instance.nameLength);
        }
        // The cleaned text is written back, so the field always shows what would be sent.
        m_name.text = str;

        // This returns true only when some characters remain; for example, "!!!" filters to empty
        // and returns false.
        if(str.Length > 0 && (str.Replace(" ",string.Empty)).Replace(" ",string.Empty) != string.Empty)
        {
            return true;
        }

        return false;
    }
}
