/*
 * Drives the tribe search tab: InitUI clears and reopens the search panel with a localized tip,
 * and UpdateUI passes incoming results on to TribeSearchUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class TribeTabItemSearch : TribeTabItem
{
	public GameObject m_searchUI;

	public override void InitUI()
	{
		this.Hide();
		base.InitUI();
		Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, new object[]
		{
			(int)TribeTab.Search
		});
		this.m_tip = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0222");
		this.m_searchUI.SetActive(true);
	}

	public override void UpdateUI(List<TribeInfo> tribes)
	{
		base.UpdateUI(tribes);
		this.m_searchUI.GetComponent<TribeSearchUI>().UpdateUI(tribes);
	}

	public override void Hide()
	{
		base.Hide();
		this.m_searchUI.GetComponent<TribeSearchUI>().Hide();
		this.m_searchUI.SetActive(false);
	}
}
