/*
 * Keeps egg records keyed by their string id, each built from one JSON egg entry plus a config row
 * looked up by egg type. Config rows are fetched from DataMgr on first use and cached per type.
 * OnLoginSuc empties both dictionaries, then passes every element of eggsInfo.eggs to
 * ParseEggData, which adds the record or replaces an existing one. The building lookups and
 * removal scan those records by m_rtData.m_buildingId.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class DinoEggMgr : Singleton<DinoEggMgr>
{
    private Dictionary<int, EggConfigData> m_dicEggCfgDatas = new Dictionary<int, EggConfigData>();
    private Dictionary<string, DinoEggData> m_dicEggDatas = new Dictionary<string, DinoEggData>();

    public EggConfigData GetEggConfigData(int eggType)
    {
        EggConfigData data = null;
        // Only configs that were found are cached, so a type whose query returns null is queried
        // again on each call.
        if (!m_dicEggCfgDatas.TryGetValue(eggType, out data))
        {
            data = Singleton<DataMgr>.Instance.GenericSelect<EggConfigData>(
                DBQueryAction.select_dino_egg, eggType.ToString());
            if (data != null)
            {
                m_dicEggCfgDatas.Add(eggType, data);
            }
        }
        return data;
    }

    public DinoEggData GetDinoEggData(string id)
    {
        DinoEggData data = null;
        m_dicEggDatas.TryGetValue(id, out data);

        return data;
	}

    public void RemoveBuildingEggData(int buildingId)
    {
        // Only the first egg whose building id matches is removed, and the break ends the loop
        // right after Remove, so enumeration never continues over the changed dictionary.
        foreach (var pair in m_dicEggDatas)
        {
            DinoEggData data = pair.Value;
            if (data.m_rtData.m_buildingId == buildingId)
            {
                m_dicEggDatas.Remove(pair.Key);
                break;
            }
        }
    }

    public void RemoveEgg(string id)
    {
        m_dicEggDatas.Remove(id);
    }

    public DinoEggData GetBuilidngEggData(int buildingId)
    {
        foreach (var pair in m_dicEggDatas)
        {
            DinoEggData data = pair.Value;
            if (data.m_rtData.m_buildingId == buildingId)
            {
                return data;
            }
        }

        return null;
    }

    void _Clear()
    {
        m_dicEggCfgDatas.Clear();
        m_dicEggDatas.Clear();
    }

    public void OnLoginSuc(JObject data)
    {
        // Clearing first means eggs missing from this login payload do not survive, and every
        // config is fetched again.
        _Clear();

        JToken tokenEggsInfo = data["eggsInfo"];
        if (tokenEggsInfo == null)
        {
            return;
        }

        JArray jsonArray = tokenEggsInfo["eggs"] as JArray;
        if (jsonArray == null || jsonArray.Count == 0)
        {
            return;
        }

        for (int i = 0; i < jsonArray.Count; i++)
        {
            ParseEggData(jsonArray[i].ToString());
        }
    }

    public DinoEggData ParseEggData(string strResp)
    {
        if (string.IsNullOrEmpty(strResp))
        {
            return null;
        }

        // The anonymous object only gives DeserializeAnonymousType the target shape; only the id,
        // tid and bid fields of the entry are used.
        var anonymouseClass = new { id = string.Empty, tid = 0, bid = 0 };
        var result = JsonConvert.DeserializeAnonymousType(strResp, anonymouseClass);
        if (result != null)
        {
            // m_cfgData is left null when GetEggConfigData finds no row for tid.
            DinoEggData self = new DinoEggData();
            //基本属性
            self.m_cfgData = GetEggConfigData(result.tid);
            //运行数据
            self.m_rtData = new EggRuntimeData();
            self.m_rtData.m_id = result.id;
            self.m_rtData.m_type = result.tid;
            self.m_rtData.m_buildingId = result.bid;

            // A repeated id replaces the stored record, so parsing the same egg twice leaves one
            // entry holding the latest values.
            if (!m_dicEggDatas.ContainsKey(result.id))
            {
                m_dicEggDatas.Add(result.id, self);
            }
            else
            {
                m_dicEggDatas[result.id] = self;
            }

            return self;
        }

        return null;
    }
}
