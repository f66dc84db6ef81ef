/*
 * Lays out the milestone reward markers along a progress slider and sets the slider fill to
 * finished missions over the largest milestone. Clicking a marker grants its reward once, when
 * reached and unclaimed, and then rebinds the marker without a callback.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyMissionRewardUI : MonoBehaviour {

    public DailyMissionRewardItem m_prefabReward;
    public Slider m_progress;
    public RectTransform m_grid;


    private int m_maxCnt;

    // Use this for initialization
    public void InitUI () {

        Dictionary<int, DailyMissionRewardData> dict = DailyMissionDataMgr.Instance.rewardDatas;

        RectTransform rt = m_progress.transform as RectTransform;
        // Markers are spaced evenly across the slider width, the first at 0 and the last at the
        // far end: 4 rewards on a 600 width give a margin of 200 and positions 0, 200, 400, 600.
        float margin = rt.sizeDelta.x / (dict.Count - 1);

        for (int i = 0; i < m_grid.childCount; ++i)
        {
            GameObject obj = m_grid.GetChild(i).gameObject;
            Object.Destroy(obj);
        }

        int idx = 0;
        Dictionary<int, DailyMissionRewardData>.Enumerator iter = dict.GetEnumerator();
        while (iter.MoveNext())
        {
            DailyMissionRewardItem item = GameObject.Instantiate(m_prefabReward);
            item.transform.SetParent(m_grid);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            RectTransform rtItem = item.transform as RectTransform;

            // Marker order follows the dictionary's enumeration order, and each marker sits 50
            // units above the anchor.
            rtItem.anchoredPosition = new Vector2(margin * idx, 50f);

            item.Init(iter.Current.Value, OnClickReardItem);
            item.gameObject.SetActive(true);

            // m_maxCnt is a field that is not reset here, so it keeps the largest num seen across
            // all calls.
            if (m_maxCnt < iter.Current.Value.m_cfgData.num)
            {
                m_maxCnt = iter.Current.Value.m_cfgData.num;
            }

            idx++;
        }

        if (m_maxCnt > 0)
        {
            // For example, 3 finished missions with a largest milestone of 10 fill the slider to
            // 0.3.
            m_progress.value = ((float)DailyMissionDataMgr.Instance.finishedCnt / (float)m_maxCnt);
        }
        else
        {
            m_progress.value = 0f;
        }
    }


    /// <summary>
    /// The two early returns keep a reward from being granted before it is reached or a second
    /// time.
    /// </summary>
    private void OnClickReardItem(DailyMissionRewardItem rewardItem)
    {
        if (!rewardItem.rewardData.finished)
            return;
        if(rewardItem.rewardData.m_rtData.m_claimed)
            return;
        PlayerMgr.Instance.GainItemReward(rewardItem.rewardData.m_cfgData.reward.Key, rewardItem.rewardData.m_cfgData.reward.Value, 0);
        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, rewardItem.rewardData.m_cfgData.reward.Key, rewardItem.rewardData.m_cfgData.reward.Value);
        rewardItem.rewardData.m_rtData.m_claimed = true;
        rewardItem.Init(rewardItem.rewardData, null);
    }
}
