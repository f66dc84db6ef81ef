/*
 * Runs a countdown between a start and an end time: each LateUpdate fills a slider with the
 * seconds elapsed and shows the seconds remaining as text. InitUI must run first to set the range
 * and the callback. Once the end time passes, the callback runs and the object deactivates itself,
 * which also stops further LateUpdate calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;
public class BaseTimeUI : MonoBehaviour
{
    public Slider m_sliderTime;
    public Text m_txtTime;

    protected DateTime m_startTime;
    protected DateTime m_endTime;
    protected Action m_callback;

    public virtual void InitUI(DateTime startTime, DateTime endTime,Action callback)
    {
        m_startTime = startTime;
        m_endTime = endTime;
        m_callback = callback;
        TimeSpan tsTotal = endTime - startTime;
        // The slider range is the whole span in seconds; for a 90-second span, maxValue is 90, and
        // the elapsed value reaches it at the end.
        m_sliderTime.maxValue = (float)tsTotal.TotalSeconds;
        transform.SetAsFirstSibling();

		SetShow(true);

        transform.SetAsFirstSibling();
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
            return;
        gameObject.SetActive(show);
    }

    void LateUpdate()
    {
        UpdateTime();
    }

    protected virtual void UpdateTime()
    {
        TimeSpan tsDelta = m_endTime - DateTime.Now;
        if (tsDelta.TotalSeconds <= 0)
        {
            if (m_callback != null)
				m_callback.Invoke ();
            SetShow(false);
            return;
        }
        // The cast truncates, so 12.7 seconds left shows as 12.
        m_txtTime.text = Utility.GetTimeBySeconds((int)tsDelta.TotalSeconds, true);
        TimeSpan tsDeltaCurrent = DateTime.Now - m_startTime;
        m_sliderTime.value = (float)tsDeltaCurrent.TotalSeconds;
    }
}
