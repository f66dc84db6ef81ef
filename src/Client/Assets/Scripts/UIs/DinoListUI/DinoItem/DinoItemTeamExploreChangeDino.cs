/*
 * Active whenever stamina is above zero; no other condition applies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class DinoItemTeamExploreChangeDino : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        m_active = m_dinoData.m_rtData.m_stamina > 0;
    }
}
