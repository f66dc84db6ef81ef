/*
 * Builds the ordered dinosaur lists for a selection screen, with one rule set per DinoListType,
 * and holds that screen's shared selection state. A caller sets the list type and an optional
 * filter through InitParams, may change CurrentIsland, and then calls GetCurrentPageDinoList,
 * which dispatches to one private builder. Most builders take the dinos on the current island that
 * are housed in a building whose config function is 3. They split them into a group that qualifies
 * for the task and a bottom group that does not, usually sort each part by a weighted score, and
 * concatenate the parts. The explore variants also lift the dinos whose tags cover every tag of
 * the current map level group.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;

/// <summary>
/// 恐龙列表数据类
/// </summary>
public class DinoListDataMgr : Singleton<DinoListDataMgr>
{
    /// <summary>
    /// The list type picks the builder used by GetCurrentPageDinoList. It is only set through
    /// InitParams or this property.
    /// </summary>
    DinoListType m_type;
    public DinoListType dinoListType
    {
        get { return m_type; }
        set { m_type = value; }
    }

    /// <summary>
    /// The meaning of this value depends on the list type. The Breeding builder unboxes it as an
    /// int gender, so it must hold a boxed int. The BuildingGuard builder reads it as the target
    /// BuildingData.
    /// </summary>
    object m_dinoFilterData;
    public object dinoFilterData
    {
        get { return m_dinoFilterData; }
        set { m_dinoFilterData = value; }
    }

    /// <summary>
    /// Island whose dinos feed GetNormalDinoList and GetSelectionBaseDinoList. It starts at 1, and
    /// neither InitParams nor Clear resets it.
    /// </summary>
    int m_currentIsland = 1;
    public int CurrentIsland
    {
        get { return m_currentIsland; }
        set { m_currentIsland = value; }
    }

    /// <summary>
    /// The currently selected UI item. The setter deselects the previous item before replacing it,
    /// but it does not select the new one, so the caller must call SetSelect on that item itself.
    /// </summary>
    DinoItemBase m_currentDinoItem;
    public DinoItemBase CurrentDinoItem
    {
        get { return m_currentDinoItem; }
        set
        {
            if (m_currentDinoItem != null)
            {
                m_currentDinoItem.SetSelect(false);
            }
            m_currentDinoItem = value;
        }
    }
    /// <summary>
    /// Returns null when nothing is selected, so callers must check for null before reading fields
    /// of the data.
    /// </summary>
    public DinosaurData CurrentDinoData
    {
        get
        {
            if (m_currentDinoItem == null)
            {
                return null;
            }
            return m_currentDinoItem.DinoData;
        }
    }

    /// <summary>
    /// param[0] must be a DinoListType, or the cast throws. The filter is only overwritten when a
    /// second argument is passed, so a call with one argument keeps the previous filter. The
    /// selection is dropped by writing the field directly, which bypasses the setter, so the old
    /// item's SetSelect(false) is not called here.
    /// </summary>
    public void InitParams(params object[] param)
    {
        m_type = (DinoListType)param[0];
        if (param.Length > 1)
        {
            m_dinoFilterData = param[1];
        }
        m_currentDinoItem = null;
    }

    /// <summary>
    /// Any list type without a case here falls through and returns null. Callers must therefore
    /// handle a null list as well as an empty one.
    /// </summary>
    public List<DinosaurData> GetCurrentPageDinoList()
    {
        List<DinosaurData> datas = null;
        switch (m_type)
        {
            case DinoListType.Normal:
                datas = GetNormalDinoList();
                break;
            case DinoListType.HugeHabit:
                datas = GetHugeHabitDinoList();
                break;
            case DinoListType.Breeding:
                datas = GetBreedingDinoList();
                break;
            case DinoListType.Explore:
                datas = GetExploreDinoList();
                break;
            case DinoListType.BuildingGuard:
                datas = GetGuardingDinoList();
                break;
            case DinoListType.Talent:
                datas = GetTalentDinoList();
                break;
            case DinoListType.Eleme:
                datas = GetElemeDinoList();
                break;
            case DinoListType.TeamExplore:
                datas = GetTeamExploreDinoList();
                break;
            case DinoListType.SurvivalExplore:
                datas = GetSurvivalExploreDinoList();
                break;
            case DinoListType.Order:
                datas = GetOrderDinoList();
                break;
            case DinoListType.TeamExploreChangeDino:
                datas = GetTeamExploreChangeDinoList();
                break;
        }
        return datas;
    }

    /// <summary>
    /// Keeps only the dinos whose current house resolves to a building with config function 3.
    /// Dinos whose house lookup returns null are dropped. The result is a new list.
    /// </summary>
    List<DinosaurData> GetNormalDinoList()
    {
        List<DinosaurData> tmpDatas = DinosaurDataMgr.Instance.GetAnimalsByIsland(m_currentIsland);

        List<DinosaurData> datas = new List<DinosaurData>();
        for (int i = 0; i < tmpDatas.Count; i++)
        {
            BuildingData building = BuildingDataMgr.Instance.GetBuildingData(tmpDatas[i].m_rtData.m_curHouse);
            if (building != null && building.m_cfgData.function == 3)
            {
                datas.Add(tmpDatas[i]);
            }
        }
        // The comparison returns b minus a, so higher values come first, and the fields are
        // combined as one weighted sum. For example, if both dinos are level 5, a has rarity 2 and
        // b has rarity 3, then res = 0 + 1000 + the tag terms, which is positive, so b sorts
        // before a. Every dino must have at least one tag, because tag[0] is read.
        datas.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.m_rtData.m_level - a.m_rtData.m_level) * 10000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += (b.m_cfgData.tag.Count - a.m_cfgData.tag.Count) * 10;
            return res;
        });

        return datas;
    }

    // 获取显示的恐龙
    List<DinosaurData> GetSelectionBaseDinoList()
    {
        List<DinosaurData> tmpDatas = DinosaurDataMgr.Instance.GetAnimalsByIsland(m_currentIsland);

        List<DinosaurData> datas = new List<DinosaurData>();
        for (int i = 0; i < tmpDatas.Count; i++)
        {
            BuildingData building = BuildingDataMgr.Instance.GetBuildingData(tmpDatas[i].m_rtData.m_curHouse);
            if (building != null && building.m_cfgData.function == 3)
            {
                datas.Add(tmpDatas[i]);
            }
        }
        return datas;
    }

    /// <summary>
    /// Uses the island returned by IslandDataMgr instead of CurrentIsland and applies no building
    /// filter. The list returned by GetAnimalsByIsland is sorted in place with the same weighted
    /// key as the normal list.
    /// </summary>
    List<DinosaurData> GetHugeHabitDinoList()
    {
        IslandConfigData island = IslandDataMgr.Instance.GetHugeHabitIsland();
        List<DinosaurData> datas = DinosaurDataMgr.Instance.GetAnimalsByIsland(island.id);

        datas.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.m_rtData.m_level - a.m_rtData.m_level) * 10000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += (b.m_cfgData.tag.Count - a.m_cfgData.tag.Count) * 10;
            return res;
        });

        return datas;
    }

    // 繁殖选择恐龙
    List<DinosaurData> GetBreedingDinoList()
    {
        // This is the only builder that returns null for an empty base list. The other builders
        // return an empty list.
        List<DinosaurData> datas = GetSelectionBaseDinoList();
        if (datas == null || datas.Count == 0)
        {
            return null;
        }
        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // The unbox cast of dinoFilterData to int throws if the filter is null or is not a
            // boxed int. InitParams must therefore have been given the gender as its second
            // argument.
            if (datas[i].BreedVisibal && datas[i].IsActive && datas[i].m_cfgData.gender == (int)dinoFilterData)
            {
                groupList.Add(datas[i]);
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        // Sorts by rarity, then first tag, then tag count, all descending. The tag count has
        // weight 1, so it only breaks ties between dinos whose rarity and first tag are equal.
        groupList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });

        bottomList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });

        // Qualifying dinos come first and the rest follow, so every dino on the island stays in
        // the list.
        List<DinosaurData> returnVal = new List<DinosaurData>();
        returnVal.AddRange(groupList);
        returnVal.AddRange(bottomList);
        return returnVal;
    }

    List<DinosaurData> GetExploreDinoList()
    {
        List<DinosaurData> datas = GetSelectionBaseDinoList();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Stamina must be strictly above exploreMinStamina. A dino with exactly that stamina
            // lands in the bottom list.
            if (datas[i].m_growthStage == GrowthStage.Adult &&
                datas[i].IsActive &&
                datas[i].m_rtData.m_stamina > Singleton<ConfigDataMgr>.Instance.exploreMinStamina &&
                datas[i].IsFree &&
                !datas[i].IsFreeRoaming)
            {
                groupList.Add(datas[i]);
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        // Ranks the candidates by max stamina, then rarity, load and level, all descending.
        groupList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.maxStamina - a.maxStamina) * 10000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });
        // The bottom list is ranked by first tag before stamina, with a weight of 100000. This
        // groups unavailable dinos of the same leading tag together.
        bottomList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100000;
            res += (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });

        // Looks up the level group of the current explore world and island, whose tags decide
        // which candidates are promoted to the top. The group must not be null, because its tags
        // are read below.
        int world = ExploreMgr.Instance.CurrentWorld;
        int level = ExploreMgr.Instance.CurrentIsland;
        MapGroup group = ChapterMgr.Instance.GetLevelGroup(world, level);

        List<DinosaurData> topList = new List<DinosaurData>();
        List<DinosaurData> mtList = new List<DinosaurData>();
        for (int i = 0; i < groupList.Count; i++)
        {
            // The count check skips dinos with fewer tags than the group, which cannot cover all
            // of them. For example, with group tags {2,5}, a dino with tags {5,2,7} goes to
            // topList, {2} fails the count check and {2,7} fails the inner search, so both of
            // those go to mtList.
            if (groupList[i].m_cfgData.tag.Count >= group.tags.Count)
            {
                bool isTop = true;
                for (int j = 0; j < group.tags.Count; j++)
                {
                    bool isIn = false;
                    for (int k = 0; k < groupList[i].m_cfgData.tag.Count; k++)
                    {
                        if (group.tags[j] == groupList[i].m_cfgData.tag[k])
                        {
                            isIn = true;
                            break;
                        }
                    }

                    if (!isIn)
                    {
                        isTop = false;
                        break;
                    }
                }

                if (isTop)
                {
                    topList.Add(groupList[i]);
                }
                else
                {
                    mtList.Add(groupList[i]);
                }
            }
            else
            {
                mtList.Add(groupList[i]);
            }
        }

        // The base list is a fresh list from GetSelectionBaseDinoList, so it is reused for the
        // result. The three parts are appended in the order top, mt, bottom, and each part keeps
        // its sorted order.
        datas.Clear();
        datas.AddRange(topList);
        datas.AddRange(mtList);
        datas.AddRange(bottomList);

        return datas;
    }

    List<DinosaurData> GetTalentDinoList()
    {
        List<DinosaurData> datas = GetSelectionBaseDinoList();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // A dino qualifies for talent use when it has talent slots, is not free roaming and is
            // free. Growth stage and activity are not checked.
            if (datas[i].m_rtData.m_talentSlot != null && 
                !datas[i].IsFreeRoaming &&
                datas[i].IsFree)
            {
                groupList.Add(datas[i]);
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        // Both parts use the same key: rarity, then first tag, then tag count, all descending.
        groupList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });
        bottomList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });

        datas.Clear();
        datas.AddRange(groupList);
        datas.AddRange(bottomList);

        return datas;
    }

    List<DinosaurData> GetGuardingDinoList()
    {
        // 圈出来拥有护卫天赋的恐龙
        List<DinosaurData> tmpList = GetSelectionBaseDinoList();
        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        // The as cast yields null if the filter is not a BuildingData. The effect comparison reads
        // targetBlock.m_cfgData, so this list type needs a building filter.
        BuildingData targetBlock = dinoFilterData as BuildingData;
        for (int i = 0; i < tmpList.Count; i++)
        {
            DinosaurData result = tmpList[i];
            bool isFindTargetBlockId = false;
            BuildingData guardBuildingData = BuildingDataMgr.Instance.GetBuildingData(tmpList[i].m_rtData.m_guardBuildingID);
            // Only active, free dinos with talent slots that are not already guarding a building
            // are searched. A guard building ID that resolves to a building excludes the dino.
            if(tmpList[i].m_rtData.m_talentSlot != null && guardBuildingData == null && tmpList[i].IsActive && tmpList[i].IsFree)
            {
                // Scans every slotted stone's effects for one whose first parameter equals the
                // target building's config id. The break only leaves the effect loop, so later
                // slots are still scanned, but the flag stays true once it is set.
                for (int j = 0; j < result.m_rtData.m_talentSlot.Count; j++)
                {
                    TalentStoneData tsd = result.m_rtData.m_talentSlot[j].stoneData;
                    if (tsd != null)
                    {
                        for (int k = 0; k < tsd.m_cfgData.effectID.Count; k++)
                        {
                            TalentEffectConfigData tecd = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(tsd.m_cfgData.effectID[k]);
                            if (tecd.effectPara[0] == targetBlock.m_cfgData.id)
                            {
                                isFindTargetBlockId = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                isFindTargetBlockId = false;
            }

            if (isFindTargetBlockId)
            {
                groupList.Add(result);
            }
            else
            {
                bottomList.Add(result);
            }
        }

        // Both parts are sorted by rarity alone, in descending order.
        groupList.Sort(delegate (DinosaurData x, DinosaurData y) {
            return y.m_cfgData.rarity.CompareTo(x.m_cfgData.rarity);
        });

        bottomList.Sort(delegate (DinosaurData x, DinosaurData y) {
            return y.m_cfgData.rarity.CompareTo(x.m_cfgData.rarity);
        });

        tmpList.Clear();
        tmpList.AddRange(groupList);
        tmpList.AddRange(bottomList);

        return tmpList;
    }

    List<DinosaurData> GetElemeDinoList()
    {
        List<DinosaurData> datas = GetSelectionBaseDinoList();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Stamina here uses greater than or equal, with convoyStaminaCost as the threshold.
            if (datas[i].m_growthStage == GrowthStage.Adult &&
                !datas[i].IsFreeRoaming &&
                datas[i].IsFree &&
                datas[i].IsActive &&
                datas[i].m_rtData.m_stamina >= Singleton<ConfigDataMgr>.Instance.convoyStaminaCost &&
                !datas[i].IsFreeRoaming)
            {
                groupList.Add(datas[i]);
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        // Speed dominates the key with weight 10000, followed by rarity, first tag and tag count.
        groupList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.speed - a.speed) * 10000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });
        bottomList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.speed - a.speed) * 10000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 1000;
            res += (b.m_cfgData.tag[0] - a.m_cfgData.tag[0]) * 100;
            res += b.m_cfgData.tag.Count - a.m_cfgData.tag.Count;
            return res;
        });

        datas.Clear();
        datas.AddRange(groupList);
        datas.AddRange(bottomList);

        return datas;
    }

    List<DinosaurData> GetTeamExploreDinoList()
    {
        // Starts from the sorted normal list, so the building filter is already applied. The parts
        // are re-sorted below with the explore key anyway.
        List<DinosaurData> datas = GetNormalDinoList();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].m_growthStage == GrowthStage.Adult &&
                !datas[i].IsFreeRoaming &&
                datas[i].IsFree)
            {
                // A dino qualifies when it is in Normal or Happy mood, has stamina strictly above
                // exploreMinStamina and has tags accepted by TribeMgr.CheckTag. Adult, free dinos
                // that are not roaming but fail any of these go to the bottom list.
                if ((datas[i].m_rtData.m_mood == DinoMood.Normal || datas[i].m_rtData.m_mood == DinoMood.Happy) &&
                    datas[i].m_rtData.m_stamina > Singleton<ConfigDataMgr>.Instance.exploreMinStamina &&
                    Singleton<TribeMgr>.Instance.CheckTag(datas[i].m_cfgData.tag))
                {
                    groupList.Add(datas[i]);
                }
                else
                {
                    bottomList.Add(datas[i]);
                }
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        // The key is max stamina, then rarity, load and level. The weights are smaller than in
        // GetExploreDinoList, and the bottom list is not ranked by tag here.
        groupList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });
        bottomList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });

        int world = ExploreMgr.Instance.CurrentWorld;
        int level = ExploreMgr.Instance.CurrentIsland;
        // As in the explore list, candidates whose tags cover every tag of the current level group
        // are placed ahead of the other candidates.
        MapGroup group = ChapterMgr.Instance.GetLevelGroup(world, level);

        List<DinosaurData> topList = new List<DinosaurData>();
        List<DinosaurData> mtList = new List<DinosaurData>();
        for (int i = 0; i < groupList.Count; i++)
        {
            if (groupList[i].m_cfgData.tag.Count >= group.tags.Count)
            {
                bool isTop = true;
                for (int j = 0; j < group.tags.Count; j++)
                {
                    bool isIn = false;
                    for (int k = 0; k < groupList[i].m_cfgData.tag.Count; k++)
                    {
                        if (group.tags[j] == groupList[i].m_cfgData.tag[k])
                        {
                            isIn = true;
                            break;
                        }
                    }

                    if (!isIn)
                    {
                        isTop = false;
                        break;
                    }
                }

                if (isTop)
                {
                    topList.Add(groupList[i]);
                }
                else
                {
                    mtList.Add(groupList[i]);
                }
            }
            else
            {
                mtList.Add(groupList[i]);
            }
        }

        datas.Clear();
        datas.AddRange(topList);
        datas.AddRange(mtList);
        datas.AddRange(bottomList);

        return datas;
    }

    List<DinosaurData> GetTeamExploreChangeDinoList()
    {
        // Takes the current team's dinos from ExploreTeamMgr instead of an island. That returned
        // list itself is cleared and refilled below.
        List<DinosaurData> datas = Singleton<ExploreTeamMgr>.Instance.GetDinoDatas();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Any remaining stamina makes a dino usable here. No explore minimum applies.
            if (datas[i].m_rtData.m_stamina > 0)
            {
                groupList.Add(datas[i]);
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        groupList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });
        bottomList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });

        int world = ExploreMgr.Instance.CurrentWorld;
        int level = ExploreMgr.Instance.CurrentIsland;
        MapGroup group = ChapterMgr.Instance.GetLevelGroup(world, level);

        // Result order: dinos with stamina first, then those without, each part sorted by the
        // stamina, rarity, load and level key. No tag promotion is applied.
        datas.Clear();
        datas.AddRange(groupList);
        datas.AddRange(bottomList);

        return datas;
    }

    List<DinosaurData> GetSurvivalExploreDinoList()
    {
        List<DinosaurData> datas = GetNormalDinoList();

        List<DinosaurData> groupList = new List<DinosaurData>();
        List<DinosaurData> bottomList = new List<DinosaurData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Only the growth stage gates the first split. The free and roaming states are not
            // checked here, unlike in the team explore list.
            if (datas[i].m_growthStage == GrowthStage.Adult)
            {
                // The tag check is delegated to ExploreSurvivalMgr with the current explore world
                // and island.
                if ((datas[i].m_rtData.m_mood == DinoMood.Normal || datas[i].m_rtData.m_mood == DinoMood.Happy) &&
                    datas[i].m_rtData.m_stamina > Singleton<ConfigDataMgr>.Instance.exploreMinStamina &&
                    Singleton<ExploreSurvivalMgr>.Instance.CheckTag(datas[i].m_cfgData.tag, ExploreMgr.Instance.CurrentWorld, ExploreMgr.Instance.CurrentIsland))
                {
                    groupList.Add(datas[i]);
                }
                else
                {
                    bottomList.Add(datas[i]);
                }
            }
            else
            {
                bottomList.Add(datas[i]);
            }
        }

        groupList.Sort((DinosaurData a, DinosaurData b) => {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });
        bottomList.Sort((DinosaurData a, DinosaurData b) =>
        {
            int res = (b.maxStamina - a.maxStamina) * 1000;
            res += (b.m_cfgData.rarity - a.m_cfgData.rarity) * 100;
            res += (b.load - a.load) * 10;
            res += b.m_rtData.m_level - a.m_rtData.m_level;
            return res;
        });

        int world = ExploreMgr.Instance.CurrentWorld;
        int level = ExploreMgr.Instance.CurrentIsland;
        MapGroup group = ChapterMgr.Instance.GetLevelGroup(world, level);

        // Splits the qualifying dinos into full tag matches and the rest, as in the other explore
        // lists.
        List<DinosaurData> topList = new List<DinosaurData>();
        List<DinosaurData> mtList = new List<DinosaurData>();
        for (int i = 0; i < groupList.Count; i++)
        {
            if (groupList[i].m_cfgData.tag.Count >= group.tags.Count)
            {
                bool isTop = true;
                for (int j = 0; j < group.tags.Count; j++)
                {
                    bool isIn = false;
                    for (int k = 0; k < groupList[i].m_cfgData.tag.Count; k++)
                    {
                        if (group.tags[j] == groupList[i].m_cfgData.tag[k])
                        {
                            isIn = true;
                            break;
                        }
                    }

                    if (!isIn)
                    {
                        isTop = false;
                        break;
                    }
                }

                if (isTop)
                {
                    topList.Add(groupList[i]);
                }
                else
                {
                    mtList.Add(groupList[i]);
                }
            }
            else
            {
                mtList.Add(groupList[i]);
            }
        }

        datas.Clear();
        datas.AddRange(topList);
        datas.AddRange(mtList);
        datas.AddRange(bottomList);

        return datas;
    }

    /// <summary>
    /// Public and reachable directly as well as through the dispatcher. It returns null when the
    /// normal list is empty.
    /// </summary>
    public List<DinosaurData> GetOrderDinoList()
    {
        List<DinosaurData> datas = GetNormalDinoList();

        if (datas != null && datas.Count > 0)
        {
            OrderData orderData = OrderDataMgr.Instance.orderData;

            List<DinosaurData> groupList = new List<DinosaurData>();
            List<DinosaurData> bottomList = new List<DinosaurData>();
            for (int i = 0; i < datas.Count; i++)
            {
                // A dino is eligible when it meets the order's minimum level, is free and not
                // roaming, and has at least altarStaminaCost stamina.
                if (datas[i].m_rtData.m_level >= orderData.m_needDinoLevel &&
                    datas[i].IsFree &&
                    !datas[i].IsFreeRoaming &&
                    datas[i].m_rtData.m_stamina >= Singleton<ConfigDataMgr>.Instance.altarStaminaCost)
                {
                    // Counts one hit for each pair of required tag and dino tag that are equal.
                    // For example, with required tags {3,4}, the dino tags {4,3,9} give 2, which
                    // matches the required count. An order with no required tags gives 0 == 0, so
                    // every eligible dino qualifies.
                    int isHaveTagCount = 0;
                    for (int j = 0; j < orderData.m_needDinoTag.Count; j++)
                    {
                        for (int k = 0; k < datas[i].m_cfgData.tag.Count; k++)
                        {
                            if (orderData.m_needDinoTag[j] == datas[i].m_cfgData.tag[k])
                            {
                                isHaveTagCount++;
                            }
                        }
                    }

                    if (isHaveTagCount == orderData.m_needDinoTag.Count)
                    {
                        groupList.Add(datas[i]);
                    }
                    else
                    {
                        bottomList.Add(datas[i]);
                    }
                }
                else
                {
                    bottomList.Add(datas[i]);
                }
            }

            // No re-sort is done here, so each part keeps the level-first order of
            // GetNormalDinoList.
            List<DinosaurData> tmpList = new List<DinosaurData>();
            tmpList.AddRange(groupList);
            tmpList.AddRange(bottomList);
            return tmpList;
        }
        return null;
    }

    /// <summary>
    /// Resets only the selection and the filter. The list type and CurrentIsland keep their values,
    /// and the selected item is dropped without a call to SetSelect(false).
    /// </summary>
    public void Clear()
    {
        m_currentDinoItem = null;
        dinoFilterData = null;
    }
}
