/*
 * Tip panel for an order item that shows its name and description. A gather button appears only
 * when the goto type is 1. Pressing it checks that an adult dinosaur exists, then looks up
 * building 1015. If that building is built and holds a dinosaur or egg, the camera focuses on it
 * and the panel stays open. If it is built but empty, the explore entry opens. If it is not built,
 * a tip appears. In the last two cases the UI exits.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;
public class OrderGatherTipUI : MonoBehaviour
{
    public Text m_txtTitle;
    public Text m_txtGatherDescription;
    public GameObject m_btnGather;

    private OrderItemData m_itemData;

    public void InitUI(OrderItemData itemData)
    {
        m_itemData = itemData;
        m_txtTitle.text = itemData.m_cfgData.name;
        m_txtGatherDescription.text = itemData.m_cfgData.desc;

        if (itemData.m_rtData.m_gotoType == 1)
        {
            // Top alignment leaves room for the gather button below the text.
            m_txtGatherDescription.alignment = TextAnchor.UpperCenter;
            m_btnGather.SetActive(true);
        }
        else
        {
            m_txtGatherDescription.alignment = TextAnchor.MiddleCenter;
            m_btnGather.SetActive(false);
        }

        SetShow(true);
    }

    public void OnBtnGather()
    {
        // With no adult dinosaurs, a tip formatted with the configured adult level is shown and
        // nothing else happens.
        if (Singleton<DinosaurDataMgr>.Instance.GetDinoCountByGrowStage(GrowthStage.Adult) == 0)
        {
            string s = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0018");
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, new object[] { string.Format(s,Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Adult_Level)});
            return;
        }
        Build island = BuildingMgr.Instance.GetBuilding(1015, 1);

        // A missing building or one at level 0 counts as not built and takes the else branch.
        if (island != null && island.buildData.m_rtData.m_level > 0)
        {
            DinoEggData eggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(island.buildData.m_rtData.m_id);
            if (island.buildData.DinoData != null || eggData != null)
            {
                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(island.gameObject);
                // This returns before the Exit below, so the current UI remains open while the
                // camera moves.
                return;
            }
            else
            {
                ExploreEntryParam param = new ExploreEntryParam();
                // The stored world and island ids are 1-based, and the explore param expects
                // 0-based values; for example, worldID 3 becomes 2.
                param.m_world = m_itemData.m_rtData.m_worldID - 1;
                param.m_island = m_itemData.m_rtData.m_islandID - 1;
                ExploreMgr.Instance.CurrentWorld = 0;
                Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreEntryUI, Chart.Common, param);
            }
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, new object[] { Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0002") });
            if (island != null)
                SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(island.gameObject);
        }
        Singleton<UIMgr>.Instance.Exit();
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
            return;
        gameObject.SetActive(show);
    }
}
