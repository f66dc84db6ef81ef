/*
 * Keeps the client-side state of the player's tribe and links network replies to the UI. Each Send
 * method passes a request to NetworkingInterface or RtmMgr with a private callback. That callback
 * parses the JSON reply with Newtonsoft, updates MyTribe or the player's tribe id, and raises one
 * of the public System.Action fields the UI subscribes to, skipping any that are null. Member
 * lists are reordered before display, and the canShowTribe flag holds the search and detail
 * coroutines until that ordering ends. Chat and system messages from RTM are parsed here and
 * queued onto the main thread through Loom, and badge configuration is reloaded on each login.
 */
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rtm.Connection;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TribeMgr : Singleton<TribeMgr>
{
    /// <summary>
    /// Badge id to path string, filled by OnLoginSuc from the login reply and emptied by _Clear
    /// before each reload.
    /// </summary>
    private Dictionary<int, string> m_badgeConfig = new Dictionary<int, string>();
    /// <summary>
    /// Cached, ascending copy of the badge ids; an empty list means the cache has to be rebuilt
    /// from m_badgeConfig.
    /// </summary>
    private List<int> m_badgeIds = new List<int>();
    public System.Action UpdataTribeNameAction;
    public System.Action<ChatData> AddNewMessageAction;
    public System.Action<int> AddMemberAction;
    public System.Action<int> RemoveMemberAction;
    public System.Action<TribeInfo> InitJoinInResultUIAction;
    public System.Action<List<TribeInfo>> InitSearchResultUIAction;
    public System.Action<TribeInfo> InitTribeDetailResultUIAction;
    /// <summary>
    /// Raised with false after the player leaves the tribe, through either TribeQuitCallBack or
    /// QuitTribe.
    /// </summary>
    public System.Action<bool> TribeUIInitUIAction;
    public System.Action<List<TribeInfo>> InitRecommendUIAction;
    public System.Action<bool> CheckRepeatAction;
    public System.Action<List<ChatData>> InitChatHistoryAction;
    public int ProposeValue;
    public MyTribeMemberItem HelpShowMember = null;
    /// <summary>
    /// Uids that Sort treats as online once RtmMgr reports isGetOnlineMember; a null value is
    /// replaced with an empty list before sorting.
    /// </summary>
    public List<long> onlineMembers = new List<long>();
    private TribeInfo m_tribe;
    /// <summary>
    /// Checked by WaitToProtect 15 seconds after a history request; while it is false, the chat
    /// history UI gets an empty list.
    /// </summary>
    public bool GotHistory = false;
    /// <summary>
    /// Handshake between GetTribe and the show coroutines: GetTribe sets it to false, member
    /// sorting sets it to true, and each show coroutine waits for true and then clears it, so one
    /// parsed tribe lets one UI update through.
    /// </summary>
    private bool canShowTribe = false;
    
    public TribeInfo MyTribe
    {
        get { return m_tribe; }
        set { m_tribe = value; }
    }

    public System.Action OperateMemberAction
    {
        // Returns the callback stored by the latest CheckMemberOnline call; each new call replaces
        // it.
        get{return temp_memberAction;}
    }
    /// <summary>
    /// Builds the sorted id list lazily on first use, so keys {3,1,2} come back as [1,2,3]; while
    /// no badges are configured the list stays empty and is rebuilt on every call.
    /// </summary>
    public List<int> GetAllBadgeId()
    {
        if (m_badgeIds.Count == 0) {
            m_badgeIds = new List<int>(m_badgeConfig.Keys);
            m_badgeIds.Sort();
        }
        return m_badgeIds;
    }
    public string GetBadgePath(int id)
    {
        // An unknown id yields an empty string rather than throwing.
        if (!m_badgeConfig.ContainsKey(id)) {
            return string.Empty;
        }
        return m_badgeConfig[id];
    }
    public void UpdataTribeName()
    {
        if (UpdataTribeNameAction != null)
        {
            UpdataTribeNameAction.Invoke();
        }
    }

    private Action temp_memberAction;

    /// <summary>
    /// Keeps only one pending callback, then asks RTM for the online state of two uids: the given
    /// member and the local player.
    /// </summary>
    public void CheckMemberOnline(int id, Action action)
    {
        temp_memberAction = action;
        List<long> data = new List<long>();
        data.Add(id);
        data.Add(PlayerMgr.Instance.playerInfo.m_id);
        RtmMgr.Instance.CheckOnLine(data);
    }


    public bool CheckTag(List<int> tag)
    {
        return TribeTeamExploreMgr.Instance.CheckDinoTags(tag);
    }

    public void AddNewMessage(ChatData chat)
    {
        if (AddNewMessageAction != null)
        {
            AddNewMessageAction.Invoke(chat);
        }
    }
    /// <summary>
    /// Parses the JSON payload on the calling thread and passes only the finished ChatData to the
    /// UI through Loom.QueueOnMainThread, so the handlers run on Unity's main thread. A malformed
    /// payload or a missing key throws here, before anything is queued; a chat type not listed
    /// below is ignored.
    /// </summary>
    public void AddNewMessage(ChatItemType chatType, string msg, int time)
    {
        switch (chatType)
        {
            case ChatItemType.SystemMessage:
                JObject sysdata = JsonConvert.DeserializeObject(msg) as JObject;
                ChatData sData = new ChatData();
                sData.m_chatType = ChatItemType.SystemMessage;
                // A type of 1 gives the join text; any other type gives the leave text.
                sData.m_sentence = sysdata["name"].ToString() + (int.Parse(sysdata["type"].ToString()) == 1 ? "join us" : "leave");
                Loom.QueueOnMainThread(() => {
                    if (AddNewMessageAction != null) { AddNewMessageAction.Invoke(sData); }
                    // Only type 2 removes a member and only type 1 adds one, so another type shows
                    // the leave text but changes no member list.
                    if (RemoveMemberAction != null && int.Parse(sysdata["type"].ToString()) == 2) { RemoveMemberAction.Invoke(int.Parse(sysdata["uid"].ToString())); }
                    if (AddMemberAction != null && int.Parse(sysdata["type"].ToString()) == 1) { AddMemberAction.Invoke(int.Parse(sysdata["uid"].ToString())); }

                });
                break;
            case ChatItemType.Dialogue:
                JObject msgData = JsonConvert.DeserializeObject(msg) as JObject;
                ChatData cData = new ChatData();
                cData.m_chatType = ChatItemType.Dialogue;
                cData.m_memberId = int.Parse(msgData["uid"].ToString());
                cData.m_memberName = msgData["name"].ToString();
                cData.m_sentence = msgData["sentence"].ToString();
                // Only dialogue messages carry the time argument; system and invite entries keep
                // the ChatData default.
                cData.m_time = time;
                
                Loom.QueueOnMainThread(() => {
                    if (AddNewMessageAction != null) { AddNewMessageAction.Invoke(cData); }
                });
                break;
            case ChatItemType.TeamExploreInvite:
                JObject data = JsonConvert.DeserializeObject(msg) as JObject;
                JToken invite = data["invite"];

                int dur = ((Singleton<ConfigDataMgr>.Instance.exploreTeamDuration - (DateTime.Now.ToUniversalTime().Hour * 3600 +
                    DateTime.Now.ToUniversalTime().Minute * 60 +
                    DateTime.Now.ToUniversalTime().Second -
                    int.Parse(invite["createAt"].ToString()) % 86400)));
                JToken inviter = invite["inviter"];
                string name = inviter["name"].ToString();
                int id = int.Parse(inviter["uid"].ToString());
                string inviteId = invite["inviteId"].ToString();
                ChatData inviteData = new ChatData();
                inviteData.m_chatType = ChatItemType.TeamExploreInvite;
                inviteData.m_memberId = id;
                // For invites, m_sentence holds the invite id instead of chat text, and the team
                // carries only its map group id.
                inviteData.m_sentence = inviteId;
                inviteData.m_memberName = name;
                inviteData.m_team = new TribeExploreTeam();
                inviteData.m_team.mapGroupId = int.Parse(invite["mapGroupID"].ToString());
                Loom.QueueOnMainThread(() => {
                    if (AddNewMessageAction != null) { AddNewMessageAction.Invoke(inviteData); }
                });
                break;
            default:
                break;
        }

    }

    #region 创建
    /// <summary>
    /// 发送部落创建请求
    /// </summary>
    public void SendTribeCreate(TribeBaseInfo tribe)
    {
        NetworkingInterface.Instance.SendTribeCreate(tribe, TribeCreateCallBack);
    }

    /// <summary>
    /// Stores the parsed tribe as MyTribe and logs analytics before updating the UI. The tribe is
    /// parsed with checkOnline true, so the member ordering finishes later in a coroutine, possibly
    /// after the UI action has already received the same TribeInfo.
    /// </summary>
    private void TribeCreateCallBack(string strResp)
    {
        TribeInfo info = GetTribe(strResp, true);
        MyTribe = info;
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.tribe_create,
            AnalyticsMgr.GetParam("playerLevel", PlayerMgr.Instance.playerInfo.m_level, "isRMB", PlayerMgr.Instance.playerInfo.m_purchaseCount > 0 ? 1 : 0, "tribeId", info.tribe.tribeId));
        
        if (InitJoinInResultUIAction != null)
        {
            InitJoinInResultUIAction.Invoke(info);
        }
    }
    #endregion

    #region
    /// <summary>
    /// 发送部落修改请求
    /// </summary>
    public void SendTribeEdit(TribeBaseInfo tribe)
    {
        NetworkingInterface.Instance.SendTribeEdit(tribe);
    }
    #endregion

    #region 通过部落ID加入部落
    public void SendTribeJoin(int tribeId)
    {
        NetworkingInterface.Instance.SendTribeJoin(tribeId, TribeJoinCallBack);
    }

    private void TribeJoinCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        // A reply whose hasJoined is false ends the callback silently: no state changes and no UI
        // action runs.
        if (!bool.Parse(data["hasJoined"].ToString()))
        {
            return;
        }
        // The whole reply is passed to GetTribe, which reads its "tribe" object.
        TribeInfo info = GetTribe(data.ToString(), true);
        PlayerMgr.Instance.playerInfo.m_tribeId = info.tribe.tribeId;
        MyTribe = info;
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.tribe_join,
            AnalyticsMgr.GetParam("playerLevel", PlayerMgr.Instance.playerInfo.m_level, "tribeId", info.tribe.tribeId, "tribeMemberNum", info.tribe.memberCount));

        if (InitJoinInResultUIAction != null)
        {
            InitJoinInResultUIAction.Invoke(info);
        }
    }
    #endregion
    #region 通过部落ID加入部落
    /// <summary>
    /// Sends the request without a callback, so nothing in this class reacts to the reply.
    /// </summary>
    public void SendTribeOperateJoin(int joinUid, int option)
    {
        NetworkingInterface.Instance.SendTribeOperateJoin(joinUid, option);
    }
    #endregion
    #region 通过ID搜索部落
    public void SendTribeDetail(int id)
    {
        NetworkingInterface.Instance.SendTribeQuery(id, TribeDetailCallBack);
    }

    /// <summary>
    /// Sends the same query as SendTribeDetail but hands the raw reply string to the caller instead
    /// of parsing it here.
    /// </summary>
    public void SendToGetTribeMemberNum(int id, System.Action<string> callback)
    {
        NetworkingInterface.Instance.SendTribeQuery(id, callback);
    }

    /// <summary>
    /// 发送根据部落ID查询部落信息请求
    /// </summary>
    public void SendTribeQuery(int tribeId)
    {
        NetworkingInterface.Instance.SendTribeQuery(tribeId, TribeQueryCallBack);
    }

    /// <summary>
    /// The null result for a missing tribe is sent only when a search listener is attached. A found
    /// tribe goes through GetTribe with online checking and is wrapped in a one-item list, and the
    /// coroutine shows it once sorting sets canShowTribe.
    /// </summary>
    private void TribeQueryCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        if (!bool.Parse(data["exist"].ToString()) && InitSearchResultUIAction != null)
        {
            InitSearchResultUIAction.Invoke(null);
        }
        else {
            TribeInfo info = GetTribe(data.ToString(), true);
            List<TribeInfo> tribes = new List<TribeInfo>();
            tribes.Add(info);
            SingletonMonoBehaviour<Core>.Instance.StartCoroutine(ShowTribeUISearch(tribes));
        }
    }

    /// <summary>
    /// Waits for GetTribe's sorting to finish, then consumes the flag so a later tribe has to raise
    /// it again.
    /// </summary>
    private IEnumerator ShowTribeUISearch(List<TribeInfo> tribes)
    {
        yield return new WaitUntil(()=> { return canShowTribe; });
        canShowTribe = false;
        if (InitSearchResultUIAction != null)
        {
            InitSearchResultUIAction.Invoke(tribes);
        }
    }

    private void TribeDetailCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        if (!bool.Parse(data["exist"].ToString()) && InitSearchResultUIAction != null)
        {
            InitSearchResultUIAction.Invoke(null);
        }
        else
        {
            // Uses level-only sorting, which sets canShowTribe synchronously, so the coroutine
            // does not depend on the RTM online query.
            TribeInfo info = GetTribe(data.ToString(),false);
            SingletonMonoBehaviour<Core>.Instance.StartCoroutine(ShowTribeUIDetail(info));
        }
    }

    private IEnumerator ShowTribeUIDetail(TribeInfo tribe)
    {
        yield return new WaitUntil(() => { return canShowTribe; });
        canShowTribe = false;
        if (InitTribeDetailResultUIAction != null)
        {
            InitTribeDetailResultUIAction.Invoke(tribe);
        }
    }
    #endregion

    #region 搜索部落
    /// <summary>
    /// 发送搜索部落请求
    /// </summary>
    /// <param name="name">部落名称</param>
    public void SendTribeSearch(string name)
    {
        NetworkingInterface.Instance.SendTribeSearch(name, TribeSearchCallBack);
    }

    private void TribeSearchCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray tribes = data["tribes"] as JArray;
        List<TribeInfo> result = new List<TribeInfo>();
        // An empty or missing tribes array gives the UI an empty list and stops early.
        if (tribes == null || tribes.Count == 0)
        {
            if (InitSearchResultUIAction != null)
            {
                InitSearchResultUIAction.Invoke(result);
                return;
            }
                
        }
        for (int i = 0; i < tribes.Count; i++)
        {
            TribeInfo info = GetTribeSimple(tribes[i].ToString());
            result.Add(info);
        }
        // Orders the results by vitality, largest first.
        SortTribeByVitality(result);
        
        if (InitSearchResultUIAction != null)
        {
            InitSearchResultUIAction.Invoke(result);
        }

    }

    /// <summary>
    /// Sorts in place over the whole list; an empty or single-item list returns at once.
    /// </summary>
    void SortTribeByVitality(List<TribeInfo> tribes)
    {
        SortTribe(0, tribes.Count - 1, tribes);
    }
    /// <summary>
    /// In-place quicksort that gives descending vitality. The pivot index draw starts at start and
    /// moves to whichever end it swaps with, and the scan stops when start meets end at the pivot's
    /// final place. Example with vitalities [1,3,2]: pivot 1 swaps with 2, giving [2,3,1], and the
    /// left part [2,3] then becomes [3,2], for a result of [3,2,1].
    /// </summary>
    void SortTribe(int start, int end, List<TribeInfo> tribes)
    {
        if (start >= end)
            return;
        int start_i = start;
        int end_j = end;
        int draw = start;
        while (end > start)
        {
            if (start == draw)
            {
                // While the pivot is on the left, an item from the right that is not larger stays
                // put; a larger one swaps with the pivot and moves to the left.
                if (tribes[end].tribe.vitality <= tribes[draw].tribe.vitality)
                {
                    end--;
                }
                else
                {
                    TribeInfo t = tribes[draw];
                    tribes[draw] = tribes[end];
                    tribes[end] = t;
                    draw = end;
                    start++;
                }
            }
            else if (end == draw)
            {
                // While the pivot is on the right, an item from the left that is not smaller stays
                // put; a smaller one swaps with the pivot and moves to the right.
                if (tribes[start].tribe.vitality >= tribes[draw].tribe.vitality)
                {
                    start++;
                }
                else
                {
                    TribeInfo s = tribes[draw];
                    tribes[draw] = tribes[start];
                    tribes[start] = s;
                    draw = start;
                    end--;
                }
            }
        }
        SortTribe(start_i, draw - 1, tribes);
        SortTribe(draw + 1, end_j, tribes);
    }
    #endregion

    #region 查询部落申请信息
    /// <summary>
    /// 发送查询部落申请信息消息
    /// </summary>
    public void SendTribeQueryJoin(int tribeId)
    {
        NetworkingInterface.Instance.SendTribeQueryJoin(tribeId, TribeQueryJoinCallBack);
    }

    private void TribeQueryJoinCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray requests = data["requests"] as JArray;
        List<TribeRequest> result = new List<TribeRequest>();
        if (requests != null && requests.Count > 0)
        {
            for (int i = 0; i < requests.Count; i++)
            {
                // Each request entry is read into an anonymous type; keys missing from an entry
                // keep their defaults of 0 or an empty string.
                var item = JsonConvert.DeserializeAnonymousType(requests[i].ToString(), new { level = 0, name = string.Empty, requestAt = 0, uid = string.Empty });
                if (item != null)
                {
                    TribeRequest request = new TribeRequest();
                    request.level = item.level;
                    request.name = item.name;
                    request.requestTime = item.requestAt;
                    request.uid = item.uid;
                    result.Add(request);
                }
            }
        }
    }
    #endregion

    #region 踢出成员
    /// <summary>
    /// 发送成员踢出请求
    /// </summary>
    /// <param name="tribeId">所在部落Id</param>
    /// <param name="memberId">踢出玩家ID</param>
    public void SendTribeKick(int tribeId, int memberId)
    {
        NetworkingInterface.Instance.SendTribeKick(tribeId, memberId);
    }
    #endregion

    #region 转让队长
    /// <summary>
    /// 发送转让队长请求
    /// </summary>
    /// <param name="memberId">受让人Id</param>
    public void SendTribeDemise(int memberId, Action<string> TribeDemiseCallBack)
    {
        NetworkingInterface.Instance.SendTribeDemise(memberId, TribeDemiseCallBack);
    }
    #endregion

    #region 退出部落
    /// <summary>
    /// 发送退出部落请求
    /// </summary>
    public void SendTribeQuit()
    {
        NetworkingInterface.Instance.SendTribeQuit(TribeQuitCallBack);
    }

    /// <summary>
    /// The reply body is ignored: the player's tribe id is reset to 0 and the tribe UI is told that
    /// no tribe is shown.
    /// </summary>
    private void TribeQuitCallBack(string strResp)
    {
        PlayerMgr.Instance.playerInfo.m_tribeId = 0;
        if (TribeUIInitUIAction!=null)
        {
            TribeUIInitUIAction.Invoke(false);
        }
    }
    #endregion

    #region 查询推荐部落
    /// <summary>
    /// 发送查询推荐部落列表请求
    /// </summary>
    public void SendQueryRecommendList()
    {
        NetworkingInterface.Instance.SendTribeRecommend(TribeRecommendCallBack);
    }
    private void TribeRecommendCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray tribes = data["tribes"] as JArray;
        List<TribeInfo> result = new List<TribeInfo>();
        // A missing or empty array still notifies the recommend UI, with an empty list.
        if (tribes != null && tribes.Count > 0)
        {
            for (int i = 0; i < tribes.Count; i++)
            {
                TribeInfo info = GetTribeSimple(tribes[i].ToString());
                result.Add(info);
            }
        }
        if (InitRecommendUIAction != null)
        {
            InitRecommendUIAction(result);
        }
    }
    #endregion
    #region 查询部落名称是否重复
    /// <summary>
    /// 发送部落名称重复检查
    /// </summary>
    /// <param name="name">部落名称</param>
    public void SendCheckNameRepeat(string name)
    {
        NetworkingInterface.Instance.SendCheckNameRepeat(name, CheckNameRepeatCallBack);
    }

    private void CheckNameRepeatCallBack(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        // bool.Parse throws if isRepeat is missing or is not a true/false value, and then
        // CheckRepeatAction is not raised.
        bool isRepeat = bool.Parse(data["isRepeat"].ToString());
        if (CheckRepeatAction!=null)
        {
            CheckRepeatAction.Invoke(isRepeat);
        }
    }
    #endregion
    #region 修改部落名称
    /// <summary>
    /// 发送部落名称修改请求
    /// </summary>
    public void SendTribeChangeName(int tribeId,string name, Action<string> TribeChangeNameCallBack)
    {
        NetworkingInterface.Instance.SendTribeChangeName(tribeId, name, TribeChangeNameCallBack);
    }
    #endregion

    /// <summary>
    /// Parses a reply containing a "tribe" object into TribeInfo and starts the member ordering.
    /// canShowTribe is cleared first so the show coroutines wait for this tribe's sort. With a
    /// missing tribe key or no members array, the flag stays false and the returned info keeps its
    /// defaults.
    /// </summary>
    public TribeInfo GetTribe(string strResp, bool checkOnline)
    {
        canShowTribe = false;
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        JToken tribe = data["tribe"];
        TribeInfo info = new TribeInfo();
        if (tribe!=null)
        {
            info.tribe.accessType = int.Parse(tribe["accessType"].ToString());
            info.tribe.badgeId = int.Parse(tribe["badge"].ToString());
            info.tribe.tribeDescription = tribe["desc"].ToString();
            info.tribe.tribeId = int.Parse(tribe["id"].ToString());
            info.tribe.tribeName = tribe["name"].ToString();
            info.tribe.requireLevel = int.Parse(tribe["requireLevel"].ToString());
            // createrId is filled from the captain uid field.
            info.tribe.createrId = int.Parse(tribe["captainUID"].ToString());

            JArray members = tribe["members"] as JArray;
            if (members!=null)
            {
                List<long> uids = new List<long>();
                for (int i = 0; i < members.Count; i++)
                {
                    // Member entries are read into an anonymous type; a missing key keeps its
                    // default of 0 or an empty string.
                    var result = JsonConvert.DeserializeAnonymousType(members[i].ToString(), new { uid = 0, name = string.Empty, level = 0, star = 0 });
                    if (result != null)
                    {
                        TribeMember member = new TribeMember();
                        member.level = result.level;
                        member.name = result.name;
                        member.uid = result.uid;
                        member.starNum = result.star;
                        info.members.Add(member);
                        uids.Add(member.uid);
                    }
                    
                }
                // memberCount is the length of the members array, including any entry that
                // deserialized to null and was skipped.
                info.tribe.memberCount = members.Count;
                // With checkOnline, the order depends on an RTM online query and finishes in a
                // coroutine after this method returns; without it, the level sort runs inside this
                // call.
                if (checkOnline)
                {
                    SingletonMonoBehaviour<Core>.Instance.StartCoroutine(SortMember(info.members, uids));
                }
                else {
                    SortMemberByLevel(info.members);
                }
                
                
            }
        }
        return info;
    }

    /// <summary>
    /// Asks RTM for the online state of the members and waits, frame by frame, for
    /// isGetOnlineMember. The flag is reset at once so a later query has to raise it again, and
    /// canShowTribe is raised only after the list is ordered.
    /// </summary>
    private IEnumerator SortMember(List<TribeMember> members, List<long> uids)
    {
        RtmMgr.Instance.GetOnLinePlayer(uids);
        yield return new WaitUntil(() => { return RtmMgr.Instance.isGetOnlineMember; });
        RtmMgr.Instance.isGetOnlineMember = false;
        int start = 0;
        int end = members.Count - 1;
        if (onlineMembers == null) { onlineMembers = new List<long>(); }
        Sort(start, end, members, onlineMembers);
        canShowTribe = true;
    }

    /// <summary>
    /// Quicksort that puts online members before offline ones and, within the same status, higher
    /// levels first. The pivot-moving scan is the same as SortTribe. It also sets isOnline: each
    /// element is set either as a pivot after its partition or as a single-element range here. An
    /// empty or out-of-range index is skipped by the bounds checks.
    /// </summary>
    private void Sort(int start, int end, List<TribeMember> members, List<long> userStatus)
    {
        if (start >= end)
        {
            if (start < members.Count && start >= 0)
            {
                members[start].isOnline = userStatus.Contains(members[start].uid);
            }
            if (end < members.Count && end >= 0)
            {
                members[end].isOnline = userStatus.Contains(members[end].uid);
            }
            return;
        }
        int start_i = start;
        int end_j = end;
        int draw = start;
        while (end > start)
        {
            if (start == draw)
            {
                // The pivot sits left, so the right item moves past it when it is online and the
                // pivot is not, or when both share a status and the right item has a higher level.
                if ((userStatus.Contains(members[end].uid) &&
                    !userStatus.Contains(members[draw].uid)) ||
                    ((userStatus.Contains(members[end].uid) == userStatus.Contains(members[draw].uid)) &&
                    members[end].level > members[draw].level))
                {
                    TribeMember t = members[draw];
                    members[draw] = members[end];
                    members[end] = t;
                    draw = end;
                    start++;
                }
                else
                {
                    end--;
                }
            }
            else if (end == draw)
            {
                // Mirror of the test above: the left item moves right of the pivot when it is
                // offline while the pivot is online, or when both share a status and the left item
                // has a lower level.
                if ((!userStatus.Contains(members[start].uid) &&
                    userStatus.Contains(members[draw].uid)) ||
                    ((userStatus.Contains(members[start].uid) == userStatus.Contains(members[draw].uid)) &&
                    members[start].level < members[draw].level))
                {
                    TribeMember s = members[draw];
                    members[draw] = members[start];
                    members[start] = s;
                    draw = start;
                    end--;
                }
                else
                {
                    start++;
                }
            }
        }
        // The pivot is now at its final index, so its online state is recorded before recursing
        // into both sides.
        members[draw].isOnline = userStatus.Contains(members[draw].uid);
        Sort(start_i, draw - 1, members, userStatus);
        Sort(draw + 1, end_j, members, userStatus);
    }

    /// <summary>
    /// Orders by level only and leaves every isOnline at its default of false; canShowTribe is set
    /// in the same call.
    /// </summary>
    private void SortMemberByLevel(List<TribeMember> members)
    {
        int start = 0;
        int end = members.Count - 1;
        Sort(start, end, members);
        canShowTribe = true;
    }
    /// <summary>
    /// Same in-place quicksort as SortTribe, ordering members by descending level.
    /// </summary>
    private void Sort(int start, int end, List<TribeMember> members)
    {
        if (start >= end)
            return;
        int start_i = start;
        int end_j = end;
        int draw = start;
        while (end > start)
        {
            if (start == draw)
            {
                if (members[end].level > members[draw].level)
                {
                    TribeMember t = members[draw];
                    members[draw] = members[end];
                    members[end] = t;
                    draw = end;
                    start++;
                }
                else
                {
                    end--;
                }
            }
            else if (end == draw)
            {
                if (members[start].level < members[draw].level)
                {
                    TribeMember s = members[draw];
                    members[draw] = members[start];
                    members[start] = s;
                    draw = start;
                    end--;
                }
                else
                {
                    start++;
                }
            }
        }
        Sort(start_i, draw - 1, members);
        Sort(draw + 1, end_j, members);
    }

    /// <summary>
    /// Reads the short tribe form used in search and recommend lists, with no members. A reply that
    /// is not a JSON object returns a TribeInfo with default fields.
    /// </summary>
    public TribeInfo GetTribeSimple(string strResp)
    {
        JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
        TribeInfo info = new TribeInfo();
        if (data != null)
        {
            info.tribe.badgeId = int.Parse(data["badge"].ToString());
            info.tribe.tribeId = int.Parse(data["id"].ToString());
            info.tribe.tribeName = data["name"].ToString();
            info.tribe.requireLevel = int.Parse(data["requireLevel"].ToString());
            info.tribe.memberCount = int.Parse(data["membersCount"].ToString());
            // vitality is filled from the updateAt value, which SortTribeByVitality then orders
            // by.
            info.tribe.vitality = int.Parse(data["updateAt"].ToString());
        }
        return info;
    }

    #region 历史消息

    /// <summary>
    /// Requests history from RTM and starts a 15-second timer. If GotHistory is still false when
    /// the timer ends, the UI gets an empty list.
    /// </summary>
    public void SendTribeChatHistory()
    {
        RtmMgr.Instance.GetTribeHistoryMsg(PlayerMgr.Instance.playerInfo.m_tribeId);
        SingletonMonoBehaviour<Core>.Instance.StartCoroutine(WaitToProtect());
    }

    IEnumerator WaitToProtect()
    {
        yield return new WaitForSeconds(15);
        if (!Singleton<TribeMgr>.Instance.GotHistory)
        {
            if (InitChatHistoryAction != null)
            {
                InitChatHistoryAction.Invoke(new List<ChatData>());
            }
        }
        
    }

    /// <summary>
    /// Keeps only messages whose Mtype equals 99 and cuts the name and sentence out of the text by
    /// fixed offsets from the commas. For a text shaped like {"uid":5,"name":"Bo","sentence":"hi"},
    /// info begins at name":", giving the name Bo (skip 7 characters, stop one before the next
    /// comma) and the sentence hi (13 past that comma, dropping the last 2 characters). Messages
    /// without "name" at that spot are dropped, and the kept list is reversed from its received
    /// order.
    /// </summary>
    public void GetTribeHistoryCallBack(MsgResultGroup result)
    {
        List<ChatData> chats = new List<ChatData>();
        for (int i = 0; i < result.Msgs.Count; i++)
        {
            if (result.Msgs[i].Mtype != 99)
            {
                continue;
            }
            ChatData chat = new ChatData();
            chat.m_chatType = ChatItemType.Dialogue;
            chat.m_memberId = (int)result.Msgs[i].From_uid;
            string[] arr = result.Msgs[i].Msg.Split(new char[] { ',' });
            // Substring throws if fewer than four characters follow the first comma plus two, or
            // if the text has no comma and the offsets run past its end.
            if (result.Msgs[i].Msg.Substring(result.Msgs[i].Msg.IndexOf(',') + 2, 4) == "name")
            {
                string info = result.Msgs[i].Msg.Substring(result.Msgs[i].Msg.IndexOf(',') + 2, result.Msgs[i].Msg.Length - result.Msgs[i].Msg.IndexOf(',') - 2);

                chat.m_memberName = info.Substring(7, info.IndexOf(',') - 8);
                chat.m_time = result.Msgs[i].Mtime;
                chat.m_sentence = info.Substring(info.IndexOf(',') + 13, info.Length - info.IndexOf(',') - 15);
                chats.Add(chat);
            }
            
        }
        chats.Reverse();
        
        Loom.QueueOnMainThread(() => {
            if (InitChatHistoryAction != null) { InitChatHistoryAction.Invoke(chats); }
        });
    }
    #endregion
    /// <summary>
    /// Has the same effect as TribeQuitCallBack; the data argument is not read.
    /// </summary>
    public void QuitTribe(JObject data)
    {
        PlayerMgr.Instance.playerInfo.m_tribeId = 0;
        if (TribeUIInitUIAction != null)
        {
            TribeUIInitUIAction.Invoke(false);
        }
    }

    #region 求婚
    /// <summary>
    /// 发送求婚请求
    /// </summary>
    /// <param name="memberId">求婚玩家ID</param>
    /// <param name="giftId">赠送信物ID</param>
    public void SendProPose(int memberId, int giftId)
    {
        
    }
    #endregion

    /// <summary>
    /// Empties the online list, badge map and badge id cache so that a new login starts fresh.
    /// </summary>
    void _Clear()
    {
        onlineMembers.Clear();
        m_badgeConfig.Clear();
        m_badgeIds.Clear();
    }
    /// <summary>
    /// 登陆成功
    /// </summary>
    public void OnLoginSuc(JObject data)
    {
        _Clear();
        JToken config = data["tribeBadgeConfig"];
        if (config!=null)
        {
            // The badges object maps string keys to paths; each key must parse as an int, and two
            // keys parsing to the same number make Dictionary.Add throw partway through loading.
            var all = JsonConvert.DeserializeObject<Dictionary<string, string>>(config["badges"].ToString());
            foreach (var item in all)
            {
                m_badgeConfig.Add(int.Parse(item.Key), item.Value);
            }
        }
    }
}

/// <summary>
/// Pairs a tribe's base fields with its member list; both start as empty objects, so parsers can
/// fill them without null checks.
/// </summary>
public class TribeInfo
{
    public TribeBaseInfo tribe = new TribeBaseInfo();
    public List<TribeMember> members = new List<TribeMember>();
}

/// <summary>
/// 部落成员基本资料
/// </summary>
public class TribeMember
{
    public int level = 0;
    public string name;
    public int uid = 0;
    /// <summary>
    /// True only after the online-aware Sort has run; the level-only path leaves it false.
    /// </summary>
    public bool isOnline;
    public int partnerId = 0;
    public string partner;
    public int relate = 0;
    public int starNum = 0;
}

/// <summary>
/// 部落基本资料
/// </summary>
public class TribeBaseInfo
{
    public int createrId = 0;//部落创建者Id
    public int tribeId = 0;//部落Id
    public string tribeName;//部落名称
    public string tribeDescription;//部落简短描述
    public int badgeId = 0;//队标Id
    public int accessType = 0;//准入方式
    public int requireLevel = 0;//准入模式为等级后，所要求的等级
    public int memberCount = 0;//部落人数
    /// <summary>
    /// Holds the updateAt value read by GetTribeSimple and sets the order of search results,
    /// largest first.
    /// </summary>
    public int vitality;
}

/// <summary>
/// 申请加入部落
/// </summary>
public class TribeRequest
{
    public string name = string.Empty;
    public int level = 0;
    /// <summary>
    /// Copied from the request's requestAt value.
    /// </summary>
    public int requestTime = 0;
    /// <summary>
    /// Kept as a string here, unlike the int uid of TribeMember.
    /// </summary>
    public string uid = string.Empty;
}
/// <summary>
/// When a team-explore invite message is parsed, only mapGroupId is filled.
/// </summary>
public class TribeExploreTeam
{
    public Dictionary<int, DinosaurBaseConfigData> dinos = new Dictionary<int, DinosaurBaseConfigData>();
    public Dictionary<int, string> membersName = new Dictionary<int, string>();
    public string id;
    public int mapGroupId;
    public int leader;
    public int time;
    public int createtime;
    public int starttime;
    public bool isOpen;
    public int myDinoId;
    public TeamStatus status;
}
public class TribeExploreTeamInvite
{
    public int leader;
    public int time;
    public string name;
    public string id;
    public int mapGroupId;
}
