/*
 * Drives the recommended-tribes tab: InitUI hides the list and requests recommendations. The panel
 * becomes visible only when tribes reach UpdateUI and are handed to TribeRecommendUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class TribeTabItemTribes : TribeTabItem
{
	public GameObject m_teamItems;

	public override void InitUI()
	{
		this.Hide();
		base.InitUI();
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, new object[]
		{
			(int)TribeTab.Tribe
		});
		this.m_tip = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0221");
		Singleton<TribeMgr>.Instance.SendQueryRecommendList();
	}

	public override void UpdateUI(List<TribeInfo> tribes)
	{
		base.UpdateUI(tribes);
		this.m_teamItems.SetActive(true);
		this.m_teamItems.GetComponent<TribeRecommendUI>().InitUI(tribes);
	}

	public override void Hide()
	{
		base.Hide();
		this.m_teamItems.GetComponent<TribeRecommendUI>().Hide();
		this.m_teamItems.SetActive(false);
	}
}
