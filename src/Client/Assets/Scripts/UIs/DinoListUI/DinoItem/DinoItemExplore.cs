/*
 * Explore variant with the same checks as the convoy rule, but the stamina floor is
 * exploreMinStamina. Equal stamina passes here, while the survival and team explore rules need
 * strictly more.
 */
using Farmland.Data;


public class DinoItemExplore : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        //判断大小，下班的时候不能上班，刚从上班出来的小恐龙不能上班
        BuildingData building = BuildingDataMgr.Instance.GetBuildingData(m_dinoData.m_rtData.m_curHouse);

        m_active = m_dinoData.m_growthStage == GrowthStage.Adult &&
             m_dinoData.IsFree &&
             m_dinoData.IsActive &&
            !m_dinoData.IsFreeRoaming &&
            (m_dinoData.GetIslandId() != 2) &&
             building != null &&
             building.m_cfgData.function == (int)BuildingFunction.STABLE &&
            !(m_dinoData.m_rtData.m_stamina < Singleton<ConfigDataMgr>.Instance.exploreMinStamina);
    }

}
