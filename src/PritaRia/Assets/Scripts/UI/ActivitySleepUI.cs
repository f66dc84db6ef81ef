/*
 * When a sleep activity times out for the dino currently shown, the dino's animator gets the
 * "wake" trigger.
 */
using UnityEngine;
using Farmland.Data;

public class ActivitySleepUI : ActivityDurationUI
{
    public ActivitySleepUI()
    {

    }

    protected override void ActivityTimeOut(params object[] param)
    {
        int dinoId = (int)param[0];
        if (dinoId == m_stable.curAnimalData.m_rtData.m_id)
        {
            m_stable.dinoAnimCtrl.SetAnimatorTrigger("wake");
        }
    }

}
