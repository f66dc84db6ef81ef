/*
 * Turns tribe chat data into UI rows by cloning hidden template objects, one template per message
 * kind and sender. AddMsg is the single entry point: ShowHistory feeds it stored chats, and
 * OnInputEnd feeds it the player's own line after sending that line over RtmMgr. Before each
 * message, InitTime inserts a day header only when the day bucket changes, and m_timeTag carries
 * that state between calls. Hide destroys every cloned row but keeps the templates. The ask-for
 * buttons check cooldown and claim state in TribeRequestMgr, then open TribeRequestUI, whose
 * callback sends the request.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TribeChatUI : MonoBehaviour
{// 聊天UI 控制
    public InputField m_input;
    public GameObject m_askForItem;
    public GameObject m_myAskForItem;
    public GameObject m_chatOtherItem;
    public GameObject m_chatSelfItem;
    public GameObject m_teamExploreItem;
    public TribeChatItem m_chatTime;
    public GameObject m_askForUI;
    public GameObject m_teamExploreInvite;
    public GameObject m_askForRewardItem;

    /// <summary>
    /// Tag of the most recent day header, such as "today" or a weekday name. It persists between
    /// AddMsg calls, so a run of messages from the same day gets one header.
    /// </summary>
    private string m_timeTag;
    /// <summary>
    /// Number of seconds in a day (86400), used to reduce timestamps to a time of day.
    /// </summary>
    private int m_oneDayTime = 24 * 60 * 60;

    public void AddMsg(ChatData chat, bool enforce = false, bool isInChat = true)
    {// 根据聊天的类型 生成不同类型的UI
        // The header is decided from the raw m_time before it is rewritten below. It is also
        // created for ask-for requests that the next check skips.
        InitTime(chat.m_time);
        // Reduces m_time to the second within the UTC day, adds the local offset in whole hours,
        // then adds one day before the final modulo so the result stays in 0..86399. Example:
        // 90000 with +8h gives (3600 + 28800 + 86400) % 86400 = 32400, which is 09:00.
        chat.m_time = (chat.m_time % m_oneDayTime + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours * 60 * 60 + m_oneDayTime) % m_oneDayTime;
        if (chat.m_chatType == ChatItemType.AskFor)
        {
            // A request whose supporter count already equals its item count is fully supplied and
            // gets no row.
            if (chat.m_request.request.supporters.Count == chat.m_request.request.itemCount)
            {// 所需求的已经等于请求数量
                return;
            }
            if (chat.m_request.request.memberId == PlayerMgr.Instance.playerInfo.m_id)
            {// 自己发送的请求
                GameObject myAskFor = Instantiate(m_myAskForItem, m_myAskForItem.transform.parent);
                myAskFor.SetActive(true);
                myAskFor.GetComponent<TribeChatItem>().Init(chat, enforce, isInChat);
            }
            else
            {// 别人发送的请求
                GameObject askFor = Instantiate(m_askForItem, m_askForItem.transform.parent);
                askFor.SetActive(true);
                askFor.GetComponent<TribeChatItem>().Init(chat, enforce, isInChat);
            }
        }
        //DialogType
        if (chat.m_chatType == ChatItemType.Dialogue)
        {//   自己的聊天UI
            if (chat.m_memberId == PlayerMgr.Instance.playerInfo.m_id)
            {
                GameObject chatSelf = Instantiate(m_chatSelfItem, m_chatSelfItem.transform.parent);
                chatSelf.SetActive(true);
                chatSelf.GetComponent<TribeChatItem>().Init(chat, enforce, isInChat);
            }
            else
            {// 别人的聊天UI
                GameObject chatOther = Instantiate(m_chatOtherItem, m_chatOtherItem.transform.parent);
                chatOther.SetActive(true);
                chatOther.GetComponent<TribeChatItem>().Init(chat, enforce, isInChat);
            }
        }
        // The checks are separate ifs, but each one compares against a different type, so at most
        // one row is built per message.
        if (chat.m_chatType == ChatItemType.TeamExplore)
        {// 团队探索队伍的确认
            GameObject teamExplore = Instantiate(m_teamExploreItem, m_teamExploreItem.transform.parent);
            teamExplore.SetActive(true);
            TribeTeamExploreItem teamExploreItem = teamExplore.GetComponent<TribeTeamExploreItem>();
            teamExploreItem.InitInChat(chat.m_team, enforce);
            // Registers the cloned row under the team id so TribeTeamExploreMgr can reach the row
            // shown in chat.
            TribeTeamExploreMgr.Instance.AddToTeamsInChat(chat.m_team.id, teamExplore.GetComponent<TribeTeamExploreItem>());

        }
        if (chat.m_chatType == ChatItemType.TeamExploreInvite)
        {// 有人给自己发送组队邀请的聊天
            GameObject teamExploreInvite = Instantiate(m_teamExploreInvite, m_teamExploreInvite.transform.parent);
            teamExploreInvite.SetActive(true);
            teamExploreInvite.GetComponent<TribeTeamExploreInviteUI>().Init(chat);
        }
        if (chat.m_chatType == ChatItemType.AskForReward)
        {// 请求资源的奖励
            GameObject askForReward = Instantiate(m_askForRewardItem, m_askForRewardItem.transform.parent);
            askForReward.SetActive(true);
            // Reward rows always use enforce false and isInChat true, whatever the caller passed.
            askForReward.GetComponent<TribeChatItem>().Init(chat, false, true);
        }
    }

    /// <summary>
    /// Returns true only when trans is none of the template objects. A null template is skipped, so
    /// it cannot block a match.
    /// </summary>
    private bool CheckDestroy(Transform trans)
    {
        return (m_askForItem == null || trans != m_askForItem.transform) && (m_chatOtherItem == null || trans != m_chatOtherItem.transform)
            && (m_chatSelfItem == null || trans != m_chatSelfItem.transform) && (m_chatTime == null || trans != m_chatTime.transform)
            && (m_teamExploreItem == null || trans != m_teamExploreItem.transform) && (m_askForUI == null || trans != m_askForUI.transform)
            && (m_teamExploreInvite == null || trans != m_teamExploreInvite.transform) && (m_myAskForItem == null || trans != m_myAskForItem.transform)
            && (m_askForRewardItem == null || trans != m_askForRewardItem.transform);
    }

    public void Hide()
    {// 隐藏聊天UI
        // Only children of the parent of m_myAskForItem are walked. The loop runs from the last
        // index down to the first.
        Transform trans = m_myAskForItem.transform.parent;
        for (int i = trans.childCount - 1; i >= 0; i-- )
        {
            if (CheckDestroy(trans.GetChild(i)))
            {
                Destroy(trans.GetChild(i).gameObject);
            }
        }
        // After the rows are destroyed, the content container resets its length.
        trans.GetComponent<ContentDynamicRegulationLength>().ResetLength();
    }

    public void OnInputChanged()
    {// 聊天输入框input 改变
        // Each change checks only the newest last character and drops it if it falls outside the
        // allowed set. A pasted block is therefore judged by its final character alone.
        string str = m_input.text;
        if (str.Length > 0)
        {
            string lastStr = str.Substring(str.Length - 1);
            if (!Regex.IsMatch(lastStr, @"^[a-zA-Z0-9()-/:;\$\@.,?!\s]"))
            {
                m_input.text = m_input.text.Substring(0, str.Length - 1);
            }
        }
    }

    public void OnInputEnd()
    {// 创建聊天信息 并发送
        string str = m_input.text;
        // The pattern is anchored at the start and has no quantifier, so only the first character
        // of the message is tested. Empty input, or input whose first character fails, is cleared
        // without being sent.
        if (string.IsNullOrEmpty(str) || !Regex.IsMatch(str, @"^[a-zA-Z0-9()-/:;\$\@.,?!\s]"))
        {
            m_input.text = string.Empty;
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", PlayerMgr.Instance.Uid);
        data.Add("name", PlayerMgr.Instance.playerInfo.m_strName);
        data.Add("sentence", str);

        string msg = JsonConvert.SerializeObject(data);

        // Sends the JSON object {uid, name, sentence} to the player's tribe channel with the code
        // 99. The same text is then added locally as a Dialogue row.
        RtmMgr.Instance.SendTribeMsg(PlayerMgr.Instance.playerInfo.m_tribeId, 99, msg);
        ChatData chatData = new ChatData();
        chatData.m_chatType = ChatItemType.Dialogue;
        chatData.m_memberId = PlayerMgr.Instance.playerInfo.m_id;
        chatData.m_memberName = PlayerMgr.Instance.playerInfo.m_strName;
        chatData.m_sentence = str;
        // Builds the UTC second of the day as local seconds minus the offset in whole hours. The
        // result can be negative: 02:00 at +8h gives -21600. AddMsg then maps it back to 7200, and
        // InitTime treats it as "today" because it is below one day.
        chatData.m_time = (DateTime.Now.Hour * 60 * 60 + DateTime.Now.Minute * 60 + DateTime.Now.Second - TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours * 60 * 60) % m_oneDayTime;
        AddMsg(chatData);
        m_input.text = string.Empty;
    }

    public void ShowHistory(List<ChatData> chats, bool isInChat)
    {
        for (int i = 0; i < chats.Count; i++)
        {
            // History rows are passed with enforce true.
            AddMsg(chats[i], true, isInChat);
        }
    }

    /// <summary>
    /// Values under one day are time-of-day values such as locally sent lines, and they count as
    /// "today". Larger values are timestamps bucketed by calendar-day difference: more than 7 days
    /// shows the date, 2 to 7 days shows the weekday, 1 day shows "yesterday", and 0 days shows
    /// "today".
    /// </summary>
    private void InitTime(int time)
    {
        string tag;
        if (time < m_oneDayTime)
        {
            tag = "today";
            if (m_timeTag != null && m_timeTag == tag)
                return;
            m_timeTag = "today";
        }
        else
        {
            DateTime now = Utility.TimestampToDateTime(time);
            int passDays = (DateTime.Now.Date - now.Date).Days;
            if (passDays > 7)
            {
                tag = now.ToString("yyyy - MM - dd");
                if (m_timeTag != null && m_timeTag == tag)
                    return;
                m_timeTag = now.ToString("yyyy - MM - dd");
            }
            else if (passDays > 1)
            {
                tag = now.DayOfWeek.ToString();
                if (m_timeTag != null && m_timeTag == tag)
                    return;
                m_timeTag = now.DayOfWeek.ToString();
            }
            else if (passDays > 0)
            {
                tag = "yesterday";
                if (m_timeTag != null && m_timeTag == tag)
                    return;
                m_timeTag = "yesterday";
            }
            else
            {
                tag = "today";
                if (m_timeTag != null && m_timeTag == tag)
                    return;
                m_timeTag = "today";
            }
        }

        // A new header row is cloned only when the tag differs from the previous one. The tag text
        // becomes the row's sentence, with type Time.
        GameObject timeObj = Instantiate(m_chatTime.gameObject, m_chatTime.transform.parent);
        timeObj.SetActive(true);
        ChatData chatData = new ChatData();
        chatData.m_sentence = m_timeTag;
        chatData.m_chatType = ChatItemType.Time;
        timeObj.GetComponent<TribeChatItem>().Init(chatData);
    }

    public void OnBtnAskForClick()
    {// 点击聊天界面上的加号按钮
        // Toggles the ask-for panel that opens from the plus button.
        if (m_askForUI.activeInHierarchy)
        {
            m_askForUI.SetActive(false);
        }
        else
        {
            m_askForUI.SetActive(true);
        }
    }

    public void OnBtnAskForHide()
    {// 隐藏按钮。。
        m_askForUI.SetActive(false);
    }

    public void OnBtnAskForResource()
    {
        // A true result means the resource cooldown has passed. If the check fails, the player
        // gets warning UI_Text_0142.
        if (TribeRequestMgr.Instance.CheckResourceRequestCD())
        {
            // An earlier request that still has to be claimed blocks a new one.
            if (TribeRequestMgr.Instance.CheckResourceRequestClaim())
            {
                UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), "Please claim resource first.", false });//"WARNING"
                return;
            }
            // Opens TribeRequestUI in mode 1 with OnSendResourceRequestClick as its callback, then
            // closes the ask-for panel.
            UIMgr.Instance.OpenUI(UIResource.TribeRequestUI, OnSendResourceRequestClick, null, new object[] { 1 });
            m_askForUI.SetActive(false);
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0142"), false });//"WARNING"
        }
    }

    private void OnSendResourceRequestClick()
    {// 点击聊天界面的 加号上面的申请按钮
        // The cooldown is checked again because time passes while the request dialog is open.
        if (!TribeRequestMgr.Instance.CheckResourceRequestCD())
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0142"), false });//"WARNING");
            return;
        }
        // The item id and request type come from static fields that TribeRequestUI sets. The id is
        // looked up as a Resource item to get the config id that is sent.
        ItemConfigData itemData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, TribeRequestUI.RequestItemId);
        TribeRequestMgr.Instance.SendNewTribeRequest((RequestType)TribeRequestUI.requestType, itemData.id);
    }

    public void OnBtnAskForWallPaper()
    {
        if (TribeRequestMgr.Instance.CheckWallPaperRequestCD())
        {
            if (TribeRequestMgr.Instance.CheckWallPaperRequestClaim())
            {
                UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0245"), false });//"WARNING");
                return;
            }

            // This is the same flow as the resource request, but TribeRequestUI opens in mode 2,
            // and the claim warning is UI_Text_0245.
            UIMgr.Instance.OpenUI(UIResource.TribeRequestUI, OnSendWallPaperRequestClick, null, new object[] { 2 });
            m_askForUI.SetActive(false);
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0142"), false });//"WARNING");
        }
    }

    private void OnSendWallPaperRequestClick()
    {
        if (!TribeRequestMgr.Instance.CheckWallPaperRequestCD())
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0142"), false });//"WARNING");
            return;
        }
        // The chosen id is resolved as a bluePrintPiece item, unlike the resource path.
        ItemConfigData itemData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.bluePrintPiece, TribeRequestUI.RequestItemId);
        TribeRequestMgr.Instance.SendNewTribeRequest((RequestType)TribeRequestUI.requestType, itemData.id);
    }

    public void OnBtnAskForTeamExplore()
    {
        // Only a message box with an empty title is shown; no request is sent.
        UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { string.Empty, LocalizationMgr.Instance.GetString("UI_Text_0141"), false });//"coming soon");
    }
}
