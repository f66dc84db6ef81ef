/*
 * Shows the player's own tribe tab. InitUI or UpdateUI(bool,int) sets the member tip and queries
 * the tribe by the player's tribe id. When the reply reaches UpdateUI(tribes), it activates the
 * member panel and initialises it with the first tribe.
 */
using System.Collections.Generic;
using UnityEngine;

public class TribeTabItemMyTribe : TribeTabItem
{
	public GameObject m_members;

	private bool m_isTeam;

	private int m_needStarNum;

	public override void InitUI()
	{
		base.InitUI();
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, new object[]
		{
			(int)TribeTab.MyTribe
		});
		// The tip shows member count over the configured maximum; for example, 12 members with a
		// maximum of 30 gives "Member : 12/30".
		this.m_tip = "Member : " + Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount + "/" + Singleton<ConfigDataMgr>.Instance.tribeMaxMembersSize;
		Singleton<TribeMgr>.Instance.SendTribeQuery(Farmland.Data.PlayerMgr.Instance.playerInfo.m_tribeId);
	}

	public override void Hide()
	{
		base.Hide();
		this.m_members.GetComponent<TribeMyTribeUI>().Hide();
		this.m_members.SetActive(false);
	}

	public override void UpdateUI(List<TribeInfo> tribes)
	{
		base.UpdateUI(tribes);
		this.m_members.SetActive(true);
		// Needs at least one tribe in the reply. m_isTeam is reset after use, so team mode applies
		// only to the reply that follows UpdateUI(bool,int); m_needStarNum keeps its last value.
		this.m_members.GetComponent<TribeMyTribeUI>().InitUI(tribes[0], this.m_isTeam, this.m_needStarNum);
		this.m_isTeam = false;
	}

	public void UpdateUI(bool isTeam, int star)
	{
		base.InitUI();
		this.m_isTeam = isTeam;
		this.m_needStarNum = star;
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, new object[]
		{
			(int)TribeTab.MyTribe
		});
		this.m_tip = "Member : " + Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount + "/" + Singleton<ConfigDataMgr>.Instance.tribeMaxMembersSize;
		Singleton<TribeMgr>.Instance.SendTribeQuery(Farmland.Data.PlayerMgr.Instance.playerInfo.m_tribeId);
	}

	public override void RemoveMember(int uid)
	{
		this.m_members.GetComponent<TribeMyTribeUI>().RemoveMember(uid);
	}

	public override void AddMember(int uid)
	{
		this.m_members.GetComponent<TribeMyTribeUI>().AddMember(uid);
	}
}
