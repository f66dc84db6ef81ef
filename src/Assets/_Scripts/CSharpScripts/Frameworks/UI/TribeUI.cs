/*
 * Drives the tribe panel. OnEnter subscribes handlers to the tribe, request and team-explore
 * managers and to MsgMgr, and Unload detaches them, clears the request manager's lists and resets
 * the managers' "got" flags. One of two tab-item lists is active, chosen by tribe membership:
 * entry 0, entry 1, entry 2 and the last entry back the different tabs, and manager callbacks push
 * data into the matching entry. Chat history is shown by a coroutine that waits for request and
 * team data, then merges those entries into the chat list by time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class TribeUI : BaseUI
{
    public static TribeUI Instance;

    /// <summary>
    /// Tab items shown when the player has no tribe; the member list below replaces it for tribe
    /// members, and m_curTribeItems points at one of the two.
    /// </summary>
    public List<TribeTabItem> m_aloneTribeItems;
    public List<TribeTabItem> m_memberTribeItems;

    /// <summary>
    /// One-shot override for the close button; InitClear drops it on every tab rebuild.
    /// </summary>
    public Action CloseFunc;

    private string m_name;
    private GameObject m_aloneTabRoot;
    private GameObject m_memberTabRoot;
    private Text m_textTitle;
    private Text m_tip;
    private GameObject m_btnKick;

    private GameObject m_info;
    private TribeInfoUI m_tribeInfo;

    public TribeTab CurTab
    {
        get
        {
            return m_curTab;
        }
        set
        {
            // Every tab change hides the kick button.
            m_btnKick.SetActive(false);
            m_curTab = value;
        }
    }

    /// <summary>
    /// Keep the history queries from being sent again; both are reset by Unload and by
    /// InitJoinInResultUI.
    /// </summary>
    private bool m_hasShowChatHistory;
    private bool m_hasShowMyRequestHistory;

    private List<TribeTabItem> m_curTribeItems;
    private TribeTab m_curTab;

    public TribeUI()
    {
    }

    //msg
    public void ChangeTab(params object[] objs)
    {
        // The argument's text is parsed as an integer and cast, so only a numeric value works
        // here, unlike OnEnter, which uses Enum.Parse.
        TribeTab tab = (TribeTab)int.Parse(objs[ 0 ].ToString());
        CurTab = tab;
    }

    //ui
    private void Awake()
    {
        // Only the most recent instance is reachable here; Unload sets it back to null.
        Instance = this;

        m_aloneTabRoot = transform.Find("aloneTabRoot").gameObject;
        m_memberTabRoot = transform.Find("memberTabRoot").gameObject;
        m_textTitle = transform.Find("Title/title").GetComponent<Text>();
        m_tip = transform.Find("Tip/Text").GetComponent<Text>();
        m_btnKick = transform.Find("kick").gameObject;
        m_info = transform.Find("Title/info").gameObject;
        m_tribeInfo = transform.Find("TeamInfoDetail").GetComponent<TribeInfoUI>();
    }

    public override void OnEnter( params object[] objs )
    {
        // The base call shows the panel before any handler is attached or any tab is built.
        base.OnEnter(objs);

        //msg
        TribeTeamExploreMgr.Instance.RemoveTeamAction += RemoveTeam;
        TribeTeamExploreMgr.Instance.RemoveDinoAction += RemoveDino;
        TribeTeamExploreMgr.Instance.AddDinoAction += AddDino;
        TribeTeamExploreMgr.Instance.TribeInviteAction += InitMyTribeForExplore;
        TribeTeamExploreMgr.Instance.TribeUIAddMessageAction += AddNewMessage;
        TribeTeamExploreMgr.Instance.m_tribeUIShow = true;

        TribeMgr.Instance.UpdataTribeNameAction += UpdataTribeName;
        TribeMgr.Instance.AddNewMessageAction += AddNewMessage;
        TribeMgr.Instance.AddMemberAction += AddMember;
        TribeMgr.Instance.RemoveMemberAction += RemoveMember;
        TribeMgr.Instance.InitJoinInResultUIAction += InitJoinInResultUI;
        TribeMgr.Instance.InitSearchResultUIAction += InitSearchResultUI;
        TribeMgr.Instance.InitTribeDetailResultUIAction += InitTribeDetailResultUI;
        TribeMgr.Instance.TribeUIInitUIAction += InitUI;
        TribeMgr.Instance.InitRecommendUIAction += InitRecommendUI;
        TribeMgr.Instance.CheckRepeatAction += CheckRepeat;
        TribeMgr.Instance.InitChatHistoryAction += InitChatHistory;

        TribeRequestMgr.Instance.AddNewMessageAction += AddNewMessage;
        TribeRequestMgr.Instance.AddNewMyRequestAction += AddNewMyRequest;
        TribeRequestMgr.Instance.GetSupportAction += GetSupport;

        MsgMgr.Instance.Attach(MsgType.ChangeTab, ChangeTab);
        MsgMgr.Instance.Attach(MsgType.UpdataMemberCount, UpdataMemberCount);
        MsgMgr.Instance.Attach(MsgType.HideKick, HideKick);

        // With exactly one argument, only the MyRequest tab is built; any other tab value leaves
        // the panel with subscriptions but no tab initialised. With no arguments, the tab list
        // follows whether the player's tribe id is non-zero.
        if (objs != null && objs.Length == 1)
        {
            TribeTab tab = (TribeTab)Enum.Parse(typeof(TribeTab), objs[ 0 ].ToString());
            if (tab == TribeTab.MyRequest)
            {
                InitUIMyRequest();
            }
        }
        else
        {
            InitUI(PlayerMgr.Instance.playerInfo.m_tribeId != 0);
        }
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
        // Unload can run twice, here and again from OnDestroy when BaseUI destroys the object;
        // removing a handler that is not subscribed leaves a C# delegate unchanged.
        Unload();
    }

    private void OnDestroy()
    {
        Unload();
    }

    private void Unload()
    {
        Instance = null;
        TribeTeamExploreMgr.Instance.RemoveTeamAction -= RemoveTeam;
        TribeTeamExploreMgr.Instance.RemoveDinoAction -= RemoveDino;
        TribeTeamExploreMgr.Instance.AddDinoAction -= AddDino;
        TribeTeamExploreMgr.Instance.TribeInviteAction -= InitMyTribeForExplore;
        TribeTeamExploreMgr.Instance.TribeUIAddMessageAction -= AddNewMessage;
        TribeTeamExploreMgr.Instance.m_tribeUIShow = false;

        TribeMgr.Instance.UpdataTribeNameAction -= UpdataTribeName;
        TribeMgr.Instance.AddNewMessageAction -= AddNewMessage;
        TribeMgr.Instance.AddMemberAction -= AddMember;
        TribeMgr.Instance.RemoveMemberAction -= RemoveMember;
        TribeMgr.Instance.InitJoinInResultUIAction -= InitJoinInResultUI;
        TribeMgr.Instance.InitSearchResultUIAction -= InitSearchResultUI;
        TribeMgr.Instance.InitTribeDetailResultUIAction -= InitTribeDetailResultUI;
        TribeMgr.Instance.TribeUIInitUIAction -= InitUI;
        TribeMgr.Instance.InitRecommendUIAction -= InitRecommendUI;
        TribeMgr.Instance.CheckRepeatAction -= CheckRepeat;
        TribeMgr.Instance.InitChatHistoryAction -= InitChatHistory;

        TribeRequestMgr.Instance.AddNewMessageAction -= AddNewMessage;
        TribeRequestMgr.Instance.AddNewMyRequestAction -= AddNewMyRequest;
        TribeRequestMgr.Instance.GetSupportAction -= GetSupport;

        MsgMgr.Instance.Detach(MsgType.ChangeTab, ChangeTab);
        MsgMgr.Instance.Detach(MsgType.UpdataMemberCount, UpdataMemberCount);
        MsgMgr.Instance.Detach(MsgType.HideKick, HideKick);

        // Cached request data is discarded so that the next opening queries it fresh.
        TribeRequestMgr.Instance.tribeRequests.Clear();
        TribeRequestMgr.Instance.myTribeRequests.Clear();
        TribeRequestMgr.Instance.requests.Clear();
        TribeRequestMgr.Instance.myRequests.Clear();

        m_hasShowChatHistory = false;
        m_hasShowMyRequestHistory = false;

        // Reset so that ShowHistory waits for new responses next time.
        TribeRequestMgr.Instance.GotRequests = false;
        TribeTeamExploreMgr.Instance.GotTeams = false;
        TribeMgr.Instance.GotHistory = false;
    }

    public void InitUI(bool inTribe)
    {
        // Clears CloseFunc and hides every tab item in both lists before the new set is chosen.
        InitClear();
        
        if (inTribe)
        {
            m_memberTabRoot.SetActive(true);
            m_aloneTabRoot.SetActive(false);
            m_curTribeItems = m_memberTribeItems;
            
            //refresh m_name
            if (TribeMgr.Instance.MyTribe != null)
            {
                // Without a MyTribe, the title keeps whatever m_name held before, which may still
                // be null.
                m_name = TribeMgr.Instance.MyTribe.tribe.tribeName;
            }
            m_textTitle.text = m_name;
        }
        else
        {
            m_memberTabRoot.SetActive(false);
            m_aloneTabRoot.SetActive(true);
            m_curTribeItems = m_aloneTribeItems;
            m_textTitle.text = "Tribes";
        }

        // Entry 0 is the default tab in both lists.
        m_curTribeItems[ 0 ].InitUI();

        //chat first
        if (inTribe && !m_hasShowChatHistory)
        {
            TribeMgr.Instance.SendTribeChatHistory();
            TribeRequestMgr.Instance.SendQueryRequest();
            TribeRequestMgr.Instance.SendQueryMyRequestData(RequestType.All);

            // Team-explore data is requested only when the config says that feature has started.
            if (ConfigDataMgr.Instance.CheckTeamExploreStart())
            {
                TribeTeamExploreMgr.Instance.SendTeamSurvivalQuery();
                TribeTeamExploreMgr.Instance.SendTeamListHistory();
            }
        }
        m_tip.text = m_curTribeItems[ 0 ].GetTip();
        m_hasShowChatHistory = true;
    }

    public void InitUIMyRequest()
    {
        InitClear();

        // The My Request view always uses the member list, whatever the tribe id.
        m_memberTabRoot.SetActive(true);
        m_aloneTabRoot.SetActive(false);
        m_curTribeItems = m_memberTribeItems;

        m_curTribeItems[ 2 ].InitUI();

        if (!m_hasShowMyRequestHistory)
        {
            TribeRequestMgr.Instance.SendQueryMyRequest(RequestType.All, null);

            if (ConfigDataMgr.Instance.CheckTeamExploreStart())
            {
                TribeTeamExploreMgr.Instance.SendTeamSurvivalQuery();
                TribeTeamExploreMgr.Instance.SendGetMyTeamsHistory();
                TribeTeamExploreMgr.Instance.SendInviteList();
            }
            else
            {
                // No team query is sent in this case, so both flags are marked as received
                // directly.
                TribeTeamExploreMgr.Instance.GotMyTeam = true;
                TribeTeamExploreMgr.Instance.GotMyInvite = true;
            }
        }

        //refresh m_name
        if (TribeMgr.Instance.MyTribe != null)
        {
            m_name = TribeMgr.Instance.MyTribe.tribe.tribeName;
        }

        m_textTitle.text = m_name;

        m_tip.text = m_curTribeItems[ 2 ].GetTip();
        // Fed an empty list; the entries arrive later through AddNewMyRequest and GetSupport,
        // which only forward once the flag below is set.
        m_curTribeItems[ 2 ].ShowHistory(new List<ChatData>());
        m_hasShowMyRequestHistory = true;
    }
    
    private void InitClear()
    {
        CloseFunc = null;

        for (int i = 0; i < m_aloneTribeItems.Count; i++)
        {
            m_aloneTribeItems[ i ].Hide();
        }
        for (int i = 0; i < m_memberTribeItems.Count; i++)
        {
            m_memberTribeItems[ i ].Hide();
        }

        m_info.SetActive(false);
    }

    public void OnBtnTribeClick()
    {
        // The early return relies on CurTab, which these button handlers do not set; it changes
        // through the ChangeTab message or InitMyTribeForExplore.
        if (CurTab == TribeTab.Tribe)
        {
            return;
        }

        InitClear();

        m_curTribeItems[ 0 ].InitUI();
        m_info.SetActive(false);

        m_tip.text = m_curTribeItems[ 0 ].GetTip();
    }

    public void OnBtnChatClick()
    {
        if (CurTab == TribeTab.Chat)
        {
            return;
        }
        InitClear();

        m_curTribeItems[ 0 ].InitUI();
        m_info.SetActive(false);

        m_tip.text = m_curTribeItems[ 0 ].GetTip();

        // Unlike InitUI, this path does not request my-request data or the team survival query.
        if (!m_hasShowChatHistory)
        {
            TribeMgr.Instance.SendTribeChatHistory();
            TribeRequestMgr.Instance.SendQueryRequest();

            if (ConfigDataMgr.Instance.CheckTeamExploreStart())
            {
                TribeTeamExploreMgr.Instance.SendTeamListHistory();
            }

            m_hasShowChatHistory = true;
        }

    }

    public void OnBtnCreateClick()
    {
        if (CurTab == TribeTab.Create)
        {
            return;
        }

        InitClear();

        m_curTribeItems[ 1 ].InitUI();
        m_info.SetActive(false);

        m_tip.text = m_curTribeItems[ 1 ].GetTip();
    }

    public void OnBtnMyTribeClick()
    {
        if (CurTab == TribeTab.MyTribe)
        {
            return;
        }
        InitClear();

        m_curTribeItems[ 1 ].InitUI();
        // The info element is shown only on this tab.
        m_info.SetActive(true);
        m_tip.text = m_curTribeItems[ 1 ].GetTip();
    }

    public void OnBtnMyRequestClick()
    {
        if (CurTab == TribeTab.MyRequest)
        {
            return;
        }
        InitClear();

        m_curTribeItems[ 2 ].InitUI();
        m_info.SetActive(false);
        m_tip.text = m_curTribeItems[ 2 ].GetTip();

        if (!m_hasShowMyRequestHistory)
        {
            TribeRequestMgr.Instance.SendQueryMyRequest(RequestType.All, null);

            if (ConfigDataMgr.Instance.CheckTeamExploreStart())
            {
                TribeTeamExploreMgr.Instance.SendGetMyTeamsHistory();
                TribeTeamExploreMgr.Instance.SendInviteList();
            }
            else
            {
                TribeTeamExploreMgr.Instance.GotMyTeam = true;
                TribeTeamExploreMgr.Instance.GotMyInvite = true;
            }

            m_curTribeItems[ 2 ].ShowHistory(new List<ChatData>());
            m_hasShowMyRequestHistory = true;
        }
    }

    public void OnBtnSearchClick()
    {
        if (CurTab == TribeTab.Search)
        {
            return;
        }
        InitClear();

        // The search tab is always the last entry of whichever list is active.
        m_curTribeItems[ m_curTribeItems.Count - 1 ].InitUI();
        m_info.SetActive(false);
        m_tip.text = m_curTribeItems[ m_curTribeItems.Count - 1 ].GetTip();
    }

    //msg
    public void InitJoinInResultUI(TribeInfo tribe)
    {
        // Joining stores the tribe id and resets every history flag so that InitUI(true) sends all
        // first-time queries again and ShowHistory waits for fresh data.
        PlayerMgr.Instance.playerInfo.m_tribeId = tribe.tribe.tribeId;
        m_name = tribe.tribe.tribeName;

        m_hasShowChatHistory = false;
        m_hasShowMyRequestHistory = false;
        TribeRequestMgr.Instance.GotRequests = false;
        TribeTeamExploreMgr.Instance.GotTeams = false;
        TribeMgr.Instance.GotHistory = false;

        InitUI(true);
    }

    public void AddNewMessage(ChatData chat)
    {
        // Goes to entry 0 whatever tab is showing.
        m_curTribeItems[ 0 ].UpdateUI(chat);
    }

    public void AddNewMyRequest(ChatData chat)
    {
        // Messages arriving before the my-request history view has been built are dropped.
        if (m_hasShowMyRequestHistory)
        {
            m_curTribeItems[ 2 ].UpdateUI(chat);
        }
    }

    public void GetSupport(ChatData chat)
    {
        if (m_hasShowMyRequestHistory)
        {
            m_curTribeItems[ 2 ].UpdateUI(chat);
        }
    }

    public void RemoveMember(int uid)
    {
        // Member changes are applied only while the My Tribe tab is current; otherwise they are
        // ignored.
        if (CurTab == TribeTab.MyTribe)
        {
            m_curTribeItems[ 1 ].RemoveMember(uid);
        }
    }

    public void AddMember(int uid)
    {
        if (CurTab == TribeTab.MyTribe)
        {
            m_curTribeItems[ 1 ].AddMember(uid);
        }
    }
    public void InitSearchResultUI(List<TribeInfo> tribes)
    {
        // Results go to the search entry or the My Tribe entry depending on the current tab; on
        // any other tab they are dropped.
        if (CurTab == TribeTab.Search)
        {
            m_curTribeItems[ m_curTribeItems.Count - 1 ].UpdateUI(tribes);
        }
        else if (CurTab == TribeTab.MyTribe)
        {
            m_curTribeItems[ 1 ].UpdateUI(tribes);
        }
    }

    public void InitTribeDetailResultUI(TribeInfo tribe)
    {
        m_tribeInfo.Init(tribe, true);
    }

    public void InitRecommendUI(List<TribeInfo> tribes)
    {
        m_curTribeItems[ 0 ].UpdateUI(tribes);
    }

    public void InitChatHistory(List<ChatData> chats)
    {
        // Runs as a coroutine because it may have to wait for request and team data to arrive.
        StartCoroutine(ShowHistory(chats));
    }

    private IEnumerator ShowHistory(List<ChatData> chats)
    {

        // GotHistory makes only the first delivery render; later calls do nothing until Unload or
        // InitJoinInResultUI clears the flag.
        if (!TribeMgr.Instance.GotHistory)
        {
            TribeMgr.Instance.GotHistory = true;

            // Waits for request data, then clears the flag so the next history load waits again.
            yield return new WaitUntil(() => TribeRequestMgr.Instance.GotRequests);
            TribeRequestMgr.Instance.GotRequests = false;

            if (ConfigDataMgr.Instance.CheckTeamExploreStart())
            {
                // Team data is awaited only when team explore has started; otherwise GetTeamList
                // is used as it stands.
                yield return new WaitUntil(() => TribeTeamExploreMgr.Instance.GotTeams);
                TribeTeamExploreMgr.Instance.GotTeams = false;
            }

            SortChat(chats, TribeRequestMgr.Instance.tribeRequests, TribeTeamExploreMgr.Instance.GetTeamList());

            m_curTribeItems[ 0 ].ShowHistory(chats);
        }
    }

    /// <summary>
    /// Merges request and team entries into the chat list as ChatData items, in place. The merge
    /// keeps the result in time order only if all three lists are already sorted by ascending time.
    /// Teams are compared by createtime, but the inserted item's m_time comes from the team's time
    /// field.
    /// </summary>
    private void SortChat(List<ChatData> chats, List<TribeMemberRequest> requests, List<TribeExploreTeam> teams)
    {
        // Nothing to merge when both requests and teams are absent or empty.
        if (requests == null || requests.Count == 0)
        {
            if (teams == null ||teams.Count==0)
            {
                return;
            }
        }

        bool requestShow = true;
        bool exploreShow = true;

        if (requests.Count == 0)
        {
            requestShow = false;
        }
        if (teams.Count == 0)
        {
            exploreShow = false;
        }

        int curRequestIndex = 0;
        int curExploreTeamIndex = 0;

        //sort with chats
        for (int i = 0; i < chats.Count; i++)
        {
            if (requestShow && curRequestIndex < requests.Count && chats[ i ].m_time > requests[ curRequestIndex ].request.time)
            {
                // When a request and a team both precede the chat, the one with the earlier time
                // is inserted first; a tie goes to the request.
                if (!exploreShow || curExploreTeamIndex >= teams.Count || teams[ curExploreTeamIndex ].createtime >= requests[ curRequestIndex ].request.time)
                {
                    ChatData chat = new ChatData();
                    chat.m_chatType = ChatItemType.AskFor;
                    chat.m_time = requests[ curRequestIndex ].request.time;
                    chat.m_request = requests[ curRequestIndex ];
                    chats.Insert(i, chat);
                    ++curRequestIndex;
                }
            }

            if (exploreShow && curExploreTeamIndex < teams.Count && chats[ i ].m_time > teams[ curExploreTeamIndex ].createtime)
            {
                if (!requestShow || curRequestIndex >= requests.Count || requests[ curRequestIndex ].request.time >= teams[ curExploreTeamIndex ].createtime)
                {
                    ChatData chat = new ChatData();
                    chat.m_chatType = ChatItemType.TeamExplore;
                    chat.m_time = teams[ curExploreTeamIndex ].time;
                    chat.m_team = teams[ curExploreTeamIndex ];
                    chats.Insert(i, chat);
                    ++curExploreTeamIndex;
                }
            }
        }

        // Requests later than every chat are appended, with any remaining teams that were created
        // earlier placed before them.
        if (curRequestIndex < requests.Count)
        {
            for (; curRequestIndex < requests.Count; curRequestIndex++)
            {
                if (exploreShow && curExploreTeamIndex < teams.Count && requests[ curRequestIndex ].request.time > teams[ curExploreTeamIndex ].createtime)
                {
                    ChatData chat = new ChatData();
                    chat.m_chatType = ChatItemType.TeamExplore;
                    chat.m_time = teams[ curExploreTeamIndex ].time;
                    chat.m_team = teams[ curExploreTeamIndex ];
                    chats.Add(chat);
                    ++curExploreTeamIndex;
                    // Cancels the loop's increment, so the same request is checked again against
                    // the next team after that team has been appended.
                    --curRequestIndex;
                    continue;
                }

                ChatData ask = new ChatData();
                ask.m_chatType = ChatItemType.AskFor;
                ask.m_time = requests[ curRequestIndex ].request.time;
                ask.m_request = requests[ curRequestIndex ];
                chats.Add(ask);
            }
        }

        // Any teams still left are newer than everything else and go at the end.
        if (curExploreTeamIndex < teams.Count)
        {
            for (; curExploreTeamIndex < teams.Count; curExploreTeamIndex++)
            {
                ChatData chat = new ChatData();
                chat.m_chatType = ChatItemType.TeamExplore;
                chat.m_time = teams[ curExploreTeamIndex ].time;
                chat.m_team = teams[ curExploreTeamIndex ];
                chats.Add(chat);
            }
        }
    }

    public void CheckRepeat(bool isRepeat)
    {
        m_curTribeItems[ 1 ].CheckRepeat(isRepeat);
    }

    public void HideKick(params object[] objs)
    {
        m_btnKick.SetActive(false);
    }

    public void UpdataMemberCount(params object[] objs)
    {
        // Shows the count against the configured maximum, e.g. an argument of 12 with a maximum of
        // 30 gives "12/30".
        m_tip.text = int.Parse(objs[ 0 ].ToString()) + "/" + ConfigDataMgr.Instance.tribeMaxMembersSize;
    }

    public void UpdataTribeName()
    {
        m_textTitle.text = TribeMgr.Instance.MyTribe.tribe.tribeName;
    }

    public void InitMyTribeForExplore(int star)
    {
        // The tab item that is currently showing is hidden before the view switches to My Tribe.
        if (CurTab == TribeTab.Chat)
        {
            m_curTribeItems[ 0 ].Hide();
        }
        else if(CurTab == TribeTab.MyRequest)
        {
            m_curTribeItems[ 2 ].Hide();
        }

        // Setting CurTab also hides the kick button.
        CurTab = TribeTab.MyTribe;
        // Entry 1 must be a TribeTabItemMyTribe, which in practice means the member list;
        // otherwise the as-cast yields null and the call that follows throws.
        m_curTribeItems[ 1 ].Hide();
        (m_curTribeItems[ 1 ] as TribeTabItemMyTribe).UpdateUI(true, star);
        m_info.SetActive(false);

        m_tip.text = m_curTribeItems[ 1 ].GetTip();
    }
    
    public void OnBtnCloseClick()
    {
        // A set CloseFunc takes over the close button once and is then cleared; without it, the
        // panel exits and the main UI opens.
        if (CloseFunc != null)
        {
            CloseFunc();
            CloseFunc = null;
        }
        else
        {
            UIMgr.Instance.Exit();
            UIMgr.Instance.OpenUI(UIResource.MainUI);
        }
    }

    private void RemoveTeam(TribeTeamExploreItem team)
    {
        // The parent container is shortened by the item's height before the item is destroyed,
        // when it has a length controller.
        var lengthControler = team.transform.parent.GetComponent<ContentDynamicRegulationLength>();
        if (lengthControler != null)
        {
            lengthControler.AddLength( -team.gameObject.GetComponent<RectTransform>().rect.height );
        }

        Destroy(team.gameObject);
    }

    private void RemoveDino( TribeTeamExploreItem team , int playerId)
    {
        team.RemoveDino(playerId);
    }

    private void AddDino(TribeTeamExploreItem team, int playerId, DinosaurBaseConfigData dino)
    {
        team.AddDino(playerId,dino);
    }
}
