// Stand-in for the RTM service behind the RTM SDK: the one in-process hub that TRtmClient talks to. It keeps who is
// online (authenticated clients), group members (set by the game server stand-in, as the real server would) and
// group history. A message goes to the online members other than its sender.
using System;
using System.Collections.Generic;
using System.Linq;
using Rtm.Connection;

namespace Rtm.Rpc
{
    public static class RtmHub
    {
        static readonly object gate = new object();
        static readonly Dictionary<long, TRtmClient> online = new Dictionary<long, TRtmClient>();
        static readonly Dictionary<long, HashSet<long>> members = new Dictionary<long, HashSet<long>>();
        static readonly Dictionary<long, List<GroupMsg>> history = new Dictionary<long, List<GroupMsg>>();
        static long lastMid;

        static RtmHub()
        {
            UnityEngine.Engine.ResetHooks += () => { lock (gate) { online.Clear(); members.Clear(); history.Clear(); } };
        }

        /// <summary>Stand-in-only: whether the user's client has signed in (tests wait for it).</summary>
        public static bool IsOnline(long uid)
        {
            lock (gate) return online.ContainsKey(uid);
        }

        /// <summary>Puts users into a group (the group id is the tribe id).</summary>
        public static void AddGroupMembers(long gid, IEnumerable<long> uids)
        {
            lock (gate) Members(gid).UnionWith(uids);
        }

        /// <summary>Takes users out of a group (a member left or was kicked).</summary>
        public static void RemoveGroupMembers(long gid, IEnumerable<long> uids)
        {
            lock (gate) Members(gid).ExceptWith(uids);
        }

        /// <summary>Sends a group message as user <paramref name="from"/>, as if that user's client had sent it.</summary>
        public static void PushGroupMessage(long gid, long from, byte mtype, string msg) => SendGroup(gid, from, mtype, msg);

        internal static void SetOnline(long uid, TRtmClient client)
        {
            lock (gate) online[uid] = client;
        }

        internal static void SetOffline(long uid, TRtmClient client)
        {
            lock (gate) if (online.TryGetValue(uid, out var c) && c == client) online.Remove(uid);
        }

        internal static List<long> OnlineOf(List<long> uids)
        {
            lock (gate) return uids.Where(online.ContainsKey).ToList();
        }

        internal static void Send(long from, long to, byte mtype, string msg)
        {
            var (mid, time) = Stamp();
            To(to)?.RecvMessage(from, mtype, msg, mid, time);
        }

        internal static void Notify(long from, long to, byte mtype, string msg)
        {
            To(to)?.RecvNotify(mtype, from, msg, Stamp().time);
        }

        internal static void SendGroup(long gid, long from, byte mtype, string msg)
        {
            var (mid, time) = Stamp();
            lock (gate) Log(gid).Add(new GroupMsg { Mtype = mtype, From_uid = from, Msg = msg, Mtime = time });
            foreach (var p in OthersInGroup(gid, from)) p.RecvMessageGroup(gid, from, mtype, msg, mid, time);
        }

        internal static void NotifyGroup(long gid, long from, byte mtype, string msg)
        {
            var time = Stamp().time;
            foreach (var p in OthersInGroup(gid, from)) p.RecvNotifyGroup(mtype, gid, from, msg, time);
        }

        /// <summary>The group's last <paramref name="num"/> messages, newest first.</summary>
        internal static List<GroupMsg> History(long gid, int num)
        {
            lock (gate) return Enumerable.Reverse(Log(gid)).Take(num).ToList();
        }

        static (long mid, int time) Stamp()
        {
            lock (gate) return (++lastMid, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        static RtmClientProcessor To(long uid)
        {
            lock (gate) return online.TryGetValue(uid, out var c) ? c.Processor : null;
        }

        static List<RtmClientProcessor> OthersInGroup(long gid, long from)
        {
            lock (gate)
                return Members(gid).Where(u => u != from && online.ContainsKey(u)).Select(u => online[u].Processor).ToList();
        }

        static HashSet<long> Members(long gid) => members.TryGetValue(gid, out var m) ? m : members[gid] = new HashSet<long>();

        static List<GroupMsg> Log(long gid) => history.TryGetValue(gid, out var h) ? h : history[gid] = new List<GroupMsg>();
    }
}
