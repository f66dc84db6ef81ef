/*
 * At level 0, the tribe building opens the player-name UI instead of claiming its upgrade reward;
 * NameCallBack claims it afterwards.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;

public class Tribe : Build
{
	public override void SendGainUpgradeReward()
	{
		if(m_buildData.m_rtData.m_level == 0)
		{
			UIMgr.Instance.OpenUI(UIResource.PlayerNameUI);
		}
		else
		{
			base.SendGainUpgradeReward();
		}
	}

	public void NameCallBack()
	{
		base.SendGainUpgradeReward();
	}


}
