/*
 * Declares the Facebook Unity callback delegates, platform and request enums, and a family of
 * result interfaces. Every result derives from IResult, which carries Error, Cancelled, the raw
 * result string and a parsed dictionary; each subtype adds its own fields. FacebookDelegate<T>
 * passes such a typed result to the callback. Internal interfaces add a callback id, mobile
 * callback hooks that take string messages, and static calls into an Android Java class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The where T : IResult constraint means only result interfaces can parameterize this
    /// callback.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void InitDelegate();

    /// <summary>
    /// Unknown is 0, so a default platform value is Unknown.
    /// </summary>
    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    /// <summary>
    /// Adds a CallbackId string to IResult; being internal, it is visible only inside the declaring
    /// assembly.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    /// <summary>
    /// Carries both a list form of the result and a Texture2D in one interface.
    /// </summary>
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        Texture2D Texture { get; }
    }

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}

namespace Facebook.Unity.Mobile
{
    /// <summary>
    /// Extends IFacebookCallbackHandler with three completion hooks, each receiving a single string
    /// message.
    /// </summary>
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);

        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}

namespace Facebook.Unity.Mobile.Android
{
    /// <summary>
    /// Offers two CallStatic overloads: a generic one that returns a T and takes only the method
    /// name, and a void one that takes params arguments.
    /// </summary>
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
