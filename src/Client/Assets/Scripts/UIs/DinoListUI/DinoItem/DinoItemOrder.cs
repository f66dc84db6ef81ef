/*
 * Order-list variant: a dinosaur is active when its level reaches the order's needed level and it
 * is free and not free-roaming. It also needs at least altarStaminaCost stamina and must carry the
 * order's needed tags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemOrder : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        OrderData orderData = OrderDataMgr.Instance.orderData;
        if (DinoData.m_rtData.m_level >= orderData.m_needDinoLevel && 
            DinoData.IsFree && 
            !DinoData.IsFreeRoaming &&
            DinoData.m_rtData.m_stamina >= Singleton<ConfigDataMgr>.Instance.altarStaminaCost)
        {
            // Counts matches of each needed tag among the config tags. Needed [3, 5] with tags [5,
            // 3, 7] gives 2 of 2, so the cell is active, and tags [3] give 1 of 2, so it is
            // inactive. An order that needs no tags passes.
            int count = 0;
            for (int i = 0; i < orderData.m_needDinoTag.Count; i++)
            {
                for (int j = 0; j < DinoData.m_cfgData.tag.Count; j++)
                {
                    if (orderData.m_needDinoTag[i] == DinoData.m_cfgData.tag[j])
                    {
                        count++;
                    }
                }
            }
            if (count == orderData.m_needDinoTag.Count)
            {
                m_active = true;
            }
            else
            {
                m_active = false;
            }
        }
        else
        {
            m_active = false;
        }
    }
}
