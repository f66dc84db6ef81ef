/*
 * Dig prompt panel: each ReadyToDig moves it back to its anchor, shows it and restarts the
 * DigProgressUI timer with the dig target, time and callback; StopDig hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigOperateUI : MonoBehaviour
{
	public DigProgressUI m_digProgressUI;

	public void ReadyToDig(GameObject obj, float digTime, Constant.DigCallBack callback)
	{
		m_digObj = obj;
		m_digTime = digTime;
		m_digCallback = callback;

		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.localPosition = Vector3.zero;
		rectTransform.anchoredPosition = Vector3.zero;

		// Cancels any running timer first, so a repeated call restarts the dig instead of letting
		// an earlier callback fire.
		m_digProgressUI.StopDig();
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		OnClickDigBtn();
	}

	public void StopDig()
	{
		m_digProgressUI.StopDig();
		gameObject.SetActive(false);
	}

	public void OnClickDigBtn()
	{
		m_digProgressUI.ShowDigProgressUI(m_digObj, m_digTime, m_digCallback);
	}

	private GameObject m_digObj;
	private float m_digTime;
	private Constant.DigCallBack m_digCallback;
}
