// Stand-in for the RTM SDK (real-time messaging client: Rtm.Rpc, Rtm.Connection) and Thrift.Collections.THashSet:
// written from the game's calls (RtmMgr, MainDemo's MsgProcessor, TribeMgr). Works in-process: every client talks
// to the one RtmHub of the process; results and messages are handed to the callbacks synchronously, on the thread
// that made the call (the game queues onto its main thread itself through Loom).
using System;
using System.Collections.Generic;
using Rtm.Connection;

namespace Rtm.Rpc
{
    public class RtmClientException : Exception
    {
        public int Code { get; }
        public string Reason { get; }

        public RtmClientException(int code, string reason) : base(reason) { Code = code; Reason = reason; }
    }

    public abstract class RtmClientProcessor
    {
        public abstract void KickedOut();
        public abstract void RecvNotify(byte mtype, long from, string message, int time);
        public abstract void RecvMessageBroadcast(long from, byte mtype, string message, long mid, int time);
        public abstract void RecvNotifyBroadcast(long from, byte mtype, string message, int time);
        public abstract void RecvMessage(long from, byte mtype, string message, long mid, int time);
        public abstract void RecvMessageGroup(long group_id, long from, byte mtype, string message, long mid, int time);
        public abstract void RecvNotifyGroup(byte mtype, long group_id, long from, string message, int time);
    }

    public class RtmClientCallback
    {
        public virtual void AuthCallback(bool result) { }
        public virtual void AuthException(RtmClientException e) { }
        public virtual void SendCallback(int result) { }
        public virtual void SendException(RtmClientException e) { }
        public virtual void SendGroupCallback(int result) { }
        public virtual void SendGroupException(RtmClientException e) { }
        public virtual void PingCallback() { }
        public virtual void PingException(RtmClientException e) { }
        public virtual void ByeCallback() { }
        public virtual void ByeException(RtmClientException e) { }
        public virtual void GetOnlineUsersCallback(List<long> result) { }
        public virtual void GetOnlineUsersException(RtmClientException e) { }
        public virtual void HistoryMsgGroupNewCallback(MsgResultGroup result) { }
        public virtual void HistoryMsgGroupNewException(RtmClientException e) { }
    }

    /// <summary>Answers the gate endpoint: the same in-process hub, named after the dispatcher's address.</summary>
    public class TDispatchClient
    {
        readonly string endpoint;

        public TDispatchClient(string host, int port) { endpoint = host + ":" + port; }

        public string Get(string service) => endpoint;
    }

    public class TSocketClient
    {
        public TSocketClient(string endpoint) { }
    }

    public class TRtmClient
    {
        internal readonly RtmClientProcessor Processor;
        long uid; // 0 until authenticated

        public TRtmClient(TSocketClient socket, RtmClientProcessor processor) { Processor = processor; }

        public bool Connected { get; private set; }

        public TRtmClient client => this;

        public void AsyncConnect(Action<bool, string> callback)
        {
            Connected = true;
            callback(true, string.Empty);
        }

        public void Auth(int pid, long uid, string token, RtmClientCallback cb)
        {
            if (!Connected) { cb.AuthException(new RtmClientException(20001, "not connected")); return; }
            if (string.IsNullOrEmpty(token)) { cb.AuthCallback(false); return; }
            this.uid = uid;
            RtmHub.SetOnline(uid, this);
            cb.AuthCallback(true);
        }

        public void Ping(RtmClientCallback cb)
        {
            if (Authed(cb.PingException)) cb.PingCallback();
        }

        public void Send(long to, byte mtype, string msg, RtmClientCallback cb)
        {
            if (!Authed(cb.SendException)) return;
            RtmHub.Send(uid, to, mtype, msg);
            cb.SendCallback(0);
        }

        public void Notify(long to, byte mtype, string msg)
        {
            if (uid != 0) RtmHub.Notify(uid, to, mtype, msg);
        }

        public void SendGroup(long gid, byte mtype, string msg, RtmClientCallback cb)
        {
            if (!Authed(cb.SendGroupException)) return;
            RtmHub.SendGroup(gid, uid, mtype, msg);
            cb.SendGroupCallback(0);
        }

        public void NotifyGroup(long gid, byte mtype, string msg)
        {
            if (uid != 0) RtmHub.NotifyGroup(gid, uid, mtype, msg);
        }

        public void GroupCreate(long gid, RtmClientCallback cb)
        {
            if (uid != 0) RtmHub.AddGroupMembers(gid, new[] { uid });
        }

        public void GroupJoin(long gid, List<long> uids, RtmClientCallback cb)
        {
            if (uid != 0) RtmHub.AddGroupMembers(gid, uids);
        }

        public void GetOnlineUsers(List<long> uids, RtmClientCallback cb)
        {
            if (Authed(cb.GetOnlineUsersException)) cb.GetOnlineUsersCallback(RtmHub.OnlineOf(uids));
        }

        public void HistoryMsgGroupNew(MsgParamGroup param, RtmClientCallback cb)
        {
            if (Authed(cb.HistoryMsgGroupNewException))
                cb.HistoryMsgGroupNewCallback(new MsgResultGroup { Msgs = RtmHub.History(param.Group_id, param.Num) });
        }

        public void Logout(RtmClientCallback cb)
        {
            if (!Authed(cb.ByeException)) return;
            RtmHub.SetOffline(uid, this);
            uid = 0;
            cb.ByeCallback();
        }

        bool Authed(Action<RtmClientException> fail)
        {
            if (uid != 0) return true;
            fail(new RtmClientException(20002, "not authenticated"));
            return false;
        }
    }
}

namespace Rtm.Connection
{
    public class MsgParamGroup
    {
        public long Group_id { get; set; }
        public int Num { get; set; }
        public long Last_id { get; set; }
        public long Local_mid { get; set; }
        public long Local_time { get; set; }
        public long Local_id { get; set; }
        public Thrift.Collections.THashSet<byte> Mtypes { get; set; }
    }

    public class MsgResultGroup
    {
        public List<GroupMsg> Msgs { get; set; }
    }

    public class GroupMsg
    {
        public byte Mtype { get; set; }
        public long From_uid { get; set; }
        public string Msg { get; set; }
        public int Mtime { get; set; }
    }
}

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T> { }
}
