/*
 * Wraps Unity web requests as objects a coroutine can yield and wait on. CustomCoroutineOperation
 * keeps MoveNext true until the subclass's IsDone returns true, so a yielding coroutine resumes
 * only after the request finishes. RequestServerInfo posts the player id, the platform and the
 * local version as soon as it is built. The call that sees completion parses the JSON reply, keeps
 * the server version and writes the logic URL and RTM settings into Core.Instance. Callers wait on
 * it and check IsError before using the version and maintenance accessors, which read the parsed
 * response. CheckHotUpdateOperation and DownloadOperation only wait for their GET to complete and
 * report no error.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public abstract class CustomCoroutineOperation : System.Collections.IEnumerator
{
    public object  Current
    {
        get
        {
            // Returning null lets the yielding coroutine check again on the next frame.
            return null;
        }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset() {}

    protected abstract bool IsDone();

    public abstract bool IsError();
}

public class RequestServerInfo : CustomCoroutineOperation
{
    UnityWebRequest w;

    int mainVerCode;
    int buildVerCode;

    _QueryServerResponse _response;

    bool _error;

    /// <summary>
    /// The request starts immediately; the version sent is main and build joined by a dot, for
    /// example 3.12.
    /// </summary>
    public RequestServerInfo(string url, string pid)
    {
        var dic = new Dictionary<string, string>();
        dic.Add("pid", pid);
        dic.Add("devicePlatform", DevicePlatform.android.ToString());
        dic.Add("ver", string.Format("{0}.{1}", Core.Instance.MainVersionCode, Core.Instance.BuildVersionCode));
        w = UnityWebRequest.Post(url, dic);
        w.SendWebRequest();
    }

    protected override bool IsDone()
    {
        if (!w.isDone)
            return false;

        // Error is assumed until the whole reply is read, so a network error, a nonzero errcode,
        // missing data, a malformed version or any thrown exception leaves it true. The parsing
        // runs again on every call made after the request is done.
        _error = true;

        if (w.isNetworkError)
        {
            Utility.LogErrorFormat("request server info error : {0}", w.error);
        }
        else
        {
            Utility.Log(w.downloadHandler.text);
            try
            {
                var json = JsonConvert.DeserializeObject(w.downloadHandler.text) as JObject;
                if (json != null && (int)json["errcode"] == 0)
                {
                    var data = json["data"];
                    if (data != null)
                    {
                        _response = data["server"].ToObject<_QueryServerResponse>();
                        if (_response != null)
                        {
                            // ver must be "main.build": "2.5" gives main 2 and build 5. A version
                            // without a dot throws and is caught, leaving the error set before
                            // ServerUrl or the RTM settings are written.
                            var verStr = _response.ver.Split('.');
                            mainVerCode = int.Parse(verStr[0]);
                            buildVerCode = int.Parse(verStr[1]);

                            Core.Instance.ServerUrl = _response.logicUrl;
                            var rtmCfg = new RtmConfig(_response.rtm.location, _response.rtm.pid, _response.rtm.dispatcher, _response.rtm.port);
                            Core.Instance.RtmCfg = rtmCfg;
                            _error = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                _error = true;
            }
        }
        return true;
    }

    public override bool IsError()
    {
        return _error;
    }

    /// <summary>
    /// Main versions decide first and build versions only break a tie. Server 3.0 against local 2.9
    /// is newer, server 2.5 against local 2.7 is not, and equal versions are not.
    /// </summary>
    public bool HasNewVersion()
    {
        if (mainVerCode > Core.Instance.MainVersionCode)
            return true;
        if (mainVerCode < Core.Instance.MainVersionCode)
            return false;
        if (buildVerCode > Core.Instance.BuildVersionCode)
            return true;
        return false;
    }

    public bool IsServerMaintaining()
    {
        // A status of 0 is treated as maintenance.
        return _response.status == 0;
    }

    public string GetUpdateUrl()
    {
        return _response.storeUrl;
    }

    public string GetMaintainAnnouncement()
    {
        return _response.maintNotice;
    }

    public class _QueryServerResponse
    {
        public int status;
        public string ver;
        public string storeUrl;
        public string cdnUrl;
        public string logicUrl;
        public string maintNotice;

        [JsonProperty("rtm")]
        public _Rtm rtm;
    }

    /// <summary>
    /// The JSON keys projectID and host map onto pid and dispatcher.
    /// </summary>
    public class _Rtm
    {
        [JsonProperty("location")]
        public string location;

        [JsonProperty("projectID")]
        public int pid;

        [JsonProperty("host")]
        public string dispatcher;

        [JsonProperty("port")]
        public int port; 
    }
}

public class CheckHotUpdateOperation : CustomCoroutineOperation
{
    UnityWebRequest w;

    public CheckHotUpdateOperation(string url)
    {
        w = UnityWebRequest.Get(url);
        w.Send();
    }

    protected override bool IsDone()
    {
        if (!w.isDone)
            return false;

        return true;
    }

    public override bool IsError()
    {
        return false;
    }

    public bool DlcAvailable()
    {
        return false;
    }
}

public class DownloadOperation : CustomCoroutineOperation
{
    UnityWebRequest w;
    
    public DownloadOperation(string url)
    {
        w = UnityWebRequest.Get(url);
        w.SendWebRequest();
    }

    protected override bool IsDone()
    {
        if (!w.isDone)
            return false;

        return true;
    }

    public override bool IsError()
    {
        return false;
    }
}
