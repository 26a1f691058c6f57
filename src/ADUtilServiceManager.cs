/*
 * Keeps one persistent ADUtilServiceManager component alive and links the game with
 * ADUtilServiceBinding in both directions. Static methods forward calls to the binding, and some
 * update GameStatus first. The string-carrying On handlers pass their value on through the
 * matching static event, so subscribers attach to static events rather than to the component.
 * Android back and menu handlers first check popup and loading state and raise their events only
 * when those checks pass. GameStatus.RatingApp is set when a review is requested and cleared when
 * the rate dialog reports a button.
 */
using UnityEngine;
using System;
using ObriTro;
using UnityExtensions;

public class ADUtilServiceManager : CSingleton
{
	/// <summary>
	/// Cached instance: MakeAlive fills it once, and later calls reuse it.
	/// </summary>
	private static ADUtilServiceManager s_instance = null;
	private static GameObject s_gameObject = null;
	public static String AndroidProjectID = "YOUR_ANDROID_PROJECT_ID";
	/// <summary>
	/// The events are static, so subscriptions hold no matter which instance, if any, receives the
	/// callbacks.
	/// </summary>
	public static event Action<string> remoteRegistrationDidSucceed;
	public static event Action<string> remoteRegistrationDidFail;
	public static event Action<string> remoteNotificationWasReceived;
	public static event Action<string> BELRENEXLiveRegistrationDidSucceed;
	public static event Action<string> BELRENEXLiveRegistrationDidFail;
	public static event Action<string> alertRateInAppClickedButton;
	public static event Action onAndroidBackClicked;
	public static event Action onAndroidMenuClicked;

	/// <summary>
	/// Reuses any ADUtilServiceManager already in the scene and creates a GameObject named
	/// ADUtilServiceManager only when none is found, so repeated calls add no duplicates.
	/// </summary>
	public static void MakeAlive()
	{
		if (s_instance == null)
		{
			s_instance = FindObjectOfType(typeof(ADUtilServiceManager)) as ADUtilServiceManager;

			if (s_instance == null)
			{
				s_gameObject = new GameObject("ADUtilServiceManager");
				s_instance = s_gameObject.AddComponent<ADUtilServiceManager>();

			}
		}
	}
	
	void Awake()
	{
		// Keeps this component across scene loads, so its handlers still receive calls after a
		// scene change.
		DontDestroyOnLoad( this );	
	}

	public static ADUIInterfaceOrientation GetStatusBarOrientation()
	{
		return ADUtilServiceBinding.getStatusBarOrientation();
	}

	public static void CreateMIOptimizer()
    {
        ADUtilServiceBinding.CreateMIOptimizer();
    }

	public static void RegisterForRemoteNotifcations(ADRemoteNotificationType types)
    {
        ADUtilServiceBinding.registerForRemoteNotifcations(types);
    }
		
	public static void UnRegisterForRemoteNotifcations()
    {
        ADUtilServiceBinding.unregisterForRemoteNotifcations();
    }
	
	public static ADRemoteNotificationType getEnabledRemoteNotificationTypes()
    {
        return ADUtilServiceBinding.getEnabledRemoteNotificationTypes();
    }

	public static int getBadgeCount()
	{
		return ADUtilServiceBinding.getBadgeCount();
	}

	public static void setBadgeCount(int badgeCount)
	{
		ADUtilServiceBinding.setBadgeCount(badgeCount);
	}
	
	public static void RegisterLocalNotifications(string content, int afterSeconds)
    {
        ADUtilServiceBinding.registerForLocalNotifications(content, afterSeconds);
    }
	
	public static void UnRegisterLocalNotificatinos()
    {
        ADUtilServiceBinding.unregisterForLocalNotifications();
    }

	public static int GetCurrentTimeZone()
	{
		return ADUtilServiceBinding.getCurrentTimeZone();
	}

    public static string GetCurrentLocale()
    {
		return ADUtilServiceBinding.getCurrentLocale();
    }

    public static string GetCurrentDeviceLocale()
    {
    	return ADUtilServiceBinding.getCurrentDeviceLocale();
    }

	public static bool NeedToShowReview()
	{
		return ADUtilServiceBinding.needToShowReview();
	}

	public static void AskForReview(string p_Url, string p_Title, string p_Body, string p_Btn1, string p_Btn2, string p_Btn3)
	{
		// Set before the dialog request; OnRateInAppClickedButton clears it when a button is
		// reported.
		GameStatus.RatingApp = true;
		ADUtilServiceBinding.askForReview(p_Url, p_Title, p_Body, p_Btn1, p_Btn2, p_Btn3);
	}

	public static void ZipLogFile()
	{
		ADUtilServiceBinding.zipLogFile();
	}

	public void OnRemoteRegistrationDidSucceed(string deviceToken)
    {
		Debug.Log("OnRemoteRegistrationDidSucceed : " + deviceToken);
		// The null check skips raising when nobody has subscribed; the log line still runs.
		if (ADUtilServiceManager.remoteRegistrationDidSucceed != null)
		{
			ADUtilServiceManager.remoteRegistrationDidSucceed(deviceToken);
		}
    }

    public void OnRemoteRegistrationDidFail(string error)
    {
		Debug.Log("OnRemoteRegistrationDidFail : " + error);
		if (ADUtilServiceManager.remoteRegistrationDidFail != null)
		{
			ADUtilServiceManager.remoteRegistrationDidFail(error);
		}
	}

    public void OnRemoteNotificationWasReceived(string json)
    {
		Debug.Log("OnRemoteNotificationWasReceived : " + json);
		if (ADUtilServiceManager.remoteNotificationWasReceived != null)
		{
			ADUtilServiceManager.remoteNotificationWasReceived(json);
		}
    }

    public void OnBELRENEXLiveRegistrationDidSucceed(string empty)
    {
		Debug.Log("OnBELRENEXLiveRegistrationDidSucceed : " + empty);
		if (ADUtilServiceManager.BELRENEXLiveRegistrationDidSucceed != null)
		{
			ADUtilServiceManager.BELRENEXLiveRegistrationDidSucceed(empty);
		}
    }

    public void OnBELRENEXLiveRegistrationDidFail(string error)
    {
		Debug.Log("OnBELRENEXLiveRegistrationDidFail : " + error);
		if (ADUtilServiceManager.BELRENEXLiveRegistrationDidFail != null)
		{
			ADUtilServiceManager.BELRENEXLiveRegistrationDidFail(error);
		}
	}

	public void OnAndroidBackClicked()
	{
		// Back presses are dropped while the popup service is polling or a scene is loading, so
		// listeners never see presses in those states.
		if (Service.Get<PopupService>().IsPolling)
		{
			return;
		}
		if (GameStatus.LoadingScene)
		{
			return;
		}
		D.Log("UnityLogCat---->++++on android back button clicked++++");
		ADUtilServiceManager.onAndroidBackClicked.InvokeEvent();
	}

	public void OnAndroidMenuClicked()
	{
		if (Service.Get<PopupService>().IsPolling)
		{
			return;
		}
		if (GameStatus.LoadingScene)
		{
			return;
		}
		// Menu is stricter than back: it also requires GameStatus.IdleInGame.
		if (!GameStatus.IdleInGame)
		{
			return;
		}
		D.Log("UnityLogCat---->++++on android menu button clicked++++");
		ADUtilServiceManager.onAndroidMenuClicked.InvokeEvent();
	}

	public void OnRateInAppClickedButton(string title)
	{
		// Cleared before the event is raised, so subscribers already see the rating flow as
		// finished.
		GameStatus.RatingApp = false;
	    if (ADUtilServiceManager.alertRateInAppClickedButton != null)
		{
			ADUtilServiceManager.alertRateInAppClickedButton(title);
		}
	}

	public void OnReceiveMemoryWarning()
	{
		// Responds to a low-memory notice by asking AssetService to unload unused assets.
		Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
	}



	public static void SetUserData(string userId, int level, int friendCount)
	{
		ADUtilServiceBinding.setUserData(userId, level, friendCount);
	}

	public static void TrackPruchase(string productId, string currency, double price)
	{
		ADUtilServiceBinding.trackPurchase(productId, currency, price);
	}

	public static void MinimizeApp()
	{
		ADUtilServiceBinding.MinimizeApp();
	}

	/// <summary>
	/// Waits until the server request completes and logs only on StatusCode.Success; any other
	/// status ends the coroutine without output.
	/// </summary>
	System.Collections.IEnumerator RegisterDeviceTokenCoroutine(string deviceToken)
	{
		D.Log("UnityLogCat---->start device token BELRENEX live registration");
		var request = Service.Get<ServerService>().RegisterBELRENEXLiveDeviceToken(deviceToken, 0);
        yield return request.UntilDone; 
        var responseType = request.Response.Status;
        if (responseType == StatusCode.Success)
        {        
			D.Log("++++++device token registration done++++");
			D.Log("UnityLogCat---->device token BELRENEX live registration done");
        }
		yield return null;
	}

}
