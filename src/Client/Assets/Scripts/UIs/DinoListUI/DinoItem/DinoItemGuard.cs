/*
 * Guard-list variant. A dinosaur qualifies only if it has talent slots and no building is found
 * for its guard building id. It must also be free and active, have an island id other than 2, and
 * live in a STABLE building. It is then active only when some installed stone has an effect whose
 * first parameter equals the id of the building held in DinoListDataMgr.dinoFilterData.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemGuard : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        BuildingData building = BuildingDataMgr.Instance.GetBuildingData(m_dinoData.m_rtData.m_guardBuildingID);
        BuildingData dinoHouse = BuildingDataMgr.Instance.GetBuildingData(m_dinoData.m_rtData.m_curHouse);
        BuildingData buildingData = Singleton<DinoListDataMgr>.Instance.dinoFilterData as BuildingData;

        m_active = false;

        if (m_dinoData.m_rtData.m_talentSlot != null && m_dinoData.m_rtData.m_talentSlot.Count > 0 &&
             building == null &&
            m_dinoData.IsFree &&
            m_dinoData.IsActive &&
            (m_dinoData.GetIslandId() != 2) &&
             dinoHouse != null &&
             dinoHouse.m_cfgData.function == (int)BuildingFunction.STABLE)
        {
            // Scans each slot's stone and each of its effect ids. A match sets the flag and leaves
            // the inner loop, and later slots cannot reset it.
            for (int i = 0; i < m_dinoData.m_rtData.m_talentSlot.Count; i++)
            {
                TalentStoneData stoneData = m_dinoData.m_rtData.m_talentSlot[i].stoneData;
                if (stoneData != null)
                {
                    for (int j = 0; j < stoneData.m_cfgData.effectID.Count; j++)
                    {
                        TalentEffectConfigData config = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(stoneData.m_cfgData.effectID[j]);
                        if (config.effectPara[0] == buildingData.m_cfgData.id)
                        {
                            m_active = true;
                            break;
                        }
                    }
                }
            }
        }
    }
}
