/*
 * Draws one tribe team-exploration card from a TribeExploreTeam and keeps its three member slots,
 * dino icons, tag icons and buttons in step with local clicks and incoming add/remove calls. Init
 * fills every slot, with slot 0 reserved for the leader, and records each slot's player id in
 * m_player. AddNewMember, RemoveMember, AddDino, RemoveDino, LeaveTeam and
 * SelectDinoForTeamExplore later search m_player to find which slot to redraw. Tag state lives in
 * m_tags, rebuilt from the team's dinos and matched against the map's theme tags in m_themeTags.
 * ChangeTeamStatus picks the visible buttons from the team status and whether the local player is
 * leader, member or outsider. Init must run before any handler, since they all read m_team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

/// <summary>
/// The three slots are parallel across m_members, m_names, m_tag_roots and m_player, so index i
/// refers to the same player in every list.
/// </summary>
public class TribeTeamExploreItem : MonoBehaviour
{
    public Text m_time;

    public List<Image>      m_members;
    public List<Text>       m_names;
    public List<GameObject> m_tag_roots;
    public List<GameObject> m_imgInvite;
    public List<Image>      m_tags_player1;
    public List<Image>      m_tags_player2;
    public List<Image>      m_tags_player3;
    public GameObject       m_btnStart;
    public GameObject       m_btnJoin;
    public GameObject       m_btnLeave;
    public GameObject       m_kick;
    public GameObject       m_btnDissolve;
    public Text             m_textTheme;
    public List<Image>      m_imgThemeTags;

    /// <summary>
    /// The map's theme tags in on-screen order, which is mapItem.tags reversed. Entry i belongs to
    /// m_imgThemeTags[i], so UpdateTages can recolour the icons by position.
    /// </summary>
    private List<int> m_themeTags;
    /// <summary>
    /// Tags of every dino in the team, with duplicates kept. A tag carried by two dinos counts
    /// twice when it is matched against the theme tags.
    /// </summary>
    private List<int> m_tags;
    /// <summary>
    /// Player id per slot, with 0 meaning an empty slot. The constructor fixes it at three entries
    /// so slots can be assigned by index.
    /// </summary>
    private List<int> m_player;
    private TribeExploreTeam m_team;
    /// <summary>
    /// The local player's dino in this team, or null when none is chosen. Its status moves between
    /// Explore and Free as the selection changes.
    /// </summary>
    private DinosaurData     m_myDino;

    /// <summary>
    /// The member the leader last tapped. It is read by the kick dialog and KickMember, and reset
    /// by RemoveMember.
    /// </summary>
    private int m_selectMemberId;
    /// <summary>
    /// Star requirement copied from the map in Init. It is used by the join check and the invite
    /// flow.
    /// </summary>
    private int m_needStarNum;

    /// <summary>
    /// Bottom-area roots found by path in Init. ChangeTeamStatus switches them for the Going and
    /// End states.
    /// </summary>
    private GameObject m_bottomL;
    private GameObject m_going;
    private GameObject m_end;

    public TribeTeamExploreItem()
    {
        m_themeTags = new List<int>();
        m_tags      = new List<int>();
        // Three zeros mark all slots as empty before Init assigns them by index.
        m_player    = new List<int>()
        {
            0,0,0
        };
    }

    public void InitInChat(TribeExploreTeam team, bool needToBottom)
    {
        // Init finds the parent's ContentDynamicRegulationLength with a null check. The lines
        // below use that component without one and ask it to reposition, scrolling to the bottom
        // when needToBottom is set.
        Init(team);

        var root = transform.parent.gameObject;
        var dynamic = root.GetComponent<ContentDynamicRegulationLength>();
        dynamic.ResetPositionDown(needToBottom);
    }

    public void Init(TribeExploreTeam team)
    {
        // m_tags is refilled from each dino drawn below. Clearing it first stops tags from an
        // earlier Init from being counted twice.
        m_tags.Clear();

        m_team = team;
        // A myDinoId of 0 means the local player has picked no dino, so m_myDino keeps whatever
        // value it already had.
        if (team.myDinoId != 0)
        {
            m_myDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(team.myDinoId);
        }

        // A leader with a dino shows that dino's icon and tag row; a leader without one shows the
        // generic head and a hidden tag row.
        if(team.dinos.ContainsKey(team.leader))
        {
            //领队的恐龙头像
            m_tag_roots[0].SetActive(true);
            m_members[0].sprite =SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(team.dinos[team.leader].iconAdult);
            m_tags.AddRange(team.dinos[team.leader].tag);
            int x = 0;

            // x carries over into the second loop, so icons below the tag count are shown and the
            // rest are hidden. For example, a dino with 2 tags and a row of 4 icons shows icons 0
            // and 1 and hides 2 and 3.
            for (; x < team.dinos[team.leader].tag.Count; x++)
            {
                m_tags_player1[x].gameObject.SetActive(true);
                m_tags_player1[x].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + ((DinoTag)team.dinos[team.leader].tag[x]).ToString());
            }
            for (; x < m_tags_player1.Count; x++)
            {
                m_tags_player1[x].gameObject.SetActive(false);
            }
            m_names[0].text = team.membersName[team.leader];
        }
        else
        {
            //领队的头像
            m_tag_roots[0].SetActive(false);
            m_members[0].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Tribe/head/head");
            m_names[0].text = team.membersName[team.leader];
        }
        m_player[0] = team.leader;


        // Non-leader members fill slots 1 and 2 in dictionary enumeration order. m_imgInvite is
        // indexed at index-1 because only these two slots have invite markers.
        int index = 1;
        foreach (var item in team.membersName)
        {
            if (item.Key == team.leader)
            {
                continue;
            }
            m_members[index].gameObject.SetActive(true);
            if (team.leader == PlayerMgr.Instance.playerInfo.m_id)
            {
                m_imgInvite[index - 1].gameObject.SetActive(false);
            }
            if (team.dinos.ContainsKey(item.Key))
            {
                //玩家的恐龙头像
                m_tag_roots[index].SetActive(true);
                m_members[index].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(team.dinos[item.Key].iconAdult);
                m_tags.AddRange(team.dinos[item.Key].tag);
                int x = 0;
                List<Image> tags = new List<Image>();
                // Slot 1 uses the second tag row and slot 2 the third.
                if (index == 1)
                {
                    tags = m_tags_player2;
                }

                if (index == 2)
                {
                    tags = m_tags_player3;
                }

                for (; x < team.dinos[item.Key].tag.Count; x++)
                {
                    tags[x].gameObject.SetActive(true);
                    tags[x].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + ((DinoTag)team.dinos[item.Key].tag[x]).ToString());
                }    
                for (; x < tags.Count; x++)
                {
                    tags[x].gameObject.SetActive(false);
                }
            }
            else
            {
                //玩家的头像
                m_tag_roots[index].SetActive(false);
                m_members[index].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
            }
            m_members[index].gameObject.SetActive(true);

            m_names[index].text = team.membersName[item.Key];

            m_player[index]     = item.Key;

            // An occupied slot never shows an invite marker.
            m_imgInvite[index - 1].gameObject.SetActive(false);
            index ++;
        }

        // Slots left over after the members are cleared. The leader sees invite markers in them;
        // everyone else does not. With one non-leader member, index stops at 2, so only slot 2 is
        // cleared when m_members has three entries.
        for (; index < m_members.Count; index++)
        {
            m_members[index].gameObject.SetActive(false);
            m_tag_roots[index].SetActive(false);
            m_names[index].text = string.Empty;
            if (m_team.leader == PlayerMgr.Instance.playerInfo.m_id)
            {
                m_imgInvite[index - 1].gameObject.SetActive(true);
            }
            else
            {
                m_imgInvite[index - 1].gameObject.SetActive(false);
            }
        }

        MapGroup mapItem = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        m_needStarNum    = mapItem.unlockStarNum;

        m_themeTags.Clear();
        m_textTheme.text = mapItem.name;
        int index1 = 0;

        // The copy is consumed one entry per match, so each team tag can light up only one theme
        // icon.
        List<int> tagsCopy = new List<int>();
        tagsCopy.AddRange(m_tags);

        // The loop walks the map tags from the end, so icon 0 shows the last map tag. A matched
        // tag gets full alpha and unmatched ones half alpha. For example, map tags [A,B,A] with
        // team tags [A,B] give A bright, B bright and A faded.
        for (int i = mapItem.tags.Count - 1; i >= 0; i--)
        {
            m_themeTags.Add(mapItem.tags[i]);
            m_imgThemeTags[index1].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + ((DinoTag)mapItem.tags[i]).ToString());

            if (tagsCopy.Contains(mapItem.tags[i]))
            {
                m_imgThemeTags[index1].color = new Color(1, 1, 1, 1);
                tagsCopy.Remove(mapItem.tags[i]);
            }
            else
            {
                m_imgThemeTags[index1].color = new Color(1, 1, 1, 0.5f);
            }
            index1++;
        }
        // Theme icons beyond the map's tag count are hidden.
        for (; index1 < m_imgThemeTags.Count; index1++)
        {
            m_imgThemeTags[index1].gameObject.SetActive(false);
        }

        // Grows the container by this card's height; Dismiss later subtracts the same amount.
        ContentDynamicRegulationLength dynamic = transform.parent.GetComponent<ContentDynamicRegulationLength>();

        if (dynamic != null)
        {
            dynamic.AddLength(gameObject.GetComponent<RectTransform>().rect.height);
        }
        // UpdateTages rebuilds m_tags from team.dinos, which covers every dino rather than only
        // the drawn slots. It then reapplies the theme colours or the start button state.
        UpdateTages();

        #region 底部按钮
        // These child paths must exist under the card, since .gameObject is read straight from the
        // result of Find.
        m_bottomL = transform.Find("bg/bottomL").gameObject;
        m_going   = transform.Find("bg/Going").gameObject;
        m_end     = transform.Find("bg/End").gameObject;
        ChangeTeamStatus(mapItem);
        #endregion
    }

    private void ChangeTeamStatus(MapGroup maps)
    {
        // In Prepare, the leader gets start and dissolve, with start enabled only when the team's
        // tags satisfy the map. A member gets leave. An outsider gets join, enabled only when
        // energy and stars suffice. maps is read only in the outsider branch, which is why
        // OnStartClick can pass null after switching to Going.
        if (m_team.status == TeamStatus.Prepare)
        {
            if (m_team.leader == PlayerMgr.Instance.playerInfo.m_id)
            {
                m_btnStart.SetActive(true);
                m_btnStart.GetComponent<Button>().interactable = CheckTags();
                m_btnJoin.SetActive(false);
                m_btnLeave.SetActive(false);
                m_kick.SetActive(false);
                m_btnDissolve.SetActive(true);
                // Only the leader branch writes the countdown here; UpdateTime refreshes it
                // afterwards.
                m_time.text = Utility.GetShortTimeBySeconds(m_team.time);
            }
            else if(m_team.membersName.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
            {
                m_btnJoin.SetActive(false);
                m_btnLeave.SetActive(true);
                m_btnStart.SetActive(false);
                m_kick.SetActive(false);
                m_btnDissolve.SetActive(false);
            }
            else
            {
                m_btnJoin.SetActive(true);
                m_btnJoin.GetComponent<Button>().interactable = CheckTeamRequire(maps.energy);
                m_btnLeave.SetActive(false);
                m_btnStart.SetActive(false);
                m_kick.SetActive(false);
                m_btnDissolve.SetActive(false);
            }
        }
        else if (m_team.status == TeamStatus.Going)
        {
            // Going and End hide every action button and swap the bottom area for the matching
            // panel.
            m_btnJoin.SetActive(false);
            m_btnLeave.SetActive(false);
            m_btnStart.SetActive(false);
            m_kick.SetActive(false);

            m_bottomL.SetActive(false);
            m_going.SetActive(true);
            m_end.SetActive(false);
        }
        else if (m_team.status == TeamStatus.End)
        {
            m_btnJoin.SetActive(false);
            m_btnLeave.SetActive(false);
            m_btnStart.SetActive(false);
            m_kick.SetActive(false);

            m_bottomL.SetActive(false);
            m_going.SetActive(false);
            m_end.SetActive(true);
        }
    }

    public void UpdateTime()
    {
        // UpdateTime does not decrement the time. Once the value is zero or below, it asks the
        // manager to remove the team, and it still writes the text afterwards.
        if (m_team.time <= 0)
        {
            TribeTeamExploreMgr.Instance.RemoveTeam(m_team.id);
        }

        if (m_time != null)
        {
            m_time.text = Utility.GetShortTimeBySeconds(m_team.time);
        }
    }

    private  bool CheckTags()
    {
        // Rebuilding first means the check sees the current dinos rather than those drawn in Init.
        RebuildTags();
        return TribeTeamExploreMgr.Instance.CheckTags(m_team.mapGroupId, m_tags);
    }

    private void RebuildTags()
    {
        // The list is rebuilt from scratch, duplicates included, in dictionary enumeration order.
        m_tags.Clear();
        foreach (var d in m_team.dinos.Values)
        {
            m_tags.AddRange(d.tag);
        }
    }

    private bool CheckTeamRequire(int energy)
    {
        // Both limits must hold. For example, 5 dock energy against a map cost of 6 returns false
        // whatever the star count.
        return DockEnergyMgr.Instance.dockEnergyData.m_rtData.m_curEnergy >= energy && PlayerMgr.Instance.playerInfo.m_stars >= m_needStarNum;
    }

    #region 成员按钮
    public void OnChangeDinoClick1()
    {
        // Slot 0 is the leader's, so only the leader may change its dino.
        if (PlayerMgr.Instance.playerInfo.m_id != m_team.leader)
        {
            return;
        }
        ChangeDino(0);
    }

    public void OnChangeDinoClick2()
    {
        // The tap is ignored when slot 1 is empty, or when the tapper is neither its occupant nor
        // the leader. The leader gets the kick popup, placed at the slot parent's position offset
        // by (165,100). The occupant instead picks a new dino.
        if (m_player[1] == 0
            || (PlayerMgr.Instance.playerInfo.m_id != m_player[1]
            && PlayerMgr.Instance.playerInfo.m_id != m_team.leader))
        {
            return;
        }
        if (PlayerMgr.Instance.playerInfo.m_id == m_team.leader)
        {
            m_selectMemberId = m_player[1];
            m_kick.GetComponent<RectTransform>().anchoredPosition = ((RectTransform)m_members[1].transform.parent).GetComponent<RectTransform>().anchoredPosition + new Vector2(165, 100);
            m_kick.SetActive(true);
        }
        else
        {
            ChangeDino(1);
        }
    }

    public void OnChangeDinoClick3()
    {
        // Same rules for slot 2, with the kick popup offset by (165,0).
        if (m_player[2] == 0
            || (PlayerMgr.Instance.playerInfo.m_id != m_player[2]
            && PlayerMgr.Instance.playerInfo.m_id != m_team.leader))
        {
            return;
        }
        if (PlayerMgr.Instance.playerInfo.m_id == m_team.leader)
        {
            m_selectMemberId = m_player[2];
            m_kick.GetComponent<RectTransform>().anchoredPosition = ((RectTransform)m_members[2].transform.parent).GetComponent<RectTransform>().anchoredPosition + new Vector2(165, 0);
            m_kick.SetActive(true);
        }
        else
        {
            ChangeDino(2);
        }
    }

    public void OnInviteClick()
    {
        // Records this team as the player's own before opening the invite flow with the map's star
        // requirement.
        TribeTeamExploreMgr.Instance.m_myTeamId = m_team.id;
        TribeTeamExploreMgr.Instance.InitMyTribeForExplore(m_needStarNum);
    }
    #endregion         

    public void OnBtnKickClick()
    {
        // The dialog text names the member in m_selectMemberId, and KickMember is passed as its
        // callback.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, KickMember, null, new object[] { Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0138"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0148")+m_team.membersName[m_selectMemberId], false });
    }

    private void KickMember()
    {
        // The member may have left after the popup opened; in that case only the popup is hidden.
        // Otherwise the kick is sent, the local team copy is pruned, and the updated team is
        // handed to the manager.
        if (m_team.membersName.ContainsKey(m_selectMemberId))
        {
            TribeTeamExploreMgr.Instance.SendKickTeamMember(m_team.id, m_selectMemberId);
            m_team.membersName.Remove(m_selectMemberId);
            if (m_team.dinos.ContainsKey(m_selectMemberId))
            {
                m_team.dinos.Remove(m_selectMemberId);
            }
            m_kick.SetActive(false);
            TribeTeamExploreMgr.Instance.UpdateTeam(m_team);
        }
        else
        {
            m_kick.SetActive(false);
        }
    }

    /// <summary>
    /// 切换恐龙
    /// </summary>
    private  void ChangeDino(int index)
    {
        // Releases the current dino. It is marked Free, the selection is sent as 0, it is dropped
        // from team.dinos and the slot icon is blanked. m_myDino keeps its reference so
        // SelectCancel can restore it. The dino list then opens with SelectDinoForTeamExplore and
        // SelectCancel as callbacks.
        if (m_myDino != null)
        {
            m_myDino.SetAnimalStatus(AnimalStatus.Free);
            TribeTeamExploreMgr.Instance.SendSelectDino(m_team.id, 0);
            m_team.dinos.Remove(PlayerMgr.Instance.playerInfo.m_id);
            m_tag_roots[index].SetActive(false);
            m_members[index].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
        }
        Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, SelectDinoForTeamExplore, SelectCancel, new object[] { DinoListType.TeamExplore });
    }

    private void SelectDinoForTeamExplore()
    {
        // Adopts the dino list's current selection, marks it Explore and sends its runtime id.
        m_myDino = Singleton<DinoListDataMgr>.Instance.CurrentDinoData;
        m_myDino.SetAnimalStatus(AnimalStatus.Explore);
        TribeTeamExploreMgr.Instance.SendSelectDino(m_team.id, m_myDino.m_rtData.m_id);

        //自己所在的位置
        for (int i = 0; i < m_player.Count; i++)
        {
            if (PlayerMgr.Instance.playerInfo.m_id == m_player[i])
            {
                m_team.myDinoId = m_myDino.m_rtData.m_id;
                m_team.dinos.Add(PlayerMgr.Instance.playerInfo.m_id, m_myDino.m_cfgData);

                m_members[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_myDino.m_cfgData.iconAdult);            
                m_tags.AddRange(m_myDino.m_cfgData.tag);
                int x = 0;
                // Slot 0 uses the first tag row unless i selects another one below.
                List<Image> tags = m_tags_player1;
                if (i == 1)
                {
                    tags = m_tags_player2;
                }

                if (i == 2)
                {
                    tags = m_tags_player3;
                }

                for (; x < m_myDino.m_cfgData.tag.Count; x++)
                {
                    tags[x].gameObject.SetActive(true);
                    tags[x].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + ((DinoTag)m_myDino.m_cfgData.tag[x]).ToString());
                }
                for (; x < tags.Count; x++)
                {
                    tags[x].gameObject.SetActive(false);
                }

                m_tag_roots[i].SetActive(true); 
                break;
            }
        }
        // Closes the dino list before the tag state is recomputed.
        Singleton<UIMgr>.Instance.Exit();

        // UpdateTages rebuilds m_tags from team.dinos, so the AddRange above is replaced by the
        // full rebuild.
        UpdateTages();
    }

    public void UpdateTages()
    {
        // After the rebuild, a non-leader card that CheckInChat accepts recolours the theme icons
        // by position, using the same one-for-one matching as Init. A leader card updates only the
        // start button.
        RebuildTags();
        //恐龙变化今日标签(玩家更新)
        if (m_team.leader != PlayerMgr.Instance.playerInfo.m_id && TribeTeamExploreMgr.Instance.CheckInChat(this))
        {
            List<int> tagsCopy = new List<int>();
            tagsCopy.AddRange(m_tags);
            for (int i = 0; i < m_themeTags.Count; i++)
            {
                if (tagsCopy.Contains(m_themeTags[i]))
                {
                    tagsCopy.Remove(m_themeTags[i]);
                    m_imgThemeTags[i].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    m_imgThemeTags[i].color = new Color(1, 1, 1, 0.5f);
                }
            }
        }//队长的更新
        else if (m_team.leader == PlayerMgr.Instance.playerInfo.m_id)
        {
            //开始按钮
            m_btnStart.GetComponent<Button>().interactable = TribeTeamExploreMgr.Instance.CheckTags(m_team.mapGroupId, m_tags);
        }
    }

    /// <summary>
    /// 选择取消 
    /// </summary>
    private void SelectCancel()
    {
        //1.如果已有自己的恐龙，恢复原来的恐龙
        if (m_myDino != null)
        {
            // Undoes ChangeDino's release. The old dino is marked Explore again, sent to the
            // server and redrawn through AddDino.
            m_myDino.SetAnimalStatus(AnimalStatus.Explore);
            TribeTeamExploreMgr.Instance.SendSelectDino(m_team.id, m_myDino.m_rtData.m_id);
            AddDino(PlayerMgr.Instance.playerInfo.m_id, m_myDino.m_cfgData);
        }

        //2.如果是玩家需要退出
        else if (m_team.leader != PlayerMgr.Instance.playerInfo.m_id)
        {
            // A non-leader with no dino leaves the team when the pick is cancelled.
            LeaveTeam();
        }
    }

    public void OnStartClick()
    {
        // The level group is set before the start request is sent.
        ExploreMgr.Instance.CurLevelGroup = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        TribeTeamExploreMgr.Instance.SendStartTeamExplore(m_team.id);
        // The card switches to Going locally without waiting for a reply.
        m_team.status = TeamStatus.Going;
        ChangeTeamStatus(null);
    }

    public void OnBtnDismissClick()
    {
        // Frees the player's dino and clears the team's dino id. The card stays in place; Dismiss
        // is what destroys it.
        if (m_myDino != null)
        {
            m_myDino.SetAnimalStatus(AnimalStatus.Free);
            m_team.myDinoId = 0;
            m_myDino = null;
        }

        //队长退出
        if (m_team.leader == PlayerMgr.Instance.playerInfo.m_id)
        {
            TribeTeamExploreMgr.Instance.m_myTeamGroupId = 0;
        }
        // Sends the dismiss and refunds the map's energy cost to the dock.
        TribeTeamExploreMgr.Instance.SendDismissTeam(m_team.id);
        MapGroup maps = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        DockEnergyMgr.Instance.AddDockEnergy(maps.energy);
    }

    /// <summary>
    /// 解散队伍
    /// </summary>
    public void Dismiss()
    {
        // Frees the dino, then destroys the card. Destroy takes effect only after the current
        // frame, so the transform is still readable below for shrinking the parent by this card's
        // height.
        if (m_myDino != null)
        {
            m_myDino.SetAnimalStatus(AnimalStatus.Free);
            m_team.myDinoId = 0;
            m_myDino = null;
        }
        Destroy(gameObject);
        ContentDynamicRegulationLength dynamic = transform.parent.GetComponent<ContentDynamicRegulationLength>();

        if (dynamic != null)
        {
            dynamic.AddLength(-GetComponent<RectTransform>().rect.height);
        }
    }

    public void OnJoinClick()
    {
        // A team with three names is full, so a message box is shown instead of sending a join
        // request.
        if (m_team.membersName.Count == 3)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0147"), false });
        }
        else
        {
            TribeTeamExploreMgr.Instance.SendJoinTeam(m_team.id);
        }
    }

    public void OnLeaveClick()
    {
        // LeaveTeam is passed as the confirmation dialog's callback.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, LeaveTeam, null, new object[] { Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0138"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0149"), false });
    }

    private void LeaveTeam()
    {
        // Frees the dino, sends the quit and refunds the map's energy.
        if (m_myDino != null)
        {
            m_myDino.SetAnimalStatus(AnimalStatus.Free);
        }
        m_myDino = null;
        TribeTeamExploreMgr.Instance.SendQuitTeam(m_team.id);
        MapGroup maps = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        DockEnergyMgr.Instance.AddDockEnergy(maps.energy);

        //移除恐龙和人物
        m_team.myDinoId = 0;
        m_team.membersName.Remove(PlayerMgr.Instance.playerInfo.m_id);
        if (m_team.dinos.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
        {
            m_team.dinos.Remove(PlayerMgr.Instance.playerInfo.m_id);
        }
        TribeTeamExploreMgr.Instance.UpdateTeam(m_team);

        //自己所在的位置
        for (int i = 0; i < m_player.Count; i++)
        {
            // Clears the player's slot. Unlike RemoveMember, this also hides the slot's tag row.
            if (m_player[i] == PlayerMgr.Instance.playerInfo.m_id)
            {
                m_members[i].sprite = null;
                m_members[i].gameObject.SetActive(false);
                m_names[i].text = string.Empty;
                m_player[i] = 0;
                m_tag_roots[i].SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// 增加新的玩家
    /// </summary>
    /// <param name="id"></param>
    /// <param name="name"></param>
    public void AddNewMember(int id, string name,bool showUI)
    {
        //新玩家所在的位置
        for (int i = 0; i < m_player.Count; i ++)
        {
            // Takes the first empty slot, or the slot already holding id, so adding the same
            // member again redraws that slot instead of adding a second one. For example, m_player
            // [leader,0,0] puts a new id in slot 1. When showUI is set and the member is the local
            // player, the world comes from the map, the island is set to 1 and the dino list
            // opens.
            if (m_player[i] == 0  || m_player[i] == id)
            {
                m_members[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Tribe/head/head");
                m_members[i].gameObject.SetActive(true);
                m_names[i].text     = name;
                m_player[i]         = id;
                if (showUI && id == PlayerMgr.Instance.playerInfo.m_id)
                {
                    MapGroup maps = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);

                    ExploreMgr.Instance.CurrentWorld = maps.world;
                    ExploreMgr.Instance.CurrentIsland = 1;
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, SelectDinoForTeamExplore, SelectCancel, new object[] { DinoListType.TeamExplore });
                }

                if (m_team.leader == PlayerMgr.Instance.playerInfo.m_id)
                {
                    // The invite marker for slot i sits at i-1.
                    m_imgInvite[i-1].SetActive(false);
                }
                break;
            }
        }
        MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        // The buttons are recomputed, so the local player moves from the join state to the leave
        // state.
        ChangeTeamStatus(map);
        if (id == PlayerMgr.Instance.playerInfo.m_id)
        {
            // Only the local player's own join spends the map's energy; LeaveTeam and
            // OnBtnDismissClick refund the same amount.
            DockEnergyMgr.Instance.ConsumeDockEnergy(map.energy);
        }
    }

    private void QuitTeam()
    {
        // Sends the quit and refunds the energy without touching the local team data or slots.
        TribeTeamExploreMgr.Instance.SendQuitTeam(m_team.id);
        MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_team.mapGroupId);
        DockEnergyMgr.Instance.AddDockEnergy(map.energy);
    }

    public void RemoveMember(int id)
    {
        // Clears the icon, name and player id of the slot holding id, and hides the kick popup if
        // that member was selected. Team dictionaries and the tag row are left unchanged.
        for (int i = 0; i < m_player.Count; i ++)
        {
            if (m_player[i] == id)
            {
                m_members[i].sprite = null;
                m_members[i].gameObject.SetActive(false);
                m_names[i].text     = string.Empty;
                m_player[i]         = 0;
                if (m_selectMemberId == id)
                {
                    m_selectMemberId = 0;
                    m_kick.SetActive(false);
                }
                break;
            }
        }
    }

    public void AddDino(int mid, DinosaurBaseConfigData dino)
    {
        // Sets or replaces mid's dino in team.dinos, rebuilds m_tags, and redraws that slot's icon
        // and tag row. It does nothing when mid has no slot. Theme colours and the start button
        // are not refreshed here.
        for (int i = 0; i < m_player.Count; i++)
        {
            if (mid == m_player[i])
            {
                if (m_team.dinos.ContainsKey(mid))
                {
                    m_team.dinos[mid] = dino;
                }
                else
                {
                    m_team.dinos.Add(mid, dino);
                }
                m_members[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dino.iconAdult);
                RebuildTags();
                int x = 0;
                List<Image> tags = m_tags_player1;
                if (i == 1)
                {
                    tags = m_tags_player2;
                }

                if (i == 2)
                {
                    tags = m_tags_player3;
                }

                for (; x < dino.tag.Count; x++)
                {
                    tags[x].gameObject.SetActive(true);
                    tags[x].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + ((DinoTag)dino.tag[x]).ToString());
                }
                for (; x < tags.Count; x++)
                {
                    tags[x].gameObject.SetActive(false);
                }
                m_tag_roots[i].SetActive(true);
                break;
            }
        }
    }

    public void RemoveDino(int id)
    {
        // Drops id's dino, blanks its slot icon and hides its tag row. m_tags is not rebuilt here.
        for (int i = 0; i < m_player.Count; i++)
        {
            if (id == m_player[i])
            {
                m_team.dinos.Remove(id);
                m_members[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(string.Empty);
                m_tag_roots[i].SetActive(false);
                break;
            }
        }
    }
}
