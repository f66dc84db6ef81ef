/*
 * Keeps a count for each building type held in the player's bag. OnLoginSuc clears the bag and
 * refills it from buildingBagInfo.decorations, where each entry gives tid and number. AddBuilding
 * adds one to a type. ConsumeBuilding removes one and drops the entry once its count reaches zero
 * or below. Each entry carries the building's base config, looked up when the entry is first
 * created.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BuildingBagMgr : Singleton<BuildingBagMgr> {

    /// <summary>
    /// Keyed by building type id. It is public and is also returned directly by
    /// GetAllBuildingInBag, so callers share and can change this same instance.
    /// </summary>
    public Dictionary<int, BuildingBagData> m_dicBuildInBag = new Dictionary<int, BuildingBagData>();

    void _Clear()
    {
        m_dicBuildInBag.Clear ();
    }

    public void OnLoginSuc(JObject data)
    {
        _Clear();

        JToken usrInfoToken = data["buildingBagInfo"];
        JArray decoInfo = usrInfoToken["decorations"] as JArray;
        if(decoInfo == null)
        {
            return;
        }

        foreach (JToken tk in decoInfo) {
            // Fields missing from an entry keep the template's 0.
            var user = JsonConvert.DeserializeAnonymousType (tk.ToString (),new {
                tid = 0,
                number = 0,
            });

            if (user != null) {
                _AddBuilding (user.tid, user.number);
            }
        }
    }

    public void AddBuilding(int type)
    {
        _AddBuilding (type, 1);
    }

    /// <summary>
    /// Creates the entry with cnt on first sight and otherwise adds cnt; the config lookup happens
    /// only at creation.
    /// </summary>
    void _AddBuilding(int type, int cnt){
        BuildingBagData bagData = null;
        if (!m_dicBuildInBag.TryGetValue (type, out bagData)) {
            bagData = new BuildingBagData ();
            bagData.m_cfgData = Farmland.Data.BuildingDataMgr.Instance.GetBuildingBaseCfgData (type);
            bagData.m_rtData = new BuildingBagRuntimeData ();
            bagData.m_rtData.m_id = type;
            bagData.m_rtData.m_cnt = cnt;
            m_dicBuildInBag.Add (type, bagData);
        } else {
            bagData.m_rtData.m_cnt += cnt;
        }
    }

    /// <summary>
    /// Types not in the bag are ignored.
    /// </summary>
    public void ConsumeBuilding(int type)
    {
        BuildingBagData bagData = null;
        if (m_dicBuildInBag.TryGetValue (type, out bagData)) {
            bagData.m_rtData.m_cnt--;
            if(bagData.m_rtData.m_cnt <= 0)
            {
                m_dicBuildInBag.Remove (type);
            }
        }
    }

    /// <summary>
    /// Returns 0 for types not in the bag.
    /// </summary>
    public int GetBagBuildingCnt(int type)
    {
        BuildingBagData bagData = null;
        if (m_dicBuildInBag.TryGetValue (type, out bagData)) {
            return bagData.m_rtData.m_cnt;
        }
        return 0;
    }

    public Dictionary<int, BuildingBagData> GetAllBuildingInBag()
    {
        return m_dicBuildInBag;
    }

}
public class BuildingBagData
{
    public BuildingBaseConfigData m_cfgData;
    public BuildingBagRuntimeData m_rtData;
}

public class BuildingBagRuntimeData
{
    public int m_id;		//建筑表id
    public int m_cnt;		//数量
}
