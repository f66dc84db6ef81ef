/*
 * Shows one team-explore invite row with Join and Reject buttons. Init reads the inviter, invite
 * id and energy cost from a ChatData built by the my-request tab, wires the buttons and grows the
 * parent list's length by the row height. Join checks dock level, energy and team membership
 * before sending an accept. Reject shrinks the list by the same height, destroys the row and sends
 * a reject.
 */
using Farmland;
using Farmland.Data;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TribeTeamExploreInviteUI : MonoBehaviour
{
	public void Init(ChatData chat)
	{
		this.m_content = base.transform.Find("bg/text").GetComponent<Text>();
		this.m_content.text = chat.m_memberName + " invited you to explore.";
		this.m_inviterId = chat.m_memberId;
		this.m_join = base.transform.Find("bg/btnJoin/Join").GetComponent<Text>();
		this.m_invitId = chat.m_sentence;
		// The energy cost is looked up by the invite's map group id. The label shows cost over
		// current dock energy; for example, cost 10 with 25 energy gives "Join 10/25".
		this.m_energy = Singleton<TribeTeamExploreMgr>.Instance.GetTeamEnergy(chat.m_team.mapGroupId);
		this.m_join.text = string.Concat(new object[]
		{
			"Join ",
			this.m_energy,
			"/",
			Singleton<DockEnergyMgr>.Instance.dockEnergyData.m_rtData.m_curEnergy
		});
		Button button = base.transform.Find("bg/btnReject").GetComponent<Button>();
		// Clearing listeners first keeps one handler per button if Init runs again on the same
		// row.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(new UnityAction(this.OnBtnRejectClick));
		Button button2 = base.transform.Find("bg/btnJoin").GetComponent<Button>();
		button2.onClick.RemoveAllListeners();
		button2.onClick.AddListener(new UnityAction(this.OnBtnJoinClick));
		ContentDynamicRegulationLength component = base.transform.parent.GetComponent<ContentDynamicRegulationLength>();
		if (component != null)
		{
			component.AddLength(base.gameObject.GetComponent<RectTransform>().rect.height);
		}
	}

	public void OnBtnJoinClick()
	{
		MapMode mapMode = ExploreMgr.Instance.GetMapMode(Chart.TeamSurvival);
		Farmland.Dock dock = BuildingMgr.Instance.GetBuilding(1015, 1) as Farmland.Dock;
		// Checks run in order and stop at the first failure, each showing a message box: first a
		// dock level below the mode's unlock level, then energy below the invite's cost.
		if (dock.buildData.m_rtData.m_level < mapMode.unlockDockLevel)
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[]
			{
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
				string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0143"), mapMode.unlockDockLevel),
				false
			});
			return;
		}
		if (Singleton<DockEnergyMgr>.Instance.dockEnergyData.m_rtData.m_curEnergy < this.m_energy)
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[]
			{
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0145"),
				false
			});
			return;
		}
		TribeExploreTeam teamByLeader = Singleton<TribeTeamExploreMgr>.Instance.GetTeamByLeader(this.m_inviterId);
		// When no team is found locally for the inviter, the accept is sent without the membership
		// and size checks.
		if (teamByLeader == null)
		{
			Singleton<TribeTeamExploreMgr>.Instance.SendAcceptJoinTeam(this.m_invitId);
			return;
		}
		if (teamByLeader.membersName.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[]
			{
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0146"),
				false
			});
			return;
		}
		// A team that already holds three members is treated as full.
		if (teamByLeader.membersName.Count == 3)
		{
			Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[]
			{
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
				Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0147"),
				false
			});
			return;
		}
		Singleton<TribeTeamExploreMgr>.Instance.SendAcceptJoinTeam(this.m_invitId);
	}

	private void OnBtnRejectClick()
	{
		ContentDynamicRegulationLength component = base.transform.parent.GetComponent<ContentDynamicRegulationLength>();
		if (component != null)
		{
			// The negated height undoes the AddLength from Init, so the list length keeps matching
			// its rows.
			component.AddLength(-base.gameObject.GetComponent<RectTransform>().rect.height);
		}
		UnityEngine.Object.Destroy(base.gameObject);
		Singleton<TribeTeamExploreMgr>.Instance.SendRejectJoinTeam(this.m_invitId);
	}

	private Text m_content;

	private Text m_join;

	private int m_inviterId;

	private int m_energy;

	private string m_invitId;
}
