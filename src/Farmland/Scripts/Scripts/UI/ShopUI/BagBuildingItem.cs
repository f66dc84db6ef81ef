/*
 * A shop entry for buildings stored in the bag. It also shows how many of this type BuildingBagMgr
 * holds, and it flags a building dragged into the world as coming from the bag.
 */
using Farmland;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 仓库内建筑/家具Item
/// </summary>
public class BagBuildingItem : BuildingItem
{
    public Text m_txtCnt;

    public override void UpdateUI()
    {
        base.UpdateUI();

        int cnt = Singleton<BuildingBagMgr>.Instance.GetBagBuildingCnt(m_cfgData.id);
        m_txtCnt.text = cnt.ToString();
        // The count label shows only when more than one is stored.
        m_txtCnt.gameObject.SetActive(cnt > 1);
    }

    protected override void DealScreenToWorld(PointerEventData eventData)
    {
        base.DealScreenToWorld(eventData);
        
        // Stays null when the base created no building: a locked item outside editor mode, a
        // raycast miss or a failed creation.
        if (m_3dBuild != null)
        {
            // 表示是从仓库中拖出来的
            m_3dBuild.buildData.m_rtData.m_dragFromBag = true;
        }
    }
}
