/*
 * Keeps at most one building guide, stored as a level-1 upgrade config, and decides which building
 * it points to. A player level-up picks the lowest-unlock unbuilt building through
 * FindPlayerLevelUpGuide, and a quest change takes the building QuestMgr names. Both go through
 * SetGuide, which stores the new guide, may open StoryUI with the pre-build story, and broadcasts
 * UpdateBuildingListGuide.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;

/// <summary>
/// 新建筑指引：玩家升级或任务指向一个还没建造的建筑时，建筑列表和主界面显示指引，
/// 触发方式与配置的 unlockStoryBeforeTriggerType 相同时先播放建造前剧情（unlockStoryBefore）
/// </summary>
public class BuildingGuideMgr : Singleton<BuildingGuideMgr>
{
    //当前指引来自任务
    private bool m_guideFromQuest;

    /// <summary> 当前指引的建筑（该建筑该序号的1级配置），没有指引时为 null </summary>
    public BuildingUpgradeData guideBuildData { get; private set; }

    /// <summary> 玩家升级后：当前指引的建筑已建造（或没有指引）时，指向等级已解锁、尚未建造的下一个建筑 </summary>
    public void CheckBuildingGuideOnPlayerLevelUp()
    {
        // An unbuilt guide from either source is kept. A level-up looks for a new guide only once
        // the current one is built.
        if (guideBuildData != null && !IsBuilt(guideBuildData))
        {
            return;
        }
        SetGuide(FindPlayerLevelUpGuide(), BuildingGuideType.PlayerLevelUp);
    }

    /// <summary> 任务变化后：指向任务要求建造的建筑；任务完成后取消任务的指引 </summary>
    public void CheckBuildingGuildeOnQuest()
    {
        BuildingUpgradeData questGuide = Singleton<QuestMgr>.Instance.GetGuideBuildingOnQuest();
        // A quest that names no building clears only a guide the quest made; a guide from a
        // level-up stays.
        if (questGuide == null && guideBuildData != null && !m_guideFromQuest)
        {
            //保留玩家升级产生的指引
            return;
        }
        SetGuide(questGuide, BuildingGuideType.Quest);
    }

    private void SetGuide(BuildingUpgradeData data, BuildingGuideType source)
    {
        // This is a reference comparison: the same config object means nothing changed, so the
        // story and the broadcast are not repeated. Passing null while there is no guide also
        // stops here.
        if (data == guideBuildData)
        {
            return;
        }

        guideBuildData = data;
        m_guideFromQuest = source == BuildingGuideType.Quest;

        // The story plays only when the config's trigger type matches the source of this guide.
        // The Before lists are read at the same index, so each must be at least as long as
        // unlockStoryBefore.
        if (data != null && data.unlockStoryBeforeTriggerType == (int)source &&
            data.unlockStoryBefore != null && data.unlockStoryBefore.Count > 0)
        {
            List<StoryData> storyList = new List<StoryData>();
            for (int i = 0; i < data.unlockStoryBefore.Count; i++)
            {
                storyList.Add(new StoryData(data.unlockStoryBefore[i], data.emotionIndexBefore[i], data.roleNameBefore[i],
                    data.fogNearBefore[i], data.fogColorBefore[i], data.picIdBefore[i]));
            }
            Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, null, null, storyList);
        }

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateBuildingListGuide);
    }

    private bool IsBuilt(BuildingUpgradeData data)
    {
        return BuildingDataMgr.Instance.GetBuildingDataByTypeAndIndex(data.buildingID, data.buildingIndex) != null;
    }

    /// <summary>
    /// 建筑列表中本岛可购买的建筑里，配置为玩家升级触发、等级已够、尚未建造、解锁等级最低的一个
    /// </summary>
    private BuildingUpgradeData FindPlayerLevelUpGuide()
    {
        int playerLevel = PlayerMgr.Instance.playerInfo.m_level;
        int island = IslandDataMgr.Instance.CurrentIsland.id;
        int anyIsland = UtilityDataMgr.Instance.ConfigData.AnyIslandID;
        BuildingUpgradeData result = null;

        foreach (BuildingBaseConfigData cfg in BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas().Values)
        {
            // Init buildings, both decoration kinds, and buildings of other islands (except the
            // any-island id) never get a level-up guide.
            if (cfg.init ||
                cfg.function == (int)BuildingFunction.DECORATION ||
                cfg.function == (int)BuildingFunction.DESTROYABLE_DECORATION ||
                (cfg.island != island && cfg.island != anyIsland))
            {
                continue;
            }

            List<BuildingUpgradeData> datas = BuildingDataMgr.Instance.GetBuildingUpgradeDatasByTypeAndLevel(cfg.id, 1);
            for (int i = 0; i < datas.Count; i++)
            {
                BuildingUpgradeData data = datas[i];
                if (data.unlockStoryBeforeTriggerType != (int)BuildingGuideType.PlayerLevelUp ||
                    data.unlockLevel > playerLevel ||
                    IsBuilt(data))
                {
                    continue;
                }
                // Example: unbuilt candidates with (unlockLevel, buildingID) of (3,5), (3,2) and
                // (4,1) give (3,2), choosing the lowest level first and then the lowest id. Within
                // one type the lowest index wins, because ties do not replace the result.
                if (result == null || data.unlockLevel < result.unlockLevel ||
                    (data.unlockLevel == result.unlockLevel && data.buildingID < result.buildingID))
                {
                    result = data;
                }
            }
        }
        return result;
    }
}
