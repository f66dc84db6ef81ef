/*
 * Radial progress timer: ShowDigProgressUI fills the image from 0 over the given seconds and
 * schedules DigEnd, which passes the dig object to the callback; StopDig cancels both.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigProgressUI : MonoBehaviour
{
	public Image m_progressImg;

	private float m_showTime;
	private Constant.DigCallBack m_callback;
	private bool m_bShow;
	private GameObject m_digObj;

	public void ShowDigProgressUI(GameObject obj, float time, Constant.DigCallBack callback)
	{
		m_progressImg.fillAmount = 0;
		m_digObj = obj;
		m_showTime = time;
		m_callback = callback;

		m_bShow = true;
		Invoke("DigEnd", m_showTime);
	}

	public void StopDig()
	{
		CancelInvoke("DigEnd");

		m_bShow = false;
		m_showTime = 0;
		m_callback = null;
		m_digObj = null;
	}

	private void DigEnd()
	{
		m_bShow = false;
		if (m_callback != null)
		{
			m_callback(m_digObj);
		}
	}

	void Update()
	{
		if (m_bShow)
		{
			float angle = m_progressImg.fillAmount * 360;
			// The degree factors cancel out: each frame adds deltaTime / m_showTime, e.g. a 0.02 s
			// frame of a 2 s dig adds 0.01.
			angle += Time.deltaTime * 360 / m_showTime;
			m_progressImg.fillAmount = angle / 360;
		}
	}
}
