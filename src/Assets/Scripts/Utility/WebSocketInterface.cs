/*
 * Wraps a WebSocketSharp connection that receives server pushes. Connect replaces any earlier
 * socket and wires up its events. When the socket opens, a type 99 request with the player's uid
 * is sent, and every later text that is not a ping goes to NetMessageDispatcher. Send, SendAsync
 * and SendRequest use the current socket, so Connect must come first.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using WebSocketSharp;

public class WebSocketInterface
{
    private string m_url;
    private WebSocket m_ws;

    public WebSocketInterface()
    {
    }

    private void Init()
    {
    }

    /// <summary>
    /// 注册各种事件
    /// </summary>
    private void _Register(WebSocket ws)
    {
        ws.OnClose += OnClose;
        ws.OnError += OnError;
        ws.OnMessage += OnMessage;
        ws.OnOpen += OnOpen;
    }
    /// <summary>
    /// 撤销注册
    /// </summary>
    private void _Unregister(WebSocket ws)
    {
        ws.OnClose -= OnClose;
        ws.OnError -= OnError;
        ws.OnMessage -= OnMessage;
        ws.OnOpen -= OnOpen;
    }

    private void OnOpen(object sender, System.EventArgs e)
    {
        Utility.Log("receive open & send register");
        // Registers this client with the server as soon as the socket opens, using request type 99
        // and the player's numeric uid.
        SendRequest(99, long.Parse(Farmland.Data.PlayerMgr.Instance.Uid));
    }

    private void OnError(object sender, ErrorEventArgs e)
    {
        Utility.Log("receive error " + e.Message);
    }

    private void OnMessage(object sender, MessageEventArgs e)
    {
        if (e.IsPing)
        {
            Utility.Log("receive ping");
            return;
        }
        Utility.Log("receive other " + e.Data);
        // e.Data is passed on as received, with no parsing here.
        NetMessageDispatcher.Instance.ReceiveAsyncMessage_WS(e.Data);
    }

    private void OnClose(object sender, CloseEventArgs e)
    {
        Utility.Log("receive close " + e.Reason);
    }

    /// <summary>
    /// 连接
    /// </summary>
    /// <param name="url"></param>
    public void Connect(string url)
    {
        // Closing and unhooking the old socket first keeps two connections from both feeding the
        // dispatcher.
        Disconnect();

        m_url = url;
        m_ws = new WebSocket(url);
        _Register(m_ws);
        m_ws.Connect();
    }
    /// <summary>
    /// 断开连接
    /// </summary>
    public void Disconnect()
    {
        if (m_ws != null)
        {
            m_ws.Close();
            // Unhooking means the dropped socket raises no later events into this object.
            _Unregister(m_ws);
            m_ws = null;
        }
    }

    public void SendRequest(int type, long uid)
    {
        var json = new JObject();
        // JToken.Parse of the number text gives JSON numbers, not strings, so SendRequest(99, 42)
        // sends {"type": 99, "uid": 42}.
        json.Add("type", JToken.Parse(type.ToString()));
        json.Add("uid", JToken.Parse(uid.ToString()));
        Send(json.ToString());
    }

    public void Send(string data)
    {
        m_ws.Send(data);
    }

    public void SendAsync(string data, Action<bool> cb = null)
    {
        // cb is handed to WebSocketSharp, which calls it with a bool telling whether the send
        // completed.
        m_ws.SendAsync(data, cb);
    }
}
