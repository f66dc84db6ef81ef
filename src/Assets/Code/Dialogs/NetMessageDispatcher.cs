/*
 * Routes server-pushed messages from two channels to the game's managers. WebSocket payloads
 * arrive as JSON text and are parsed, and their integer "type" field selects a MSG_S_TO_C case in
 * _OnMessage_WS. RTM pushes carry an RtmRecvType and a byte mtype, and only group messages reach
 * _OnMessage_RTM_Message_Group. Both public entry points pass the real handling to
 * Loom.QueueOnMainThread. Each stage has its own try/catch that logs failures and swallows them,
 * so a bad message never reaches the caller as an exception.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 同一管理来自服务器的推送消息(http,rtm)的接口类
/// </summary>
public class NetMessageDispatcher : Singleton<NetMessageDispatcher>
{
    /// <summary>
    /// Kind of RTM push passed to ReceiveAsyncMessage_RTM; its numeric values are set explicitly,
    /// and in this class only message_group leads to any handling.
    /// </summary>
    public enum RtmRecvType
    {
        none = 0,
        kicked = 1, //您已被踢出登录状态
        notify = 2, //自己、好友、群组通知
        notify_group = 3,   //群组通知
        notify_broadcast = 4,   //广播通知
        message = 5,    //消息(自己/好友发来的消息)
        message_group = 6,  //群组的消息
        message_broadcast = 7,  //群发消息
    }

    #region WebSocketのメッセージ処理
    /// <summary>
    /// Entry for WebSocket text frames. The payload is parsed here, but reading "type" and
    /// dispatching happen inside the queued lambda, so this try covers only parsing and queuing;
    /// errors inside _OnMessage_WS are caught there.
    /// </summary>
    public void ReceiveAsyncMessage_WS(string data)
    {
        try {
            JObject json = JsonConvert.DeserializeObject (data) as JObject;
			Loom.QueueOnMainThread(()=>
				{
					_OnMessage_WS((int)json["type"],json);
				});
		} catch (Exception ex) {
			Utility.LogErrorFormat ("data:{0}, stacktrace:{1}", data, ex.StackTrace);
		}
    }
    #endregion

    #region RTMのメッセージ処理
    /// <summary>
    /// Entry for RTM pushes. Every type other than message_group is dropped without logging, and
    /// for group messages only mtype, message and time are forwarded to the queued handler.
    /// </summary>
    public void ReceiveAsyncMessage_RTM(RtmRecvType type, long group_id, long from, byte mtype, string message, long mid, int time)
    {
        try {
            if (type == RtmRecvType.message_group) {
					Loom.QueueOnMainThread(() =>
					{
					    _OnMessage_RTM_Message_Group(mtype, message, time);
					});
            }
        } catch (Exception ex) {
			Utility.LogErrorFormat ("type:{0}, mtype:{1}, message:{2}, time:{3}, stacktrace:{4}", type, mtype, message, time, ex.StackTrace);
        }
    }
    #endregion

    #region WSのためのメッセージ処理
	/// <summary>
	/// Switches on the server message code. Most tribe and team cases hand the whole envelope to a
	/// manager, while Version_Upgrade and Join_Tribe parse the nested "data" field themselves;
	/// unknown codes are logged as errors, not thrown.
	/// </summary>
	private void _OnMessage_WS(int type, JObject obj)
    {
		Utility.Log("type : " + type + " data : " + obj.ToString());
        try {
			switch ((MSG_S_TO_C)type) {
                // A kick is answered by reloading everything through GameLoader.ReloadAll.
                case MSG_S_TO_C.Action_Kick: {
					Utility.Log("kicked by server");
                        SingletonMonoBehaviour<GameLoader>.Instance.ReloadAll();
                        break;
                    }
                case MSG_S_TO_C.Action_Version_Upgrade: {
					JObject jobj = JsonConvert.DeserializeObject(obj["data"].ToString()) as JObject;
                        Debug.Log("data:" + jobj.ToString());
                        string ver = jobj["ver"].ToString();
                        Debug.Log("ver:" + ver);
                        // Only the first two dot-separated parts are read, as main and build
                        // numbers; a version with no dot makes arrstr[1] throw, and the outer
                        // catch logs it.
                        string[] arrstr = ver.Split('.');
                        int mainVersion = int.Parse(arrstr[0]);
                        int buildVersion = int.Parse(arrstr[1]);
						Utility.Log("server update");
                        // Reload only when the server is newer. With local 1.5, server "2.0" or
                        // "1.7" reloads, while "1.5" or "1.3" does nothing, and a lower main
                        // version never reloads even when its build number is higher.
                        if (SingletonMonoBehaviour<Core>.Instance.MainVersionCode < mainVersion) {
                            SingletonMonoBehaviour<GameLoader>.Instance.ReloadAll();
                        } else if (SingletonMonoBehaviour<Core>.Instance.MainVersionCode == mainVersion && SingletonMonoBehaviour<Core>.Instance.BuildVersionCode < buildVersion) {
                            SingletonMonoBehaviour<GameLoader>.Instance.ReloadAll();
                        }
                        break;
                    }

                // FOR TRIBE
				case MSG_S_TO_C.Join_Tribe: {
					JObject jobj = JsonConvert.DeserializeObject(obj["data"].ToString()) as JObject;
						// Only the player's tribe id is updated, from "tribeID"; no tribe manager
						// is called in this case.
						Farmland.Data.PlayerMgr.Instance.playerInfo.m_tribeId = int.Parse(jobj["tribeID"].ToString());
                        break;
                    }
                case MSG_S_TO_C.Exit_Tribe: {
						Singleton<TribeMgr>.Instance.QuitTribe(obj);
                        break;
                    }
                case MSG_S_TO_C.Resquest_tribe: {
                        Singleton<TribeRequestMgr>.Instance.ReveiceNewRequest(obj);
                        break;
                    }
                case MSG_S_TO_C.Support_tribe: {
                        Singleton<TribeRequestMgr>.Instance.ReveiceGetSupportRequest(obj);
                        break;
                    }
                case MSG_S_TO_C.StorageUpdate: {
						Singleton<StorageMgr>.Instance.ParseStorageUpgradeCapacity(obj);
                        break;
                    }
                case MSG_S_TO_C.Create_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.AddNewTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Dismiss_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.DismissTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Change_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.ChangeTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Invite_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.GetTeamInvite(obj);
                        break;
                    }
                case MSG_S_TO_C.Join_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.JoinTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Kick_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.KickTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Quit_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.QuitTeam(obj);
                        break;
                    }
                case MSG_S_TO_C.Select_Dino_Team: {
                        Singleton<TribeTeamExploreMgr>.Instance.SelectTeamDino(obj);
                        break;
                    }
                default: {
						Utility.LogErrorFormat("unexpected msg :{0}", type);
                        break;
                    }
            }
		} catch (Exception ex) {
			// Logs the raw type and the full envelope so a failing handler can be matched to its
			// payload.
			Utility.LogErrorFormat("msg:{0}, str:{1}, stacktrace:{2}", type, obj.ToString(), ex.StackTrace);
        }
    }
    #endregion

    #region RTMのためのメッセージ処理
    /// <summary>
    /// Maps the RTM mtype to a tribe chat item kind: 99 becomes Dialogue and 52 becomes
    /// SystemMessage, and any other mtype is ignored silently.
    /// </summary>
    private void _OnMessage_RTM_Message_Group(byte mtype, string message, int time)
    {
        try {
            switch (mtype) {
                case 99:
                    {
                        Singleton<TribeMgr>.Instance.AddNewMessage(ChatItemType.Dialogue, message, time);
                        break;
                    }
                case 52:
                    {
                        Singleton<TribeMgr>.Instance.AddNewMessage(ChatItemType.SystemMessage, message, time);
                        break;
                    }
            }
        } catch (Exception ex) {
			Utility.LogErrorFormat ("mtype:{0}, message:{1}, time:{2}, stacktrace:{3}", mtype, message, time, ex.StackTrace);
        }
    }
    #endregion
}
