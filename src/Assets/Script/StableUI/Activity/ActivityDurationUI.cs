/*
 * Drives activities that last a set time. InitUI shows either the reward button, or the skip and
 * close buttons, according to the finished flag. Update counts down to the end time and switches
 * to the reward button once it passes. Skipping opens a confirmation; on confirm it checks gems,
 * sends a complete-now request and charges diamonds, and the response moves the end time to now.
 * Claiming the reward waits for the finished flag, sets the mood parameter and flies the star.
 */
using Farmland.Data;
using Script.Farmland.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//带时间的活动界面
public class ActivityDurationUI : ActivityBaseUI
{
    public GameObject m_btnClose;
    public GameObject m_btnReward;
    public GameObject m_btnSkip;
    public Text m_txtTime;
    protected float m_startTime;

    public override void InitUI(Stable stable, StableUI stableUI)
    {
        base.InitUI(stable, stableUI);
        // activityData must be set before InitUI, since it is read here with no null check.
        m_btnReward.SetActive(m_stable.activityData.m_finished);
        m_btnSkip.SetActive(!m_stable.activityData.m_finished);
        m_btnClose.SetActive(!m_stable.activityData.m_finished);
    }

    protected virtual void OnEnable()
    {
        // ActivityTimeOut does nothing in this class; subclasses can override it to react to the
        // timeout message while the panel is enabled.
        MsgMgr.Instance.Attach(MsgType.DurationActivityTimeOut, ActivityTimeOut);
    }

    protected virtual void OnDisable()
    {
        MsgMgr.Instance.Detach(MsgType.DurationActivityTimeOut, ActivityTimeOut);
    }

    protected virtual void OnDestroy()
    {
        MsgMgr.Instance.Detach(MsgType.DurationActivityTimeOut, ActivityTimeOut);
    }

    protected virtual void Update()
    {
        // The countdown runs only while the skip button shows. When time runs out, skip and close
        // are hidden and reward is shown, which also ends the countdown.
        if (m_btnSkip.activeSelf)
        {
            TimeSpan ts = m_stable.activityData.m_endTime - DateTime.Now;
            if (ts.TotalSeconds > 0)
            {
                m_txtTime.text = Utility.GetTimeBySeconds((int)ts.TotalSeconds, true);
            }
            else
            {
                m_txtTime.text = string.Empty;
                m_btnSkip.SetActive(false);
                m_btnClose.SetActive(false);
                m_btnReward.SetActive(true);
            }
        }
    }

    protected virtual void ActivityTimeOut(params object[] param)
    {
    }

    public virtual void OnBtnSkip()
    {
        TimeSpan ts = m_stable.activityData.m_endTime - DateTime.Now;
        int time = (int)ts.TotalSeconds;
        // Nothing opens once the end time has already passed.
        if (time > 0)
        {
            UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, (Action)ConfirmSkipAcitivty, null,
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0027"),
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0066"),
                CurrencyConfirmType.CurrencyConfirmTime, time, true);
        }
    }

    protected virtual void ConfirmSkipAcitivty()
    {
        UIMgr.Instance.Exit();
        TimeSpan ts = m_stable.activityData.m_endTime - DateTime.Now;
        int time = (int)ts.TotalSeconds;
        // The remaining seconds are measured again at confirm time rather than taken from
        // OnBtnSkip, and then converted to a gem cost.
        int needGem = UtilityDataMgr.Instance.TimeToGems(time);
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, needGem))
        {
            NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteActivityTime, m_stable.curAnimalData.m_rtData.m_id, time, needGem, ComplateActivityCallback);
            // Diamonds are deducted locally right after the request is sent, not in the response
            // callback.
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, needGem);
        }
        else
        {
            // When the player has too few diamonds, the store opens instead and nothing is sent.
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
    }

    protected virtual void ComplateActivityCallback(string strResp)
    {
        // Moving the end time to now makes any later countdown read zero or less.
        m_stable.activityData.m_endTime = DateTime.Now;
        m_txtTime.text = string.Empty;
        m_btnSkip.SetActive(false);
        m_btnClose.SetActive(false);
        m_btnReward.SetActive(true);
    }

    public virtual void OnBtnGetReward()
    {
        m_btnReward.SetActive(false);
        m_btnSkip.SetActive(false);
        m_btnClose.SetActive(false);
        StartCoroutine("ActivityEndAnim");
    }

    IEnumerator ActivityEndAnim()
    {
        // Waits until the activity data reports finished, which nothing in this class sets, then
        // waits one more second before the star flies.
        yield return new WaitUntil(() => m_stable.activityData.m_finished);
        if (m_stable.activityData.m_finished)
        {
            bool isHappy = m_stable.curAnimalData.m_rtData.m_mood == DinoMood.Happy;
            if (m_stable.dinoAnimCtrl != null)
            {
                m_stable.dinoAnimCtrl.SetAnimatorParam("isHappy?", isHappy);
            }
            yield return new WaitForSeconds(1f);
            FlyStartAnim();
        }
    }

    public virtual void OnBtnClose()
    {
        m_stableUI.OnBtnClose();
    }
}
