/*
 * Tracks the player's talent stones and computes talent effects for dinosaurs. TalentDataMgr keeps
 * owned stones keyed by string id, filled from the login payload or single server responses. It
 * lazily loads config tables and caches them per id. It also holds the dinosaur, slot and
 * unidentified stone currently being worked on, which EquipStone relies on. Slot and stone objects
 * resolve their stone, group and effect configs through the manager on every access.
 * TalentEffectData sums stackable effects per type and lists non-stackable ones from a dinosaur's
 * slots and group effect.
 */
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class TalentDataMgr : Singleton<TalentDataMgr>
{
    /// <summary>
    /// Stone configs cached by table id; GetStoneConfigData stores every query result here,
    /// including null.
    /// </summary>
    Dictionary<int, TalentStoneConfigData> m_dicStoneCfgDatas = new Dictionary<int, TalentStoneConfigData>();
    /// <summary>
    /// Holds the whole effect table and stays null until GetTalentEffectConfigCfgDatas first loads
    /// it.
    /// </summary>
    Dictionary<int, TalentEffectConfigData> m_dicTalentEffectCfgDatas = null;

    Dictionary<int, TalentStoneUnidentifiedCfgData> m_dicUnidentifiedCfgDatas = new Dictionary<int, TalentStoneUnidentifiedCfgData>();
    Dictionary<int, TalentStoneGroupCfgData> m_dicTalentGroupCfgDatas = new Dictionary<int, TalentStoneGroupCfgData>();
    Dictionary<TalentEffectType, TalentEffectTypeConfigData> m_dicEffectTypeCfgDatas = new Dictionary<TalentEffectType, TalentEffectTypeConfigData>();

    /// <summary>
    /// All owned stones keyed by their runtime string id; a stone whose m_dinoId is 0 is treated as
    /// not equipped.
    /// </summary>
    Dictionary<string, TalentStoneData> m_dicTalentStoneData = new Dictionary<string, TalentStoneData>();

    TalentStoneFilterData m_filterDatas = new TalentStoneFilterData();

    public TalentStoneFilterData FilterData
    {
        get { return m_filterDatas; }
        set { m_filterDatas = value; }
    }

    public void SetDefaultFilter()
    {
        // Clearing both filter lists makes GetStoneDatasByFilter match every stone.
        m_filterDatas.Init();
    }

    /// <summary>
    /// 当前天赋界面显示类型
    /// </summary>
    ShowTalentType m_showType = ShowTalentType.None;
    public ShowTalentType ShowType
    {
        get { return m_showType; }
        set { m_showType = value; }
    }

    #region 数值关联数据

    /// <summary>
    /// 当前恐龙数据
    /// </summary>
    DinosaurData m_curDino = null;
    public DinosaurData CurrentDinoData
    {
        get { return m_curDino; }
        set { m_curDino = value; }
    }

    /// <summary>
    /// 当前要放置或分离天赋之石的槽位
    /// </summary>
    TalentSlotData m_curSlot = null;
    public TalentSlotData CurrentSlotData
    {
        get { return m_curSlot; }
        set { m_curSlot = value; }
    }

    /// <summary>
    /// 要操作的未识别天赋石
    /// </summary>
    UnidentifiedStoneData m_unidentifyStone = null;
    public UnidentifiedStoneData CurrentUnidentifyStone
    {
        get { return m_unidentifyStone; }
        set { m_unidentifyStone = value; }
    }
    #endregion

    /// <summary>
    /// Clears the working dinosaur, slot and unidentified stone; EquipStone dereferences the
    /// dinosaur and slot, so they must be set again before it is called.
    /// </summary>
    public void InitData()
    {
        m_curDino = null;
        m_curSlot = null;
        m_unidentifyStone = null;
    }

    #region 天赋之石/天赋之石组

    /// <summary>
    /// Stones already held are not cleared first; a stone with the same id is replaced. A missing
    /// talentStoneInfo or talentStones key leaves the collection unchanged.
    /// </summary>
    public void OnLoginSuc(JToken data)
    {
        var talentStoneInfoJO = data["talentStoneInfo"];
        if (talentStoneInfoJO == null)
        {
            return;
        }
        //天赋石数据
        var stoneArray = talentStoneInfoJO["talentStones"] as JArray;
        if (stoneArray == null)
        {
            return;
        }
        foreach (var obj in stoneArray)
        {
            // Each array element is turned back into JSON text and parsed again by
            // ParseTalentStoneData.
            ParseTalentStoneData(obj.ToString());
        }
    }

    public TalentStoneData ParseTalentStoneData(string strResp)
    {
        if (string.IsNullOrEmpty(strResp))
        {
            return null;
        }
        //天赋信息
        var talentResp = JsonConvert.DeserializeAnonymousType(strResp, new
        {
            id = string.Empty,
            tid = 0,
            power = 0,
        });

        TalentStoneData talentStone = null;
        if (talentResp != null)
        {
            talentStone = new TalentStoneData();
            // Goes through the config cache; this is null when the table has no row for tid.
            talentStone.m_cfgData = GetStoneConfigData(talentResp.tid);
            talentStone.m_rtData = new TalentStoneRuntimeData();
            talentStone.m_rtData.m_id = talentResp.id;
            talentStone.m_rtData.m_tId = talentResp.tid;
            talentStone.m_rtData.m_power = talentResp.power;
            AddTalentStone(talentStone);
        }
        return talentStone;
    }

    /// <summary>
    /// 新获得石头
    /// </summary>
    public void AddTalentStone(TalentStoneData stone)
    {
        // Replaces an existing entry with the same id or adds a new one, so each id maps to
        // exactly one stone.
        if (m_dicTalentStoneData.ContainsKey(stone.m_rtData.m_id))
        {
            m_dicTalentStoneData[stone.m_rtData.m_id] = stone;
        }
        else
        {
            m_dicTalentStoneData.Add(stone.m_rtData.m_id, stone);
        }
    }

    /// <summary>
    /// 石头被消耗
    /// </summary>
    public void ConsumeTalentStone(string id)
    {
        // Removes the stone from the owned set entirely; an unknown id is ignored.
        m_dicTalentStoneData.Remove(id);
    }

    public void ConsumeUnidentifiedStone(int id, int cnt)
    {
        // Finds the storage item config for this unidentified stone type and consumes cnt of it by
        // that config's id.
        var item = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.TalentStoneUnidentified, id);
        Singleton<StorageMgr>.Instance.ConsumeItem(item.id, cnt);
    }

    public TalentStoneData GetTalentStoneData(string strId)
    {
        TalentStoneData data = null;
        m_dicTalentStoneData.TryGetValue(strId, out data);
        return data;
    }

    public Dictionary<string, TalentStoneData> GetAllStones()
    {
        // Returns the live collection itself, so changes made by callers alter the manager's
        // state.
        return m_dicTalentStoneData;
    }

    /// <summary>
    /// 获取所有可以放置的天赋之石数据
    /// </summary>
    /// <returns></returns>
    public List<TalentStoneData> GetUnEquipedStoneDatas()
    {
        // Returns null rather than an empty list when every stone is equipped or none are owned.
        List<TalentStoneData> retVal = null;
        foreach (var kvp in m_dicTalentStoneData)
        {
            if (kvp.Value.m_rtData.m_dinoId == 0)
            {
                if (retVal == null)
                {
                    retVal = new List<TalentStoneData>();
                }
                retVal.Add(kvp.Value);
            }
        }
        return retVal;
    }

    public List<TalentStoneData> GetStoneDatasByFilter()
    {
        List<TalentStoneData> datas = new List<TalentStoneData>();
        foreach (TalentStoneData stoneData in m_dicTalentStoneData.Values)
        {
            // An empty effect-type filter matches every stone. Otherwise a stone matches if any of
            // its effects has any listed type. The break leaves only the inner loop, but a match,
            // once found, stays true.
            var IsMatchEffectType = FilterData.m_listEffectType.Count == 0;
            for (int i = 0; i < FilterData.m_listEffectType.Count; i++)
            {
                for (int j = 0; j < stoneData.m_cfgData.effectID.Count; j++)
                {
                    TalentEffectConfigData eff = GetTalentEffectConfigData(stoneData.m_cfgData.effectID[j]);
                    if (FilterData.m_listEffectType[i] == eff.effectType)
                    {
                        IsMatchEffectType = true;
                        break;
                    }
                }
            }
            if (IsMatchEffectType == false)
            {
                continue;
            }

            // Tags follow the same rule, and a stone must pass both checks. Example: types {3} and
            // no tags keep every stone that has a type-3 effect, whatever its tag.
            var IsMatchTag = FilterData.m_listTags.Count == 0;
            for (int i = 0; i < FilterData.m_listTags.Count; i++)
            {
                if (FilterData.m_listTags[i] == stoneData.m_cfgData.tag)
                {
                    IsMatchTag = true;
                    break;
                }
            }
            if (IsMatchTag)
            {
                datas.Add(stoneData);
            }
        }

        return datas;
    }

    public List<UnidentifiedStoneData> GetUnidentifiedStoneDatas()
    {
        var items = Singleton<StorageMgr>.Instance.GetItemList(ItemType.TalentStoneUnidentified);
        // Null when storage holds no unidentified stones; otherwise one entry per storage item,
        // carrying its stored count.
        if (items == null || items.Count == 0)
        {
            return null;
        }

        List<UnidentifiedStoneData> retVal = new List<UnidentifiedStoneData>();

        foreach (var item in items)
        {
            var us = new UnidentifiedStoneData();
            // The item's itemID doubles as the key into the unidentified stone config table.
            us.m_id = item.m_cfgData.itemID;
            us.m_cnt = item.m_rtData.m_cnt;
            us.m_cfgData = GetUnidentifiedStoneCfgData(us.m_id);

            retVal.Add(us);
        }
        return retVal;
    }

    //获取已放置在恐龙身上的天赋之石数据
    public List<TalentStoneData> GetStoneDatasByDinoID(int dinoId)
    {
        // Null when no stone matches; passing 0 returns the unequipped stones, as
        // GetUnEquipedStoneDatas does.
        List<TalentStoneData> retVal = null;
        foreach (var kvp in m_dicTalentStoneData)
        {
            if (kvp.Value.m_rtData.m_dinoId == dinoId)
            {
                if (retVal == null)
                {
                    retVal = new List<TalentStoneData>();
                }
                retVal.Add(kvp.Value);
            }
        }

        return retVal;
    }
    #endregion

    #region 天赋效果数据

    public TalentStoneConfigData GetStoneConfigData(int stoneId)
    {
        TalentStoneConfigData retVal = null;
        // Cache-on-miss: the database is queried once per id and even a null result is stored, so
        // a missing row is not queried again.
        if (!m_dicStoneCfgDatas.TryGetValue(stoneId, out retVal))
        {
            retVal = DataMgr.Instance.GenericSelect<TalentStoneConfigData>(DBQueryAction.select_talent_stone, stoneId.ToString());
            m_dicStoneCfgDatas.Add(stoneId, retVal);
        }
        return retVal;
    }

    public TalentStoneUnidentifiedCfgData GetUnidentifiedStoneCfgData(int stoneId)
    {
        TalentStoneUnidentifiedCfgData retVal = null;
        if (!m_dicUnidentifiedCfgDatas.TryGetValue(stoneId, out retVal))
        {
            retVal = DataMgr.Instance.GenericSelect<TalentStoneUnidentifiedCfgData>(DBQueryAction.select_talent_stone_unidentified, stoneId.ToString());
            m_dicUnidentifiedCfgDatas.Add(stoneId, retVal);
        }
        return retVal;
    }

    public TalentStoneGroupCfgData GetTalentGroupConfigData(int id)
    {
        TalentStoneGroupCfgData retVal = null;
        if (!m_dicTalentGroupCfgDatas.TryGetValue(id, out retVal))
        {
            retVal = DataMgr.Instance.GenericSelect<TalentStoneGroupCfgData>(DBQueryAction.select_talent_stone_group, id.ToString());
            m_dicTalentGroupCfgDatas.Add(id, retVal);
        }
        return retVal;
    }

    public TalentEffectConfigData GetTalentEffectConfigData(int id)
    {
        // Makes sure the effect table is loaded; an unknown id yields null.
        GetTalentEffectConfigCfgDatas();
        TalentEffectConfigData retVal = null;
        m_dicTalentEffectCfgDatas.TryGetValue(id, out retVal);
        return retVal;
    }

    public Dictionary<int, TalentEffectConfigData> GetTalentEffectConfigCfgDatas()
    {
        // The table is reloaded whenever the cache is null or empty, so an empty table is queried
        // again on every call. Duplicate effect ids would make Add throw.
        if (m_dicTalentEffectCfgDatas == null || m_dicTalentEffectCfgDatas.Count == 0)
        {
            m_dicTalentEffectCfgDatas = new Dictionary<int, TalentEffectConfigData>();
            var ds = DataMgr.Instance.GenericSelectAll<TalentEffectConfigData>(DBQueryAction.select_talent_effect);
            for (int i = 0; i < ds.Count; i++)
            {
                m_dicTalentEffectCfgDatas.Add(ds[i].id, ds[i]);
            }
        }
        return m_dicTalentEffectCfgDatas;
    }

    /// <summary>
    /// 获取天赋效果类型表格数据，根据效果类型
    /// </summary>
    /// <param name="effType"></param>
    /// <returns></returns>
    public TalentEffectTypeConfigData GetEffectTypeCfgData(TalentEffectType effType)
    {
        TalentEffectTypeConfigData retVal = null;
        // Unlike the other config caches, null results are not stored, so an unknown effect type
        // is queried again on each call.
        if (!m_dicEffectTypeCfgDatas.TryGetValue(effType, out retVal))
        {
            retVal = DataMgr.Instance.GenericSelect<TalentEffectTypeConfigData>(DBQueryAction.select_talent_effect_type, (int)effType);
            if (retVal != null)
            {
                m_dicEffectTypeCfgDatas.Add(effType, retVal);
            }
        }
        return retVal;
    }

    #endregion

    /// <summary>
    /// 为恐龙设置天赋之石
    /// </summary>
    /// <param name="stoneData">要放置的天赋之石数据</param>
    public void EquipStone(TalentStoneData stoneData)
    {
        // The request is sent first and local state is then updated straight away, without waiting
        // for a reply.
        Singleton<NetworkingInterface>.Instance.SendEquipStone(
            CurrentDinoData.m_rtData.m_id, stoneData.m_rtData.m_id, CurrentSlotData.m_index);

        stoneData.m_rtData.m_dinoId = CurrentDinoData.m_rtData.m_id;

        // A stone already in the slot is removed from the owned set, so replacing it consumes the
        // old stone.
        if (CurrentSlotData.stoneData != null)
        {
            ConsumeTalentStone(CurrentSlotData.m_stoneId);
        }
        // The slot must point to the new stone before CalcDinoTalent runs, so the recalculated
        // effects include it.
        CurrentSlotData.m_stoneId = stoneData.m_rtData.m_id;

        //重新计算这头恐龙的天赋效果
        CurrentDinoData.CalcDinoTalent();

        //如果是守护状态需要重新分配
        var building = BuildingDataMgr.Instance.GetBuildingData(TalentDataMgr.Instance.CurrentDinoData.m_rtData.m_guardBuildingID);
        // Only a dinosaur guarding a building has its guard re-applied, so the building picks up
        // the new effects.
        if (building != null)
        {
            DinosaurDataMgr.Instance.DinoGuardBuilding(TalentDataMgr.Instance.CurrentDinoData, building);
        }

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.talent_apply,
                AnalyticsMgr.GetParam(
                "id", stoneData.m_cfgData.id,
                "rarity", stoneData.m_cfgData.rarity,
                "tag", stoneData.m_cfgData.tag)
                );

        // The quest parameter joins the dinosaur and stone config ids with an underscore, for
        // example 12 and 305 give "12_305".
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Equip_talent_stone, CurrentDinoData.m_cfgData.id +"_"+ stoneData.m_cfgData.id);
    }
}

/// <summary>
/// Built by GetUnidentifiedStoneDatas: the item id, the count held in storage, and the matching
/// config.
/// </summary>
public class UnidentifiedStoneData
{
    public int m_id = 0;
    public int m_cnt = 0;
    public TalentStoneUnidentifiedCfgData m_cfgData = null;
}

/// <summary>
/// 为产出建筑某个天赋效果的总和
/// 如果是可叠加的效果，累计叠加；如果是特殊效果，列出具体
/// </summary>
public class TalentEffectData
{
    /// <summary>
    /// One entry per stackable effect type, accumulated across stones; non-stackable effects go to
    /// the list below, one entry each.
    /// </summary>
    Dictionary<TalentEffectType, TalentEffectItemData> m_dicOverlayEffects = new Dictionary<TalentEffectType, TalentEffectItemData>();
    List<TalentEffectItemData> m_listSpecialEffects = new List<TalentEffectItemData>();

    public TalentEffectData()
    {

    }

    /// <summary>
    /// 初始化效果
    /// </summary>
    /// <param name="dinoData"></param>
    public void InitData(DinosaurData dinoData)
    {
        // Both collections are emptied first, so calling InitData again rebuilds the totals
        // instead of adding to them.
        m_dicOverlayEffects.Clear();
        m_listSpecialEffects.Clear();
        var talentStone = dinoData.m_rtData.m_talentSlot;
        if (talentStone == null || talentStone.Count == 0)
        {
            return;
        }
        // Empty slots, and slots whose stone id no longer resolves to an owned stone, are skipped.
        for (int i = 0; i < talentStone.Count; i++)
        {
            if (talentStone[i] == null)
            {
                continue;
            }
            var stone = talentStone[i].stoneData;
            if (stone == null)
            {
                continue;
            }
            EquipStone(stone);
        }
        // The group effect is added after the stones and sorted by canOverlay in the same way as
        // stone effects.
        if (dinoData.m_rtData.talentGroupEffectData != null)
        {
            if (dinoData.m_rtData.talentGroupEffectData.canOverlay)
            {
                EquipOverlayEffect(dinoData.m_rtData.talentGroupEffectData);
            }
            else
            {
                EquipSpecialEffect(dinoData.m_rtData.talentGroupEffectData);
            }
        }
    }

    public void EquipStone(TalentStoneData stoneData)
    {
        // Each effect id on the stone's config is resolved and sent to the stackable or the
        // special collection according to canOverlay.
        for (int i = 0; i < stoneData.m_cfgData.effectID.Count; i++)
        {
            var effCfgData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(stoneData.m_cfgData.effectID[i]);
            if (effCfgData.canOverlay)
            {
                EquipOverlayEffect(effCfgData);
            }
            else
            {
                EquipSpecialEffect(effCfgData);
            }
        }
    }

    void EquipOverlayEffect(TalentEffectConfigData effCfgData)
    {
        TalentEffectItemData item = null;
        var effType = (TalentEffectType)effCfgData.effectType;
        if(!m_dicOverlayEffects.TryGetValue(effType, out item))
        {
            item = new TalentEffectItemData();
            m_dicOverlayEffects.Add(effType, item);
        }
        // Stacking: the count and parameter add up per effect type. MaxBoostUp and LoadUp add the
        // raw first parameter, while other types add it divided by 100. Example: two stones with a
        // default-type effect of 15 give m_cnt 2 and m_effParam 0.3; two LoadUp effects of 15 give
        // 30.
        item.m_cnt++;

        switch (effType)
        {
            case TalentEffectType.MaxBoostUp:
            case TalentEffectType.LoadUp:
                item.m_effParam += effCfgData.effectPara[0];
                break;
            default:
                item.m_effParam += effCfgData.effectPara[0] * 0.01f;
                break;
        }
    }

    void EquipSpecialEffect(TalentEffectConfigData effCfgData)
    {
        // A special entry stores only the effect id; its config is looked up when talentEffCfgData
        // is read.
        TalentEffectItemData item = new TalentEffectItemData();
        item.m_effectID = effCfgData.id;
        m_listSpecialEffects.Add(item);
    }

    /// <summary>
    /// 获取可叠加的特定效果值
    /// </summary>
    /// <param name="effType"></param>
    /// <returns></returns>
    public float GetOverlayEffectParam(TalentEffectType effType)
    {
        // Returns 0 when no stackable effect of that type was added.
        TalentEffectItemData item = null;
        if (m_dicOverlayEffects.TryGetValue(effType, out item))
        {
            return item.m_effParam;
        }
        return 0;
    }

    /// <summary>
    /// 获取不可叠加的特定效果数据
    /// </summary>
    /// <param name="effType"></param>
    /// <returns></returns>
    public List<TalentEffectItemData> GetSpecialEffectItemDatas(TalentEffectType effType)
    {
        // Returns null, not an empty list, when nothing matches; the predicate overload below
        // returns an empty list instead.
        if (m_listSpecialEffects == null || m_listSpecialEffects.Count == 0)
        {
            return null;
        }
        List<TalentEffectItemData> retVal = null;
        for (int i = 0; i < m_listSpecialEffects.Count; i++)
        {
            if (m_listSpecialEffects[i].talentEffCfgData.effectType == (int)effType)
            {
                if (retVal == null)
                {
                    retVal = new List<TalentEffectItemData>();
                }
                retVal.Add(m_listSpecialEffects[i]);
            }
        }
        return retVal;
    }

    /// <summary>
    /// 获取不可叠加的特定效果数据
    /// </summary>
    /// <param name="effType"></param>
    /// <param name="match"></param>
    /// <returns></returns>
    public List<TalentEffectItemData> GetSpecialEffectItemDatas(TalentEffectType effType, Predicate<TalentEffectItemData> match)
    {
        // Keeps entries of the given type that also satisfy match.
        return m_listSpecialEffects.FindAll(e => e.talentEffCfgData.effectType == (int)effType && match(e));
    }
}

public class TalentEffectItemData
{
    /// <summary>
    /// 效果生效的数量
    /// </summary>
    public int m_cnt = 0;
    /// <summary>
    /// 效果参数
    /// </summary>
    public float m_effParam = 0;

    /// <summary>
    /// Set only for special effects; stackable entries keep 0.
    /// </summary>
    public int m_effectID = 0;
    /// <summary>
    /// Looked up through the manager's effect cache on every read.
    /// </summary>
    public TalentEffectConfigData talentEffCfgData
    {
        get
        {
            return Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(m_effectID);
        }
    }
}

/// <summary>
/// 可放置天赋之石槽位数据
/// </summary>
public class TalentSlotData
{
    public DinoTag m_tag = 0;
    /// <summary>
    /// A null or empty id means the slot holds no stone.
    /// </summary>
    public string m_stoneId;
    /// <summary>
    /// 槽位解锁等级
    /// </summary>
    public int m_unlockLevel = 0;
    /// <summary>
    /// 槽位是否已解锁
    /// </summary>
    public bool m_bUnlock = false;
    public int m_index = 0;
    public DateTime m_lastTick;
    /// <summary>
    /// Resolved through the owned-stone set on each read, so it becomes null once the stone has
    /// been consumed.
    /// </summary>
    public TalentStoneData stoneData
    {
        get
        {
            if (string.IsNullOrEmpty(m_stoneId))
            {
                return null;
            }
            return Singleton<TalentDataMgr>.Instance.GetTalentStoneData(m_stoneId);
        }
    }
}

public class TalentStoneData
{
    public TalentStoneConfigData m_cfgData = null;
    public TalentStoneRuntimeData m_rtData = null;

    /// <summary>
    /// Resolves the group config through the manager cache on each read; the two group effects
    /// below return null when it is missing.
    /// </summary>
    public TalentStoneGroupCfgData m_groupCfgData
    {
        get
        {
            return Singleton<TalentDataMgr>.Instance.GetTalentGroupConfigData(m_cfgData.group);
        }
    }
    public TalentEffectConfigData m_groupEffect2
    {
        get
        {
            if (m_groupCfgData == null)
            {
                return null;
            }
            return Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(m_groupCfgData.effectID2);
        }
    }
    public TalentEffectConfigData m_groupEffect3
    {
        get
        {
            if (m_groupCfgData == null)
            {
                return null;
            }
            return Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(m_groupCfgData.effectID3);
        }
    }
}

public class TalentStoneRuntimeData
{
    /// <summary>
    /// 天赋之石id
    /// </summary>
    public string m_id;
    /// <summary>
    /// 天赋表里面的id
    /// </summary>
    public int m_tId = 0;
    public int m_power = 0;
    /// <summary>
    /// 0 means the stone is not placed on any dinosaur; EquipStone sets it to the dinosaur's id.
    /// </summary>
    public int m_dinoId = 0;
}

public class TalentStoneFilterData
{
    /// <summary>
    /// An empty list disables filtering by that criterion in GetStoneDatasByFilter.
    /// </summary>
    public List<int> m_listTags = new List<int>();
    public List<int> m_listEffectType = new List<int>();

    public void Init()
    {
        m_listTags.Clear();
        m_listEffectType.Clear();
    }
}
