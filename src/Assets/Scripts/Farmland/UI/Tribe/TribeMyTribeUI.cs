/*
 * Shows the player's own tribe as a scrolling member list, with a shared panel of actions for the
 * member that is picked. InitUI stores the tribe in TribeMgr.MyTribe, builds one row per member
 * across frames and keys each row by uid in tribeMembers. The Kick, Propose, View and Leader
 * buttons pass their action to the single callback set through OnChangeMemberSelect, then hide the
 * panel. Scrolling also hides it. Removing a member changes TribeMgr's data, clears the rows and
 * rebuilds them. Info, edit and leave open other screens or message boxes through UIMgr.
 */
using Farmland.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 部落我的部落 
/// </summary>
public class TribeMyTribeUI : MonoBehaviour
{
    public TribeInfoUI m_tribeDetail;

    public GameObject m_userInfo;
    /// <summary>
    /// The member action panel, found under child "ctr" in Awake. It is hidden after any action or
    /// any scroll.
    /// </summary>
    private GameObject m_memberCtr;
    /// <summary>
    /// Keyed by member uid. Add throws if the same uid appears twice in one build.
    /// </summary>
    public Dictionary<int, MyTribeMemberItem> tribeMembers = new Dictionary<int, MyTribeMemberItem>();
    // 部落小岛成员点击回调
    private Action<OperateMemberType> MemberSelect;

    void Awake()
    {
        m_memberCtr = transform.Find("ctr").gameObject;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="tribe"></param>
    public void InitUI(TribeInfo tribe, bool isteam, int star)
    {
        Singleton<TribeMgr>.Instance.MyTribe = tribe;
        tribeMembers.Clear();
        // Rows are built by a coroutine, so tribeMembers fills over the next frames and is not
        // complete when InitUI returns.
        StartCoroutine(InitMembers(tribe, isteam, star));
        ScrollRect scrollrect = GetComponent<ScrollRect>();
        // Old listeners are removed first, so calling InitUI again does not stack handlers.
        scrollrect.onValueChanged.RemoveAllListeners();
        scrollrect.onValueChanged.AddListener(delegate (Vector2 data)
        {
            OnScollValueChanged(data);
        });
    }

    private IEnumerator InitMembers(TribeInfo tribe, bool isteam, int star)
    {
        for (int i = 0; i < tribe.members.Count; i++)
        {
            // The template is cloned under its own parent. The clones are set active, which is how
            // Hide later tells them apart from the template.
            var temp = Instantiate(m_userInfo, m_userInfo.transform.parent);
            temp.SetActive(true);
            temp.GetComponent<MyTribeMemberItem>().InitUI(tribe.members[i], isteam, star); ;
            tribeMembers.Add(tribe.members[i].uid, temp.GetComponent<MyTribeMemberItem>());
            // Yields once per member, so a tribe of 20 takes 20 frames to build.
            yield return null;
        }
    }
    /// <summary>
    /// 移除部落成员
    /// </summary>
    /// <param name="uid"></param>
    public void RemoveMember(int uid)
    {
        // Removes only the first entry whose uid matches.
        for (int i = 0; i < Singleton<TribeMgr>.Instance.MyTribe.members.Count; i++)
        {
            if (Singleton<TribeMgr>.Instance.MyTribe.members[i].uid == uid)
            {
                Singleton<TribeMgr>.Instance.MyTribe.members.RemoveAt(i);
                break;
            }
        }
        Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount -= 1;
        Hide();
        // A rebuild after removal always passes isteam false and star 0, whatever the first build
        // used.
        InitUI(Singleton<TribeMgr>.Instance.MyTribe, false, 0);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdataMemberCount, Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount);
    }

    public void AddMember(int uid)
    {
        // Only broadcasts the count plus one. The member list and memberCount are not changed
        // here.
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdataMemberCount, Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount + 1);
    }

    public void Hide()
    {
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.HideKick);
        Transform parent = m_userInfo.transform.parent;
        // Only active children are destroyed, so an inactive template survives and can be cloned
        // again.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            if (parent.GetChild(i).gameObject.activeInHierarchy)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }

    // 部落管理
    public void OnBtnKickClick()
    {
        if (MemberSelect != null)
        {
            MemberSelect(OperateMemberType.Kick);
            m_memberCtr.SetActive(false);
        }
    }

    public void OnBtnProposeClick()
    {
        if (MemberSelect != null)
        {
            MemberSelect(OperateMemberType.Propose);
            m_memberCtr.SetActive(false);
        }
    }

    public void OnBtnViewClick()
    {
        if (MemberSelect != null)
        {
            MemberSelect(OperateMemberType.View);
            m_memberCtr.SetActive(false);
        }
    }

    public void OnBtnLeaderClick()
    {
        if (MemberSelect != null)
        {
            MemberSelect(OperateMemberType.Leader);
            m_memberCtr.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing the delegate before adding keeps one handler at most. A null action leaves none,
    /// and the buttons then do nothing.
    /// </summary>
    public void OnChangeMemberSelect(Action<OperateMemberType> action)
    {
        MemberSelect = null;
        if (action != null)
        {
            MemberSelect += action;
        }
    }

    /// <summary>
    /// 部落信息
    /// </summary>
    public void OnBtnTribeInfoClick()
    {
        m_tribeDetail.gameObject.SetActive(true);
        m_tribeDetail.Init(Singleton<TribeMgr>.Instance.MyTribe, false);
        // Adds OnCloseClick to the shared close delegate. OnBtnEdit takes it off again.
        TribeUI.Instance.CloseFunc += OnCloseClick;
    }

    public void OnCloseClick()
    {
        m_tribeDetail.gameObject.SetActive(false);
    }

    public void OnBtnLeave()
    {
        // A creator whose tribe has other members only gets a notice, with no callback. Everyone
        // else gets a confirm box that runs QuitCB.
        if (PlayerMgr.Instance.playerInfo.m_id == Singleton<TribeMgr>.Instance.MyTribe.tribe.createrId && Singleton<TribeMgr>.Instance.MyTribe.tribe.memberCount > 1)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0097"), false);
            return;
        }
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, QuitCB, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0138"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0098"), false);
    }

    /// <summary>
    /// 部落编辑
    /// </summary>
    public void OnBtnEdit()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeEditUI,Singleton<TribeMgr>.Instance.MyTribe);
        m_tribeDetail.gameObject.SetActive(false);
        TribeUI.Instance.CloseFunc -= OnCloseClick;
    }

    private void QuitCB()
    {
        Singleton<TribeMgr>.Instance.SendTribeQuit();
        m_tribeDetail.gameObject.SetActive(false);
    }

    public int GetTribeId()
    {
        return Singleton<TribeMgr>.Instance.MyTribe.tribe.tribeId;
    }

    /// <summary>
    /// scrollview滑动回调
    /// </summary>
    /// <param name="vec"></param>
    public void OnScollValueChanged(Vector2 vec)
    {
        if (m_memberCtr.activeInHierarchy)
        {
            m_memberCtr.SetActive(false);
        }
    }
}
