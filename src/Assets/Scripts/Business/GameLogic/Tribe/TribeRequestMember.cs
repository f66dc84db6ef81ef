/*
 * Data holders for one tribe member's request for items: the base info parsed from a server entry,
 * plus supporter details that are filled in only when a detail reply is read.
 */
using System.Collections.Generic;

public class TribeMemberRequest {
    public TribeRequestBaseInfo request = new TribeRequestBaseInfo ();
    public List<SupportMember> supporters = new List<SupportMember> ();

    public class SupportMember {
        public int time;
        public int uid;
        public string name;
        /// <summary>
        /// Set when the requester has claimed the reward from this supporter; ClaimReward sets it
        /// locally.
        /// </summary>
        public bool got;
    }
}

public class TribeRequestBaseInfo {
    public string requestId; //请求id
    public int memberId; //请求成员id
    public string memberName;
    public RequestType rType; //请求类型
    public int itemId;
    public int itemCount;
    public int time;
    public bool isDetail;
    public int relateValue;
    /// <summary>
    /// Supporter uids from summary replies; a count equal to itemCount means the request is full.
    /// </summary>
    public List<int> supporters = new List<int> ();
    public Dictionary<int, int> reward = new Dictionary<int, int> ();
}
