/*
 * Reads resource config rows from DataMgr; single rows are cached by type, while per-building
 * lists are queried fresh on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceMgr : Singleton<ResourceMgr>
{
    private readonly Dictionary<int, ResourceConfigData> _dicRscDatas = new Dictionary<int, ResourceConfigData>();

    public ResourceConfigData GetResourceConfigData(int type)
    {
        ResourceConfigData outObj;
        if (_dicRscDatas.TryGetValue(type, out outObj))
        {
            return outObj;
        }

        outObj = DataMgr.Instance.GenericSelect<ResourceConfigData>(DBQueryAction.select_resource, new object[] { type.ToString() });
        // The result is cached even when null, so a missing type is queried only once. The miss
        // above means Add never meets a duplicate key.
        _dicRscDatas.Add(type, outObj);
        return outObj;
    }

    public List<ResourceConfigData> GetBuildingResourceCfgData(int buildingId)
    {
        // This result is not cached.
        var resourceCfgDatas = DataMgr.Instance.GenericSelectAll<ResourceConfigData>(DBQueryAction.select_sp_resource_by_buildingId, new object[]{buildingId.ToString()});

        return resourceCfgDatas;
    }
}
