/*
 * Fills a tribe summary panel from a TribeInfo and, when detail is set, builds a member list from
 * a template row. Calling Init again first clears the rows built by the previous call. The join
 * button checks the viewer's eligibility in a fixed order and sends the join request only when
 * every check passes.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class TribeInfoUI : MonoBehaviour
{
    private Image m_badge;
    private Text m_name;
    private Text m_des;
    private Text m_members;
    private Text m_helps;
    private Text m_level;
    private Text m_type;

    private GameObject m_btnEdit;

    private GameObject m_memberPre;

    private TribeInfo m_tribe;

    /// <summary>
    /// Lookups use fixed child paths, and the edit button is optional, so it is null-checked.
    /// Member count shows as, for example, "12/30" against the configured maximum. An accessType of
    /// 0 reads "Open" and any other value reads "Private".
    /// </summary>
    public void Init(TribeInfo tribe,bool detail = false)
    {
        Hide();
        m_tribe = tribe;
        m_badge = transform.Find("bg/teambaseinfo/icon").GetComponent<Image>();
        m_badge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(tribe.tribe.badgeId));
        m_name = transform.Find("bg/teambaseinfo/name").GetComponent<Text>();
        m_name.text = tribe.tribe.tribeName;
        m_des = transform.Find("bg/teambaseinfo/des").GetComponent<Text>();
        m_des.text = tribe.tribe.tribeDescription;
        m_members = transform.Find("bg/teambaseinfo/membernum/textnum").GetComponent<Text>();
        m_members.text = tribe.tribe.memberCount + "/" + ConfigDataMgr.Instance.tribeMaxMembersSize;
        m_helps = transform.Find("bg/teambaseinfo/numHelps").GetComponent<Text>();
        m_level = transform.Find("bg/teambaseinfo/numRequiredLevel").GetComponent<Text>();
        m_level.text = tribe.tribe.requireLevel.ToString();
        m_type = transform.Find("bg/teambaseinfo/numTeamType").GetComponent<Text>();
        m_type.text = tribe.tribe.accessType == 0 ? "Open" : "Private";

        Transform temp = transform.Find("bg/teambaseinfo/btnEdit");
        if (temp != null)
        {
            m_btnEdit = temp.gameObject;
            // Only the tribe creator sees the edit button.
            m_btnEdit.SetActive(PlayerMgr.Instance.playerInfo.m_id == tribe.tribe.createrId);
        }
        // Each cloned row tells the content object to grow by one template height through
        // SendMessage, so a component there must implement AddLength.
        if (detail)
        {
            m_memberPre = transform.Find("bg/members/ViewPort/Content/memberPre").gameObject;
            for (int i = 0; i < tribe.members.Count; i++)
            {
                GameObject temp1 = Instantiate(m_memberPre, m_memberPre.transform.parent);
                temp1.GetComponent<TribeMemberItem>().Init(tribe.members[i], tribe.members[i].uid == tribe.tribe.createrId);
                temp1.SetActive(true);
                m_memberPre.transform.parent.gameObject.SendMessage("AddLength", m_memberPre.gameObject.GetComponent<RectTransform>().rect.height);
            }
        }
    }
    /// <summary>
    /// Does nothing before the first detailed Init. After that it destroys every child of the
    /// content except the one at index 0 and resets the content length.
    /// </summary>
    void Hide()
    {
        if (m_memberPre != null)
        {
            for (int i = m_memberPre.transform.parent.childCount - 1; i > 0; i--)
            {
                Destroy(m_memberPre.transform.parent.GetChild(i).gameObject);
            }
            m_memberPre.transform.parent.gameObject.SendMessage("ResetLength");
        }
    }

    /// <summary>
    /// Checks run in order: already in a tribe, level below the requirement, then the tribe being
    /// full. Only the first failing reason is shown. The full check uses equality with the
    /// configured maximum. On success the panel is hidden after the request is sent.
    /// </summary>
    public void OnBtnJoinClick()
    {
        if (PlayerMgr.Instance.playerInfo.m_tribeId != 0)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null,
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0099"), false);
        }
        else if (PlayerMgr.Instance.playerInfo.m_level < m_tribe.tribe.requireLevel)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null,
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0100"), false);
        }
        else if (m_tribe.tribe.memberCount == ConfigDataMgr.Instance.tribeMaxMembersSize)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null,
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"),
                Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0101"), false);
        }
        else
        {
            TribeMgr.Instance.SendTribeJoin(m_tribe.tribe.tribeId);
            gameObject.SetActive(false);
        }
    }
}
