/*
 * Runs the startup sequence behind a full-screen fade overlay that survives scene loads. Launch or
 * ReloadAll shows the overlay and starts ReloadAllCo. ReloadAllCo loads the Empty scene, frees
 * assets, optionally waits for SDK install and login, and asks the server for version and status.
 * It then either shows a PreGameUI panel or sends the connect request. IsLaunching is set while a
 * run is in progress and cleared by OnLoginSuc or a failed server query; a launch while it is set
 * shows the retry panel instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Ixnelix;
using SimpleJSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameLoader : SingletonMonoBehaviour<GameLoader>
{
    public bool debug = false;
    /// <summary>
    /// Current overlay alpha; the next fade-in starts from it, and OnUpdateTarget keeps it in sync
    /// during tweens.
    /// </summary>
    private float transparency = 1f;
    public float time = 0.25f; // animation time
    public iTween.EaseType easeType = iTween.EaseType.linear;


    private Image spritePic;
    private Image spriteColor;

    private Transform indicator;
    private Image curSprite;
    /// <summary>
    /// True only between the end of a fade-in and the start of the next tween, while the screen is
    /// fully covered.
    /// </summary>
    private bool isLoading = false;

    private bool IsLaunching
    {
        get;
        set;
    }

    private bool WaitSdkLogin
    {
        get;
        set;
    }
    private string LoginSession
    {
        get;
        set;
    }

    void Awake()
    {
        // Keeps the overlay, and the coroutine running on it, alive across the Empty scene load in
        // ReloadAllCo.
        DontDestroyOnLoad(gameObject);

        spritePic = transform.Find("sprite_pic").GetComponent<Image>();
        spriteColor = transform.Find("sprite_color").GetComponent<Image>();

        indicator = transform.Find("indicator");

        Singleton<MsgMgr>.Instance.Attach(MsgType.OnSdkLoginSucceed, OnSdkLoginSucceed);
    }

    /// <summary>
    /// Arguments for an iTween value tween from from to to over time seconds that ignores time
    /// scale, calls OnUpdateTarget on this object with each value, and calls onfinish at the end.
    /// </summary>
    Hashtable BuildParam(float from, float to, string onfinish)
    {
        var param = new Hashtable();

        param.Add("target", gameObject);
        param.Add("id", gameObject.GetHashCode().ToString());
        param.Add("from", from);
        param.Add("to", to);
        param.Add("time", time);
        param.Add("ignoretimescale", true);

        param.Add("easetype", easeType);
        param.Add("type", "value");
        param.Add("name", this.gameObject.name);
        param.Add("method", "float");
        param.Add("onupdate", "OnUpdateTarget");
        param.Add("oncomplete", onfinish);

        return param;
    }

    void _InitTransparency(float a)
    {
        curSprite.color = new Color(curSprite.color.r, curSprite.color.g, curSprite.color.b, a);
    }

    void _LoadWithColor(Color col)
    {
        spritePic.gameObject.SetActive(false);
        spriteColor.gameObject.SetActive(true);

        curSprite = spriteColor;
        curSprite.color = col;

        _InitTransparency(transparency);
        TweenIn(transparency);
    }

    public void SetTransparency(float t)
    {
        transparency = t;
    }

    public void Loading(bool showIndicator = true)
    {
        spritePic.gameObject.SetActive(true);
        spriteColor.gameObject.SetActive(false);
        indicator.gameObject.SetActive(showIndicator);

        curSprite = spritePic;

        _InitTransparency(transparency);
        TweenIn(transparency);
    }

    public void BlackLoading()
    {
        _LoadWithColor(Color.black);
    }

    public void WhiteLoading()
    {
        _LoadWithColor(Color.white);
    }

    public void FinishLoading()
    {
        TweenOut();
    }

    public bool IsLoading()
    {
        return isLoading;
    }

    void TweenIn(float from)
    {
        // Cleared first, so IsLoading stays false until this fade-in completes; with transparency
        // 0.4, the overlay fades from 0.4 to 1.
        isLoading = false;

        iTween.tweens.Insert(0, BuildParam(from, 1f, "OnTweenInFinish"));
        gameObject.AddComponent<iTween>();
    }

    void TweenOut()
    {
        isLoading = false;

        // The fade-out always starts from fully opaque, whatever the current alpha.
        iTween.tweens.Insert(0, BuildParam(1f, 0f, "OnTweenOutFinish"));
        gameObject.AddComponent<iTween>();
    }

    void OnUpdateTarget(float p)
    {
        transparency = p;
        curSprite.color = new Color(curSprite.color.r, curSprite.color.g, curSprite.color.b, p);
    }

    void OnTweenInFinish()
    {
        isLoading = true;
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnLoadingFadeInEnd);
    }

    void OnTweenOutFinish()
    {
        // Hides the overlay only after the fade reaches zero, then tells listeners.
        indicator.gameObject.SetActive(false);
        curSprite.gameObject.SetActive(false);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnLoadingFadeOutEnd);
    }

    /// <summary>
    /// 启动游戏流程
    /// </summary>
    public void Launch()
    {
        _Launch();
    }

    public void ReloadAll()
    {
        _ShutDown();
        _Launch();
    }

    private void _ShutDown()
    {
        TimerMgr.Instance.Reset();
    }

    /// <summary>
    /// A second launch while one is running shows the retry panel and clears IsLaunching, so
    /// pressing retry starts a fresh run.
    /// </summary>
    private void _Launch()
    {
        SetTransparency(1f);
        Loading(true);

        if (IsLaunching)
        {
            IsLaunching = false;
            ShowError();
        }
        else
        {
            IsLaunching = true;
            StartCoroutine(ReloadAllCo());
        }
    }

    IEnumerator ReloadAllCo()
    {
        // Loading the Empty scene first drops the previous scene's objects, so UnloadUnusedAssets
        // and GC.Collect can then free what those objects referenced.
        var op_clean = SceneManager.LoadSceneAsync("Empty");
        yield return new WaitUntil(() =>
        {
            return op_clean.isDone;
        });

        var op_release = Resources.UnloadUnusedAssets();
        yield return new WaitUntil(() =>
        {
            return op_release.isDone;
        });

        System.GC.Collect();


        if (Core.Instance.enableIxnelixSdk)
        {
            Utility.Log("loading 0");
            yield return new WaitUntil(() =>
            {
                return Core.Instance.IxnelixSdkInstallSucceed;
            });


            // Set before OpenSession, so a login callback that clears it cannot be overwritten
            // afterwards.
            WaitSdkLogin = true;
            IxnelixAccount.Instance.OpenSession();
            yield return new WaitUntil(() =>
            {
                return !WaitSdkLogin;
            });
        }


        Utility.Log("loading 1");
        string pid = String.Empty;
        if (Core.Instance.enableIxnelixSdk)
        {
            // LoginSession is the JSON string stored by OnSdkLoginSucceed, and its fpid becomes
            // the player id; without the SDK, the device id is used.
            JObject jsonObject = JsonConvert.DeserializeObject(LoginSession) as JObject;
            pid = jsonObject["fpid"].ToString();
        }
        else
        {
            pid = Core.Instance.DeviceID;
        }

        var op_server_info = new RequestServerInfo(Core.Instance.GetSelectEntryAddress(), pid);
        yield return StartCoroutine(op_server_info);


        Utility.Log("loading 2");

        // The checks run in this order and each one ends the run: a failed request, then a newer
        // version, then server maintenance.
        if (op_server_info.IsError())
        {
            IsLaunching = false;
            ShowError();
            yield break;
        }
        else if (op_server_info.HasNewVersion())
        {
            ShowUpdate(op_server_info.GetUpdateUrl());
            yield break;
        }
        else if (op_server_info.IsServerMaintaining())
        {
            ShowMaintain(op_server_info.GetMaintainAnnouncement());
            yield break;
        }



        Utility.Log("loading 3");
        if (Core.Instance.enableIxnelixSdk)
        {

            // The connection request is sent here; IsLaunching stays set until OnLoginSuc reports
            // that login finished.
            _SdkConnectToGameServer(LoginSession);
        }
        else
        {
            _DirectlyConnectToGameServer();
        }

    }

    /// <summary>
    /// The session JSON must contain fpid and session_key; the last argument is 1 for the sandbox
    /// environment and 0 otherwise.
    /// </summary>
    private void _SdkConnectToGameServer(string session)
    {
        //解析json参数
        JObject jsonObject = JsonConvert.DeserializeObject(session) as JObject;
        string fpid = jsonObject["fpid"].ToString();
        string session_key = jsonObject["session_key"].ToString();
        NetworkingService.Instance.SendConnectRequest(fpid, session_key, PlatformType.Ixnelix,
            (IxnelixSdk.Instance.Environment == "sandbox") ? 1 : 0);
    }


    private void _DirectlyConnectToGameServer()
    {

        // Local login sends empty credentials.
        NetworkingService.Instance.SendConnectRequest(String.Empty, String.Empty, PlatformType.Local, 0);
    }

    /// <summary>
    /// args[0] is the session JSON string; clearing WaitSdkLogin releases the wait in ReloadAllCo.
    /// </summary>
    void OnSdkLoginSucceed(params object[] args)
    {
        WaitSdkLogin = false;
        LoginSession = (string)args[0];
    }

    //--------------------------------------------------------------------------------------------------------

    public void ShowUserCenter()
    {
        IxnelixAccount.Instance.ShowUserCenter();
    }

    public void InAppPurchase(string productId, string throughCargo)
    {
        IxnelixPayment.Instance.Buy(productId, throughCargo);
    }
    //--------------------------------------------------------------------------------------------------------

    /// <summary>
    /// 外部系统通知登入请求结束
    /// </summary>
    public void OnLoginSuc()
    {

        IsLaunching = false;

        if (Core.Instance.enableIxnelixSdk)
        {
            IxnelixSdk.Instance.startGameServer();
        }

    }


    // 游戏退出了
    void OnApplicationQuit()
    {
        if (Core.Instance.enableIxnelixSdk)
        {
            IxnelixSdk.Instance.endGameServer();
        }
    }

    //--------------------------------------------------------------------------------------------------------


    private void ShowUpdate(string url)
    {
        SingletonMonoBehaviour<PreGameUI>.Instance.ShowUpdate(url);
    }

    private void ShowError()
    {
        SingletonMonoBehaviour<PreGameUI>.Instance.ShowError();
    }

    private void ShowMaintain(string content)
    {
        SingletonMonoBehaviour<PreGameUI>.Instance.ShowMaintain(content);
    }
}
