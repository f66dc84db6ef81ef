/*
 * Repeating interval timer that something else must poll. Each OnTimer call runs the stored action
 * once the interval has passed since the last start or firing, then restarts the count.
 */
using UnityEngine;
using System;

public class TimerData
{
	private float m_time;//计时间隔

	private Action m_updateEvent;//更新事件

	private float m_startTime;

	private bool m_started;

	public TimerData(float time, Action evt, bool started = true)
	{
		m_time = time;
		m_updateEvent = evt;

        // m_startTime stays 0 when the timer starts through the constructor, so the first firing
        // comes once Time.time reaches the interval.
        m_started = started;
    }

	public void StartTimer()
	{
		m_startTime = Time.time;

		m_started = true;
	}

	public void OnTimer()
	{
		if (!m_started)
			return;
		
		if (Time.time - m_startTime < m_time)
			return;
		
		if (m_updateEvent != null)
			m_updateEvent();

		m_startTime = Time.time;
	}

	public void EndTimer()
	{
		m_started = false;
	}
}
