/*
 * Talent variant: active when the dinosaur has talent slots, an island id other than 2, is free
 * and not free-roaming, and lives in a STABLE building. No growth-stage or IsActive check applies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemTalent : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        BuildingData building = BuildingDataMgr.Instance.GetBuildingData(m_dinoData.m_rtData.m_curHouse);
        m_active = m_dinoData.m_rtData.m_talentSlot != null &&
            m_dinoData.m_rtData.m_talentSlot.Count > 0 &&
            m_dinoData.GetIslandId() != 2 &&
            m_dinoData.IsFree &&
            !m_dinoData.IsFreeRoaming &&
            building != null &&
            building.m_cfgData.function == (int)BuildingFunction.STABLE;
    }
}
