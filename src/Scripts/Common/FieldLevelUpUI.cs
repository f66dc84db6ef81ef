/*
 * Upgrade dialog variant that shows the resource a field unlocks at the next level. The first
 * resource config whose buildingLevel equals level+1 sets the icon and shows the image; when none
 * matches, m_imgResources is left as it was.
 */
using System.Collections.Generic;
using Farmland;
using UnityEngine;
using UnityEngine.UI;

public class FieldLevelUpUI : BuildingLevelUpUI
{
    public Image m_imgResources;

    protected override void InitUI(Farmland.Build building)
    {
        base.InitUI(building);
        List<ResourceConfigData> rcfgDataList = new List<ResourceConfigData>();
        rcfgDataList = ResourceMgr.Instance.GetBuildingResourceCfgData(m_buildData.m_cfgData.id);
        for(int i = 0; i< rcfgDataList.Count; i++)
        {
           if(rcfgDataList[i].buildingLevel == m_buildData.m_rtData.m_level + 1)
            {
            m_imgResources.sprite = ResourceCacheMgr.Instance.LoadSprite(rcfgDataList[i].icon);
            m_imgResources.gameObject.SetActive(true);
            break;
            }
        }
    }
}
