/*
 * Always-active variant. On a selected cell, a slot without a stone but with slot data broadcasts
 * DinoListClickEmptySlot, which DinoItemListUI handles by toggling the empty-slot tip.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class DinoItemNormal : DinoItemBase
{
    protected override void OnClickTalentStoneItem(DinoTalentSlotItem slotItem)
    {
        if (!m_selected)
        {
            OnPointerClick(null);
        }
        else
        {
            if (slotItem.stoneData != null)
            {
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.DinoListClickStone, new object[] { slotItem.transform, slotItem.stoneData });
            }
            else if (slotItem.SlotData != null)
            {
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.DinoListClickEmptySlot, new object[] { slotItem });
            }
        }
    }
}
