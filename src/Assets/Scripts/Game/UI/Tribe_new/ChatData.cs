/*
 * Plain data for one tribe chat entry; its type decides which of the other fields TribeChatItem
 * reads.
 */
using System.Collections.Generic;

public class ChatData
{
    public ChatItemType m_chatType;
    public int m_memberId;
    public string m_memberName;
    public string m_sentence;
    public int m_time;
    public string m_head;
    public Dictionary<int, int> m_items;
    public TribeMemberRequest m_request;
    public TribeExploreTeam m_team;
}
