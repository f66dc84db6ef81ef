/*
 * Rebuilds the daily mission list from DailyMissionDataMgr. It clears the grid, groups quests into
 * claimable, in progress and claimed, orders each group by config id, and creates one
 * DailyMissionItem per quest in that order. Claiming through a row grants every reward in the
 * quest's config, plays a harvest effect for each one, marks the quest claimed, moves the row to
 * the end and tells the main UI to refresh.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyMissionListUI : MonoBehaviour {

    public DailyMissionItem m_prefabItem;
    public Transform m_grid;


    private List<QuestData> m_listQuestDatas = new List<QuestData>();

	// Use this for initialization
	public void InitUI () {

        //移除子对象
        for (int i = 0; i < m_grid.childCount; ++i)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop and the forward index walk still reaches every old row.
            GameObject.Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listQuestDatas.Clear();

        List<QuestData> claimable = new List<QuestData>();
        List<QuestData> proceeding = new List<QuestData>();
        List<QuestData> complete = new List<QuestData>();


        foreach(var v in DailyMissionDataMgr.Instance.questDatas.Values)
        {
            if(v.m_rtData.m_bFinished && !v.m_rtData.m_claimed)
            {
                claimable.Add(v);
            }
            else if(!v.m_rtData.m_bFinished)
            {
                proceeding.Add(v);
            }
            else if(v.m_rtData.m_claimed)
            {
                complete.Add(v);
            }
        }

        //按照前端写死的顺序排序，而不是按照服务器配置的顺序。
        claimable.Sort(delegate(QuestData a, QuestData b)
        {
            // Subtraction gives ascending id order, e.g. ids 3 and 7 return -4, so 3 comes first.
            return (a.m_cfgData.id - b.m_cfgData.id);
        });

        proceeding.Sort(delegate (QuestData a, QuestData b)
        {
            return (a.m_cfgData.id - b.m_cfgData.id);
        });

        complete.Sort(delegate (QuestData a, QuestData b)
        {
            return (a.m_cfgData.id - b.m_cfgData.id);
        });


        m_listQuestDatas.AddRange(claimable);
        m_listQuestDatas.AddRange(proceeding);
        m_listQuestDatas.AddRange(complete);

        for (int i = 0; i < m_listQuestDatas.Count; ++i)
        {
            DailyMissionItem item = GameObject.Instantiate(m_prefabItem);
            // Scale and rotation are reset after parenting so each row matches the grid rather
            // than keeping the values it had when instantiated.
            item.transform.SetParent(m_grid);
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;
            item.gameObject.SetActive(true);

            //领取按键回调
            item.Init(m_listQuestDatas[i], OnClaimDailyMissonItem);
        }

    }

    //领取日常任务奖励回调
    private void OnClaimDailyMissonItem(DailyMissionItem item)
    {
        // The state check ignores repeated clicks on an already claimed quest.
        if (item.questData.m_rtData.m_bFinished && !item.questData.m_rtData.m_claimed)
        {
            foreach (KeyValuePair<int, int> reward in item.questData.m_cfgData.reward)
            {
                PlayerMgr.Instance.GainItemReward(reward.Key, reward.Value, 0);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, reward.Key, reward.Value);
            }
            item.questData.m_rtData.m_claimed = true;
            // Moving the row to the last sibling matches the build order, which places claimed
            // quests last; reinitialising with a null callback leaves its Claim handler inert.
            item.transform.SetAsLastSibling();
            item.Init(item.questData, null);
            MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        }

    }

  
}
