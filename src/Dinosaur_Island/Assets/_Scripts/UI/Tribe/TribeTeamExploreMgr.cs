/*
 * Keeps the client-side state for tribe team expeditions: the teams the player can see, the
 * player's own invites, and a lazily loaded cache of team-survival map groups. Server replies
 * arrive as JSON in the *CallBack methods, and pushed events arrive through the public JObject
 * handlers. Each team is parsed by GetTeam and written into two dictionaries keyed by team id.
 * When m_tribeUIShow is set, changes are passed on to the chat UI items registered in
 * m_teamsInChat and m_teamsInMyRequest, or raised through the public actions. When a team ends or
 * a member leaves, the player's committed dinosaur is set back to Free and the group's energy is
 * refunded to DockEnergyMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class TribeTeamExploreMgr : Singleton<TribeTeamExploreMgr>
{
    /// <summary>
    /// Raised by RemoveTeam once for each UI item (chat and request) that is registered under the
    /// removed team id, before that item is unregistered.
    /// </summary>
    public System.Action<TribeTeamExploreItem> RemoveTeamAction;
    /// <summary>
    /// Raised by SelectTeamDino when a member unselects their dinosaur, once for each registered UI
    /// item of that team, with the member's uid.
    /// </summary>
    public System.Action<TribeTeamExploreItem, int> RemoveDinoAction;
    /// <summary>
    /// Raised by SelectTeamDino when a member selects a dinosaur, with the member's uid and the
    /// base config looked up from the dinosaurTID.
    /// </summary>
    public System.Action<TribeTeamExploreItem, int, DinosaurBaseConfigData> AddDinoAction;
    /// <summary>
    /// Invoked by InitMyTribeForExplore with the star value it receives; nothing else in this class
    /// raises it.
    /// </summary>
    public System.Action<int> TribeInviteAction;
    /// <summary>
    /// When a listener is attached, AcceptJoinTeamCallBack and AddNewTeam post a TeamExplore chat
    /// message through it for teams that have no chat item yet.
    /// </summary>
    public System.Action<ChatData> TribeUIAddMessageAction;

    /// <summary>
    /// Gate for every UI refresh here: while false, team changes update only the dictionaries and
    /// the registered UI items are not touched.
    /// </summary>
    public bool m_tribeUIShow = false;
    /// <summary>
    /// Teams from the latest list or my-teams reply, plus those changed by pushed events; several
    /// callbacks clear it before refilling, and the event handlers ignore team ids not found in it.
    /// </summary>
    public Dictionary<string, TribeExploreTeam> m_exploreTeam = new Dictionary<string, TribeExploreTeam>();
    /// <summary>
    /// Every team seen so far, keyed by team id; unlike m_exploreTeam it is only cleared by _Clear,
    /// so entries from earlier replies remain until removed by RemoveTeam, SendDismissTeam or
    /// DismissTeam.
    /// </summary>
    public Dictionary<string, TribeExploreTeam> m_allExploreTeam = new Dictionary<string, TribeExploreTeam>();
    public List<TribeExploreTeamInvite> m_invites = new List<TribeExploreTeamInvite>();

    /// <summary>
    /// UI items currently shown in the tribe chat, keyed by team id; filled through
    /// AddToTeamsInChat.
    /// </summary>
    private Dictionary<string, TribeTeamExploreItem> m_teamsInChat = new Dictionary<string, TribeTeamExploreItem>();
    private Dictionary<string, TribeTeamExploreItem> m_teamsInMyRequest = new Dictionary<string, TribeTeamExploreItem>();

    /// <summary>
    /// Map-group cache keyed by world id; it is filled on first use by the lookup methods or
    /// rebuilt by SendTeamSurvivalQuery. Lookups by group id scan the values for a matching tid.
    /// </summary>
    private Dictionary<int, MapGroup> maps = new Dictionary<int, MapGroup>();
    /// <summary>
    /// World ids of the cached groups, sorted ascending after each fill.
    /// </summary>
    private List<int> sortedMapId = new List<int>();

    private List<MapGroup> sortedMaps = new List<MapGroup>();

    /// <summary>
    /// Map group id of the first team found in a my-teams reply whose leader is the local player;
    /// zero means none has been recorded.
    /// </summary>
    public int m_myTeamGroupId = 0;
    public bool GotTeams = false;
    public bool GotMyTeam = false;
    public bool GotMyInvite = false;
    public string m_myTeamId = null;

    /// <summary>
    /// 是否创建过队伍
    /// </summary>
    /// <param name="id">对应MapGroup中的tid(不能重复)/worID</param>
    public bool HaveCreateTeam(int id)
    {
        return m_myTeamGroupId == 0 ? false : true;
    }

    /// <summary>
    /// 得到我加入的队伍
    /// </summary>
    public List<TribeExploreTeam> GetMyTeams()
    {
        List<TribeExploreTeam> ret = new List<TribeExploreTeam>();
        // Membership is tested by the local player's id in membersName, so a team is included
        // whether or not the player leads it or has chosen a dinosaur.
        foreach (KeyValuePair<string, TribeExploreTeam> kvp in m_allExploreTeam)
        {
            if (kvp.Value.membersName.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
            {
                ret.Add(kvp.Value);
            }
        }
        return ret;
    }
    /// <summary>
    /// 得到我发出去的请求
    /// </summary>
    public List<TribeExploreTeamInvite> GetMyInvite()
    {
        // Returns the live list, so callers see it cleared and refilled by the next
        // TeamInviteListCallBack.
        return m_invites;
    }

    public TribeExploreTeam GetTeamByLeader(int cId)
    {
        // Returns the first match in dictionary order, or null when no known team has this leader.
        foreach (KeyValuePair<string, TribeExploreTeam> kvp in m_allExploreTeam)
        {
            if (kvp.Value.leader == cId)
            {
                return kvp.Value;
            }
        }
        return null;
    }

    public void AddToTeamsInChat(string id, TribeTeamExploreItem item)
    {
        // Replaces any item already registered for the id, so each team has at most one chat item.
        if (m_teamsInChat.ContainsKey(id))
        {
            m_teamsInChat[id] = item;
        }
        else
        {
            m_teamsInChat.Add(id, item);
        }
    }

    /// <summary>
    /// 联盟远征队伍进来时排序、
    /// </summary>
    public List<TribeExploreTeam> GetTeamList()
    {
        List<TribeExploreTeam> ret = new List<TribeExploreTeam>();
        // Insertion sort by remaining time, ascending. Each team is inserted before the first
        // entry with a strictly larger time, so ties keep dictionary order. Example: times 30, 10,
        // 20 give [30], then [10,30], then 20 is not below 10 but is below 30, so [10,20,30].
        foreach (KeyValuePair<string, TribeExploreTeam> kvp in m_allExploreTeam)
        {
            bool contains = false;
            for (int i = 0; i < ret.Count; i++)
            {
                if (kvp.Value.time < ret[i].time)
                {
                    ret.Insert(i, kvp.Value);
                    contains = true;
                    break;
                }
            }
            if (!contains)
            {
                ret.Add(kvp.Value);
            }
        }
        return ret;
    }
    public int GetTeamEnergy(int groupId)
    {
        // An unknown group id yields a new default MapGroup, so the energy is that object's
        // default rather than an error.
        MapGroup map = GetMapByGroupId(groupId);

        return map.energy;
    }

    public bool CheckInChat(TribeTeamExploreItem item)
    {
        // Compares item references over all values, so this is a linear search.
        if (m_teamsInChat.ContainsValue(item))
        {
            return true;
        }
        return false;
    }
    public bool CheckTags(int groupId, List<int> tags)
    {
        // Works on a copy so the caller's list is untouched. Every tag of the group must be
        // matched by a distinct entry in tags, because each match is removed. Example: group tags
        // [1,1,2] against [1,2,3]: the first 1 is removed, the second 1 finds nothing, so the
        // result is false. A group with no tags always passes.
        List<int> tmp = new List<int>();
        tmp.AddRange(tags);
        List<int> mapTags = GetTagsByGroupId(groupId);

        for (int i = 0; i < mapTags.Count; i++)
        {
            if (tmp.Contains(mapTags[i]))
            {
                tmp.Remove(mapTags[i]);
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    public bool CheckDinoTags(List<int> tags)
    {
        // True as soon as any group in the current world shares one tag with the list; false if
        // none does or no group belongs to that world.
        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            if (kvp.Value.world == ExploreMgr.Instance.CurrentWorld)
            {
                for (int i = 0; i < kvp.Value.tags.Count; i++)
                {
                    if (tags.Contains(kvp.Value.tags[i]))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// 根据MapWorld的ID得到Group里面的tag
    /// </summary>
    public List<int> GetTagsByWorldId(int wid)
    {
        // Lazy cache fill, shared with the other lookups: one MapGroup per team-survival world,
        // keyed by its world id. Dictionary.Add throws if two groups report the same world id.
        if (maps.Count == 0)
        {
            List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
            for (int i = 0; i < worlds.Count; i++)
            {
                MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
                MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
                maps.Add(g.world, g);
                sortedMapId.Add(g.world);
            }
            sortedMapId.Sort();
        }

        // Matches on the world id rather than the group tid. An unknown id returns a fresh empty
        // list rather than null.
        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            if (kvp.Value.world == wid)
            {
                return kvp.Value.tags;
            }
        }
        return new List<int>();
    }
    /// <summary>
    ///  根据MapGroup的ID得到Group里面的tag
    /// </summary>
    public List<int> GetTagsByGroupId(int gid)
    {
        if (maps.Count == 0)
        {
            List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
            for (int i = 0; i < worlds.Count; i++)
            {
                MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
                MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
                maps.Add(g.world, g);
                sortedMapId.Add(g.world);
            }
            sortedMapId.Sort();
        }

        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            // Matches on tid, the group id that teams carry in mapGroupId.
            if (kvp.Value.tid == gid)
            {
                return kvp.Value.tags;
            }
        }
        return new List<int>();
    }

    public List<MapGroup> GetMaps()
    {
        if (maps.Count == 0)
        {
            List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
            for (int i = 0; i < worlds.Count; i++)
            {
                MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
                MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
                maps.Add(g.world, g);
                sortedMapId.Add(g.world);
            }
            sortedMapId.Sort();
        }

        List<MapGroup> ret = new List<MapGroup>();
        // Returns a new list of the cached groups in dictionary order; sortedMapId is not used for
        // ordering here.
        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            ret.Add(kvp.Value);
        }
        return ret;
    }

    public MapGroup GetMapByWorldId(int wid)
    {
        if (maps.Count == 0)
        {
            List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
            for (int i = 0; i < worlds.Count; i++)
            {
                MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
                MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
                maps.Add(g.world, g);
                sortedMapId.Add(g.world);
            }
            sortedMapId.Sort();
        }

        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            if (kvp.Value.world == wid)
            {
                return kvp.Value;
            }
        }
        // Callers get a default MapGroup instead of null when the world id is not cached.
        return new MapGroup();
    }
    public MapGroup GetMapByGroupId(int gid)
    {
        if (maps.Count == 0)
        {
            List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
            for (int i = 0; i < worlds.Count; i++)
            {
                MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
                MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);
                maps.Add(g.world, g);
                sortedMapId.Add(g.world);
            }
            sortedMapId.Sort();
        }

        foreach (KeyValuePair<int, MapGroup> kvp in maps)
        {
            if (kvp.Value.tid == gid)
            {
                return kvp.Value;
            }
        }
        // A default MapGroup is returned for an unknown group id, which is what the energy refunds
        // read in that case.
        return new MapGroup();
    }

    public void RemoveTeam(string tid)
    {
        // The team may be registered both in chat and in my requests, so each registry is notified
        // and cleaned up independently.
        if (m_teamsInChat.ContainsKey(tid))
        {
            if (RemoveTeamAction != null)
            {
                RemoveTeamAction(m_teamsInChat[tid]);
            }
            m_teamsInChat.Remove(tid);
        }
        if (m_teamsInMyRequest.ContainsKey(tid))
        {
            if (RemoveTeamAction != null)
            {
                RemoveTeamAction(m_teamsInMyRequest[tid]);
            }
            m_teamsInMyRequest.Remove(tid);
        }
        if (m_exploreTeam.ContainsKey(tid))
        {
            m_exploreTeam.Remove(tid);
        }
        if (m_allExploreTeam.ContainsKey(tid))
        {
            // A non-zero myDinoId means the local player committed a dinosaur. It is freed and the
            // group's energy goes back to the dock before the team is forgotten, because the team
            // entry is needed to find both.
            if (m_allExploreTeam[tid].myDinoId != 0)
            {
                DinosaurDataMgr.Instance.GetDinoByID(m_allExploreTeam[tid].myDinoId).SetAnimalStatus(AnimalStatus.Free);
                MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_allExploreTeam[tid].mapGroupId);
                DockEnergyMgr.Instance.AddDockEnergy(map.energy);
            }
            m_allExploreTeam.Remove(tid);
        }
    }

    public void StartTeamExplore()
    {
        // Scene changes wait for the black loading screen to finish fading in; the work continues
        // in StartTeamExplore_WaitLoadingFadeInEnd.
        SingletonMonoBehaviour<GameLoader>.Instance.BlackLoading();
        MsgMgr.Instance.Attach(MsgType.OnLoadingFadeInEnd, StartTeamExplore_WaitLoadingFadeInEnd);
    }
    public void StartTeamExplore_WaitLoadingFadeInEnd(params object[] param)
    {
        // Detaches first so this handler runs only once for each StartTeamExplore call.
        MsgMgr.Instance.Detach(MsgType.OnLoadingFadeInEnd, StartTeamExplore_WaitLoadingFadeInEnd);

        // When the team-explore UI instance exists, one extra Exit is made before the generic Exit
        // and the MainUI exit.
        if (GameObject.Find("TribeTeamExploreUI(Clone)") != null)
        {
            UIMgr.Instance.Exit();
        }

        UIMgr.Instance.Exit();
        UIMgr.Instance.Exit(UIResource.MainUI);

        Dictionary<int, DinosaurData> dinos = ExploreTeamMgr.Instance.GetDinos();
        // Builds a scene object for every dinosaur held by ExploreTeamMgr and registers both the
        // object and its controller. Only the dinosaur under key 0 stays active and available; the
        // others are disabled, have their buffs removed and are hidden.
        foreach (KeyValuePair<int, DinosaurData> kvp in dinos)
        {
            GameObject obj = ExploreMgr.Instance.CreateTeamExploreAnimal(kvp.Key, kvp.Value);

            ExploreTeamMgr.Instance.AddDinoGo(kvp.Key, obj);
            ExploreTeamMgr.Instance.AddDinoCtrl(kvp.Key, obj.GetComponent<DinosaurControl.DinosaurCtrl>());
            if (kvp.Key != 0)
            {
                obj.GetComponent<DinosaurControl.DinosaurCtrl>().IsAvailable = false;
                obj.GetComponent<DinosaurControl.DinosaurCtrl>().RemoveBuff();
                obj.SetActive(false);
            }
        }
        ExploreTeamMgr.Instance.UpdateExploreDino();
        ExploreMgr.Instance.StartExplore(true);

        // Clears the current island and pending hold effects only after exploration has started.
        Core.Instance.CurrentIsland = null;
        PreHoldEffectMgr.instance.Clear();
    }

    public void UpdateTages(string tid)
    {
        // UI items refresh their tags only while the tribe UI is shown.
        if (m_tribeUIShow)
        {
            if (m_teamsInChat.ContainsKey(tid))
            {
                m_teamsInChat[tid].UpdateTages();
            }
            if (m_teamsInMyRequest.ContainsKey(tid))
            {
                m_teamsInMyRequest[tid].UpdateTages();
            }
        }
    }
    public void UpdateTeam(TribeExploreTeam team)
    {
        // Replaces the stored object only where the id is already known; an unknown team is not
        // added. The chat item is re-initialised with the new data while the UI is shown.
        if (m_allExploreTeam.ContainsKey(team.id))
        {
            m_allExploreTeam[team.id] = team;
        }
        if (m_exploreTeam.ContainsKey(team.id))
        {
            m_exploreTeam[team.id] = team;
        }
        if (m_exploreTeam.ContainsKey(team.id))
        {
            m_exploreTeam[team.id] = team;
        }
        if (m_tribeUIShow)
        {
            if (m_teamsInChat.ContainsKey(team.id))
            {
                m_teamsInChat[team.id].Init(team);
            }
        }

    }

    public void UpdateTeamTime()
    {
        // Counts every known team down by one per call with no lower bound, so a team's time can
        // go negative; teams are not removed here.
        if (m_allExploreTeam.Count == 0)
        {
            return;
        }
        // Ids are collected during the pass so UI items can be refreshed afterwards from the same
        // set of teams.
        List<string> ids = new List<string>();
        foreach (KeyValuePair<string, TribeExploreTeam> kvp in m_allExploreTeam)
        {
            ids.Add(kvp.Key);
            kvp.Value.time--;
        }

        if (m_tribeUIShow)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                if (m_teamsInChat.ContainsKey(ids[i]))
                {
                    m_teamsInChat[ids[i]].UpdateTime();
                }
                if (m_teamsInMyRequest.ContainsKey(ids[i]))
                {
                    m_teamsInMyRequest[ids[i]].UpdateTime();
                }
            }
        }
    }

    public void InitMyTribeForExplore(int star)
    {
        if (TribeInviteAction != null)
        {
            TribeInviteAction(star);
        }
    }

    public void SendTeamSurvivalQuery()
    {
        // Rebuilds the map cache unconditionally so that the reply below fills fresh MapGroup
        // objects. worlds[0] requires at least one team-survival world, and its type is used for
        // the whole query.
        maps.Clear();
        sortedMapId.Clear();

        List<MapWorldData> worlds = Singleton<ChapterMgr>.Instance.TeamSurvivalWorldList;
        for (int i = 0; i < worlds.Count; i++)
        {
            MapGroupData data = Singleton<DataMgr>.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_all_map_group_in_world, worlds[i].id.ToString());
            MapGroup g = Singleton<ChapterMgr>.Instance.ChangeToMapGroup(data);

            maps.Add(g.world, g);
            sortedMapId.Add(g.world);
        }
        sortedMapId.Sort();

        Singleton<NetworkingInterface>.Instance.SendSurvivalQuery(worlds[0].type, TeamSurvivalQueryCallBack);
    }

    private void TeamSurvivalQueryCallBack(string strResp)
    {
        // For each group in the reply, finds the cached group whose tid equals groupID. Its map
        // ids are appended, then the refresh time is set, then the tags are replaced. A missing
        // "maps" array skips the rest of that entry. A missing "tags" array keeps the old tags but
        // still applies the maps and remainTime.
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray maps_ = jo["mapGroups"] as JArray;
        if (maps_ != null)
        {
            for (int i = 0; i < maps_.Count; i++)
            {
                int id = int.Parse(maps_[i]["groupID"].ToString());
                foreach (KeyValuePair<int, MapGroup> kvp in this.maps)
                {
                    if (kvp.Value.tid == id)
                    {
                        JArray jline = maps_[i]["maps"] as JArray;

                        if (jline == null)
                        {
                            break;
                        }
                        for (int j = 0; j < jline.Count; j++)
                        {
                            kvp.Value.maps.Add(int.Parse(jline[j].ToString()));
                        }

                        kvp.Value.refreshRemainTime = int.Parse(maps_[i]["remainTime"].ToString());

                        JArray jTags = maps_[i]["tags"] as JArray;
                        if (jTags == null)
                        {
                            break;
                        }
                        kvp.Value.tags.Clear();
                        for (int j = 0; j < jTags.Count; j++)
                        {
                            kvp.Value.tags.Add(int.Parse(jTags[j].ToString()));
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// On reply, StartTeamExploreCallBack fills ExploreTeamMgr and begins the scene transition.
    /// </summary>
    public void SendStartTeamExplore(string tId)
    {
        Singleton<NetworkingInterface>.Instance.SendStartTeamExplore(tId, StartTeamExploreCallBack);
    }
    private void StartTeamExploreCallBack(string strResp)
    {
        // Does not read strResp. It registers three dinosaurs under keys 0, 1 and 2 with config
        // ids 1021 to 1023, upgrade level 10, and runtime level, experience, house and type rising
        // by one with the index. Stamina starts at the upgrade's maximum. m_staminaTime is 10
        // modulo staminaRecoverTime, for example 10 when that setting is 30.
        for (int i = 0; i < 3; i++)
        {
            DinosaurData data = new DinosaurData();
            data.m_cfgData = DinosaurDataMgr.Instance.GetDinoBaseCfgData(1021 + i);
            data.m_upgradeData = DinosaurDataMgr.Instance.GetDinoUpgradeData(1021 + i, 10);
            data.m_rtData = new DinosaurRuntimeData();
            data.m_rtData.m_curExp = 500 + i;
            data.m_rtData.m_curHouse = 3 + i;
            data.m_rtData.m_dinoType = 1 + i;
            data.m_rtData.m_id = i;
            data.m_rtData.m_level = 10 + i;
            data.m_rtData.m_mood = DinoMood.Happy;
            data.m_rtData.m_stamina = data.m_upgradeData.maxStamina;
            data.m_rtData.m_staminaTime = 10 % ConfigDataMgr.Instance.staminaRecoverTime;
            data.m_rtData.m_islandId = 1;
            ExploreTeamMgr.Instance.AddDinoData(i, data);
        }

        StartTeamExplore();
    }

    /// <summary>
    /// Resets every collection, including the map cache. m_myTeamGroupId, m_myTeamId and the Got*
    /// flags are left as they are.
    /// </summary>
    private void _Clear()
    {
        m_allExploreTeam.Clear();
        m_exploreTeam.Clear();
        m_invites.Clear();
        m_teamsInChat.Clear();
        m_teamsInMyRequest.Clear();
        maps.Clear();
        sortedMapId.Clear();
        sortedMaps.Clear();
    }
    public void SendGetMyTeams()
    {
        // State is cleared even when the player has no tribe, in which case no request is sent and
        // the collections stay empty.
        _Clear();

        if (PlayerMgr.Instance.playerInfo.m_tribeId != 0)
        {
            Singleton<NetworkingInterface>.Instance.SendGetMyTeams(GetMyTeamsCallBack);
        }
    }
    private void GetMyTeamsCallBack(string strResp)
    {

        // m_exploreTeam.Add throws if the reply repeats a team id or the id is already present.
        // m_allExploreTeam only gains teams it lacks, so an existing entry keeps its old object.
        // Each team where the player has a dinosaur marks that dinosaur as exploring.
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray jTeams = jo["teams"] as JArray;
        if (jTeams != null && jTeams.Count > 0)
        {
            for (int i = 0; i < jTeams.Count; i++)
            {
                TribeExploreTeam team = GetTeam(jTeams[i]);

                //记录自己创建的队伍
                if (team.leader == PlayerMgr.Instance.playerInfo.m_id)
                {
                    if (m_myTeamGroupId == 0)
                    {
                        m_myTeamGroupId = team.mapGroupId;
                    }
                }

                m_exploreTeam.Add(team.id, team);
                if (!m_allExploreTeam.ContainsKey(team.id))
                {
                    m_allExploreTeam.Add(team.id, team);
                }
                if (team.myDinoId != 0)
                {
                    DinosaurDataMgr.Instance.GetDinoByID(team.myDinoId).SetAnimalStatus(AnimalStatus.Explore);
                }
            }
        }


    }


    public void SendGetMyTeamsHistory()
    {
        // Sends the same request as SendGetMyTeams without clearing state first; GotMyTeam becomes
        // true only when a reply arrives, so it stays false for a player without a tribe.
        if (PlayerMgr.Instance.playerInfo.m_tribeId != 0)
        {
            Singleton<NetworkingInterface>.Instance.SendGetMyTeams(GetMyTeamsHistoryCallBack);
        }
    }
    private void GetMyTeamsHistoryCallBack(string strResp)
    {
        // Replaces m_exploreTeam with the reply's teams and updates or adds each one in
        // m_allExploreTeam, so repeated replies are handled without duplicate-key errors.
        m_exploreTeam.Clear();
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray jTeams = jo["teams"] as JArray;
        if (jTeams != null && jTeams.Count > 0)
        {
            for (int i = 0; i < jTeams.Count; i++)
            {
                TribeExploreTeam team = GetTeam(jTeams[i]);

                //记录自己创建的队伍
                if (team.leader == PlayerMgr.Instance.playerInfo.m_id)
                {
                    if (m_myTeamGroupId == 0)
                    {
                        m_myTeamGroupId = team.mapGroupId;
                    }
                }

                if (m_exploreTeam.ContainsKey(team.id))
                {
                    m_exploreTeam[team.id] = team;
                }
                else
                {
                    m_exploreTeam.Add(team.id, team);
                }

                if (m_allExploreTeam.ContainsKey(team.id))
                {
                    m_allExploreTeam[team.id] = team;
                }
                else
                {
                    m_allExploreTeam.Add(team.id, team);
                }
            }
        }
        GotMyTeam = true;
    }

    public void SendCreateTeam(bool isOpen, int did, int mapGroupId)
    {
        // Fire-and-forget: the new team arrives later through the AddNewTeam event.
        Singleton<NetworkingInterface>.Instance.SendCreateTeam(isOpen, did, mapGroupId);
    }

    public void SendTeamListHistory()
    {
        Singleton<NetworkingInterface>.Instance.SendTeamList(TeamListHistoryCallBack);
    }
    private void TeamListHistoryCallBack(string strResp)
    {
        // m_exploreTeam is rebuilt from this reply; GotTeams is raised after parsing so readers
        // see the filled dictionaries.
        m_exploreTeam.Clear();
        TeamList(strResp);
        GotTeams = true;
    }

    private void TeamList(string strResp)
    {
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray jTeams = jo["teams"] as JArray;
        if (jTeams != null)
        {
            for (int i = 0; i < jTeams.Count; i++)
            {
                // A team is kept only if time remains and it is open or led by the local player.
                // The remaining time comes from exploreTeamDuration minus the seconds elapsed
                // since createAt. Example: a duration of 3600 with a team created 4000 seconds ago
                // gives -400, so the team is skipped.
                TribeExploreTeam team = GetTeam(jTeams[i]);
                if (team.time > 0)
                {
                    if (team.leader == PlayerMgr.Instance.playerInfo.m_id || team.isOpen == true)
                    {
                        //历史远征队伍
                        if (m_exploreTeam.ContainsKey(team.id))
                        {
                            m_exploreTeam[team.id] = team;
                        }
                        else
                        {
                            m_exploreTeam.Add(team.id, team);
                        }

                        //全部远征队伍
                        if (m_allExploreTeam.ContainsKey(team.id))
                        {
                            m_allExploreTeam[team.id] = team;
                        }
                        else
                        {
                            m_allExploreTeam.Add(team.id, team);
                        }
                    }
                }
            }
        }
    }

    public void SendJoinTeam(string tid)
    {
        Singleton<NetworkingInterface>.Instance.SendJoinTeam(tid, JoinTeamCallBack);
    }
    private void JoinTeamCallBack(string strResp)
    {
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        // Requires the team to be in m_exploreTeam, and in m_teamsInChat while the UI is shown.
        // Dictionary.Add also throws if the player is already listed as a member.
        string tid = jo["teamID"].ToString();
        m_exploreTeam[tid].membersName.Add(PlayerMgr.Instance.playerInfo.m_id, PlayerMgr.Instance.playerInfo.m_strName);
        if (m_tribeUIShow)
        {
            m_teamsInChat[tid].AddNewMember(PlayerMgr.Instance.playerInfo.m_id, PlayerMgr.Instance.playerInfo.m_strName, true);
        }
    }

    public void SendAcceptJoinTeam(string iId)
    {
        // Operation code 1 accepts the invite and code 2 rejects it; only accepting registers a
        // callback.
        Singleton<NetworkingInterface>.Instance.SendOperateTeamInvite(iId, 1, AcceptJoinTeamCallBack);
    }
    private void AcceptJoinTeamCallBack(string strResp)
    {
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;

        // The reply's root object is the team itself, parsed the same way as the entries of team
        // lists.
        TribeExploreTeam team = GetTeam(jo);

        //历史远征队伍
        if (m_exploreTeam.ContainsKey(team.id))
        {
            m_exploreTeam[team.id] = team;
        }
        else
        {
            m_exploreTeam.Add(team.id, team);
        }

        //全部远征队伍
        if (m_allExploreTeam.ContainsKey(team.id))
        {
            m_allExploreTeam[team.id] = team;
        }
        else
        {
            m_allExploreTeam.Add(team.id, team);
        }

        // Only runs with a UI listener attached: an existing chat item gains the local player as a
        // member, otherwise a new TeamExplore chat message is posted for the team.
        if (TribeUIAddMessageAction != null)
        {
            if (m_teamsInChat.ContainsKey(team.id))
            {
                m_teamsInChat[team.id].AddNewMember(PlayerMgr.Instance.playerInfo.m_id, PlayerMgr.Instance.playerInfo.m_strName, true);
            }
            else
            {
                ChatData data = new ChatData();
                data.m_chatType = ChatItemType.TeamExplore;
                data.m_team = team;

                TribeUIAddMessageAction(data);
            }
        }
    }

    public void SendRejectJoinTeam(string iId)
    {
        Singleton<NetworkingInterface>.Instance.SendOperateTeamInvite(iId, 2, null);
    }

    public void SendInviteList()
    {
        Singleton<NetworkingInterface>.Instance.SendTeamInviteList(TeamInviteListCallBack);
    }
    private void TeamInviteListCallBack(string strResp)
    {
        // Each invite's remaining time uses the same formula as teams: exploreTeamDuration minus
        // the seconds since createAt. For example, 3600 minus 600 elapsed gives 3000.
        m_invites.Clear();
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        JArray jTeams = jo["invites"] as JArray;
        if (jTeams != null)
        {
            for (int i = 0; i < jTeams.Count; i++)
            {
                TribeExploreTeamInvite invite = new TribeExploreTeamInvite();
                invite.time = ConfigDataMgr.Instance.exploreTeamDuration - (int)(NetworkingService.GetCurrentUnixTimestampSeconds() - long.Parse(jTeams[i]["createAt"].ToString()));
                JToken jInvite = jTeams[i]["inviter"];
                invite.leader = int.Parse(jInvite["uid"].ToString());
                invite.name = jInvite["name"].ToString();
                invite.id = jTeams[i]["inviteId"].ToString();
                invite.mapGroupId = int.Parse(jTeams[i]["mapGroupID"].ToString());
                m_invites.Add(invite);
            }
        }
        // Set after parsing, even when the reply has no invites array.
        GotMyInvite = true;
    }

    public void SendKickTeamMember(string tid, int id)
    {
        Singleton<NetworkingInterface>.Instance.SendKickTeamMember(tid, id);
    }

    public void SendQuitTeam(string tid)
    {
        Singleton<NetworkingInterface>.Instance.SendQuitTeam(tid);
    }
    public void SendDismissTeam(string tid)
    {
        // Local state is removed right after sending, without waiting for a reply. While the UI is
        // shown, a chat item must be registered for tid.
        Singleton<NetworkingInterface>.Instance.SendDismissTeam(tid);
        m_exploreTeam.Remove(tid);
        m_allExploreTeam.Remove(tid);
        if (m_tribeUIShow)
        {
            m_teamsInChat[tid].Dismiss();
            m_teamsInChat.Remove(tid);
        }
    }
    public void SendInviteTeamMember(string tid, int id)
    {
        Singleton<NetworkingInterface>.Instance.SendInviteTeamMember(tid, id);
    }
    public void SendSelectDino(string tid, int did)
    {
        Singleton<NetworkingInterface>.Instance.SendSelectTeamDino(tid, did);
    }

    /// <summary>
    /// Builds a team from a server token. accessType 0 means open. Teams with a non-zero beginAt
    /// are Going, otherwise Prepare. The time field is the seconds left of exploreTeamDuration
    /// since createAt.
    /// </summary>
    private TribeExploreTeam GetTeam(JToken data)
    {
        TribeExploreTeam ret = new TribeExploreTeam();

        ret.isOpen = int.Parse(data["accessType"].ToString()) == 0 ? true : false;
        ret.time = ConfigDataMgr.Instance.exploreTeamDuration - (int)(NetworkingService.GetCurrentUnixTimestampSeconds() - long.Parse(data["createAt"].ToString()));
        ret.createtime = int.Parse(data["createAt"].ToString());
        ret.starttime = int.Parse(data["beginAt"].ToString());

        if (ret.starttime > 0)
        {
            ret.status = TeamStatus.Going;
        }
        else
        {
            ret.status = TeamStatus.Prepare;
        }

        ret.leader = int.Parse(data["creator"].ToString());
        ret.id = data["id"].ToString();
        ret.mapGroupId = int.Parse(data["require"]["groupID"].ToString());

        // Every member is recorded by uid and name. Only members with a non-zero dinosaurID get an
        // entry in dinos, holding the base config found by dinosaurTID. For the local player,
        // myDinoId stores the dinosaurID used for status changes and refunds.
        JArray members = data["members"] as JArray;
        if (members != null)
        {
            for (int j = 0; j < members.Count; j++)
            {
                JToken player = members[j]["player"];
                ret.membersName.Add(int.Parse(player["uid"].ToString()), player["name"].ToString());

                int dinoId = int.Parse(members[j]["dinosaurID"].ToString());
                if (dinoId != 0)
                {
                    DinosaurBaseConfigData dino = DinosaurDataMgr.Instance.GetDinoBaseCfgData(int.Parse(members[j]["dinosaurTID"].ToString()));
                    ret.dinos.Add(int.Parse(player["uid"].ToString()), dino);

                    if (int.Parse(player["uid"].ToString()) == PlayerMgr.Instance.playerInfo.m_id)
                    {
                        ret.myDinoId = dinoId;
                    }
                }
            }
        }
        return ret;
    }

    public void AddNewTeam(JObject data)
    {
        // The event payload carries the team as a JSON string under "data". m_allExploreTeam.Add
        // throws if the id is already known, while m_exploreTeam overwrites.
        JObject jTeam = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;

        TribeExploreTeam team = GetTeam(jTeam["team"]);
        m_allExploreTeam.Add(team.id, team);
        m_exploreTeam[team.id] = team;
        if (TribeUIAddMessageAction != null)
        {
            ChatData ChatData = new ChatData();
            ChatData.m_chatType = ChatItemType.TeamExplore;
            ChatData.m_team = team;
            TribeUIAddMessageAction(ChatData);
        }
    }

    public void DismissTeam(JObject data)
    {
        string s_tid = data["teamID"].ToString();

        // Dismiss events for teams outside m_exploreTeam are ignored entirely, even if
        // m_allExploreTeam holds them.
        if (!m_exploreTeam.ContainsKey(s_tid))
        {
            return;
        }

        if (m_tribeUIShow && m_teamsInChat.ContainsKey(s_tid))
        {
            m_teamsInChat[s_tid].Dismiss();
            m_teamsInChat.Remove(s_tid);
        }

        if (m_exploreTeam != null && m_exploreTeam.Count > 0)
        {
            // Only a local player who is a member and has a dinosaur in the team gets that
            // dinosaur freed and the group's energy refunded.
            if (m_exploreTeam[s_tid].membersName.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
            {
                if (m_exploreTeam[s_tid].dinos.ContainsKey(PlayerMgr.Instance.playerInfo.m_id))
                {
                    DinosaurData dino = DinosaurDataMgr.Instance.GetDinoByID(m_exploreTeam[s_tid].myDinoId);
                    dino.SetAnimalStatus(AnimalStatus.Free);
                    MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_exploreTeam[s_tid].mapGroupId);
                    DockEnergyMgr.Instance.AddDockEnergy(map.energy);
                }
            }

        }

        m_exploreTeam.Remove(s_tid);
        m_allExploreTeam.Remove(s_tid);
    }

    public void ChangeTeam(JObject data)
    {
        // Reads the team token directly from the event, not from a nested JSON string. Only a team
        // already in m_exploreTeam is replaced; m_allExploreTeam is left untouched.
        JToken team = data["team"];

        TribeExploreTeam o_team = GetTeam(team);

        if (m_exploreTeam.ContainsKey(o_team.id))
        {
            m_exploreTeam[o_team.id] = o_team;
        }
    }

    public void GetTeamInvite(JObject data)
    {
        // The invite is passed to TribeMgr as a chat message with its JSON re-serialised; nothing
        // is added to m_invites here.
        JObject jInvite = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;

        Singleton<TribeMgr>.Instance.AddNewMessage(ChatItemType.TeamExploreInvite, jInvite.ToString(), 0);
    }
    public void JoinTeam(JObject data)
    {
        JObject jAddPlayer = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;

        string teamId = jAddPlayer["teamID"].ToString();
        JToken player = jAddPlayer["player"];
        string name = player["name"].ToString();
        int id = int.Parse(player["uid"].ToString());

        // Events for unknown teams are dropped. A known team must have a chat item while the UI is
        // shown, and adding a uid that is already a member throws.
        if (m_exploreTeam.ContainsKey(teamId))
        {
            m_exploreTeam[teamId].membersName.Add(id, name);
            if (m_tribeUIShow)
            {
                m_teamsInChat[teamId].AddNewMember(id, name, false);
            }
        }
    }

    public void KickTeam(JObject data)
    {

        JObject jKickPlayer = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;
        string tid = jKickPlayer["teamID"].ToString();
        int uid = int.Parse(jKickPlayer["memberUID"].ToString());
        // If the local player is the one kicked and has a dinosaur in the team, it is freed and
        // the energy refunded before the member and dinosaur entries are removed. UpdateTeam then
        // copies the changed team into m_allExploreTeam and its chat item.
        if (m_exploreTeam.ContainsKey(tid))
        {
            if (uid == PlayerMgr.Instance.playerInfo.m_id && m_exploreTeam[tid].dinos.ContainsKey(uid))
            {
                DinosaurDataMgr.Instance.GetDinoByID(m_exploreTeam[tid].myDinoId).SetAnimalStatus(AnimalStatus.Free);
                MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_exploreTeam[tid].mapGroupId);
                DockEnergyMgr.Instance.AddDockEnergy(map.energy);
            }

            m_exploreTeam[tid].membersName.Remove(uid);

            if (m_exploreTeam[tid].dinos.ContainsKey(uid))
            {
                m_exploreTeam[tid].dinos.Remove(uid);
            }
            UpdateTeam(m_exploreTeam[tid]);
        }
    }

    public void QuitTeam(JObject data)
    {
        JObject jQuitPlayer = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;
        string tid = jQuitPlayer["teamID"].ToString();
        int uid = int.Parse(jQuitPlayer["uid"].ToString());
        // The member is removed first; the energy refund for the local player depends only on the
        // dinos entry, which is still present at that point. UpdateTeam passes the result on to
        // the other stores.
        if (m_exploreTeam.ContainsKey(tid))
        {
            m_exploreTeam[tid].membersName.Remove(uid);

            if (uid == PlayerMgr.Instance.playerInfo.m_id && m_exploreTeam[tid].dinos.ContainsKey(uid))
            {
                MapGroup map = TribeTeamExploreMgr.Instance.GetMapByGroupId(m_exploreTeam[tid].mapGroupId);
                DockEnergyMgr.Instance.AddDockEnergy(map.energy);
            }
            if (m_exploreTeam[tid].dinos.ContainsKey(uid))
            {
                m_exploreTeam[tid].dinos.Remove(uid);
            }

            UpdateTeam(m_exploreTeam[tid]);
        }
    }

    public void SelectTeamDino(JObject data)
    {
        JObject jSelect = JsonConvert.DeserializeObject(data["data"].ToString()) as JObject;
        string s_tid = jSelect["teamID"].ToString();
        int uid = int.Parse(jSelect["uid"].ToString());
        int dinoId = int.Parse(jSelect["dinosaurTID"].ToString());

        if (m_exploreTeam.ContainsKey(s_tid))
        {
            // A dinosaurTID of 0 with an existing entry counts as an unselect. Any other value,
            // including 0 for a member without an entry, goes to the else branch, which stores the
            // config looked up by that id and overwrites any earlier choice.
            if (dinoId == 0 && m_exploreTeam[s_tid].dinos.ContainsKey(uid))//unselect
            {
                m_exploreTeam[s_tid].dinos.Remove(uid);
                if (RemoveDinoAction != null)
                {
                    if (m_teamsInChat.ContainsKey(s_tid))
                    {
                        RemoveDinoAction(m_teamsInChat[s_tid], uid);
                    }

                    if (m_teamsInMyRequest.ContainsKey(s_tid))
                    {
                        RemoveDinoAction(m_teamsInMyRequest[s_tid], uid);
                    }
                }
            }
            else
            {
                DinosaurBaseConfigData dino = DinosaurDataMgr.Instance.GetDinoBaseCfgData(dinoId);
                m_exploreTeam[s_tid].dinos[uid] = dino;
                if (AddDinoAction != null)
                {
                    if (m_teamsInChat.ContainsKey(s_tid))
                    {
                        AddDinoAction(m_teamsInChat[s_tid], uid, dino);
                    }

                    if (m_teamsInMyRequest.ContainsKey(s_tid))
                    {

                        AddDinoAction(m_teamsInMyRequest[s_tid], uid, dino);
                    }
                }
            }
        }
    }
}
