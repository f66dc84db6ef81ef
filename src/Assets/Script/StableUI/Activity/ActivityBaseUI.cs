/*
 * Base for the stable activity panels. InitUI stores the stable and its UI, and SetShow toggles
 * the panel's own GameObject. At the end of an activity a star effect appears four units in front
 * of the stable camera. iTween moves it to the scene object named StarFlyTarget, and on arrival
 * FlyStarAnimEnd finishes the activity and hides the panel.
 */
using System.Collections;
using UnityEngine;

public class ActivityBaseUI : MonoBehaviour
{
    protected Stable m_stable;
    protected StableUI m_stableUI;

    public virtual void InitUI(Stable stable, StableUI stableUI)
    {
        m_stable = stable;
        m_stableUI = stableUI;
    }

    public virtual void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    protected virtual void FlyStartAnim()
    {
        GameObject initAnim = PreHoldEffectMgr.instance.ShowAnimalLvUpStarEffect(m_stableUI.StableCamera.transform.position + m_stableUI.StableCamera.transform.forward * 4);
        var targetPos = GameObject.Find("StarFlyTarget").transform.position;

        Hashtable table = new Hashtable();
        table.Add("easeType", iTween.EaseType.easeInExpo);
        table.Add("speed", 2f);
        // iTween calls the completion method by name on oncompletetarget, so subclasses that
        // override FlyStarAnimEnd receive this callback.
        table.Add("oncomplete", "FlyStarAnimEnd");
        table.Add("oncompletetarget", gameObject);
        table.Add("position", targetPos);
        iTween.MoveTo(initAnim, table);
    }

    protected virtual void FlyStarAnimEnd()
    {
        m_stableUI.FinishActivity();
        SetShow(false);
    }
}
