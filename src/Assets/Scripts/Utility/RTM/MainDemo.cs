/*
 * A test screen for the RTM client, drawn with Unity's immediate-mode GUI. Creating the component
 * asks the dispatcher for a gate server address and builds a TRtmClient on it. The buttons then
 * call Connect, Auth, Ping, Bye and four send methods, and each reads the values typed into the
 * text boxes. Start points MsgProcessor's shared logger at Output, so this class's own lines and
 * the server callbacks both end up in logs, which OnGUI shows in a label that can be scrolled by
 * dragging. MsgProcessor.Process handles pushes from the server, and MsgProcessor.CallBack reports
 * the outcome of each request under a label chosen by the caller.
 */
using System;
using System.Collections.Generic;
using Rtm.Rpc;
using UnityEngine;

public class MainDemo : MonoBehaviour
{
    /// <summary>
    /// User id sent by Auth; it starts at 0 and is set from the User ID text field.
    /// </summary>
    private int uid;
    /// <summary>
    /// Target user or group id used by every send method.
    /// </summary>
    private long toid;
    
    private Vector2 scrollPosition;
    /// <summary>
    /// Scroll offset plus pointer y, stored at mouse-down so that later drags can be turned into a
    /// scroll offset.
    /// </summary>
    private float mouseDownPos;

    /// <summary>
    /// Stays null if the dispatcher lookup in the constructor fails, which disables the action
    /// buttons in OnGUI.
    /// </summary>
    private TRtmClient cli;
    /// <summary>
    /// The whole log text shown in the scroll view; Output only ever appends to it.
    /// </summary>
    private string logs = string.Empty;

    private int pid = 10001;
    private string token = string.Empty;
    private string dispatcher = "dispatch.rtm.example";
    private int disport = 13011;

    private string tomsg ="this is a hello world message";
    /// <summary>
    /// Message type, cast to a byte when sent, so only its low 8 bits reach the server (300 becomes
    /// 44).
    /// </summary>
    private int totype = 112;

    /// <summary>
    /// Runs when Unity creates the component, before Start, so it uses the initial values of
    /// dispatcher and disport; values typed into those fields later are not used to build the
    /// client.
    /// </summary>
    public MainDemo()
    {
        Output("Retrieving Gate Server from dispatcher...");
        TDispatchClient cli = new TDispatchClient(dispatcher, disport);
        string sss = string.Empty;
        try
        {
            // Asks the dispatcher for the address of the "rtmGated" service; on any exception the
            // constructor returns with cli still null.
            sss = cli.Get("rtmGated");
        }
        catch (Exception e)
        {
            Output("Dispatcher throws an exception, abort." );
            return;
        }
        Output("Gate Server: " + sss);
        Output("Ready.");

        TSocketClient sock = new TSocketClient(sss);
        // This Process instance receives the server's pushes for as long as the client lives.
        this.cli = new TRtmClient(sock, new MsgProcessor.Process());

    }

    /// <summary>
    /// Passed to AsyncConnect; status is true on success, and otherwise msg carries the error text.
    /// </summary>
    public void connectCb(bool status, string msg)
    {
        if (status)
        {
            Output("Gate server connected.");
        }
        else
        {
            Output("Err connecting: " + msg);
        }
    }

    public void Connect()
    {
        // The outcome is reported later through connectCb, not through a return value.
        cli.AsyncConnect(connectCb);
        Output("Connecting...");
    }
  
    public void Auth()
    {
        Output("User authentication " + uid + "...");
        // The uid string labels the log lines of the callback.
        cli.client.Auth(pid, uid, token, new MsgProcessor.CallBack(uid.ToString()));
    }

    public void Ping()
    {
        Output("Pinging...");
        cli.client.Ping(new MsgProcessor.CallBack(string.Empty));
    }

    public void SendMsg()
    {
        Output("Sending message to " + toid);
        // The callback is labelled with the target id, so its log line names the recipient.
        cli.client.Send(toid, (byte)totype, tomsg, new MsgProcessor.CallBack(toid.ToString()));
    }

    public void SendNote()
    {
        Output("Sending note to " + toid);
        // Notify gets no callback, so this class logs nothing about whether the note was
        // delivered.
        cli.client.Notify(toid, (byte)totype, tomsg);
    }

    public void SendGrpMsg()
    {
        Output("Sending Group msg to " + toid);
        // Same as SendMsg, except that toid is used as a group id.
        cli.client.SendGroup(toid, (byte)totype, tomsg, new MsgProcessor.CallBack(toid.ToString()));
    }

    public void SendGrpNote()
    {
        Output("Sending Group note to " + toid);
        cli.client.NotifyGroup(toid, (byte)totype, tomsg);
    }
    
    public void Bye()
    {
        Output("Sending Bye...");
        // Logout reports through ByeCallback or ByeException of a CallBack with an empty label.
        cli.client.Logout(new MsgProcessor.CallBack(string.Empty));
    }

	// Use this for initialization
	void Start ()
	{
        // Routes every MsgProcessor log line into this screen; the delegate is static, so any
        // other code that assigns it later takes over the output.
        MsgProcessor.logger = Output;
	}

	// Update is called once per frame
	void Update () {

	}

    public void Output(string s)
    {
        // Each entry gets a diamond prefix and ends in a newline, so the label shows one entry per
        // line.
        logs += "◆ " + s + "\n";
    }

    /// <summary>
    /// Returns the parsed value or, if s is not a valid integer, the current one; clearing a text
    /// field therefore snaps it back to the old number on the next frame.
    /// </summary>
    private static int ParseOr(string s, int current)
    {
        int v;
        return int.TryParse(s, out v) ? v : current;
    }

    /// <summary>
    /// Overload for the long target id, with the same fallback rule.
    /// </summary>
    private static long ParseOr(string s, long current)
    {
        long v;
        return long.TryParse(s, out v) ? v : current;
    }

    /// <summary>
    /// Maps a cell of a 12-column by 20-row screen grid to a rectangle inset by 5 pixels at the
    /// side and 3 at the top; row and col are 1-based, and size is the width in columns. On a 1200
    /// by 800 screen, StdRect(2, 4, 6) gives left 100*3+5 = 305, top 40*1+3 = 43, width 600-10 =
    /// 590 and height 40-6 = 34. Column and row sizes use integer division, so a 1000-pixel width
    /// gives 83-pixel columns.
    /// </summary>
    public Rect StdRect(int row, int col, int size)
    {
        float left, top, width, height;
        left = Screen.width / 12 * (col - 1) + 5;
        top = Screen.height / 20 * (row - 1) + 3;
        width = Screen.width / 12 * size - 10;
        height = Screen.height / 20 - 6;
        return new Rect(left, top, width, height);
    }

    /// <summary>
    /// Same grid, but with the height also given in rows; StdRect(9, 1, 12, 12) spans twelve rows
    /// starting at row 9.
    /// </summary>
    public Rect StdRect(int row, int col, int size, int height)
    {
        float left, top, width, heightt;
        left = Screen.width / 12 * (col - 1) + 5;
        top = Screen.height / 20 * (row - 1) + 3;
        width = Screen.width / 12 * size - 10;
        heightt = Screen.height / 20 * height - 6;
        return new Rect(left, top, width, heightt);
    }    
    
	void OnGUI()
	{
		// Scales the font with screen height: 25 at 1136 pixels, and 16000/1136 = 14 at 640 pixels
		// after integer division.
		GUI.skin.label.fontSize = Screen.height * 25 / 1136;
		GUI.skin.button.fontSize = Screen.height * 25 / 1136;
		GUI.skin.textField.fontSize = Screen.height * 25 / 1136;
		
        GUI.Label(StdRect(2,1,3), "Dispatcher");
        dispatcher = GUI.TextField(StdRect(2, 4, 6), dispatcher);
        GUI.Label(StdRect(2, 10, 1), ":");
        // Each numeric field is reparsed every frame; ParseOr keeps the last valid number while
        // the text is not an integer.
        disport = ParseOr(GUI.TextField(StdRect(2, 11, 2), disport.ToString()), disport);

        GUI.Label(StdRect(3, 1, 3), "Project ID");
        pid = ParseOr(GUI.TextField(StdRect(3, 4, 9), pid.ToString()), pid);

        GUI.Label(StdRect(4, 1, 3), "User ID");
        uid = ParseOr(GUI.TextField(StdRect(4, 4, 9), uid.ToString()), uid);

        GUI.Label(StdRect(5, 1, 3), "Token");
        token = GUI.TextField(StdRect(5, 4, 9), token);

        GUI.Label(StdRect(6, 1, 3), "Target");
        toid = ParseOr(GUI.TextField(StdRect(6, 4, 2), toid.ToString()), toid);
        totype = ParseOr(GUI.TextField(StdRect(6, 6, 2), totype.ToString()), totype);
        tomsg = GUI.TextField(StdRect(6, 8, 5), tomsg);

        // Connect is greyed out when there is no client or when it is already connected.
        if (cli == null || cli.Connected) {
            GUI.enabled = false;
        }
        if (GUI.Button(StdRect(7, 1, 3), "Connect"))
        {
            Connect();
        }
        // Re-enables the other buttons once connected. When cli is null, GUI.enabled stays false,
        // so all buttons in rows 7 and 8 are disabled. When a client exists but is not connected,
        // every button in these rows stays enabled.
        if (cli != null && cli.Connected)
        {
            GUI.enabled = true;
        }
        if (GUI.Button(StdRect(7, 4, 2), "Auth"))
        {
            Auth();
        }
        if (GUI.Button(StdRect(7, 6, 2), "Ping"))
        {
            Ping();
        }
        if (GUI.Button(StdRect(7, 8, 2), "Bye"))
        {
            Bye();
        }

        if (GUI.Button(StdRect(8, 1, 3), "Msg"))
        {
            SendMsg();
        }
        if (GUI.Button(StdRect(8, 4, 3), "Note"))
        {
            SendNote();
        }
        if (GUI.Button(StdRect(8, 7, 3), "GroupMsg"))
        {
            SendGrpMsg();
        }
        if (GUI.Button(StdRect(8, 10, 3), "GroupNote"))
        {
            SendGrpNote();
        }
        // Restores enabling before the log area so that scrolling works in every state.
        GUI.enabled = true;
        // mask is the visible viewport; list is the much taller content area, 100 rows high, that
        // the label is drawn into.
        Rect mask = StdRect(9, 1, 12, 12);
        Rect list = StdRect(9, 2, 10, 100);
        // Lets the log be scrolled by dragging it. At mouse-down the code stores scroll offset
        // plus pointer y, and while dragging it sets the offset to that sum minus the new y. With
        // offset 50 and a press at y 300, the stored value is 350; dragging up to y 250 gives
        // offset 100.
        if (list.Contains(Event.current.mousePosition) == true)
        {
            if (Event.current.type == EventType.MouseDown)
            {
                this.mouseDownPos = this.scrollPosition.y + Event.current.mousePosition.y;
            }
            else
            {
                if (Event.current.type == EventType.MouseDrag)
                {
                    this.scrollPosition.y = this.mouseDownPos - Event.current.mousePosition.y;
                    // Marks the drag as used so that other controls do not handle it as well.
                    Event.current.Use();
                }
            }
        }
        // The last two arguments leave the horizontal scrollbar to show only when needed and
        // always show the vertical one.
        this.scrollPosition = GUI.BeginScrollView(mask, this.scrollPosition, list, false, true);
        GUI.Label(list, logs);
        GUI.EndScrollView();
    }

}

public class MsgProcessor
{
    public delegate void Logger(string s);
    /// <summary>
    /// Process and CallBack call this without a null check, so it must be set before any push or
    /// callback arrives; MainDemo.Start and RtmMgr.Prepare both set it.
    /// </summary>
    public static Logger logger;

    /// <summary>
    /// Handles messages the server pushes to this client; each override only logs the fields,
    /// except RecvMessageGroup, which also forwards them.
    /// </summary>
    public class Process : RtmClientProcessor
    {
        public Process()
        {
        }

        public override void KickedOut()
        {
            logger("I have been kicked out!!!");
        }

        public override void RecvNotify(byte mtype, long from, string message, int time)
        {
            logger("Received note   ----->");
            logger("From: " + from);
            logger("Mtype: " + mtype);
            logger("Note: " + message);
            logger("Time: " + time);
            logger("----------------------");
        }

        public override void RecvMessageBroadcast(long from, byte mtype, string message, long mid, int time)
        {
            logger("Received broadcast message-->");
            logger("From: " + from);
            logger("Mtype: " + mtype);
            logger("Message: " + message);
            logger("Time: " + time);
            logger("-----------------------------");
        }

        public override void RecvNotifyBroadcast(long from, byte mtype, string message, int time)
        {
            logger("Received broadcast note  --->");
            logger("From: " + from);
            logger("Mtype: " + mtype);
            logger("Message: " + message);
            logger("Time: " + time);
            logger("-----------------------------");
        }

        public override void RecvMessage(long from, byte mtype, string message, long mid, int time)
        {
            logger("Received message ----->");
            logger("From: " + from);
            logger("Mtype: " + mtype);
            logger("Message: " + message);
            logger("Mid: " + mid);
            logger("Time: " + time);
            logger("-----------------------");
        }

        public override void RecvMessageGroup(long group_id, long from, byte mtype, string message, long mid, int time)
        {
            logger("Received group message ----->");
            logger("From: " + from);
            logger("Group ID: " + group_id);
            logger("Mtype: " + mtype);
            logger("Message: " + message);
            logger("Mid: " + mid);
            logger("Time: " + time);
            logger("-----------------------");
            // Forwards the group message with all its fields to NetMessageDispatcher, tagged as
            // message_group; no other push is passed on beyond the log.
            NetMessageDispatcher.Instance.ReceiveAsyncMessage_RTM(NetMessageDispatcher.RtmRecvType.message_group, group_id, from, mtype, message, mid, time);
        }
        
        public override void RecvNotifyGroup(byte mtype, long group_id, long from, string message, int time)
        {
            logger("Received group message ----->");
            logger("From: " + from);
            logger("Group ID: " + group_id);
            logger("Mtype: " + mtype);
            logger("Message: " + message);
            logger("Time: " + time);
            logger("-----------------------");
        }
    }
    
    /// <summary>
    /// Receives the outcome of one request; msg is a label chosen by the caller (a user id, target
    /// id, group id or empty) and is appended to the log lines.
    /// </summary>
    public class CallBack : RtmClientCallback
    {
        /// <summary>
        /// Turns true only in GetOnlineUsersCallback; RtmMgr's coroutines poll it to learn that the
        /// answer has arrived.
        /// </summary>
        public bool getOnlines = false;
        /// <summary>
        /// Null until GetOnlineUsersCallback stores the list from the server.
        /// </summary>
        List<long> onlines = null;
        
        private string msg;
        
        public CallBack(string msg)
        {
            this.msg = msg;
        }

        public override void AuthCallback(bool result)
        {
            if (result)
            {
                logger("Callback: Auth Success " + msg);
            }
            else
            {
                logger("Callback: Auth Failed " + msg);
            }
        }

        public override void AuthException(RtmClientException e)
        {
            logger("Callback: Auth Exception " + msg + ", code " + e.Code + ", " + e.Reason);
        }

        public override void SendCallback(int result)
        {
            // result is not read; only the label is logged.
            logger("Callback: Message sent to " + msg);
        }

        public override void SendException(RtmClientException e)
        {
            logger("Callback: send_msg exception to " + msg + ", code " + e.Code + ", " + e.Reason);
        }


       public override void SendGroupCallback(int result)
       {
         logger("Callback: Group msg sent to " + msg);
       }

       public override void SendGroupException(RtmClientException e)
       {
         logger("Callback: send_group_msg exception to " + msg + ", code " + e.Code + ", " + e.Reason);
       }
        
        public override void PingCallback()
        {
            logger("Callback: ping sent");
        }

        public override void PingException(RtmClientException e)
        {
            logger("Callback: Ping Exception " + msg + ", code " + e.Code + ", " + e.Reason);
        }

        public override void ByeCallback()
        {
            logger("Callback: bye sent");
        }

        public override void ByeException(RtmClientException e)
        {
            logger("Callback: bye Exception " + msg + ", code " + e.Code + ", " + e.Reason);
        }


       public override void GetOnlineUsersCallback(List<long> result)
       {
           // The list is stored before the flag is raised, so a poller that sees getOnlines true
           // can read it.
           onlines = result;
           getOnlines = true;
           logger("Callback: online sent");
       }

       public List<long> GetOnlines()
       {
           return onlines;
       }

       public override void GetOnlineUsersException(RtmClientException e)
        {
            logger("Callback: GetOnlineUsersException " + msg + ", code " + e.Code + ", " + e.Reason);
        }
        
        /// <summary>
        /// 获取群聊记录
        /// </summary>
        /// <param name="result"></param>
        public override void HistoryMsgGroupNewCallback(Rtm.Connection.MsgResultGroup result)
        {
            // Hands the group history straight to TribeMgr, then logs.
            Singleton<TribeMgr>.Instance.GetTribeHistoryCallBack(result);
            logger("Callback: tribe history sent");
        }
        /// <summary>
        /// 获取群聊记录失败
        /// </summary>
        /// <param name="e"></param>
        public override void HistoryMsgGroupNewException(RtmClientException e)
        {
            logger("Callback: istoryMsgGroupNewException " + msg + ", code " + e.Code + ", " + e.Reason);
        }
    }
}
