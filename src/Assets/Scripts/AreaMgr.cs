/*
 * Holds the player's unlocked area ids and caches area config rows looked up through DataMgr.
 * OnLoginSuc rebuilds the open list from the login JSON, and AddOpenArea appends ids at runtime.
 * IsAreaOpen reads the list directly, while GetIslandOpenAreas filters it by island through the
 * cached config lookup.
 */
using Farmland.Data;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class AreaMgr : Singleton<AreaMgr>
{
    List<int> m_openAreas = new List<int>();
    Dictionary<int, AreaConfigData> m_dicAreaCfgDatas = new Dictionary<int, AreaConfigData>();

    public AreaMgr()
    {
    }

    private void _Clear()
    {
        m_openAreas.Clear();
        m_dicAreaCfgDatas.Clear();
    }

    public void OnLoginSuc(JObject data)
    {
        // Clearing first makes a repeated login replace the previous state rather than extend it,
        // and the config cache is dropped as well.
        _Clear();

        JToken islands = data["unlockZonesInfo"];
        JArray unlocks = islands["unlockZones"] as JArray;      //已经开启区域中的坐标

        // If unlockZones is missing or is not an array, the method returns with both collections
        // left empty.
        if (unlocks == null)
            return;

        foreach (var item in unlocks)
        {
            AddOpenArea(int.Parse(item.ToString()));
        }
    }

    /// <summary>
    /// 开启一个区域
    /// </summary>
    /// <param name="id"></param>
    public void AddOpenArea(int id)
    {
        // Ids are not checked for duplicates, so adding the same id twice makes GetIslandOpenAreas
        // return it twice.
        m_openAreas.Add(id);
    }

    /// <summary>
    /// 判断一个区域是否已经开启
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsAreaOpen(int id)
    {
        return m_openAreas.Contains(id);
    }
    /// <summary>
    /// 获取岛内已解锁区域坐标
    /// </summary>
    public List<int> GetIslandOpenAreas(int islandID)
    {
        List<int> open = new List<int>();

        for (int i = 0; i < m_openAreas.Count; i++)
        {
            var temp = GetAreaConfigData(m_openAreas[i]);
            if (temp != null && temp.island == islandID)
            {
                open.Add(temp.id);
            }
        }

        return open;
    }

    /// <summary>
    /// 获取配置表数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public AreaConfigData GetAreaConfigData(int id)
    {
        AreaConfigData cfgData = null;
        if (m_dicAreaCfgDatas.TryGetValue(id, out cfgData))
        {
            return cfgData;
        }

        // Only non-null rows are cached, so an id with no row is queried again on every call.
        cfgData = Singleton<DataMgr>.Instance.GenericSelect<AreaConfigData>(DBQueryAction.select_lock_area,
                        id.ToString());

        if (cfgData != null)
        {
            m_dicAreaCfgDatas.Add(id, cfgData);          
        }

        return cfgData;
    }
}
