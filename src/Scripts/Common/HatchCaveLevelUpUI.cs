/*
 * Upgrade dialog variant for the hatch cave that lists the egg resources unlocked by the next
 * level. When level+1 equals one of two configured unlock levels, resources of quality 1 or 2 are
 * fetched, and one copy of m_item is added under m_grid for each resource found in the storage
 * config. Any other level adds none, and upgrading here only exits and runs the ok callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HatchCaveLevelUpUI : BuildingLevelUpUI
{
    public Transform m_grid;
    public HatchEggResourceItem m_item;

    protected override void InitUI(Farmland.Build building)
    {
        base.InitUI(building);
        List<HatchEggResourceCfgData> listResouceCfgData = new List<HatchEggResourceCfgData>();
        if (building.buildData.m_rtData.m_level + 1 == Singleton< UtilityDataMgr >.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1)
        {
            listResouceCfgData = HatchEggMgr.Instance.GetGetHatchEggResourceCfgDataByQuality(1);
        }
        else if (building.buildData.m_rtData.m_level + 1 == Singleton< UtilityDataMgr >.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_2)
        {
            listResouceCfgData = HatchEggMgr.Instance.GetGetHatchEggResourceCfgDataByQuality(2);
        }

        for (int i = 0; i < listResouceCfgData.Count; i++)
        {
            var item = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.HatchEggResource, listResouceCfgData[i].id);
            if (null == item)
            {
                continue;
            }
            if (item.typeId != 12)
            {
                continue;
            }
            HatchEggResourceItem go = Instantiate(m_item);
            // SetParent keeps world scale by default, so local scale is reset to one afterwards.
            go.transform.SetParent(m_grid);
            go.transform.localScale = Vector3.one;
            go.InitUI(item);
            go.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Skips the base StartLevelUp, server message and analytics, and exits before the callback
    /// rather than after it.
    /// </summary>
    public override void UpgradeBuilding()
    {
        Singleton<UIMgr>.Instance.Exit();
        OKCallback();
    }
}
