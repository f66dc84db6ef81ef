/*
 * Drives one row in the player's own tribe member list. InitUI finds the row's child objects by
 * path, fills them from a TribeMember and decides which tags and buttons show for the viewer.
 * Clicking the row moves the shared control panel next to it and picks an operation set. The help
 * button opens an animated list of this member's open requests, and TribeMgr.HelpShowMember makes
 * sure only one row's list is open at a time. TribeDemiseCallBack hands the leader tag from the
 * viewer's row to this one, using createrId as a handoff signal between two coroutines.
 */
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyTribeMemberItem : MonoBehaviour
{
    /// <summary>
    /// Control panel shared by all rows; OnMemberClick moves it under the clicked row and toggles
    /// it.
    /// </summary>
    public GameObject m_ctrPanel;

    /// <summary>
    /// Y offset added to the row and list positions to place the control panel.
    /// </summary>
    public float m_originalPostionY;

    public TribeMyTribeUI m_myTribe;

    /// <summary>
    /// Vertical distance between stacked help request rows, also used as the height each row adds
    /// while unfolding.
    /// </summary>
    public float m_helpSpace;

    private Image m_head;
    private Text m_userName;
    private Text m_level;
    private GameObject m_leader;
    private GameObject m_relate;
    private Image m_imgRelate;
    private Text m_relateValue;
    private GameObject m_partner;
    private Text m_partnerName;
    private GameObject m_invite;

    private GameObject m_backGround;
    private GameObject m_selfBG;

    private GameObject m_btnHelps;
    private GameObject m_helpRoot;
    /// <summary>
    /// Inactive template row inside m_helpRoot; clones are made from it and it is never destroyed
    /// by Fold.
    /// </summary>
    private GameObject m_helpPre;

    private RectTransform m_Sending;

    private TribeMember m_member;
    /// <summary>
    /// True when the row is shown in team-invite mode; clicks on the row and the help button are
    /// then ignored.
    /// </summary>
    private bool m_isInvite = false;

    /// <summary>
    /// Looks up child objects by fixed paths, so the prefab hierarchy must match them or
    /// GetComponent/gameObject throws. Must run before any other method, since every field is set
    /// here. Leader tag shows when the member is the tribe creator. Partner tag shows only for a
    /// non-empty partner who is not the viewer. The viewer's own row hides relate and the help
    /// button and uses the self background. Invite shows only in team mode, for another player who
    /// is online with starNum at least star.
    /// </summary>
    public void InitUI(TribeMember member, bool isTeam,int star)
    {
        m_head = transform.Find("bg/head").GetComponent<Image>();
        m_userName = transform.Find("bg/memberName").GetComponent<Text>();
        m_level = transform.Find("bg/level/numLevel").GetComponent<Text>();
        m_leader = transform.Find("bg/tag/leader").gameObject;
        m_relate = transform.Find("bg/tag/relate").gameObject;
        m_imgRelate = m_relate.transform.Find("Image").GetComponent<Image>();
        m_relateValue = m_relate.transform.Find("value").GetComponent<Text>();
        m_partner = transform.Find("bg/tag/partner").gameObject;
        m_partnerName = m_partner.transform.Find("value").GetComponent<Text>();
        m_invite = transform.Find("bg/BtnInvite").gameObject;

        m_backGround = transform.Find("bg/imgBG").gameObject;
        m_selfBG = transform.Find("bg/imgSelfBG").gameObject;

        m_btnHelps = transform.Find("bg/BtnHelp").gameObject;
        m_helpRoot = transform.Find("help").gameObject;
        m_helpPre = m_helpRoot.transform.Find("AskFor").gameObject;

        m_Sending = transform.Find("bg/Sending").GetComponent<RectTransform>();

        m_head.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/Tribe/head/head");
        m_Sending.gameObject.SetActive(false);

        m_isInvite = isTeam;
        m_member = member;
        m_userName.text = m_member.name;
        m_level.text = m_member.level.ToString();
        if (m_member.uid == TribeMgr.Instance.MyTribe.tribe.createrId)
        {
            m_leader.SetActive(true);
        }
        else
        {
            m_leader.SetActive(false);
        }

        if (m_member.partner != null && m_member.partner != string.Empty &&
            m_member.partnerId!= PlayerMgr.Instance.playerInfo.m_id)
        {
            m_partner.SetActive(true);
            m_partnerName.text = m_member.partner;
        }
        else
        {
            m_partner.SetActive(false);
        }

        if (m_member.uid == PlayerMgr.Instance.playerInfo.m_id)
        {
            m_relate.SetActive(false);
            m_backGround.SetActive(false);
            m_selfBG.SetActive(true);
            m_btnHelps.SetActive(false);
        }
        else
        {
            m_relate.SetActive(true);
            m_relateValue.text = m_member.relate.ToString();
            m_backGround.SetActive(true);
            m_selfBG.SetActive(false);
            m_btnHelps.SetActive(true);
        }
        if (isTeam && member.uid != PlayerMgr.Instance.playerInfo.m_id &&
            member.isOnline && member.starNum >= star)
        {
            m_invite.SetActive(true);
        }
        else
        {
            m_invite.SetActive(false);
        }
    }
    
    /// <summary>
    /// Clicks on the viewer's own row or in invite mode do nothing.
    /// </summary>
    public void OnMemberClick()
    {
        if (m_member.uid == PlayerMgr.Instance.playerInfo.m_id || m_isInvite)
        {
            return;
        }
        // The old position is kept so a second click on the same row can be detected: the panel
        // lands at the same spot and is closed instead.
        Vector2 temp = m_ctrPanel.GetComponent<RectTransform>().anchoredPosition;
        // Panel y = row y + m_originalPostionY + list container y, so it follows the row even when
        // the list is scrolled.
        m_ctrPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,
            transform.GetComponent<RectTransform>().anchoredPosition.y + 
            m_originalPostionY + transform.parent.GetComponent<RectTransform>().anchoredPosition.y);
        if (temp == m_ctrPanel.GetComponent<RectTransform>().anchoredPosition && m_ctrPanel.activeInHierarchy)
        {
            m_ctrPanel.SetActive(false);
            m_myTribe.OnChangeMemberSelect(null);
        }
        else
        {
            // Closes this row's help list first so the panel and the list do not overlap.
            if (m_helpRoot.activeInHierarchy)
            {
                Hide();
                TribeMgr.Instance.HelpShowMember = null;
            }
            m_ctrPanel.SetActive(true);
            // Six branches pick the operation set from three facts: whether the viewer is the
            // creator, whether relate reaches ProposeValue, and whether this member is the
            // viewer's partner. For a partner, relate is ignored. These branches cover every
            // combination, so Init is always called. Example: a non-leader viewer with relate 30
            // against a ProposeValue of 50 gets M_Relate with 30.
            if (PlayerMgr.Instance.playerInfo.m_id == TribeMgr.Instance.MyTribe.tribe.createrId && 
                m_member.relate >= TribeMgr.Instance.ProposeValue && m_member.partnerId != PlayerMgr.Instance.playerInfo.m_id)
            {
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.L_Propose,0);
            }
            else if (PlayerMgr.Instance.playerInfo.m_id == TribeMgr.Instance.MyTribe.tribe.createrId &&
                m_member.relate < TribeMgr.Instance.ProposeValue && m_member.partnerId != PlayerMgr.Instance.playerInfo.m_id)
            {
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.L_Relate,m_member.relate);
            }
            else if (PlayerMgr.Instance.playerInfo.m_id != TribeMgr.Instance.MyTribe.tribe.createrId &&
                m_member.relate >= TribeMgr.Instance.ProposeValue && m_member.partnerId != PlayerMgr.Instance.playerInfo.m_id)
            {
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.M_Propose,0);
            }
            else if (PlayerMgr.Instance.playerInfo.m_id != TribeMgr.Instance.MyTribe.tribe.createrId &&
                m_member.relate < TribeMgr.Instance.ProposeValue && m_member.partnerId != PlayerMgr.Instance.playerInfo.m_id)
            {
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.M_Relate,m_member.relate);
            }
            else if(PlayerMgr.Instance.playerInfo.m_id != TribeMgr.Instance.MyTribe.tribe.createrId && 
                m_member.partnerId == PlayerMgr.Instance.playerInfo.m_id)
            {
                //伙伴能做的操作：查看友好度
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.S_Partner, 0);
            }
            else if (PlayerMgr.Instance.playerInfo.m_id == TribeMgr.Instance.MyTribe.tribe.createrId &&
               m_member.partnerId == PlayerMgr.Instance.playerInfo.m_id)
            {
                //队长对伙伴的操作：查看友好度和踢人
                m_ctrPanel.GetComponent<TribeOperateMember>().Init(OperateType.L_S_Partner,0);
            }
            // Registers OperateMember as the callback that the tribe UI invokes for the selected
            // member.
            m_myTribe.OnChangeMemberSelect(OperateMember);
        }
    }

    /// <summary>
    /// Kick and Leader open a message box that gets KickMember or LeaderMember as its callback.
    /// Propose, View and Island open a box with no callback and the same text.
    /// </summary>
    public void OperateMember(OperateMemberType type)
    {
        switch(type)
        {
            case OperateMemberType.Kick:
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, KickMember, null,
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0138"),
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0139"), false);
                break;
            case OperateMemberType.Leader:
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, LeaderMember, null,
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0138"),
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0140"), false);
                break;
            case OperateMemberType.Propose:
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty,
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0141"), false);
                break;
            case OperateMemberType.View:
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty,
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0141"), false);
                break;
            case OperateMemberType.Island:
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty,
                    Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0141"), false);
                break;
        }
    }
    private void KickMember()
    {
        TribeMgr.Instance.SendTribeKick(m_myTribe.GetTribeId(), m_member.uid);
    }
    private void LeaderMember()
    {
        // The transfer result arrives in TribeDemiseCallBack, which moves the leader tag.
        TribeMgr.Instance.SendTribeDemise(m_member.uid, TribeDemiseCallBack);
    }

    /// <summary>
    /// Toggles this row's help list. Before opening, it folds any list another row has open and
    /// records this row as the open one. It then requests the data, and the list is built in
    /// HelpsCallBack.
    /// </summary>
    public void OnBtnHelpsClick()
    {
        if(m_isInvite)
        {
            return;
        }
        if(m_helpRoot.activeInHierarchy)
        {
            Hide();
            TribeMgr.Instance.HelpShowMember = null;
        }
        else
        {
            if (TribeMgr.Instance.HelpShowMember != null)
            {
                TribeMgr.Instance.HelpShowMember.Hide();
            }
            TribeMgr.Instance.HelpShowMember = this;
            TribeRequestMgr.Instance.SendQueryRequest(HelpsCallBack);
        }
    }

    /// <summary>
    /// Slides the row's background out to the left and then removes the row.
    /// </summary>
    private void TribeKickCallBack()
    {
        GameObject m_obj = transform.Find("bg").gameObject;
        StartCoroutine(KickRemove(m_obj));
    }
    /// <summary>
    /// Moves left 20 units per frame until x reaches minus the width. Destroy is deferred to the
    /// end of the frame, so transform.parent is still valid for the layout rebuild that follows.
    /// </summary>
    private IEnumerator KickRemove(GameObject mem)
    {
        RectTransform rect = mem.GetComponent<RectTransform>();
        while (rect.anchoredPosition.x > -rect.sizeDelta.x)
        {
            yield return null;
            rect.anchoredPosition -= new Vector2(20, 0);
        }
        Destroy(gameObject);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
    }
    /// <summary>
    /// Keeps only entries in askFors that belong to this member and still have fewer supporters
    /// than itemCount. If askFors is missing, the list is empty and the help root still opens with
    /// no rows.
    /// </summary>
    public void HelpsCallBack(string strResp)
    {
        JObject resp = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray array = resp["askFors"] as JArray;
        List<TribeMemberRequest> requests = new List<TribeMemberRequest>();
        if (array != null)
        {
            for (int i = 0; i < array.Count; i++)
            {
                TribeMemberRequest temp = TribeRequestMgr.Instance.GetRequest(array[i]);
                if (temp.request.memberId == m_member.uid && temp.request.supporters.Count < temp.request.itemCount)
                {
                    requests.Add(temp);
                }
            }
        }
        HelpsCallBack(requests);
    }
    /// <summary>
    /// Clone i sits at the template position shifted by i * m_helpSpace on y. The root starts at y
    /// scale 0 and UnFold grows it.
    /// </summary>
    public void HelpsCallBack(List<TribeMemberRequest> requests)
    {
        for (int i = 0; i < requests.Count; i++)
        {
            GameObject t_temp = Instantiate(m_helpPre, m_helpPre.transform.parent);
            t_temp.SetActive(true);
            t_temp.GetComponent<RectTransform>().anchoredPosition = m_helpPre.GetComponent<RectTransform>().anchoredPosition + 
                new Vector2(0, i * m_helpSpace);
            t_temp.GetComponent<TribeRequestItem>().ShowWithMember(requests[i]);
        }
        m_helpRoot.transform.localScale = new Vector3(1, 0, 1);
        m_helpRoot.SetActive(true);
        StartCoroutine(UnFold(requests.Count));
    }
    /// <summary>
    /// Child count includes the template.
    /// </summary>
    public void Hide()
    {
        int num = m_helpRoot.transform.childCount;
        StartCoroutine(Fold(num));
    }
    /// <summary>
    /// Shrinks the y scale by 0.1 per frame and reduces the row height by (childCount - 1) *
    /// m_helpSpace * 0.1 each step. The minus one leaves out the template. Afterwards the height is
    /// reset to 150 and only active children are destroyed, so the inactive template survives.
    /// </summary>
    private IEnumerator Fold(int num)
    {

        while (m_helpRoot.transform.localScale.y > 0)
        {
            yield return null;
            m_helpRoot.transform.localScale = new Vector3(1, m_helpRoot.transform.localScale.y - 0.1f, 1);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                GetComponent<RectTransform>().sizeDelta.y - (m_helpRoot.transform.childCount - 1) * m_helpSpace * 0.1f);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 150);
        for (int i = m_helpRoot.transform.childCount - 1; i >= 0; i--)
        {
            if (m_helpRoot.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                Destroy(m_helpRoot.transform.GetChild(i).gameObject);
            }
        }
        m_helpRoot.transform.localScale = Vector3.one;
        m_helpRoot.SetActive(false);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Mirrors Fold: in about ten 0.1 steps the row grows by roughly (childCount - 1) *
    /// m_helpSpace. For example, 3 requests with m_helpSpace 80 add 24 per step and about 240 in
    /// total. The scale is then clamped to exactly one.
    /// </summary>
    private IEnumerator UnFold(int num)
    {
        while (m_helpRoot.transform.localScale.y < 1f )
        {
            yield return null;
            m_helpRoot.transform.localScale = new Vector3(1, m_helpRoot.transform.localScale.y + 0.1f, 1);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                GetComponent<RectTransform>().sizeDelta.y + (m_helpRoot.transform.childCount - 1) * m_helpSpace * 0.1f);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>()); 
        }
        m_helpRoot.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Takes the row table from the MemberItems object, keyed by uid. It hides the tag on the
    /// viewer's own row, the old leader, and shows it on this row.
    /// </summary>
    private void TribeDemiseCallBack(string str)
    {
        Dictionary<int, MyTribeMemberItem> todoItems = GameObject.Find("MemberItems").GetComponent<TribeMyTribeUI>().tribeMembers;
        todoItems[PlayerMgr.Instance.playerInfo.m_id].HideLeader();
        ShowLeader();
    }
    public void HideLeader()
    {
        StartCoroutine(HideLeaderC());
    }
    /// <summary>
    /// Shrinks the tag by 0.1 per frame and then resets its scale for later reuse. Setting
    /// createrId to 0 is the signal ShowLeaderC waits for, so the tag is only shown after it has
    /// been hidden.
    /// </summary>
    private IEnumerator HideLeaderC()
    {
        while (m_leader.transform.localScale.x > 0f)
        {
            yield return null;
            m_leader.transform.localScale -= 0.1f * Vector3.one;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_leader.transform.parent.GetComponent<RectTransform>());
        }
        m_leader.SetActive(false);
        m_leader.transform.localScale = Vector3.one;
        TribeMgr.Instance.MyTribe.tribe.createrId = 0;
    }
    private void ShowLeader()
    {
        StartCoroutine(ShowLeaderC());
    }
    /// <summary>
    /// Waits for the hide to finish, then grows the tag from zero in 0.1 steps past 1.3, drops it
    /// in 0.2 steps back to 1 for a pop effect, and clamps it. Finally it records this member as
    /// creator, so later InitUI and OnMemberClick checks see the new leader.
    /// </summary>
    private IEnumerator ShowLeaderC()
    {
        yield return new WaitUntil(() => { return TribeMgr.Instance.MyTribe.tribe.createrId == 0; });
        m_leader.transform.localScale = new Vector3(0, 1, 0);
        m_leader.SetActive(true);
        m_leader.transform.localScale = Vector3.zero;
        while (m_leader.transform.localScale.x < 1.3)
        {
            yield return null;
            m_leader.transform.localScale += 0.1f * Vector3.one;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_leader.transform.parent.GetComponent<RectTransform>());
        }
        while (m_leader.transform.localScale.x > 1f)
        {
            yield return null;
            m_leader.transform.localScale -= 0.2f * Vector3.one;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_leader.transform.parent.GetComponent<RectTransform>());
        }
        m_leader.transform.localScale =  Vector3.one;
        TribeMgr.Instance.MyTribe.tribe.createrId = m_member.uid;
    }

    /// <summary>
    /// Hides the invite button so it cannot be sent twice, then animates the sending label.
    /// </summary>
    public void OnBtnInviteClick()
    {
        TribeTeamExploreMgr.Instance.SendInviteTeamMember(TribeTeamExploreMgr.Instance.m_myTeamId, m_member.uid);
        m_invite.SetActive(false);
        StartCoroutine(ShowSending());
    }
    /// <summary>
    /// Slides the label from x 900 to 560 at 20 units per frame, which takes 17 frames.
    /// </summary>
    private IEnumerator ShowSending()
    {
        m_Sending.anchoredPosition = new Vector2(900, -5);
        m_Sending.gameObject.SetActive(true);
        while (m_Sending.anchoredPosition.x > 560)
        {
            yield return null;
            m_Sending.anchoredPosition -= new Vector2(20, 0);
        }
    }

    private void ShowProposeSending()
    {
        Utility.LogError("propose");
        StartCoroutine(ShowProposeSendingC());
    }
    /// <summary>
    /// Slides the relate image and text left together, 5 units per frame, until the image reaches x
    /// 0 (20 frames from 100).
    /// </summary>
    private IEnumerator ShowProposeSendingC()
    {
        m_relate.SetActive(true);
        m_imgRelate.sprite = ResourceCacheMgr.Instance.LoadSprite("");
        m_relateValue.text = "Waiting...";
        RectTransform tempImg = m_imgRelate.GetComponent<RectTransform>();
        RectTransform tempText = m_relateValue.GetComponent<RectTransform>();
        tempImg.anchoredPosition = new Vector2(100, 0);
        tempText.anchoredPosition = new Vector2(150, 0);
        while (tempImg.anchoredPosition.x > 0)
        {
            yield return null;
            tempImg.anchoredPosition -= new Vector2(5, 0);
            tempText.anchoredPosition -= new Vector2(5, 0);
        }
    }
}
