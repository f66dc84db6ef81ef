/*
 * Runs the player level-up reward screen. On entry it loads the card data and resource rewards for
 * the level just left. It then shows Next if there are cards and OK if there are none. Each Next
 * hides the previous card and advances two indexes. One cycles through the fixed pool of card
 * views; the other walks the card data. OK replaces Next once the last card is open. OK fires the
 * static callback once, refreshes buildings, closes the screen and broadcasts the follow-up
 * messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 等级奖励ui.
/// </summary>
public class PlayerLevelUpUI : BaseUI
{
	public GameObject m_mainUI;
	public GameObject m_btnNext;
	public GameObject m_btnOK;

	public Text m_txtLevel;
	public Image m_imgGirl;

	public RectTransform m_rewardPos;
	public GameObject m_cardPos;

	public float m_cardFlyTime;			// 卡片飞行的时间
	public PlayerLevelupCardUI[] m_Cards;

	public Sprite m_spFirstGirl;
	public Sprite m_spSecondGirl;

	public List<Image> m_imgRewards;			// 图标纹理
	public List<Text> m_txtRewards;				// 等级奖励文本

	private List<PlayerLevelupCardData> m_listCardDatas;
	/// <summary>
	/// Both indexes start at -1, so the first OnBtnNext moves them to 0.
	/// </summary>
	private int m_cardIndex = -1;                 // 指向第一张卡片
	private int m_index = -1;				// 数据索引
	private PlayerLevelupCardUI m_preCard;

	private int m_rewardCnt;			// 已经有多少个奖励了

	/// <summary>
	/// Static and shared by all instances; OnBtnOK invokes it and then clears it.
	/// </summary>
	public static System.Action Callback;

	public override void OnEnter(params object[] objs)
	{
		base.OnEnter(objs);
		InitUI();
	}

	void InitUI()
	{
		// Cards are selected by the previous level, the level whose rewards are being granted.
		m_listCardDatas = DataMgr.Instance.GenericSelectAll<PlayerLevelupCardData>(DBQueryAction.select_player_level_up_card,
			(Farmland.Data.PlayerMgr.Instance.playerInfo.m_level - 1).ToString());

		m_txtLevel.text = (Farmland.Data.PlayerMgr.Instance.playerInfo.m_level).ToString();

		var lvData = PlayerLevelupMgr.Instance.GetPlayerLevelupData(Farmland.Data.PlayerMgr.Instance.playerInfo.m_level - 1);
		ShowRewards(lvData);

		if (m_listCardDatas != null && m_listCardDatas.Count > 0)
		{
			m_btnNext.SetActive(true);
			m_btnOK.SetActive(false);
		}
		else
		{
			m_btnNext.SetActive(false);
			m_btnOK.SetActive(true);
		}

		m_imgGirl.sprite = m_spFirstGirl;
		SoundMgr.instace.PlaySound(SoundType.PlayerLevelUp, false);
	}

	#region 奖励

	// 显示奖励
	void ShowRewards(PlayerLevelupData lvData)
	{
		// m_rewardCnt carries the next free reward slot, so slots fill in order.
		for (int i = 0; i < lvData.m_listResourceRewards.Count; i++)
		{
			if (i < m_imgRewards.Count)
			{
				var item = lvData.m_listResourceRewards[i];
				m_imgRewards[m_rewardCnt].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(item.m_cfgData.icon);
				m_txtRewards[m_rewardCnt].text = "+" + item.m_rtData.m_cnt;
				m_imgRewards[m_rewardCnt].gameObject.SetActive(true);
				m_rewardCnt++;
			}
		}
	}

	#endregion

	void NextCard()
	{
		// CardFlyEnd must have advanced m_cardIndex and m_index before this is called.
		var card = m_Cards[m_cardIndex];

		card.ResetPos();
		card.transform.SetAsLastSibling();
		card.Open(m_listCardDatas[m_index]);

		// With 3 cards, the third Next opens index 2 and swaps Next for OK.
		if (m_index == m_listCardDatas.Count - 1)
		{
			m_btnNext.SetActive(false);
			m_btnOK.SetActive(true);
		}
	}

	void CardFlyEnd()
	{
		PlayerLevelupCardUI card = null;
		// On the first call the index is -1, so there is no current card to hide.
		if (m_cardIndex >= 0)
		{
			card = m_Cards[m_cardIndex];
		}

		if (m_preCard != null)
		{
			m_preCard.ResetPos();
		}

		m_preCard = card;
		if (m_preCard != null)
		{
			m_preCard.gameObject.SetActive(false);
		}

		// Wraps over the view pool: with 2 views, the view index goes 0,1,0,1 while m_index keeps
		// rising.
		m_cardIndex += 1;
		if (m_cardIndex >= m_Cards.Length)
		{
			m_cardIndex = 0;
		}

		m_index += 1;
		m_imgGirl.sprite = m_spSecondGirl;
	}

	public void OnBtnNext()
	{
		CardFlyEnd();
		NextCard();
	}

	public void OnBtnOK()
	{
		if (Callback != null)
		{
			Callback();
		}
		Callback = null;

		// 等级 >= 最大等级的时候  加载粉丝页面
		if (Farmland.Data.PlayerMgr.Instance.playerInfo.m_level >= UtilityDataMgr.Instance.ConfigData.MaxPlayerLevel)
		{
			// Opens the configured fan page when the player is at or above the configured maximum
			// level.
			Application.OpenURL(UtilityDataMgr.Instance.ConfigData.FanPage);
		}

		Farmland.BuildingMgr.Instance.RefreshAllBuildings();
		UIMgr.Instance.Exit();
		MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
		MsgMgr.Instance.BroadCast(MsgType.OnLevelUp_ShowDailyReward);

		// New Building Guide
		BuildingGuideMgr.Instance.CheckBuildingGuideOnPlayerLevelUp();
    }
}
