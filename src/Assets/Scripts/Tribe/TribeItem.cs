/*
 * Shows one tribe in a list row and opens its detail panel. Init keeps the TribeInfo and fills in
 * the badge, name and member count. The join button shows the TribeInfoUI panel, requests details
 * for the tribe id, and registers OnCloseClick on TribeUI's CloseFunc so the panel hides when that
 * callback fires.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落物件
/// </summary>
public class TribeItem : MonoBehaviour
{
    public Image m_badge;
    public Text m_teamName;
    public Text m_memberNum;
    public TribeInfoUI m_tribeInfo;

    private TribeInfo m_tribe;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="tribe">部落数据</param>
    public void Init(TribeInfo tribe)
    {
        m_tribe = tribe;
        m_badge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(tribe.tribe.badgeId));
        m_teamName.text = tribe.tribe.tribeName;
        // Shows the current member count over the configured cap; for example, 12 members and a
        // cap of 30 give '12/30'.
        m_memberNum.text = tribe.tribe.memberCount + "/" + ConfigDataMgr.Instance.tribeMaxMembersSize;
    }

    public void OnBtnJoinClick()
    {
        m_tribeInfo.gameObject.SetActive(true);
        TribeMgr.Instance.SendTribeDetail(m_tribe.tribe.tribeId);
        TribeUI.Instance.CloseFunc += OnCloseClick;
    }

    public void OnCloseClick()
    {
        m_tribeInfo.gameObject.SetActive(false);
    }
}
