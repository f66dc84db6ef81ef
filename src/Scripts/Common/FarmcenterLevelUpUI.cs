/*
 * Upgrade dialog variant for the farm center that shows two capacity rows: the center's own
 * capacity at the current and next level, and the stable's. The stable figures are read from the
 * farm center's own upgrade data, not from the stable's. The stable name comes from the first
 * building with the STABLE function.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class FarmcenterLevelUpUI : BuildingLevelUpUI
{
    public Text m_txtFarmCenterName;
    public Text m_txtFarmCenterCurrentCapacity;
    public Text m_txtFarmCenterNextCapacity;

    public Text m_txtStableName;
    public Text m_txtStableCurrentCapacity;
    public Text m_txtStableNextCapacity;

    protected override void InitUI(Farmland.Build building)
    {
        base.InitUI(building);

        //building's capacity
        m_txtFarmCenterName.text = m_buildData.m_cfgData.name;
        m_txtFarmCenterCurrentCapacity.text = BuildingDataMgr.Instance.GetBuildingCapacity(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level).ToString();
        m_txtFarmCenterNextCapacity.text = BuildingDataMgr.Instance.GetBuildingCapacity(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level + 1).ToString();

        BuildingUpgradeData bld = BuildingDataMgr.Instance.GetBuildingUpgradeData(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level);

        // Same row as m_next, looked up again.
        BuildingUpgradeData nBld = BuildingDataMgr.Instance.GetBuildingUpgradeData(
            m_buildData.m_rtData.m_type, m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level + 1);

        //stable's capacity
        List<BuildingData> listBld = BuildingDataMgr.Instance.GetBuildingDatasByBldFun(BuildingFunction.STABLE);
        // Takes the first stable found; an empty list would throw.
        m_txtStableName.text = listBld[0].m_cfgData.name;
        // Element 3 of mainParams is shown as the stable capacity, so both rows need at least four
        // entries.
        m_txtStableCurrentCapacity.text = bld.mainParams[3].ToString();
        m_txtStableNextCapacity.text = nBld.mainParams[3].ToString();
    }
}
