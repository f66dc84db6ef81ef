/*
 * Refreshes the stable's animal display when a free-roaming activity ends for the dino currently
 * shown, after the dino's animation controller exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;

public class ActivityFreeRoamingUI : ActivityDurationUI
{
    public ActivityFreeRoamingUI()
    {

    }

    public override void InitUI(Stable stable, StableUI stableUI)
    {
        base.InitUI(stable, stableUI);
        m_stableUI.InitAnimal();
    }

    protected override void ActivityTimeOut(params object[] param)
    {
        int dinoId = (int)param[0];
        if (dinoId == m_stable.curAnimalData.m_rtData.m_id)
        {
            StartCoroutine("_ActivityTimeOut");
        }
    }

    IEnumerator _ActivityTimeOut()
    {
        // The controller can still be null when the timeout arrives, so the coroutine checks again
        // every frame before rebuilding the animal.
        while (m_stable.dinoAnimCtrl == null)
        {
            yield return null;
        }
        m_stableUI.InitAnimal();
    }
}
