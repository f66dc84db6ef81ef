/*
 * Keeps the tribe's open item requests and the current player's own requests, and links each one
 * by request id to its TribeRequestItem UI object. Server replies are parsed by GetRequest(JToken)
 * into TribeMemberRequest objects, which then replace entries in tribeRequests and
 * myTribeRequests. Push handlers merge live changes into those lists and tell listeners through
 * the Action fields or TribeMgr. Loading the player's own requests takes two steps: a summary
 * query, then one detail query per request. GotRequests is cleared before the summary query and
 * set again once every detail reply has been counted, or at once if the summary list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Farmland.Data;

public class TribeRequestMgr : Singleton<TribeRequestMgr> {
    /// <summary>
    /// Listeners set by other code; each one is checked for null before it is invoked.
    /// </summary>
    public Action<ChatData> AddNewMessageAction;
    public Action<ChatData> AddNewMyRequestAction;
    public Action<List<ChatData>> ShowHistoryMyrequest;
    public Action<ChatData> GetSupportAction;

    /// <summary>
    /// Open tribe requests, rebuilt by QueryRequestCallBack and sorted by time with the oldest
    /// first.
    /// </summary>
    public List<TribeMemberRequest> tribeRequests = new List<TribeMemberRequest> ();
    /// <summary>
    /// The player's own requests; QueryRequestDetialCallBack replaces each summary entry with its
    /// detailed version.
    /// </summary>
    public List<TribeMemberRequest> myTribeRequests = new List<TribeMemberRequest> ();
    /// <summary>
    /// UI items keyed by requestId; the handlers here update, remove or destroy them but never add
    /// them.
    /// </summary>
    public Dictionary<string, TribeRequestItem> requests = new Dictionary<string, TribeRequestItem> ();
    public Dictionary<string, TribeRequestItem> myRequests = new Dictionary<string, TribeRequestItem> ();
    public bool GotRequests;
    /// <summary>
    /// Counts detail replies matched into myTribeRequests since the last summary parse, and is
    /// compared against that list's count.
    /// </summary>
    int m_requestNum = 0;
    /// <summary>
    /// Reset on each SendQueryMyRequest, so it holds only the latest caller.
    /// </summary>
    Action<List<TribeMemberRequest>> HelpCallBack;
    /// <summary>
    /// The UI object from the last SendSupportRequestWithMember call; a later call overwrites it
    /// before the earlier reply arrives.
    /// </summary>
    GameObject tempRequest;

    /*				cd&&领取					*/
    //cd
    public bool CheckResourceRequestCD () {
        // Returns false as soon as any of the player's own resource requests is still cooling
        // down. For example, with a 3600 s cooldown and a request made 600 s ago, 3600 − 600 =
        // 3000 > 0, so the result is false.
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.memberId == PlayerMgr.Instance.playerInfo.m_id && myTribeRequests[i].request.rType == RequestType.Resource) {
                int nowTime = (int) NetworkingService.GetCurrentUnixTimestampSeconds ();
                int data = ConfigDataMgr.Instance.tribeAskForResourceCD - (nowTime - myTribeRequests[i].request.time);
                if (data > 0) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as CheckResourceRequestCD, but for wallpaper requests and the blueprint piece
    /// cooldown.
    /// </summary>
    public bool CheckWallPaperRequestCD () {
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.memberId == PlayerMgr.Instance.playerInfo.m_id && myTribeRequests[i].request.rType == RequestType.WallPaper) {
                int nowTime = (int) NetworkingService.GetCurrentUnixTimestampSeconds ();
                int data = ConfigDataMgr.Instance.tribeAskForBlueprintPieceCD - (nowTime - myTribeRequests[i].request.time);
                if (data > 0) {
                    return false;
                }
            }
        }
        return true;
    }
    //领取
    public bool CheckResourceRequestClaim () {
        // Looks only at the first of the player's own resource requests. It is true if any
        // supporter of that request has not been claimed yet, and false when there are no
        // supporters or no such request.
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.memberId == PlayerMgr.Instance.playerInfo.m_id && myTribeRequests[i].request.rType == RequestType.Resource) {
                for (int j = 0; j < myTribeRequests[i].supporters.Count; j++) {
                    if (!myTribeRequests[i].supporters[j].got) {
                        return true;
                    }
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Mirrors CheckResourceRequestClaim for the first own wallpaper request.
    /// </summary>
    public bool CheckWallPaperRequestClaim () {
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.memberId == PlayerMgr.Instance.playerInfo.m_id && myTribeRequests[i].request.rType == RequestType.WallPaper) {
                for (int j = 0; j < myTribeRequests[i].supporters.Count; j++) {
                    if (!myTribeRequests[i].supporters[j].got) {
                        return true;
                    }
                }
                return false;
            }
        }
        return false;
    }

    /*				提求item删除相同类型请求					*/
    public void RemoveDuplicateGo (TribeMemberRequest reuqest, bool isInChat) {
        // In chat mode, entries match the given request's memberId and type. Otherwise they match
        // the current player's id and the given type. Each match that has a UI item is removed
        // from the list, from the dictionary and from the scene.
        if (isInChat) {
            for (int i = 0; i < tribeRequests.Count; i++) {
                if (tribeRequests[i].request.memberId == reuqest.request.memberId && tribeRequests[i].request.rType == reuqest.request.rType) {
                    if (requests.ContainsKey (tribeRequests[i].request.requestId)) {
                        Transform trans = requests[tribeRequests[i].request.requestId].transform;
                        // Shrinks the parent scroll content by the item's height before destroying
                        // it, so the content length matches the remaining children.
                        trans.parent.GetComponent<ContentDynamicRegulationLength> ().AddLength ( -trans.GetComponent<RectTransform> ().rect.height);
                        UnityEngine.Object.Destroy (trans.gameObject);
                        requests.Remove (tribeRequests[i].request.requestId);
                        tribeRequests.RemoveAt (i);
                    }

                }
            }
        } else {
            for (int i = 0; i < myTribeRequests.Count; i++) {
                if (myTribeRequests[i].request.memberId == PlayerMgr.Instance.playerInfo.m_id && myTribeRequests[i].request.rType == reuqest.request.rType) {
                    if (myRequests.ContainsKey (myTribeRequests[i].request.requestId)) {
                        Transform trans = myRequests[myTribeRequests[i].request.requestId].transform;
                        trans.parent.GetComponent<ContentDynamicRegulationLength> ().AddLength ( -trans.GetComponent<RectTransform> ().rect.height);
                        UnityEngine.Object.Destroy (trans.gameObject);
                        myRequests.Remove (myTribeRequests[i].request.requestId);
                        myTribeRequests.RemoveAt (i);
                    }
                }
            }
        }
    }

    /*				领取奖励标记					*/
    public void ClaimReward (string requestId, int memberId) {
        // Local marking only: it sets got for every supporter with that uid in every own request
        // with the same requestId. It does not contact the server.
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.requestId == requestId) {
                if (myTribeRequests[i].supporters != null) {
                    for (int j = 0; j < myTribeRequests[i].supporters.Count; j++) {
                        if (myTribeRequests[i].supporters[j].uid == memberId) {
                            myTribeRequests[i].supporters[j].got = true;
                        }
                    }
                }
            }
        }
    }

    public void AddNewMyRequest (ChatData chat) {
        if (AddNewMyRequestAction != null) {
            AddNewMyRequestAction (chat);
        }
    }
    /*				当请求图满时删除item					*/
    public void RemoveCompleteRequest (TribeRequestItem item) {
        // Finds the dictionary key by comparing values, because only the UI item is known here.
        // The item is removed from both dictionaries but is not destroyed.
        string key = null;
        foreach (var itemKey in requests) {
            if (itemKey.Value == item) {
                key = itemKey.Key;
                break;
            }
        }
        if (key != null) {
            requests.Remove (key);
            key = null;
        }
        foreach (var itemKey in myRequests) {
            if (itemKey.Value == item) {
                key = itemKey.Key;
                break;
            }
        }
        if (key != null) {
            myRequests.Remove (key);
        }
    }

    /*				通过id查找请求					*/
    public TribeMemberRequest GetRequest (string id) {
        // Linear search of tribeRequests only; own requests that are not in that list are not
        // found, and an unknown id returns null.
        for (int i = 0; i < tribeRequests.Count; i++) {
            if (tribeRequests[i].request.requestId == id) {
                return tribeRequests[i];
            }
        }
        return null;
    }

    public int GetMyRequestHelpsNum () {
        return 0;
    }

    public void SendQueryRequest () {
        NetworkingInterface.Instance.SendQueryRequest (QueryRequestCallBack);
    }

    public void SendQueryRequest (Action<string> CallBack) {
        NetworkingInterface.Instance.SendQueryRequest (CallBack);
    }

    /// <summary>
    /// Both the list and the UI map are cleared first, so any TribeRequestItem objects still in the
    /// scene lose their dictionary entries.
    /// </summary>
    void QueryRequestCallBack (string strResp) {
        tribeRequests.Clear ();
        requests.Clear ();

        var json = JsonConvert.DeserializeObject (strResp) as JObject;

        JArray askFors = json["askFors"] as JArray;
        if (askFors != null) {
            for (int i = 0; i < askFors.Count; i++) {
                TribeMemberRequest request = GetRequest (askFors[i]);

                // Requests that are already fully supported (supporter count equal to itemCount)
                // are left out of the open list.
                if (request.request.supporters.Count == request.request.itemCount) {
                    continue;
                }
                request.request.isDetail = false;
                tribeRequests.Add (request);
            }
        }
        SortRequest (tribeRequests);
        GotRequests = true;
    }

    public void SendNewTribeRequest (RequestType type, int id) {
        NetworkingInterface.Instance.SendNewTribeRequest (type, id, NewTribeRequestCallBack);
        // Broadcasts the analytics or quest event at send time, before the server reply arrives,
        // with the request type as its text.
        MsgMgr.Instance.BroadCast (MsgType.AnalysisQuest, QuestCatigory.Tribe_Donate, type.ToString ());
    }

    /// <summary>
    /// The new request goes into both lists. The chat listener always hears about it, and the
    /// my-request listener only does when the requester is the current player.
    /// </summary>
    void NewTribeRequestCallBack (string strResp) {
        var json = JsonConvert.DeserializeObject (strResp) as JObject;
        JToken askFor = json["askFor"];
        TribeMemberRequest request = GetRequest (askFor);
        tribeRequests.Add (request);
        myTribeRequests.Add (request);
        ChatData chat = new ChatData ();
        chat.m_chatType = ChatItemType.AskFor;
        chat.m_request = request;
        if (AddNewMessageAction != null) {
            AddNewMessageAction (chat);
        }
        if (chat.m_request.request.memberId == PlayerMgr.Instance.playerInfo.m_id) {
            if (AddNewMyRequestAction != null) {
                AddNewMyRequestAction (chat);
            }
        }

    }

    public void SendQueryRequestDetial (string requestId) {
        NetworkingInterface.Instance.SendQueryRequestDetial (requestId, QueryRequestDetialCallBack);
    }

    /// <summary>
    /// The reply carries askForDetail, which holds the same base fields as a summary plus a
    /// supporters array of full records.
    /// </summary>
    void QueryRequestDetialCallBack (string strResp) {
        var json = JsonConvert.DeserializeObject (strResp) as JObject;

        JToken askFor = json["askForDetail"];
        TribeMemberRequest request = GetRequest (askFor);
        request.request.isDetail = true;
        JArray supporters = askFor["supporters"] as JArray;
        if (supporters != null) {
            for (int i = 0; i < supporters.Count; i++) {
                TribeMemberRequest.SupportMember sm = new TribeMemberRequest.SupportMember ();
                // The anonymous template only sets the shape for DeserializeAnonymousType: uid,
                // name, atTime and hasGot, with their types.
                var data = new {
                    uid = 0,
                    name = string.Empty,
                    atTime = 0,
                    hasGot = false
                };
                data = JsonConvert.DeserializeAnonymousType (supporters[i].ToString (), (new { uid = 0, name = string.Empty, atTime = 0, hasGot = false }));
                sm.uid = data.uid;
                sm.name = data.name;
                sm.time = data.atTime;
                sm.got = data.hasGot;
                request.supporters.Add (sm);
            }
        }
        // The detailed request replaces the summary entry with the same id. Replies for ids that
        // are not in myTribeRequests are ignored and not counted.
        for (int i = 0; i < myTribeRequests.Count; i++) {
            if (myTribeRequests[i].request.requestId == request.request.requestId) {
                myTribeRequests[i] = request;
                m_requestNum++;
                // When the counted replies match the list size, for example 3 of 3, loading is
                // marked complete.
                if (m_requestNum == myTribeRequests.Count) {
                    GotRequests = true;
                }
                break;
            }
        }
    }

    public void SendQueryMyRequest (RequestType resquestType, Action<List<TribeMemberRequest>> HelpsCallBack) {
        // Setting the delegate to null before += drops any earlier callback, so only this caller
        // is notified.
        HelpCallBack = null;
        HelpCallBack += HelpsCallBack;
        GotRequests = false;
        NetworkingInterface.Instance.SendQueryMyRequest (resquestType, QueryMyRequestCallBack);
    }

    public void SendQueryMyRequestData (RequestType resquestType) {
        NetworkingInterface.Instance.SendQueryMyRequest (resquestType, QueryMyRequestDataCallBack);
    }

    void QueryMyRequestCallBack (string strResp) {
        // HelpCallBack gets myTribeRequests as it stands right after the summary parse. Detail
        // replies replace its entries in place later, so the list handed over may still hold
        // summary entries.
        QueryMyRequestDataCallBack (strResp);
        if (HelpCallBack != null) {
            HelpCallBack (myTribeRequests);
        }
    }

    void QueryMyRequestDataCallBack (string strResp) {
        // The list is cleared and the counter is reset before any detail request is sent, so
        // replies are counted against the new list.
        myTribeRequests.Clear ();

        var json = JsonConvert.DeserializeObject (strResp) as JObject;

        JArray askFors = json["askFors"] as JArray;
        if (askFors != null) {
            for (int i = 0; i < askFors.Count; i++) {
                TribeMemberRequest request = GetRequest (askFors[i]);
                request.request.isDetail = false;
                myTribeRequests.Add (request);
            }
        }
        SortRequest (myTribeRequests);
        m_requestNum = 0;
        // With no requests there will be no detail replies to complete the count, so the flag is
        // set here.
        if (myTribeRequests.Count == 0) {
            GotRequests = true;
        }
        for (int i = 0; i < myTribeRequests.Count; i++) {
            SendQueryRequestDetial (myTribeRequests[i].request.requestId);
        }
    }

    public void SendSupportRequest (string requestId) {
        NetworkingInterface.Instance.SendSupportRequest (requestId, SupportRequestCallBack);
    }

    void SupportRequestCallBack (string strResp) {
        var json = JsonConvert.DeserializeObject (strResp) as JObject;
        TribeMemberRequest request = GetRequest (json["askFor"]);
        // The requests indexer needs a UI item for this id and throws KeyNotFoundException without
        // one. Afterwards every item refreshes its have-count.
        requests[request.request.requestId].UpdataUI (request, false);

        foreach (var helpRequests in requests) {
            helpRequests.Value.UpdataHaveCount ();
        }
    }

    public void SendSupportRequestWithMember (string requestId, GameObject request) {
        tempRequest = request;
        NetworkingInterface.Instance.SendSupportRequest (requestId, SupportRequestWithMemberCallBack);
    }

    void SupportRequestWithMemberCallBack (string strResp) {
        // Nothing happens if no UI object was stored. Otherwise the UI update is queued onto the
        // main thread, because it touches a Unity component.
        if (tempRequest != null) {
            var json = JsonConvert.DeserializeObject (strResp) as JObject;
            TribeMemberRequest request = GetRequest (json["askFor"]);
            Loom.QueueOnMainThread (() => {
                tempRequest.GetComponent<TribeRequestItem> ().UpdataUI (request, true);
            });
        }
    }

    public void SendGainRequestReward (string requestId, int mId) {
        NetworkingInterface.Instance.SendGainRequestReward (requestId, mId, GainRequestRewardCallBack);
    }

    void GainRequestRewardCallBack (string strResp) {
        var json = JsonConvert.DeserializeObject (strResp) as JObject;
        TribeMemberRequest request = GetRequest (json["askFor"]);
        // Gains arrive as a JSON object whose keys are item ids in string form; each key is parsed
        // to int, and a non-numeric key throws FormatException.
        var data = JsonConvert.DeserializeObject<Dictionary<string, int>> (json["gains"].ToString ());
        if (data != null) {
            Dictionary<int, int> itemData = new Dictionary<int, int> ();
            foreach (var itm in data) {
                itemData.Add (int.Parse (itm.Key), itm.Value);
            }
        }
    }

    public void ReveiceNewRequest (JObject data) {
        // The push payload's data field holds JSON text, so it is deserialized a second time.
        var json = JsonConvert.DeserializeObject (data["data"].ToString ()) as JObject;
        TribeMemberRequest request = GetRequest (json["askFor"]);
        tribeRequests.Add (request);
        ChatData chat = new ChatData ();

        chat.m_chatType = ChatItemType.AskFor;
        chat.m_time = request.request.time;
        chat.m_request = request;

        // Only tribeRequests is updated; the chat entry is handed to TribeMgr with the request's
        // own time.
        TribeMgr.Instance.AddNewMessage (chat);
    }

    public void ReveiceGetSupportRequest (JObject data) {
        var json = JsonConvert.DeserializeObject (data["data"].ToString ()) as JObject;
        TribeMemberRequest request = GetRequest (json["askFor"]);
        // For the player's own request, a fresh detail query is sent so the SupportMember list and
        // got flags follow the new supporter.
        if (request.request.memberId == PlayerMgr.Instance.playerInfo.m_id) SendQueryRequestDetial (request.request.requestId);
        if (myRequests.ContainsKey (request.request.requestId)) {
            for (int i = 0; i < myTribeRequests.Count; i++) {
                if (myTribeRequests[i].request.requestId == request.request.requestId) {
                    // Each supporter uid in the pushed list that is missing from the stored list
                    // counts as new. For example, if the stored list is [4] and the pushed list is
                    // [4, 9], one reward chat entry is made for uid 9.
                    for (int j = 0; j < request.request.supporters.Count; j++) {
                        int sid = request.request.supporters[j];
                        if (!myTribeRequests[i].request.supporters.Contains (sid)) {
                            ChatData c = new ChatData ();
                            c.m_chatType = ChatItemType.AskForReward;
                            c.m_request = new TribeMemberRequest ();
                            c.m_request.request.requestId = request.request.requestId;
                            c.m_request.request.itemId = myTribeRequests[i].request.itemId;
                            c.m_request.request.memberId = sid;
                            // The name comes from the cached tribe member list; it is empty when
                            // there is no tribe or no member with that uid.
                            TribeMember m = TribeMgr.Instance.MyTribe != null ? TribeMgr.Instance.MyTribe.members.Find (x => x.uid == sid) : null;
                            c.m_request.request.memberName = m != null ? m.name : string.Empty;
                            AddNewMyRequest (c);
                        }
                    }
                    // The stored entry is replaced only after the comparison, because the
                    // comparison needs the old supporter list.
                    myTribeRequests[i] = request;
                    break;
                }
            }
            myRequests[request.request.requestId].UpdataUI (request, false);
        }
        // The same request can also be in the open tribe list with its own UI item, so that copy
        // is refreshed separately.
        if (requests.ContainsKey (request.request.requestId)) {
            for (int i = 0; i < tribeRequests.Count; i++) {
                if (tribeRequests[i].request.requestId == request.request.requestId) {
                    tribeRequests[i] = request;
                    break;
                }
            }
            requests[request.request.requestId].UpdataUI (request, false);
        }
    }

    public TribeMemberRequest GetRequest (JToken info) {
        TribeMemberRequest request = new TribeMemberRequest ();
        // Every field is read by name and parsed with int.Parse, so a missing key or a non-numeric
        // value throws instead of giving a default.
        request.request.requestId = info["id"].ToString ();
        request.request.memberId = int.Parse (info["uid"].ToString ());
        request.request.memberName = info["name"].ToString ();
        request.request.rType = (RequestType) int.Parse (info["type"].ToString ());
        request.request.itemId = int.Parse (info["itemID"].ToString ());
        request.request.itemCount = int.Parse (info["itemNum"].ToString ());
        request.request.time = int.Parse (info["atTime"].ToString ());
        JArray tempArray = info["supporterIds"] as JArray;
        // Entries without supporterIds leave the supporter list empty and isDetail false.
        if (tempArray == null) {
            request.request.isDetail = false;
        } else {
            for (int i = 0; i < tempArray.Count; i++) {
                request.request.supporters.Add (int.Parse (tempArray[i].ToString ()));
            }
        }

        // supportRewards maps item ids, as string keys, to counts and becomes the int-keyed reward
        // dictionary; a repeated key after parsing would make Add throw.
        Dictionary<string, int> data = JsonConvert.DeserializeObject<Dictionary<string, int>> (info["supportRewards"].ToString ());
        if (data != null) {
            foreach (var itm in data) {
                //添加道具
                request.request.reward.Add (int.Parse (itm.Key), itm.Value);
            }

        }
        return request;
    }

    /// <summary>
    /// Sorts in place by time, oldest first; lists with zero or one entry return at once.
    /// </summary>
    void SortRequest (List<TribeMemberRequest> requests) {
        int start = 0;
        int end = requests.Count - 1;

        Sort (start, end, requests);
    }

    /// <summary>
    /// A quicksort where the pivot moves instead of being copied. goNum tracks where the pivot
    /// currently is, and the scan closes in from the side opposite it, swapping when an element is
    /// on the wrong side. For example, with times [5,3,8], 8 is not less than 5, so end moves to 1.
    /// Then 3 &lt; 5, so they swap to give [3,5,8] and the pivot ends at index 1. The range on each
    /// side of it is then sorted recursively.
    /// </summary>
    void Sort (int start, int end, List<TribeMemberRequest> requests) {
        if (start >= end) {
            return;
        }
        int i = start;
        int j = end;
        int goNum = start;
        while (end > start) {
            if (start == goNum) {
                if (requests[end].request.time < requests[goNum].request.time) {
                    TribeMemberRequest key = requests[goNum];
                    requests[goNum] = requests[end];
                    requests[end] = key;
                    goNum = end;
                    start++;
                } else {
                    end--;
                }
            } else if (end == goNum) {
                if (requests[start].request.time > requests[goNum].request.time) {
                    TribeMemberRequest key = requests[goNum];
                    requests[goNum] = requests[start];
                    requests[start] = key;
                    goNum = start;
                    end--;
                } else {
                    start++;
                }
            }
        }

        // i and j keep the original bounds, because start and end were used up by the scan.
        Sort (i, goNum - 1, requests);
        Sort (goNum + 1, j, requests);
    }
}
