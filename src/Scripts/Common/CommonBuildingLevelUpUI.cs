/*
 * Upgrade dialog variant that adds a capacity row, showing the current and next level capacity
 * from BuildingDataMgr with an icon chosen by building function. Explore buildings show
 * m_spEnergy, feed mills show the icon of their first resource config, and any other function
 * keeps the image already on the prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class CommonBuildingLevelUpUI : BuildingLevelUpUI
{
    public Image m_imgCapacity;
    public Text m_txtCurrentCapacity;
    public Text m_txtNextCapacity;
    public Sprite m_spEnergy;

    protected override void InitUI(Farmland.Build building)
    {
        base.InitUI(building);
        m_txtCurrentCapacity.text = BuildingDataMgr.Instance.GetBuildingCapacity(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level).ToString();
        m_txtNextCapacity.text = BuildingDataMgr.Instance.GetBuildingCapacity(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level + 1).ToString();
        if (m_buildData.m_cfgData.function == (int)BuildingFunction.EXPLORE)
        {
            m_imgCapacity.sprite = m_spEnergy;
        }
        else if (m_buildData.m_cfgData.function == (int)BuildingFunction.FEED_MILL)
        {
            List<ResourceConfigData> rcd = ResourceMgr.Instance.GetBuildingResourceCfgData(m_buildData.m_cfgData.id);
            // Only the first resource config is used; an empty list would throw here.
            m_imgCapacity.sprite = ResourceCacheMgr.Instance.LoadSprite(rcd[0].icon);
        }
    }
}
