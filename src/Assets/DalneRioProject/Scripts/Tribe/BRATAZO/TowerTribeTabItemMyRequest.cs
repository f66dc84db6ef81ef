/*
 * Fills the my-request tab with a merged history sorted newest first. ShowHistory starts a
 * coroutine that waits on flags from the request and team-explore managers. It turns requests,
 * unclaimed supporter rewards, the player's teams and explore invites into ChatData entries and
 * hands them to TribeChatUI. UpdateUI appends a single live message.
 */
using Farmland;
using Farmland.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TribeTabItemMyRequest : TribeTabItem
{
	public GameObject m_requestUI;

	public override void InitUI()
	{
		// Hides first so the panel starts cleared; InitUI re-enables it at the end.
		this.Hide();
		base.InitUI();
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, new object[]
		{
			(int)TribeTab.MyRequest
		});
		this.m_tip = "Claim your helps here";
		this.m_requestUI.SetActive(true);
	}

	public override void UpdateUI(ChatData chat)
	{
		this.m_requestUI.GetComponent<TribeChatUI>().AddMsg(chat, false, false);
	}

	public override void ShowHistory(List<ChatData> chats)
	{
		// The coroutine rebuilds the list from manager data; the chats argument is not read.
		base.StartCoroutine(this.ShowHistoryC());
	}

	public override void Hide()
	{
		base.Hide();
		// The chat UI is hidden as well only when the player belongs to no tribe (tribe id 0).
		if (PlayerMgr.Instance.playerInfo.m_tribeId == 0)
		{
			this.m_requestUI.GetComponent<TribeChatUI>().Hide();
		}
		this.m_requestUI.SetActive(false);
	}

	private IEnumerator ShowHistoryC()
	{
		// Polls once per frame until the request data has arrived; clearing the flag afterwards
		// makes a later call wait for the next arrival.
		while (!Singleton<TribeRequestMgr>.Instance.GotRequests)
		{
			yield return null;
		}
		Singleton<TribeRequestMgr>.Instance.GotRequests = false;
		List<TribeMemberRequest> tribeRequests = Singleton<TribeRequestMgr>.Instance.myTribeRequests;
		List<ChatData> chats = new List<ChatData>();

		for (int i = 0; i < tribeRequests.Count; i++)
		{
			TribeMemberRequest r = tribeRequests[i];
			ChatData c = new ChatData();
			c.m_chatType = ChatItemType.AskFor;
			c.m_request = r;
			c.m_time = r.request.time;
			chats.Add(c);
			// Reward rows are added only for the player's own requests: each supporter with got
			// false adds one AskForReward entry, with the supporter's name and uid in the member
			// fields, so two unclaimed supporters give two extra rows.
			if (r.request.memberId == PlayerMgr.Instance.playerInfo.m_id && r.supporters != null)
			{
				for (int j = 0; j < r.supporters.Count; j++)
				{
					if (!r.supporters[j].got)
					{
						ChatData c2 = new ChatData();
						c2.m_chatType = ChatItemType.AskForReward;
						c2.m_request = new TribeMemberRequest();
						c2.m_request.request.requestId = r.request.requestId;
						c2.m_request.request.itemId = r.request.itemId;
						c2.m_request.request.memberName = r.supporters[j].name;
						c2.m_request.request.memberId = r.supporters[j].uid;
						c2.m_request.request.relateValue = 0;
						c2.m_time = r.supporters[j].time;
						chats.Add(c2);
					}
				}
			}
		}
		
		while (!Singleton<TribeTeamExploreMgr>.Instance.GotMyTeam)
		{
			yield return null;
		}
		Singleton<TribeTeamExploreMgr>.Instance.GotMyTeam = false;
		List<TribeExploreTeam> teams = Singleton<TribeTeamExploreMgr>.Instance.GetMyTeams();
		for (int k = 0; k < teams.Count; k++)
		{
			TribeExploreTeam r2 = teams[k];
			ChatData c3 = new ChatData();
			c3.m_chatType = ChatItemType.TeamExplore;
			c3.m_team = r2;
			c3.m_time = r2.createtime;
			chats.Add(c3);
		}
		// Invites are awaited only when the config says team explore has started; otherwise
		// whatever the manager currently holds is read.
		if (Singleton<ConfigDataMgr>.Instance.CheckTeamExploreStart())
		{
			while (!Singleton<TribeTeamExploreMgr>.Instance.GotMyInvite)
			{
				yield return null;
			}
		}
		List<TribeExploreTeamInvite> invites = Singleton<TribeTeamExploreMgr>.Instance.GetMyInvite();
		for (int l = 0; l < invites.Count; l++)
		{
			TribeExploreTeamInvite r3 = invites[l];
			ChatData c4 = new ChatData();
			c4.m_chatType = ChatItemType.TeamExploreInvite;
			c4.m_memberId = r3.leader;
			c4.m_memberName = r3.name;
			c4.m_time = r3.time;
			// The invite id is carried in m_sentence, and TribeTeamExploreInviteUI reads it back
			// as the id to accept or reject.
			c4.m_sentence = r3.id;
			c4.m_team = new TribeExploreTeam();
			c4.m_team.mapGroupId = r3.mapGroupId;
			chats.Add(c4);
		}
		// Sorts descending by m_time, so entries at times 9 and 5 show 9 first.
		chats.Sort((ChatData A, ChatData B) => B.m_time.CompareTo(A.m_time));
		this.m_requestUI.GetComponent<TribeChatUI>().ShowHistory(chats, false);
		yield break;
	}
}
