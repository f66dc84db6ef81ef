/*
 * Fills one row of the member list from a TribeMember: a fixed head icon, the name, the level, an
 * optional partner label and a leader marker. The partner block appears only when the partner
 * string is neither null nor empty, and the leader marker follows the isLeader flag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落成员
/// </summary>
public class TribeMemberItem : MonoBehaviour
{
    public Image m_head;
    public Text m_memberName;
    public Text m_memberLevel;
    public GameObject m_partner;
    public Text m_partnerName;
    public GameObject m_leader;

    public void Init(TribeMember member, bool isLeader)
    {
        m_head.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/Tribe/head/head");
        m_memberName.text = member.name;
        m_memberLevel.text = member.level.ToString();
        if (member.partner != null && member.partner != string.Empty)
        {
            m_partner.SetActive(true);
            m_partnerName.text = member.partner;
        }
        else
        {
            m_partner.SetActive(false);
        }
        if (isLeader)
        {
            m_leader.SetActive(true);
        }
        else
        {
            m_leader.SetActive(false);
        }
    }
}
