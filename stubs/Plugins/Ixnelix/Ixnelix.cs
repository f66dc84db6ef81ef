// Stand-in for the Ixnelix SDK's Unity wrapper (sign-in, payment, analytics): written from the game's calls in
// IxnelixSDKEntry.cs, GameLoader.cs and AnalyticsMgr.cs. Not rebuilt, plain: install succeeds; no session is ever
// open; an express login answers a session for this device's id; payment answers unpaid; analytics calls are
// kept in IxnelixAnalytics.Events and logged. Callbacks reach the game's delegates at once, in the caller's frame.
// The game itself declares FbRequestError, FbRequestSuccess, FpRequestError, FpRequestSuccess (src/Scripts_Windows).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Ixnelix
{
    public enum IxnelixLanguage { English }

    public enum IxnelixAccountType { FPAccountTypeExpress }

    public class IxnelixProduct { }

    public class IxnelixError
    {
        readonly int m_code;
        internal IxnelixError(int code, string msg) { m_code = code; ErrorMsg = msg; }
        public string ErrorMsg { get; }
        public string ToJsonString() => new JObject { ["error_code"] = m_code, ["error_msg"] = ErrorMsg }.ToString(Newtonsoft.Json.Formatting.None);
    }

    public class IxnelixSession
    {
        readonly string m_fpid, m_sessionKey;
        internal IxnelixSession(string fpid, string sessionKey) { m_fpid = fpid; m_sessionKey = sessionKey; }
        public string ToJsonString() => new JObject { ["fpid"] = m_fpid, ["session_key"] = m_sessionKey }.ToString(Newtonsoft.Json.Formatting.None);
    }

    /// <summary>Stand-in only: what the game sent to the SDK's analytics sinks ("facebook:name", "adjust:token",
    /// "sdk:startGameServer", "sdk:endGameServer"), oldest first. Cleared by Engine.Reset.</summary>
    public static class IxnelixAnalytics
    {
        public static readonly List<string> Events = new List<string>();
        static IxnelixAnalytics() { Engine.ResetHooks += () => Events.Clear(); }
        internal static void Add(string sink, string name)
        {
            Events.Add(sink + ":" + name);
            Debug.Log("[Ixnelix stand-in] " + sink + " event: " + name);
        }
    }

    public class IxnelixSdk
    {
        public interface IDelegate
        {
            void OnSdkInstallSuccess(string config);
            void OnSdkInstallError(IxnelixError error);
            void OnReceiveNotificationMessage(string message);
            void OnPushNotificationClickBack(string message);
            void OnIxnelixSdkPushRegisterReadyMessage(string message);
            void OnReceiveMarketingMessage(string message);
        }

        public static IxnelixSdk Instance { get; } = new IxnelixSdk();
        static IxnelixSdk() { Engine.ResetHooks += () => { Instance.m_installed = false; Instance.m_delegate = null; }; }

        IDelegate m_delegate;
        bool m_installed;
        IxnelixLanguage m_language;

        /// <summary>The stand-in is no production service: the game tells the server it signs in from a sandbox.</summary>
        public string Environment => "sandbox";

        public bool IsSdkInstalled() => m_installed;
        public IxnelixSdk SetDelegate(IDelegate d) { m_delegate = d; return this; }

        public void Install()
        {
            m_installed = true;
            Debug.Log("[Ixnelix stand-in] SDK installed");
            m_delegate?.OnSdkInstallSuccess("{\"environment\":\"sandbox\"}");
        }

        public void setGameLanguage(IxnelixLanguage language) { m_language = language; }
        public void startGameServer() { IxnelixAnalytics.Add("sdk", "startGameServer"); }
        public void endGameServer() { IxnelixAnalytics.Add("sdk", "endGameServer"); }
    }

    public class IxnelixSdkUtils
    {
        public interface IDelegate
        {
            void OnIxnelixSdkUtilsGetGaidSuccess(string gaid);
        }

        public static IxnelixSdkUtils Instance { get; } = new IxnelixSdkUtils();
        IDelegate m_delegate;

        public IxnelixSdkUtils SetDelegate(IDelegate d) { m_delegate = d; return this; }
        /// <summary>Nothing on this machine withholds a permission.</summary>
        public bool CheckSelfPermission(string permission) => true;
        public void RequestPermissions(string permission) { Debug.Log("[Ixnelix stand-in] permission requested: " + permission); }
    }

    public class IxnelixAccount
    {
        public interface IDelegate
        {
            void OnOpenSession(bool isLoggedIn);
            void OnLoginSuccess(IxnelixSession session);
            void OnLoginError(IxnelixError error);
            void OnResetPasswordSuccess(string fpid);
            void OnResetPasswordError(IxnelixError error);
            void OnLogout();
            void OnBindAccountSuccess(IxnelixSession session);
            void OnBindAccountError(IxnelixError error);
            void OnUnbindAccountSuccess(IxnelixSession session);
            void OnUnbindAccountError(IxnelixError error);
            void OnCloseUserCenter();
        }

        public static IxnelixAccount Instance { get; } = new IxnelixAccount();
        static IxnelixAccount() { Engine.ResetHooks += () => { Instance.m_delegate = null; StandInUserCenterShown = 0; }; }

        /// <summary>Stand-in only: how many times the game asked for the user centre (cleared by Engine.Reset).</summary>
        public static int StandInUserCenterShown { get; private set; }

        IDelegate m_delegate;
        string m_gameObjectName;

        public void SetGameObjectAndDelegate(string gameObjectName, IDelegate d) { m_gameObjectName = gameObjectName; m_delegate = d; }

        /// <summary>Sign-in is not rebuilt: no session is ever open.</summary>
        public void OpenSession() { m_delegate?.OnOpenSession(false); }

        /// <summary>An express login answers a session for this device: fpid is the device id, and the session key is
        /// "sk-" and the first 32 hex digits (lower case) of SHA-256 of "ixnelix:" + fpid.</summary>
        public void Login(IxnelixAccountType type)
        {
            string fpid = SystemInfo.deviceUniqueIdentifier;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("ixnelix:" + fpid));
            string key = "sk-" + Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 32);
            Debug.Log("[Ixnelix stand-in] express login for device " + fpid);
            m_delegate?.OnLoginSuccess(new IxnelixSession(fpid, key));
        }

        public void ShowUserCenter()
        {
            StandInUserCenterShown++;
            Debug.Log("[Ixnelix stand-in] user centre asked for");
        }
    }

    public class IxnelixPayment
    {
        public interface IDelegate
        {
            void OnInitializeSuccess(List<IxnelixProduct> products);
            void OnInitializeError(IxnelixError error);
            void OnPurchaseSuccess(string productId, string throughCargo);
            void OnPurchaseError(IxnelixError error);
        }

        public static IxnelixPayment Instance { get; } = new IxnelixPayment();
        static IxnelixPayment() { Engine.ResetHooks += () => { Instance.m_delegate = null; StandInPaid = false; }; }

        /// <summary>Stand-in only, for tests alone: when true, Buy answers paid. Default false (unpaid); cleared by
        /// Engine.Reset. The game, the player host and the server stand-in never set it.</summary>
        public static bool StandInPaid { get; set; }

        IDelegate m_delegate;

        public IxnelixPayment SetDelegate(IDelegate d) { m_delegate = d; return this; }

        /// <summary>The store helper starts with no products.</summary>
        public void StartHelper() { m_delegate?.OnInitializeSuccess(new List<IxnelixProduct>()); }

        public void Buy(string productId, string throughCargo)
        {
            Debug.Log("[Ixnelix stand-in] buy " + productId + (StandInPaid ? ": paid (test switch)" : ": unpaid"));
            if (StandInPaid) m_delegate?.OnPurchaseSuccess(productId, throughCargo);
            else m_delegate?.OnPurchaseError(new IxnelixError(1, "purchase not paid: payment is not available in the stand-in"));
        }
    }

    public class IxnelixFacebook
    {
        public static IxnelixFacebook Instance { get; } = new IxnelixFacebook();
        public void LogEvent(string eventName) { IxnelixAnalytics.Add("facebook", eventName); }
    }

    public class IxnelixAdjust
    {
        public static IxnelixAdjust Instance { get; } = new IxnelixAdjust();
        public void trackEvent(string eventToken) { IxnelixAnalytics.Add("adjust", eventToken); }
    }
}
