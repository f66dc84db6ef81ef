/*
 * Bridges the Ixnelix SDK callbacks into the game. Start installs the SDK when Core enables it and
 * it is not yet installed. On install success the utils and account delegates are registered, the
 * language is set, storage permission is checked on Android and Core is flagged as installed. When
 * the account session opens without a login, an express login starts. A successful login starts
 * the payment helper and broadcasts the session, logout broadcasts a return to title, and a
 * successful purchase is passed to StoreMgr by product id. The remaining callbacks only log.
 */
using Ixnelix;
using UnityEngine;
using System.Collections.Generic;

public class IxnelixSDKEntry : MonoBehaviour,
		IxnelixSdk.IDelegate,
		IxnelixSdkUtils.IDelegate,
		IxnelixAccount.IDelegate,
		IxnelixPayment.IDelegate
{
	void Start () 
	{
		// Installs only when Core enables the SDK and it is not yet installed, with this class as
		// the install delegate.
		if (Core.Instance.enableIxnelixSdk && (! IxnelixSdk.Instance.IsSdkInstalled()))
		{
			Utility.Log ("first time install sdk");
			IxnelixSdk.Instance.SetDelegate (this).Install();
		}
	}

	// ixnelix sdk initialized
	void IxnelixSdk.IDelegate.OnSdkInstallSuccess(string config)
	{
		Utility.LogFormat("[funsdk] SDK successfully installed, message: {0}.", config);
		IxnelixFacebook.Instance.LogEvent("UnityWrapperFacebookLogEventTest");

		// Utils and account delegates are registered only here, after install success.
		IxnelixSdkUtils.Instance.SetDelegate(this);
		IxnelixSdk.Instance.setGameLanguage(IxnelixLanguage.English);
		IxnelixAccount.Instance.SetGameObjectAndDelegate(this.gameObject.name, this);

		if (Application.platform == RuntimePlatform.Android)
		{
			string permission = "android.permission.WRITE_EXTERNAL_STORAGE";
			// Android only: a missing storage permission triggers a request, and the method goes
			// on without waiting for its result.
			if (IxnelixSdkUtils.Instance.CheckSelfPermission(permission))
			{
				Utility.Log("CheckSelfPermission true " + permission);
				// go to the next step
			}
			else
			{
				Utility.Log("CheckSelfPermission false " + permission);
				IxnelixSdkUtils.Instance.RequestPermissions(permission);
			}
		}

        // Set whatever the permission outcome.
        Core.Instance.IxnelixSdkInstallSucceed = true;
    }

	void IxnelixSdk.IDelegate.OnSdkInstallError(IxnelixError error)
	{
		Utility.Log("OnSdkInstallError" + error.ToJsonString());
	}

	void IxnelixSdk.IDelegate.OnReceiveNotificationMessage(string message) {
		Utility.Log("OnReceiveNotificationMessage" + message);
	}

	void IxnelixSdk.IDelegate.OnPushNotificationClickBack(string message) {
		Utility.Log("OnPushNotificationClickBack" + message);
	}

	void IxnelixSdk.IDelegate.OnIxnelixSdkPushRegisterReadyMessage(string message) {
		Utility.Log("OnIxnelixSdkPushRegisterReadyMessage" + message);
	}

	void IxnelixSdk.IDelegate.OnReceiveMarketingMessage(string message)
	{
		Utility.Log("OnReceiveMarketingMessage" + message);
	}

	// ixnelix sdk utils callback
	void IxnelixSdkUtils.IDelegate.OnIxnelixSdkUtilsGetGaidSuccess(string gaid) {}

	// ixnelix sdk account callback
	// will be called after initialize
	void IxnelixAccount.IDelegate.OnOpenSession(bool isLoggedIn)
	{
		Utility.Log ("on open session : " + isLoggedIn);
		if (isLoggedIn)
		{
			// already login
		}
		else
		{
			// No open session, so an express-type login is started.
			IxnelixAccount.Instance.Login(IxnelixAccountType.FPAccountTypeExpress);
		}
	}

	void IxnelixAccount.IDelegate.OnLoginSuccess(IxnelixSession session)
	{
		Utility.Log ("OnLoginSuccess");
        // The payment helper is started, with this class as delegate, only after a login succeeds;
        // then other systems are told through MsgMgr, with the session as JSON.
        IxnelixPayment.Instance.SetDelegate(this).StartHelper();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnSdkLoginSucceed, session.ToJsonString());
    }

	void IxnelixAccount.IDelegate.OnLoginError(IxnelixError error)
	{
		Utility.Log ("OnLoginError : " + error.ToJsonString());
	}

	void IxnelixAccount.IDelegate.OnResetPasswordSuccess(string fpid)
	{
		Utility.Log ("OnResetPasswordSuccess " + fpid);
	}

	void IxnelixAccount.IDelegate.OnResetPasswordError(IxnelixError error)
	{
		Utility.Log ("OnResetPasswordError : " + error.ToJsonString());
	}

	void IxnelixAccount.IDelegate.OnLogout()
	{
		Utility.Log ("OnLogout");
        // Logout is passed on through MsgMgr as OnReturnToTitle.
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnReturnToTitle);
	}

	void IxnelixAccount.IDelegate.OnBindAccountSuccess(IxnelixSession session)
	{
		Utility.Log ("OnBindAccountSuccess");
	}

	void IxnelixAccount.IDelegate.OnBindAccountError(IxnelixError error)
	{
		Utility.Log ("OnBindAccountError : " + error.ToJsonString());
	}

	void IxnelixAccount.IDelegate.OnUnbindAccountSuccess(IxnelixSession session)
	{
		Utility.Log ("OnUnbindAccountSuccess");
	}

	void IxnelixAccount.IDelegate.OnUnbindAccountError(IxnelixError error)
	{
		Utility.Log ("OnUnbindAccountError : " + error.ToJsonString());
	}

	void IxnelixAccount.IDelegate.OnCloseUserCenter()
	{
		Utility.Log ("OnCloseUserCenter");
	}

    // payment
	void IxnelixPayment.IDelegate.OnInitializeSuccess(List<IxnelixProduct> products)
	{
		Utility.Log ("payment initialize success");
	}

	void IxnelixPayment.IDelegate.OnInitializeError(IxnelixError error)
	{
		Utility.LogErrorFormat("payment OnInitializeError {0}", error.ErrorMsg);
	}

	void IxnelixPayment.IDelegate.OnPurchaseSuccess(string productId, string throughCargo)
	{
		Utility.LogFormat("purchase success! product:{0}, throughCargo:{1}", productId, throughCargo);
        // Only the product id reaches StoreMgr; throughCargo is just logged.
        Singleton<StoreMgr>.Instance.IAPSuccessCallback(productId);
    }

	void IxnelixPayment.IDelegate.OnPurchaseError(IxnelixError error)
    {
        Utility.LogErrorFormat("payment OnPurchaseError {0}", error.ErrorMsg);
    }
}
