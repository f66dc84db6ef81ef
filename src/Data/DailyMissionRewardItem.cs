/*
 * One milestone reward marker: it shows the reward icon, its count and the number of completions
 * required, and forwards clicks to the callback passed to Init.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionRewardItem : MonoBehaviour {

    public Image m_imgReward;
    public Text m_txtCnt;
    public Text m_txtDesp;

    private DailyMissionRewardData m_rewardData;
    private System.Action<DailyMissionRewardItem> m_callback;
    public DailyMissionRewardData rewardData
    {
        get { return m_rewardData; }
    }

    public void Init(DailyMissionRewardData rewardData, System.Action<DailyMissionRewardItem> callback)
    {
        m_rewardData = rewardData;
        m_callback = callback;
        UpdateUI();
    }

    private void UpdateUI()
    {
        ItemConfigData cfgData = StorageMgr.Instance.GetItemConfigData(rewardData.m_cfgData.reward.Key);
        m_imgReward.sprite = ResourceCacheMgr.Instance.LoadSprite(cfgData.icon);
        m_txtCnt.text = rewardData.m_cfgData.reward.Value.ToString();
        // The label appends a fixed English word to the required completion count, e.g. 5 shows as
        // "5 times".
        m_txtDesp.text = m_rewardData.m_cfgData.num + " times";

        Animator anim = m_imgReward.GetComponent<Animator>();
        // The animator and the button are active only when the milestone is reached and not yet
        // claimed, and the whole marker is grayed while unreached, so a claimed reward stays
        // coloured but does not respond.
        anim.enabled = m_rewardData.finished && !m_rewardData.m_rtData.m_claimed;

        GetComponent<Button>().interactable = m_rewardData.finished && !m_rewardData.m_rtData.m_claimed;
        Utility.SetGrayAll(transform, !m_rewardData.finished);
    }

    public void OnClickReward()
    {
        if (m_callback != null)
        {
            m_callback(this);
        }
    }
}
