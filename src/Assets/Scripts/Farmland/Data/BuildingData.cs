/*
 * Combines one building's config, current upgrade-level data and runtime state, and derives its
 * production figures from them. Values come from m_upgradeData.mainParams: index 0 is the capacity
 * cap, index 1 the units per tick and index 2 the seconds per tick. These are combined with talent
 * effects from the guarding dinosaur's stone slots and group talent, each timed from its own last
 * tick. harvestTotalCnt adds the base and talent counts and caps the sum at maxCapacity, which
 * already includes Building_Capacity_Up bonuses. Other getters check unlock and upgrade
 * eligibility against the player level and look up related dinosaurs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Farmland;
namespace Farmland.Data
{
    public class BuildingData
    {
        public BuildingBaseConfigData m_cfgData;
        public BuildingUpgradeData m_upgradeData;
        public BuildingRuntimeData m_rtData;

        /// <summary>
        /// Filled lazily by listResources; an empty result is queried again on the next access.
        /// </summary>
        private List<ResourceConfigData> m_listResource = new List<ResourceConfigData>();	//建筑配套的资源地面

        /// 基础产量
        public float baseMaxCapacity{
            get{ return m_upgradeData.mainParams [0]; }
        }

        /// 最大产量（包含天赋加成）
        public int maxCapacity{
            // The base capacity is truncated to int. Each Building_Capacity_Up effect whose
            // effectPara[0] matches this config id adds effectPara[1] percent of the base, rounded
            // up. For example, base 150 with 7 adds CeilToInt(10.5) = 11, giving 161.
            get{ int num = (int) baseMaxCapacity;
                if (m_rtData.guardingDinoData != null)
                {
                    List<TalentEffectItemData> list = m_rtData.guardingDinoData.m_rtData.m_talentEffectData.GetSpecialEffectItemDatas(TalentEffectType.Building_Capacity_Up);
                    if (list != null && list.Count>0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].talentEffCfgData.effectPara[0] == m_cfgData.id)
                            {
                                num += Mathf.CeilToInt(baseMaxCapacity * list[i].talentEffCfgData.effectPara[1] * 0.01f);
                            }
                        }
                    }
                }
                return num;
            }
        }

        /// 基础产出
        public float baseHarvestUnit{
            get{ return m_upgradeData.mainParams [1]; }
        }

        /// 基础产出时间
        public float baseHarvestTime{
            get{ return m_upgradeData.mainParams [2]; }
        }

        /// 当前产量
        public float harvestTotalCnt{
            get{ 
                List<ProduceTaskData> listTask = Singleton<BuildingProduceTaskMgr>.Instance.GetBuildingProduceTasks(m_rtData.m_id);
                // Zero when there is no produce task or the building is at level 0; otherwise the
                // base plus talent counts, capped.
                if (listTask == null || listTask.Count == 0) {
                    return 0f;
                }
                if (m_rtData.m_level == 0)
                {
                    return 0f;
                }
                float cnt = harvestBaseCount;
                cnt += harvestTalentCount;

                return cnt < maxCapacity ? cnt : maxCapacity;
            }
        }

        /// 当前基础产量
        public float harvestBaseCount{
            get{ 
                List<ProduceTaskData> listTask = Singleton<BuildingProduceTaskMgr>.Instance.GetBuildingProduceTasks(m_rtData.m_id);
                if (listTask == null || listTask.Count == 0) {
                    return 0f;
                }
                if (m_rtData.m_level == 0)
                {
                    return 0f;
                }
                // Only whole ticks since the first task's start count. For example, 250 s elapsed
                // with 60 s ticks and 3 units per tick gives 4 ticks and 12 units. m_cacheIncome
                // is then added and the total capped.
                TimeSpan nowTimespan = DateTime.Now - listTask[0].m_startTime;
                int time = (int)(nowTimespan.TotalSeconds / baseHarvestTime);
                int cnt = (int)(time * baseHarvestUnit);
                cnt += m_rtData.m_cacheIncome;
                return cnt < maxCapacity ? cnt : maxCapacity;
            }
        }

        /// 天赋加成产量
        public float harvestTalentCount{
            get{ 
                int cnt = 0;
                // Counts only type 1 effects whose effectPara[0] is this building's config id.
                // Each adds effectPara[2] for every full effectPara[1] seconds since its slot's
                // m_lastTick. The group talent is timed from m_groupLastTick instead.
                if (m_rtData.guardingDinoData != null && m_rtData.guardingDinoData.m_rtData.m_talentSlot != null
                                && m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count > 0)
                {
                    for (int i = 0; i < m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count; i++)
                    {
                        if (m_rtData.guardingDinoData.m_rtData.m_talentSlot[i] == null) continue;

                        TalentStoneData tsData = m_rtData.guardingDinoData.m_rtData.m_talentSlot[i].stoneData;
                        if (tsData == null) continue;
                        for (int j = 0; j < tsData.m_cfgData.effectID.Count; j++)
                        {
                            TalentEffectConfigData tecData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(tsData.m_cfgData.effectID[j]);
                            // The config lookup result is used without a null check, so every
                            // effectID on a stone must resolve.
                            if (tecData.effectType == 1 && tecData.effectPara[0] == m_cfgData.id)
                            {
                                TimeSpan span = DateTime.Now - m_rtData.guardingDinoData.m_rtData.m_talentSlot[i].m_lastTick;
                                int time = (int)(span.TotalSeconds / tecData.effectPara[1]);
                                cnt += (int)(time * tecData.effectPara[2]);
                            }
                        }
                    }
                    TalentEffectConfigData temp = m_rtData.guardingDinoData.m_rtData.talentGroupEffectData;
                    if (temp != null && temp.effectType == 1 && temp.effectPara[0] == m_cfgData.id)
                    {
                        TimeSpan span = DateTime.Now - m_rtData.guardingDinoData.m_rtData.m_groupLastTick;
                        int time = (int)(span.TotalSeconds / temp.effectPara[1]);
                        cnt += (int)(time * temp.effectPara[2]);
                    }
                }
                // The talent share is capped on its own here, and the combined total is capped
                // again in harvestTotalCnt.
                return cnt < maxCapacity ? cnt : maxCapacity;
            }
        }

        /// 单位时间产量
        public float unitTimeSpeed{
            get{ 
                // Rate per second: the base units per tick divided by the tick seconds, e.g. 3 per
                // 60 s = 0.05, plus effectPara[2] / effectPara[1] for each matching type 1 talent.
                float speed = baseHarvestUnit / baseHarvestTime;
                if (m_rtData.guardingDinoData != null && m_rtData.guardingDinoData.m_rtData.m_talentSlot != null
                                && m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count > 0)
                {
                    for (int i = 0; i < m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count; i++)
                    {
                        if (m_rtData.guardingDinoData.m_rtData.m_talentSlot[i] == null) continue;

                        TalentStoneData tsData = m_rtData.guardingDinoData.m_rtData.m_talentSlot[i].stoneData;
                        if (tsData == null) continue;
                        for (int j = 0; j < tsData.m_cfgData.effectID.Count; j++)
                        {
                            TalentEffectConfigData tecData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(tsData.m_cfgData.effectID[j]);
                            if (tecData.effectType == 1 && tecData.effectPara[0] == m_cfgData.id)
                            {
                                float cnt = tecData.effectPara[2] / tecData.effectPara[1];
                                speed += cnt;
                            }
                        }
                    }
                    TalentEffectConfigData temp = m_rtData.guardingDinoData.m_rtData.talentGroupEffectData;
                    if (temp != null && temp.effectType == 1 && temp.effectPara[0] == m_cfgData.id)
                    {
                        float cnt = temp.effectPara[2] / temp.effectPara[1];
                        speed += cnt;
                    }
                }
                return speed; 
            }
        }

        /// 天赋缩减产出时间
        public int produceTimeDown{
            // Uses the same tick scheme as harvestTalentCount but for type 3 effects, summed as a
            // time reduction. It is zero without a produce task and is not capped.
            get{ 
                List<ProduceTaskData> listTask = Singleton<BuildingProduceTaskMgr>.Instance.GetBuildingProduceTasks(m_rtData.m_id);
                if (listTask == null || listTask.Count == 0) {
                    return 0;
                }
                int timeDown = 0;
                if (m_rtData.guardingDinoData != null && m_rtData.guardingDinoData.m_rtData.m_talentSlot != null
                                && m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count > 0)
                {
                    for (int i = 0; i < m_rtData.guardingDinoData.m_rtData.m_talentSlot.Count; i++)
                    {
                        if (m_rtData.guardingDinoData.m_rtData.m_talentSlot[i] == null) continue;

                        TalentStoneData tsData = m_rtData.guardingDinoData.m_rtData.m_talentSlot[i].stoneData;
                        if (tsData == null) continue;
                        for (int j = 0; j < tsData.m_cfgData.effectID.Count; j++)
                        {
                            TalentEffectConfigData tecData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(tsData.m_cfgData.effectID[j]);
                            if (tecData.effectType == 3 && tecData.effectPara[0] == m_cfgData.id)
                            {
                                TimeSpan span = DateTime.Now - m_rtData.guardingDinoData.m_rtData.m_talentSlot[i].m_lastTick;
                                int time = (int)(span.TotalSeconds / tecData.effectPara[1]);
                                timeDown += (int)(time * tecData.effectPara[2]);
                            }
                        }
                    }
                    TalentEffectConfigData temp = m_rtData.guardingDinoData.m_rtData.talentGroupEffectData;
                    if (temp != null && temp.effectType == 3 && temp.effectPara[0] == m_cfgData.id)
                    {
                        TimeSpan span = DateTime.Now - m_rtData.guardingDinoData.m_rtData.m_groupLastTick;
                        int time = (int)(span.TotalSeconds / temp.effectPara[1]);
                        timeDown += (int)(time * temp.effectPara[2]);
                    }
                }
                return timeDown;
            }
        }

        /// 建筑配置数据
        public List<ResourceConfigData> listResources{
            get{ 
                // Queries ResourceMgr only while the cached list is empty.
                if (m_listResource.Count == 0) {
                    m_listResource = Singleton<ResourceMgr>.Instance.GetBuildingResourceCfgData (m_cfgData.id);
                }
                return m_listResource;
            }
        }

        public bool canUpgrade{
            get{ 
                // False at or above maxLevel; otherwise the player level must reach the next
                // level's unlockLevel.
                if(m_rtData.m_level >= m_cfgData.maxLevel)
                {
                    return false;
                }
                BuildingUpgradeData cfgData = BuildingDataMgr.Instance.GetBuildingUpgradeData(m_rtData.m_type, m_rtData.m_index,m_rtData.m_level + 1);
                return PlayerMgr.Instance.playerInfo.m_level >= cfgData.unlockLevel;
            }

        }
        public bool IsUnlock
        {
            get
            { 
                BuildingUpgradeData cfgData = null;
                cfgData = BuildingDataMgr.Instance.GetBuildingUpgradeData(m_rtData.m_type, m_rtData.m_index, 1);
                // Unlocked when level 1 upgrade data exists and the player level is at least its
                // unlockLevel.
                return cfgData != null && !(PlayerMgr.Instance.playerInfo.m_level < cfgData.unlockLevel);
            }
        }

        public DinosaurData DinoData{
            get{ return DinosaurDataMgr.Instance.GetDinoByBuildingID (m_rtData.m_id); }
        }

        public DinosaurData GuardingDinoData {
            get {
                // An id of 0 returns null without a lookup.
                if (m_rtData.m_id == 0) {
                    return null;
                }
                return DinosaurDataMgr.Instance.GetGuardingDinoDataByBuildingID (m_rtData.m_id);
            }
        }
    }
}
