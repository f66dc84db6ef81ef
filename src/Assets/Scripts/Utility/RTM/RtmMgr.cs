/*
 * Game-side manager for the RTM connection. Start-up begins with RequestTokenFromGameServer, whose
 * reply lands in RetrieveToken. RetrieveToken stores the token, uid and project id, calls Prepare
 * to look up the gate server and build the client, then calls Connect, whose callback runs Auth.
 * The request methods use cli.client directly, so Prepare must have succeeded first; only Connect
 * checks for a missing client. Two online-status queries wait on a CallBack flag in coroutines run
 * on Core and report into TribeMgr or the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Rtm.Rpc;
using Rtm.Connection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class RtmMgr : Singleton<RtmMgr>
{
    /// <summary>
    /// Null until Prepare succeeds; a failed dispatcher lookup leaves it unchanged.
    /// </summary>
    private TRtmClient cli = null;

    string token;
    long uid;
    int pid;

    public RtmMgr() : base()
    {
    }

    /// <summary>
    /// Also points MsgProcessor's logger at Output, so server callbacks go to Utility.Log; each
    /// call builds a new client in place of the old one.
    /// </summary>
    public void Prepare()
    {
        MsgProcessor.logger = Output;
        Output("Retrieving Gate Server from dispatcher...");
        RtmConfig config = Core.Instance.GetSelectedRtmConfig();
        TDispatchClient disCli = new TDispatchClient(config.Dispatcher, config.Disport);
        string sss = string.Empty;
        try
        {
            // Same "rtmGated" lookup as in MainDemo; on an exception Prepare returns and cli keeps
            // its earlier value.
            sss = disCli.Get("rtmGated");
        }
        catch (Exception e)
        {
            Output("Dispatcher throws an exception, abort.");
            return;
        }
        Output("Gate Server: " + sss);

        TSocketClient sock = new TSocketClient(sss);
        this.cli = new TRtmClient(sock, new MsgProcessor.Process());
    }

    //获取rtm登录token
    public void RequestTokenFromGameServer()
    {
        Dictionary<string, string> dicParams = new Dictionary<string, string>()
        {
            {"uid",Farmland.Data.PlayerMgr.Instance.Uid},
        };
        // RetrieveToken runs with the reply body.
        NetworkingService.Instance.CommonPostRequest(RemotePostRoute.rtm_get_token, dicParams, RetrieveToken, false);
    }

    /// <summary>
    /// Expects a JSON object with a "token" member, and the uid from PlayerMgr must be numeric
    /// because long.Parse throws otherwise. Prepare and Connect run only after all three values are
    /// set, because connectCb goes straight on to Auth with them.
    /// </summary>
    void RetrieveToken(string strResp)
    {
        JObject jsonResult = JsonConvert.DeserializeObject(strResp) as JObject;
        token = jsonResult["token"].ToString();
        Utility.Log("rtm token received");
        uid = long.Parse(Farmland.Data.PlayerMgr.Instance.Uid);
        RtmConfig config = Core.Instance.GetSelectedRtmConfig();
        pid = config.Project;
        Prepare();
        Connect();
    }

    public void connectCb(bool status, string msg)
    {
        if (status)
        {
            Output("Gate server connected.");
            // Authentication starts automatically after a successful connect.
            Auth();
        }
        else
        {
            Output("Err connecting: " + msg);
        }
    }
    /// <summary>
    /// Set true when GetOnlines finishes, whether or not an answer came; nothing in this class sets
    /// it back to false.
    /// </summary>
    public bool isGetOnlineMember = false;

    public void Connect()
    {
        if (cli == null)
        {
            Output("Gate client not prepared, connect aborted.");
            return;
        }
        cli.AsyncConnect(connectCb);
        Output("Connecting...");
    }

    public void Auth()
    {
        Output("User authentication " + uid + "...");
        cli.client.Auth(pid, uid, token, new MsgProcessor.CallBack(uid.ToString()));
    }

    public void Ping()
    {
        Output("Pinging...");
        cli.client.Ping(new MsgProcessor.CallBack(string.Empty));
    }

    public void SendMsg(long toid, byte totype, string tomsg)
    {
        Output("Sending message to " + toid);
        cli.client.Send(toid, totype, tomsg, new MsgProcessor.CallBack(toid.ToString()));
    }

    public void SendNote(long toid, byte totype, string tomsg)
    {
        Output("Sending note to " + toid);
        cli.client.Notify(toid, totype, tomsg);
    }

    public void SendGrpMsg(long toid, byte totype, string tomsg)
    {
        Output("Sending Group msg to " + toid);
        cli.client.SendGroup(toid, totype, tomsg, new MsgProcessor.CallBack(toid.ToString()));
    }

    public void CreateRTMGroup(long group_id)
    {
        Output("Sending Create Group with " + group_id);
        cli.client.GroupCreate(group_id, new MsgProcessor.CallBack(group_id.ToString()));
    }

    public void JoinRTMGroup(long group_id, List<long> uids)
    {
        Output("Sending Join Group to " + group_id);
        cli.client.GroupJoin(group_id, uids, new MsgProcessor.CallBack(group_id.ToString()));
    }

    /// <summary>
    /// Same request as SendGrpMsg, with the tribe id used as the group id.
    /// </summary>
    public void SendTribeMsg(long tribeId, byte totype, string tomsg)
    {
        Output("Sending Group msg to " + tribeId);
        cli.client.SendGroup(tribeId, totype, tomsg, new MsgProcessor.CallBack(tribeId.ToString()));
    }

    public void GetOnLinePlayer(List<long> uids)
    {
        // An empty list returns at once, without a request or a coroutine.
        if (uids.Count == 0)
        {
            return;
        }
        Utility.Log("get online tribe member num : " + uids.Count);
        MsgProcessor.CallBack callBack = new MsgProcessor.CallBack("online");
        cli.client.GetOnlineUsers(uids, callBack);
        Core.Instance.StartCoroutine(GetOnlines(callBack));
    }

    /// <summary>
    /// Polls once per frame for at most about three seconds of frame time; at 30 frames per second
    /// it gives up after about 91 frames. If an answer came, TribeMgr.onlineMembers is replaced
    /// with it; after a timeout the old list stays. Either way isGetOnlineMember becomes true.
    /// </summary>
    IEnumerator GetOnlines(MsgProcessor.CallBack callBack)
    {
        float time = 0f;
        while (!callBack.getOnlines)
        {
            yield return null;
            time += Time.deltaTime;
            if (time > 3f)
            {
                break;
            }
        }
        if (callBack.GetOnlines() != null)
        {
            Singleton<TribeMgr>.Instance.onlineMembers = callBack.GetOnlines();
        }
        isGetOnlineMember = true;
    }

    public void CheckOnLine(List<long> uids)
    {
        if (uids.Count == 0)
        {
            return;
        }
        MsgProcessor.CallBack callBack = new MsgProcessor.CallBack("online");
        cli.client.GetOnlineUsers(uids, callBack);
        Core.Instance.StartCoroutine(CheckOnlines(callBack));
    }

    /// <summary>
    /// Waits with no time limit until the callback flag is set. If the list is null, empty or holds
    /// only the player's own id, a message box with the UI_Text_0157 text opens. Otherwise one
    /// TribeProposeUI opens for each other online id, so three other players give three windows.
    /// </summary>
    IEnumerator CheckOnlines(MsgProcessor.CallBack callBack)
    {
        yield return new WaitUntil(
            () =>
            {
                return callBack.getOnlines;
            });

        List<long> onlines = callBack.GetOnlines();
        if (onlines == null || onlines.Count == 0 || (onlines.Count == 1 && onlines[0] == Farmland.Data.PlayerMgr.Instance.playerInfo.m_id))
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, "", Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0157"), false);
        }
        else
        {
            for (int i = 0; i < onlines.Count; i++)
            {
                //自己的不需要邀请
                if (onlines[i] != Farmland.Data.PlayerMgr.Instance.playerInfo.m_id)
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.TribeProposeUI, onlines[i], Singleton<TribeMgr>.Instance.OperateMemberAction);
                }
            }
        }
    }
    /// <summary>
    /// 获取群聊聊天记录
    /// </summary>
    /// <param name="tribeId"></param>
    public void GetTribeHistoryMsg(int tribeId)
    {
        MsgParamGroup param = new MsgParamGroup();
        param.Group_id = tribeId;
        param.Num = 20; //获取最近的留言数,设置不大于20
        param.Last_id = -1;//获取直接小于此id的留言
        param.Local_mid = -1;
        param.Local_time = -1;
        param.Local_id = -1; //本地对话的id
        param.Mtypes = new Thrift.Collections.THashSet<byte>();

        // The reply reaches CallBack.HistoryMsgGroupNewCallback, which hands it to TribeMgr.
        cli.client.HistoryMsgGroupNew(param, new MsgProcessor.CallBack(tribeId.ToString()));
        Utility.Log("Get history Send : " + param.Group_id);
    }

    public void SendGrpNote(long toid, byte totype, string tomsg)
    {
        Output("Sending Group note to " + toid);
        cli.client.NotifyGroup(toid, totype, tomsg);
    }

    public void Bye()
    {
        Output("Sending Bye...");
        cli.client.Logout(new MsgProcessor.CallBack(string.Empty));
    }

    /// <summary>
    /// All of this class's log lines go to Utility.Log rather than to a screen.
    /// </summary>
    void Output(string s)
    {
        Utility.Log(s);
    }
}
