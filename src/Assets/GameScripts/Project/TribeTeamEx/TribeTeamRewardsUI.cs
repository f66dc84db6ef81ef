/*
 * Shows team-exploration rewards as a chat item. Init wires the two buttons, then shows either a
 * tip panel when there are no items or one cloned row per item. The tip's show button reveals the
 * reward panel. Claim grants every item, then removes the card and shrinks the chat container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class TribeTeamRewardsUI : TribeChatItem
{
    private GameObject      m_tip;
    private GameObject      m_reward;
    private Transform       m_rewardItem;

    /// <summary>
    /// Item id mapped to count, taken from ChatData and granted unchanged on claim.
    /// </summary>
    Dictionary<int, int>    m_rewardItems;

    public TribeTeamRewardsUI()
    {
    }

    public override void Init(ChatData data, bool enforce = false, bool isInChat = true)
    {
        m_tip           = transform.Find("bg/Tip").gameObject;
        m_reward        = transform.Find("bg/Reward").gameObject;

        Button btnShow  = m_tip.transform.Find("btnShow").GetComponent<Button>();
        // Clearing listeners first keeps a repeated Init from stacking handlers, which would grant
        // rewards more than once per click.
        btnShow.onClick.RemoveAllListeners();
        btnShow.onClick.AddListener(OnBtnShowClick);

        Button btnClaim = m_reward.transform.Find("btnClaim").GetComponent<Button>();
        btnClaim.onClick.RemoveAllListeners();
        btnClaim.onClick.AddListener(OnBtnClaimClick);
        
        // With no items the tip panel is shown and nothing is cloned; a claim would then grant
        // nothing.
        if(data.m_items.Count == 0)
        {
            m_tip.SetActive(true);
            m_reward.SetActive(false);
            m_rewardItems = data.m_items;
            return;
        }
        m_tip.SetActive(false);
        m_reward.SetActive(true);

        m_rewardItems   = data.m_items;
        m_rewardItem    = transform.Find("bg/Reward/rewards/viewport/rewards/reward");
         
        foreach (var item in m_rewardItems)
        {
            // Each clone is parented beside the template row and activated. For example, {101:3}
            // gives one row whose text reads X3.
            Transform root = GameObject.Instantiate(m_rewardItem, m_rewardItem.transform.parent);
            root.gameObject.SetActive(true);
            ItemConfigData cfgItem = StorageMgr.Instance.GetItemConfigData(item.Key);
            root.Find("icon1/Image").GetComponent<Image>().sprite   = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfgItem.icon);
            root.Find("icon1/num").GetComponent<Text>().text        = "X"+item.Value;
        }
    }

    private void OnBtnShowClick()
    {
        m_tip.SetActive(false);
        m_reward.SetActive(true);
    }

    /// <summary>
    /// 领取
    /// </summary>
    public void OnBtnClaimClick()
    {
        foreach (var item in m_rewardItems)
        {
            PlayerMgr.Instance.GainItemReward(item.Key, item.Value, 0);
        }

        // Destroy is deferred to the end of the frame, so the RectTransform is still readable to
        // shrink the parent.
        Destroy(gameObject);
        ContentDynamicRegulationLength dynamic = transform.parent.GetComponent<ContentDynamicRegulationLength>();

        if (dynamic != null)
        {
            dynamic.AddLength(-GetComponent<RectTransform>().rect.height);
        }
    }
}
