/*
 * Shows one achievement row. The tier index is the number of stars already claimed, capped at the
 * last tier, and it picks the target count, description and reward shown. The reward button works
 * only while claimed stars are fewer than earned stars. Claiming sends the request, then applies
 * the reward locally, raises the claimed count, re-analyses the data and redraws the row.
 */
using Farmland.Data;
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    private AchievementData m_achievementData;
    public Image m_imgIcon;
    public StarUI m_star;
    public Text m_txtDesp;
    public Text m_txtCnt;
    public Image m_imgProgress;
    public Image m_imgReward;
    public Text m_txtReawrdCnt;
    public Button m_rewardRoot;
    public GameObject m_finishRoot;

    public void InitUI(AchievementData achiData)
    {
        m_achievementData = achiData;
        UpdateUI();
    }

    void UpdateUI()
    {
        m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_achievementData.m_cfgData.icon);
        Utility.SetGray(m_imgIcon, m_achievementData.m_rtData.m_gainStar == 0);
        m_star.star = m_achievementData.m_rtData.m_star;
        // Example: with three tiers and two claimed, tier index 2 is shown; with all three claimed
        // the index is capped at 2, so the last target stays visible.
        int idx = m_achievementData.m_rtData.m_gainStar;
        if (idx >= m_achievementData.m_cfgData.num.Count)
        {
            idx = m_achievementData.m_cfgData.num.Count - 1;
        }
        m_txtDesp.text = string.Format(m_achievementData.m_cfgData.name, m_achievementData.m_cfgData.num[idx]);
        // The current count comes from the pokedex, keyed by achievement type and the first
        // parameter.
        int dinopedia_cnt = PokedexMgr.Instance.GetDinoPediaCntByAchivmentType((AchievementType)m_achievementData.m_cfgData.type, m_achievementData.m_cfgData.para[0]);
        m_txtCnt.text = dinopedia_cnt + "/" + m_achievementData.m_cfgData.num[idx];
        m_imgProgress.fillAmount = (float)dinopedia_cnt / (float)m_achievementData.m_cfgData.num[idx];
        ItemConfigData configData = StorageMgr.Instance.GetItemConfigData(m_achievementData.m_cfgData.reward[idx].Key);
        m_imgReward.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(configData.icon);
        m_txtReawrdCnt.text = m_achievementData.m_cfgData.reward[idx].Value.ToString();
        // When every tier is claimed, the reward button gives way to the finished marker.
        bool isAllGet = m_achievementData.m_rtData.m_gainStar == m_achievementData.m_cfgData.num.Count;
        m_rewardRoot.gameObject.SetActive(!isAllGet);
        m_finishRoot.SetActive(isAllGet);
        if (m_achievementData.m_rtData.m_gainStar < m_achievementData.m_rtData.m_star)
        {
            Utility.SetGrayAll(m_rewardRoot.transform, false);
        }
        else
        {
            Utility.SetGrayAll(m_rewardRoot.transform, true);
        }
        m_rewardRoot.interactable = m_achievementData.m_rtData.m_gainStar < m_achievementData.m_rtData.m_star;
        m_txtReawrdCnt.GetComponent<Animator>().enabled = m_achievementData.m_rtData.m_gainStar < m_achievementData.m_rtData.m_star;
    }

    public void OnBtnReward()
    {
        NetworkingInterface.Instance.SendGainAchievement(m_achievementData.m_cfgData.id);
        // The reward is applied at once, without waiting for a server reply.
        GetAchivementRewrdCallback();
    }

    private void GetAchivementRewrdCallback()
    {
        // The reward at the index of the star being claimed is read before the counter is raised.
        var rewardApir = m_achievementData.m_cfgData.reward[m_achievementData.m_rtData.m_gainStar];
        PlayerMgr.Instance.GainItemReward(rewardApir.Key, rewardApir.Value);
        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, rewardApir.Key, rewardApir.Value);
        m_achievementData.m_rtData.m_gainStar++;
        m_achievementData.AnalysisAchievement();
        UpdateUI();
        MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
    }
}
