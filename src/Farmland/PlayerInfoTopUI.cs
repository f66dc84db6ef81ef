/*
 * Top bar showing the player's level, experience bar, coins, bubbles and diamonds. OnEnter fills
 * every field once from PlayerMgr with SetText and subscribes UpdateUI to UpdatePlayerInfo
 * messages, after which values are pushed with SetValue. OnExit and OnDestroy both detach the
 * subscription.
 */
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

/// <summary>
/// 经验值/金币/气泡/钻石
/// </summary>
public class PlayerInfoTopUI : BaseUI
{
    public AnimProgressBar m_exp;
    public Text m_txtLevel;
    public AnimText m_txtExp;
    public AnimText m_txtCoin;
    public AnimText m_txtBubble;
    public AnimText m_txtDiamond;

    public GameObject m_imgExp;
    public GameObject m_imgCoin;
    public GameObject m_imgBubble;
    public GameObject m_imgDiamond;

    public override void OnEnter(params object[] param)
    {
        base.OnEnter(param);

        InitUI();

        // Subscribed after InitUI, so the first message lands on fields that are already filled.
        MsgMgr.Instance.Attach(MsgType.UpdatePlayerInfo, UpdateUI);
    }

    public override void OnExit()
    {
        base.OnExit();
        MsgMgr.Instance.Detach(MsgType.UpdatePlayerInfo, UpdateUI);
    }

    void OnDestroy()
    {
        // Detaching here as well covers the object being destroyed while still entered.
        MsgMgr.Instance.Detach(MsgType.UpdatePlayerInfo, UpdateUI);
    }

    /// <summary>
    /// Overridden empty and without the base call, so pausing and resuming do nothing here.
    /// </summary>
    public override void OnPause()
    {
        
    }

    public override void OnResume()
    {
        
    }

    private void InitUI()
    {
        var playerData = PlayerMgr.Instance.playerInfo;
        PlayerLevelupData player_exp = PlayerLevelupMgr.Instance.GetPlayerLevelupData(playerData.m_level);
        m_txtLevel.text = playerData.m_level.ToString();

        // Below the configured maximum level the bar gets current exp against this level's
        // required exp; at the maximum it only reads "Max Level".
        if (playerData.m_level < UtilityDataMgr.Instance.ConfigData.MaxPlayerLevel)
        {
            m_exp.SetText((float)playerData.m_exp, (float)player_exp.m_exp);
        }
        else
        {
            m_exp.SetText("Max Level");
        }

        m_txtCoin.SetText(playerData.m_coin);
        m_txtBubble.SetText(playerData.m_bubble);
        m_txtDiamond.SetText(playerData.m_diamond);
    }

    public void UpdateUI(params object[] param)
    {
        UpdateCurrency();
        UpdateExp();
    }

    public void UpdateCurrency()
    {
        var playerData = PlayerMgr.Instance.playerInfo;

        m_txtCoin.SetValue(playerData.m_coin);
        m_txtBubble.SetValue(playerData.m_bubble);
        m_txtDiamond.SetValue(playerData.m_diamond);
    }

    public void UpdateExp()
    {
        // Runs only when the bar's value differs from the player's exp, so a message that changed
        // only currencies leaves the bar alone.
        if (m_exp.GetValue() != PlayerMgr.Instance.playerInfo.m_exp)
        {
            var playerData = PlayerMgr.Instance.playerInfo;

            PlayerLevelupData curData = PlayerLevelupMgr.Instance.GetPlayerLevelupData(playerData.m_level);

            PlayerLevelupData preData = curData;
            // After a level-up m_level differs from m_preLevel, so the previous level's data is
            // looked up and the bar receives both the old and the new requirement.
            if (playerData.m_level != playerData.m_preLevel)
            {
                preData = PlayerLevelupMgr.Instance.GetPlayerLevelupData(playerData.m_preLevel);
            }

            m_txtLevel.text = playerData.m_level.ToString();

            if (playerData.m_level < UtilityDataMgr.Instance.ConfigData.MaxPlayerLevel)
            {
                m_exp.SetValue(playerData.m_exp, preData.m_exp,curData.m_exp, true);
            }
            else
            {
                m_exp.SetText("Max Level");
            }
        }
    }

    public void SetShow(bool show)
    {
        // Skips SetActive when the state already matches.
        if (gameObject.activeSelf == show) return;

        gameObject.SetActive(show);
    }

    #region 按钮事件
    /// <summary>
    /// All three currency buttons open the store.
    /// </summary>
    public void OnBtnCoin()
    {
        UIMgr.Instance.OpenUI(UIResource.StoreUI);
    }

    public void OnBtnBubble()
    {
        UIMgr.Instance.OpenUI(UIResource.StoreUI);
    }

    public void OnBtnDiamond()
    {
        UIMgr.Instance.OpenUI(UIResource.StoreUI);
    }
    #endregion
}
