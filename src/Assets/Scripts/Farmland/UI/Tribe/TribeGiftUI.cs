/*
 * Shows three gift slots for a tribe partner, lets the player pick at most one, and enables the
 * Send button only while a slot is picked. OnEnter reads the partner id and a callback, then
 * InitUI resets the slots. Each slot's click handler records its gift number and passes its marker
 * and icon to GiftClick, which updates the selection and calls CheckOk. Sending exits the panel,
 * hands partner id and gift number to TribeMgr, then runs the callback.
 */
using Farmland.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落赠送Gift
/// </summary>
public class TribeGiftUI : BaseUI
{
    public GameObject m_select1;
    public GameObject m_select2;
    public GameObject m_select3;
    public Image m_coin1;
    public Image m_coin2;
    public Image m_coin3;
    public Text m_coinNum1;
    public Text m_coinNum2;
    public Text m_coinNum3;
    public Image m_icon1;
    public Image m_icon2;
    public Image m_icon3;
    public Text m_giftIcon1;
    public Text m_giftIcon2;
    public Text m_giftIcon3;
    public Button m_btnSend;

    private int m_partnerId;
    private int m_gift;
    /// <summary>
    /// Marker of the currently chosen slot, or null when nothing is chosen; GiftClick and CheckOk
    /// both rely on it.
    /// </summary>
    private GameObject m_select;
    private Action ShowSending;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // Expects objs[0] as anything whose string form is an integer and objs[1] as the Action
        // run after sending.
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
        m_coin1.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_coin2.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_coin3.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_coinNum1.text = string.Empty;
        m_coinNum2.text = string.Empty;
        m_coinNum3.text = string.Empty;
        m_icon1.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_icon2.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_icon3.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        m_giftIcon1.text = string.Empty;
        m_giftIcon2.text = string.Empty;
        m_giftIcon3.text = string.Empty;

        // Send starts disabled because no slot is chosen yet.
        m_btnSend.interactable = false;
    }

    public void OnGift1Click()
    {
        // m_gift keeps its value when the slot is deselected; Send is disabled then, so the stale
        // number is not sent.
        m_gift = 1;
        GiftClick(m_select1, m_icon1.gameObject);
    }

    public void OnGift2Click()
    {
        m_gift = 2;
        GiftClick(m_select2, m_icon2.gameObject);
    }

    public void OnGift3Click()
    {
        m_gift = 3;
        GiftClick(m_select3, m_icon3.gameObject);
    }

    /// <summary>
    /// Same marker clicked twice toggles it off, and another marker moves the selection.
    /// </summary>
    private void GiftClick(GameObject select, GameObject gift)
    {
        if (m_select == null)
        {
            select.SetActive(true);
            m_select = select;
            gift.GetComponent<Animator>().SetTrigger("select");
        }
        else if (m_select == select)
        {
            select.SetActive(false);
            m_select = null;
            gift.GetComponent<Animator>().SetTrigger("unselect");
        }
        else
        {
            select.SetActive(true);
            m_select.SetActive(false);
            gift.GetComponent<Animator>().SetTrigger("select");
            // Finds the previous slot's icon as the sibling named "gift" under its marker's
            // parent, so each marker and icon must share a parent.
            m_select.transform.parent.Find("gift").GetComponent<Animator>().SetTrigger("unselect");
            m_select = select;
        }
        CheckOk();
    }

    private void CheckOk()
    {
        if (m_select != null)
        {
            m_btnSend.interactable = true;
        }
        else
        {
            m_btnSend.interactable = false;
        }
    }

    public void OnBtnSendClick()
    {
        OnExit();
        Singleton<TribeMgr>.Instance.SendProPose(m_partnerId, m_gift);
        ShowSending();
    }

    public void OnBtnCloseClick()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

}
