/*
 * Survival explore variant: active for a free, active adult that is not on the huge-habitat island
 * and has stamina strictly above exploreMinStamina. ExploreSurvivalMgr must also accept its config
 * tags for ExploreMgr's current world and island.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;
using Farmland;


public class DinoItemSurvivalExplore : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        m_active = m_dinoData.m_growthStage == GrowthStage.Adult &&
            m_dinoData.m_rtData.m_animalStatus == AnimalStatus.Free &&
            m_dinoData.IsActive &&
            m_dinoData.m_rtData.m_islandId != Singleton<IslandDataMgr>.Instance.GetHugeHabitIsland().id &&
            m_dinoData.m_rtData.m_stamina > Singleton<ConfigDataMgr>.Instance.exploreMinStamina &&
            Singleton<ExploreSurvivalMgr>.Instance.CheckTag(m_dinoData.m_cfgData.tag, ExploreMgr.Instance.CurrentWorld, ExploreMgr.Instance.CurrentIsland);
    }
}
