using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chat tab. Opening it first resets through Hide, then marks itself selected and sends ChangeTab
/// with 3. If the player has a tribe, it sets the tip to the online count over the member limit and
/// the title to the tribe name. Incoming messages and history are passed on to the TribeChatUI on
/// m_chatUI.
/// </summary>
public class TribeTabItemChat : TribeTabItem
{
    public GameObject m_chatUI;
    public override void InitUI()
    {
        Hide();
        base.InitUI();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, 3);

        if(Singleton<TribeMgr>.Instance.MyTribe != null)
        {
            // When MyTribe is null, the tip and title keep their last values.
            m_tip = "Online : " + Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount + "/" + Singleton<ConfigDataMgr>.Instance.tribeMaxMembersSize;
            m_title = Singleton<TribeMgr>.Instance.MyTribe.tribe.tribeName;
        }
        m_chatUI.SetActive(true);
    }
    public override void UpdateUI(ChatData chat)
    {
        m_chatUI.GetComponent<TribeChatUI>().AddMsg(chat, false, true);
    }

    public override void ShowHistory(List<ChatData> chats)
    {
        m_chatUI.GetComponent<TribeChatUI>().ShowHistory(chats, true);
    }

    public override void Hide()
    {
        base.Hide();
        // The chat contents are cleared only when the player is not in a tribe. Otherwise they
        // stay for the next time the tab opens.
        if (PlayerMgr.Instance.playerInfo.m_tribeId == 0)
        {
            m_chatUI.GetComponent<TribeChatUI>().Hide();
        }
        m_chatUI.SetActive(false);
    }
}
