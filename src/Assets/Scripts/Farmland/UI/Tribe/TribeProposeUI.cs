/*
 * First step of proposing an alliance to another tribe. OnEnter keeps the partner id and a
 * callback, and all three clause checkmarks start off. Each clause click toggles its checkmark,
 * and CheckOk enables OK only when all three are on. OK closes this UI and opens TribeGiftUI with
 * the same id and callback, so the proposal goes on there.
 */
using Farmland.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落中请求结盟
/// </summary>
public class TribeProposeUI : BaseUI
{
    public GameObject m_agree1;
    public GameObject m_agree2;
    public GameObject m_agree3;
    public Button m_ok;

    private int m_partnerId;
    private Action ShowSending;
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        m_partnerId = int.Parse(objs[0].ToString());
        ShowSending = objs[1] as Action;
        InitUI();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void InitUI()
    {
        m_agree1.SetActive(false);
        m_agree2.SetActive(false);
        m_agree3.SetActive(false);
        m_ok.interactable = false;
    }

    public void OnClause1Click()
    {
        // The toggle reads activeInHierarchy, so it only works while this UI is shown. If a parent
        // were hidden, every mark would read as off.
        m_agree1.SetActive(!m_agree1.activeInHierarchy);
        CheckOk();
    }

    public void OnClause2Click()
    {
        m_agree2.SetActive(!m_agree2.activeInHierarchy);
        CheckOk();
    }

    public void OnClause3Click()
    {
        m_agree3.SetActive(!m_agree3.activeInHierarchy);
        CheckOk();
    }

    private void CheckOk()
    {
        if (m_agree1.activeInHierarchy && m_agree2.activeInHierarchy && m_agree3.activeInHierarchy)
        {
            m_ok.interactable = true;
        }
        else
        {
            m_ok.interactable = false;
        }
    }

    public void OnBtnOkClick()
    {
        // Exit comes first so the gift UI opens in place of this one, with both arguments passed
        // through unchanged.
        Singleton<UIMgr>.Instance.Exit();
        Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeGiftUI, m_partnerId, ShowSending);
    }

    public void OnBtnCloseClick()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

}
