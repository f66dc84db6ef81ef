/*
 * Shows a list of StoryData lines one at a time in a dialogue panel. OnEnter takes the list from
 * param[0], wires the panel button and shows the first line. Each click runs OnBtnNext, which
 * moves m_index on. After the last line Finish runs once: it invokes the ok callback, or closes
 * the UI itself when there is none. m_finished ignores any click after that.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 剧情对话界面：按顺序显示 StoryData 的每一句（说话人、内容、配图、雾），点击任意处下一句，
/// 最后一句之后调用 ok 回调（调用方的回调自己先 UIMgr.Exit 关掉本界面），没有回调就自己关闭
/// </summary>
public class StoryUI : CallbackUI
{
    private Text m_txtName;
    private Text m_txtContent;
    private Image m_imgPicture;

    private List<StoryData> m_stories;
    private int m_index;
    private bool m_finished;

    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // A missing or wrong-typed first parameter becomes an empty list. Nothing is shown then,
        // and the first click finishes at once, because m_index 1 is not below Count 0.
        m_stories = param.Length > 0 ? param[0] as List<StoryData> : null;
        if (m_stories == null)
        {
            m_stories = new List<StoryData>();
        }

        m_txtName = transform.Find("panel/name").GetComponent<Text>();
        m_txtContent = transform.Find("panel/content").GetComponent<Text>();
        m_imgPicture = transform.Find("panel/picture").GetComponent<Image>();
        var next_btn = transform.Find("panel").GetComponent<Button>();
        // Old listeners are cleared first so entering the UI again does not add a second OnBtnNext
        // handler.
        next_btn.onClick.RemoveAllListeners();
        next_btn.onClick.AddListener(OnBtnNext);

        m_index = 0;
        m_finished = false;
        if (m_stories.Count > 0)
        {
            ShowStory(m_stories[0]);
        }
    }

    private void ShowStory(StoryData story)
    {
        m_txtName.text = Translate(story.m_strName);
        m_txtContent.text = Translate(story.m_strStory);

        // A negative m_picId hides the picture; 0 and above load Pictures/Story/<id>.
        if (story.m_picId >= 0)
        {
            m_imgPicture.sprite = ResourceCacheMgr.Instance.LoadSprite("Pictures/Story/" + story.m_picId);
            m_imgPicture.gameObject.SetActive(true);
        }
        else
        {
            m_imgPicture.gameObject.SetActive(false);
        }

        // The fog changes only when both a non-negative near distance and a colour are given;
        // otherwise the previous fog stays.
        if (story.m_fogNear >= 0 && !string.IsNullOrEmpty(story.m_fogColor))
        {
            PlayerMgr.Instance.ChangeFog(story.m_fogNear, story.m_fogColor);
            Core.Instance.SetHomeLandFog(story.m_fogNear, story.m_fogColor);
        }
    }

    /// <summary>
    /// 配置表来的是翻译 key，StoryConfigData.GetStoryDatas 来的已经翻译过：查不到翻译就原样显示
    /// </summary>
    private string Translate(string str)
    {
        string translation = Singleton<LocalizationMgr>.Instance.GetString(str);
        // A null key with no translation becomes an empty string rather than null.
        return string.IsNullOrEmpty(translation) ? (str ?? string.Empty) : translation;
    }

    public void OnBtnNext()
    {
        if (m_finished)
        {
            return;
        }
        m_index++;
        if (m_index < m_stories.Count)
        {
            ShowStory(m_stories[m_index]);
        }
        else
        {
            Finish();
        }
    }

    private void Finish()
    {
        m_finished = true;
        if (m_okCallbacak != null)
        {
            // 调用方的回调都先 Singleton<UIMgr>.Instance.Exit() 关掉剧情界面
            OKCallback();
        }
        else
        {
            Singleton<UIMgr>.Instance.Exit();
        }
    }
}
