/*
 * Runtime state of one dinosaur, held in public fields that other code sets, plus a derived
 * talent-group effect. talentGroupEffectData recomputes on every read from the dinosaur's talent
 * stones in TalentDataMgr, so the result follows the stones and level at the time of the read.
 */
using System;
using UnityEngine;
using Farmland.Data;
using System.Collections.Generic;

public class DinosaurRuntimeData
{
    public int m_id;
    public int m_curExp;
    public int m_level;
    public int m_dinoType;
    public string m_strNickName;
    public DinoMood m_mood;

    //收入计数器
    public float m_incomeAt;

    //体力
    public int m_stamina;
    public float m_staminaTime;
    //运送计数器
    public float m_convoyTime;
    public List<TalentSlotData> m_talentSlot;
    public DateTime m_groupLastTick;
    public int m_curHouse = -1;
    public int m_guardBuildingID = -1;
    public TalentEffectData m_talentEffectData = new TalentEffectData();
    public AnimalActivity m_activityStatus;  // 动物的活动类型
    public AnimalStatus m_animalStatus;      // 探险队/生产/休息
    public bool m_newBorn;                    //是否为新生
    public bool m_inStable;                   //是否在马厩
    public int m_islandId;
    public bool m_canSell;                    //动物是否能出售
    public int m_dreamID;                    //你的动物做了什么梦

    public TalentEffectConfigData talentGroupEffectData
    {
        get
        {
            List<TalentStoneData> listTalentStoneData = Singleton<TalentDataMgr>.Instance.GetStoneDatasByDinoID(m_id);
            // Fewer than two stones give no group effect.
            if (listTalentStoneData == null || listTalentStoneData.Count < 2)
            {
                return null;
            }
            Dictionary<int, int> dicGroupStoneCnt = new Dictionary<int, int>();
            for (int i = 0; i < listTalentStoneData.Count; i++)
            {
                if (dicGroupStoneCnt.ContainsKey(listTalentStoneData[i].m_cfgData.group))
                {
                    dicGroupStoneCnt[listTalentStoneData[i].m_cfgData.group]++;
                }
                else
                {
                    dicGroupStoneCnt.Add(listTalentStoneData[i].m_cfgData.group, 1);
                }
            }
            // The first group reached with the highest count is kept; a later group with an equal
            // count does not replace it, and Dictionary enumeration order decides which group
            // comes first.
            int maxCnt = -1;
            int maxCntGroupId = -1;
            foreach (var kv in dicGroupStoneCnt)
            {
                if (kv.Value > maxCnt)
                {
                    maxCnt = kv.Value;
                    maxCntGroupId = kv.Key;
                }
            }
            TalentStoneGroupCfgData talentStoneData = Singleton<TalentDataMgr>.Instance.GetTalentGroupConfigData(maxCntGroupId);
            if (talentStoneData == null)
            {
                return null;
            }
            // Only counts of exactly 2 or 3 map to an effect, each with its own level floor.
            // Example: stone groups 5, 5 and 7 count as {5: 2, 7: 1}. Group 5 wins with 2, so
            // effectID2 is returned if m_level is at least minLevel2; otherwise the result is
            // null.
            if (maxCnt == 2 && m_level >= talentStoneData.minLevel2)
            {
                return Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(talentStoneData.effectID2);
            }
            if (maxCnt == 3 && m_level >= talentStoneData.minLevel3)
            {
                return Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(talentStoneData.effectID3);
            }
            return null;
        }
    }
}
