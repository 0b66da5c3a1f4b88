/*
 * A persistent Unity object that starts the app's services, follows foreground and background
 * changes, and reports sessions to analytics. Awake registers native callbacks and settings, then
 * asks the GDPR manager for consent. Push notifications, deep links, Facebook, config and ad
 * services start only once GdprListner receives that consent, and it then calls RestartSession.
 * OnApplicationPause stores the moment of going to background in GeneralSettings.CollapseTime, and
 * on resume uses it to decide whether to report a restart and count a new session. It then runs a
 * delayed coroutine that may show an interstitial or an offer. Push and deep link payloads are
 * parsed into MessageInfo and passed on to Messenger and SharedData.
 */
using UnityEngine;
using System.Collections;
using JalteVio;
using static UPJPlugin;

public class GameProcessorObject : MonoBehaviour
{
	public GDPRManager gdprManager;
	/// <summary>
	/// Seconds AppResumeCoroutine waits before it checks IgnoreNextOnResumeAction and tries the
	/// alt-tab interstitial.
	/// </summary>
	private const float resumeDelay = 0.8f;

	/// <summary>
	/// Reset to false by the first resume coroutine that outlives its delay, so setting it skips
	/// exactly one alt-tab ad or offer.
	/// </summary>
	public static bool IgnoreNextOnResumeAction { get; set; }
	/// <summary>
	/// False from UpdateGDPRCondition until GdprListner runs.
	/// </summary>
	public static bool IsGDPRUpdateRecieved { get; internal set; }
	
	public SharedData sharedData;
	/// <summary>
	/// Made in Start and made again after each pause, because an enumerator that has run to its end
	/// does nothing when started again.
	/// </summary>
	private IEnumerator appResume;
	private string googleProjectNumber = "YOUR_GOOGLE_PROJECT_NUMBER";

	/// <summary>
	/// Five minutes: RestartSession counts a new session only when the time since CollapseTime
	/// reaches this.
	/// </summary>
	System.TimeSpan sessionRestartPeriod = new System.TimeSpan (0, 5, 0);

	/// <summary>
	/// Makes the first OnApplicationPause call be ignored, whatever state it reports.
	/// </summary>
	bool appLaunch = true;
	
	void Awake()
	{
		SharedData.StabilityLog("processorObjInit", string.Empty);
		// Keeps this object, and the callbacks registered with its name, alive across scene loads.
		DontDestroyOnLoad (this);
		// Pumps the native library each frame, so texture and purchase callbacks arrive.
		gameObject.AddComponent<LORRONEXTextureProcessor> ();
		Advt.Intance.Init ();
		Processor.initializeShared ();
		Processor.SetInAppCallback (InAppState);
		
		GeneralSettings.Initialize ();
		// Instance creates the manager and runs its Init; a second Init would add its keys again.
		AchievementsManager achievements = AchievementsManager.Instance;
		Debug.Log ("aw");

		SharedData.StabilityLog("processorObjInited", string.Empty);
		// Consent-dependent services are not started here but in GdprListner, once the manager
		// answers.
		UpdateGDPRCondition ();
    }

    private void Start()
    {
	    appResume = AppResumeCoroutine();
    }
	
	void OnEnable()
	{
        Debug.Log ("end");
	}

	private void NotificationHandle(string message)
	{
		Debug.Log ("notification message: " + message);
		// A null result takes the else branch, which still logs the transition with type and item
		// "None".
		MessageInfo mInfo = MessageInfo.FromPushData (message);
		if (mInfo != null)
		{
			Advt.Intance.LogAnalyticEvent (EventNames.PushNotification_Transition, 
                EventParameterNames.Type, mInfo.type.ToString (), 
                EventParameterNames.Item_Id, mInfo.value == null ? "None" : mInfo.value);
			// A NONE type is not passed to Messenger, but a link id is still reported.
			if (mInfo.type != InstantMessageType.NONE)
				Messenger.AddInstantMessage (mInfo.type, mInfo.value);
			if (!string.IsNullOrEmpty(mInfo.linkId))
				sharedData.PushOpened (mInfo.linkId);
			else
				Debug.Log ("notification id is null or empty");
		}
		else {
			Debug.Log ("failed url: " + message);
			Advt.Intance.LogAnalyticEvent (EventNames.PushNotification_Transition, 
                EventParameterNames.Type, "None", 
                EventParameterNames.Item_Id, "None");
		}
	}

	private void PushTokenHandle(string token)
	{
		sharedData.RegisterPushToken (token);
	}
	
	private void DeeplinkHandle(string url)
	{
		Debug.Log ("deeplink opened: " + url);
		// Unlike pushes, every parsed deep link type is passed to Messenger, and both click id and
		// link id are reported.
		MessageInfo mInfo = MessageInfo.FromDeeplinkUrl (url);
		if (mInfo != null)
		{
			Advt.Intance.LogAnalyticEvent (EventNames.Deeplink_Transition, EventParameterNames.Type, mInfo.type.ToString (), EventParameterNames.Item_Id, mInfo.value == null ? "None" : mInfo.value);
			Messenger.AddInstantMessage (mInfo.type, mInfo.value);
			if (!string.IsNullOrEmpty(mInfo.linkId))
				sharedData.DeeplinkOpened (mInfo.clickId, mInfo.linkId);
			else
				Debug.Log ("deeplink id is null or empty");
		}
		else {
			Debug.Log ("failed url: " + url);
		}
	}
	
	/// <summary>
	/// Same steps as DeeplinkHandle.
	/// </summary>
	private void DeepLinkOpened(string url)
	{
		Debug.Log ("deeplink opened: " + url);
		MessageInfo mInfo = MessageInfo.FromDeeplinkUrl (url);
		if (mInfo != null)
		{
			Advt.Intance.LogAnalyticEvent (EventNames.Deeplink_Transition, EventParameterNames.Type, mInfo.type.ToString (), EventParameterNames.Item_Id, mInfo.value == null ? "None" : mInfo.value);
			Messenger.AddInstantMessage (mInfo.type, mInfo.value);
			if (!string.IsNullOrEmpty(mInfo.linkId))
				sharedData.DeeplinkOpened (mInfo.clickId, mInfo.linkId);
			else
				Debug.Log ("deeplink id is null or empty");
		}
		else {
			Debug.Log ("failed url: " + url);
		}
	}

	void OnApplicationPause(bool pause)
	{
		if (appLaunch) {
			appLaunch = false;
			return;
		}

		if (!pause) {
			Advt.Intance.OnResume ();

			// Background time runs from the CollapseTime stored on pause or quit. For example, 25
			// seconds away gives resumeSeconds 25, so SessionRestarted is called. RestartSession
			// then returns early, since 25 seconds is under five minutes.
			System.TimeSpan t = new System.TimeSpan((System.DateTime.UtcNow - GeneralSettings.CollapseTime).Ticks);
			int resumeSeconds = (int)t.TotalSeconds;

			Advt.Intance.LogAnalyticEvent (EventNames.App_GoesForeground, EventParameterNames.Source, EventManager.currentView, EventParameterNames.BackgroundTime, resumeSeconds.ToString ());
			FBManager.Instance.ActivateApp ();
			if (resumeSeconds > 10) {
				Advt.Intance.SessionRestarted (sharedData.GetAppIdentifier ());
			}

			RestartSession ();
			
			Debug.Log ("on app resume");
			// Runs the enumerator made at Start or at the last pause. A pause within 0.8 seconds
			// stops it, so no ad or offer appears.
			StartCoroutine(appResume);
            Debug.Log ("OAPE");
		} else {
			Advt.Intance.OnPause ();
			Advt.Intance.LogAnalyticEvent (EventNames.App_GoesBackground, EventParameterNames.Source, EventManager.currentView);
			// Read on the next resume and by RestartSession to measure time away.
			GeneralSettings.CollapseTime = System.DateTime.UtcNow;
			Debug.Log ("on app pause");
			StopCoroutine(appResume);
			appResume = AppResumeCoroutine();
		}
	}

	IEnumerator AppResumeCoroutine()
	{
		Debug.Log ("ARC");
		yield return new WaitForSeconds (resumeDelay);
        Debug.Log ("app resume coroutine");
		if (IgnoreNextOnResumeAction)
		{
			Debug.Log ("app resume ignoring alt tab");
			IgnoreNextOnResumeAction = false;
		}
		else if (!Advt.Intance.TryShowInterstitial (AdPlacement.alttab))
		{
			OfferManager offerManager = FindObjectOfType<OfferManager> ();
			if (offerManager != null) {
				offerManager.TryOpenPosition ("alttab");
			}
		}
	}
	
	void OnApplicationQuit()
	{
		GeneralSettings.CollapseTime = System.DateTime.UtcNow;
	}
	
	void InAppState (string inapp, InAppState state, string message)
	{
		Debug.Log ("proccessor inapp callback " + state.ToString ());
		InAppManager.InAppState (inapp, state);

		// Enum.Parse of the name "InAppPurchased" gives that enum member, so the store's
		// achievement check runs only for completed purchases made while the store scene is
		// current.
		if (SceneLoader.currentScene.sceneName.Equals (SceneLoader.storeScene.sceneName) && state == (InAppState)System.Enum.Parse (typeof(InAppState), "InAppPurchased")) {
			StoreMenu store = FindObjectOfType<StoreMenu> ();
			if (store != null)
				store.CheckBuyAchivement ();
		}
	}

	/// <summary>
	/// Checks time passed after last session end and restart session if needed
	/// </summary>
	private void RestartSession()
	{		
		// When called from GdprListner at launch, this measures from the CollapseTime
		// GeneralSettings holds then, which was set at the last pause or quit.
		System.TimeSpan t = System.DateTime.UtcNow - GeneralSettings.CollapseTime;
		
        // Restart session or not
		if (t < sessionRestartPeriod) {
			return;
		}
		
		int sessionCount = GeneralSettings.SessionsCount + 1;
		GeneralSettings.SessionsCount = sessionCount;
		
        // Update user properties and send data to the server
		System.DateTime firstSessionDate = GeneralSettings.FirstSessionDate;
		System.DateTime lastSessionDate = GeneralSettings.LastSessionDate;

		int sessionDays = 0;
		if (lastSessionDate != System.DateTime.MinValue)
			sessionDays = System.Convert.ToInt32 ((System.DateTime.UtcNow - lastSessionDate).TotalDays);

		if (sessionDays > 0) {
			GeneralSettings.ActiveDays += 1;
		}
		
		// Rounded the same way as sessionDays.
		int daysSinceInstall = System.Convert.ToInt32((System.DateTime.UtcNow - firstSessionDate).TotalDays);
		// Keeps MaxOwnedPacks from ever going down.
		int maxOwnedPacks = System.Math.Max(GeneralSettings.OwnedPacks, GeneralSettings.MaxOwnedPacks);
		GeneralSettings.MaxOwnedPacks = maxOwnedPacks;

		// Dictionary.Add throws on a repeated key, so each EventUserPropertiesNames constant used
		// below must be distinct.
		var userPropertiesDictionary = new System.Collections.Generic.Dictionary<string, string>();
		userPropertiesDictionary.Add(EventUserPropertiesNames.FirstSessionDate, firstSessionDate.ToString ("d", System.Globalization.CultureInfo.InvariantCulture));
		userPropertiesDictionary.Add(EventUserPropertiesNames.LastSessionDate, lastSessionDate == System.DateTime.MinValue ? "None" : lastSessionDate.ToString ("d", System.Globalization.CultureInfo.InvariantCulture));
		userPropertiesDictionary.Add(EventUserPropertiesNames.DaysSinceInstall, daysSinceInstall.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.ActiveDays, GeneralSettings.ActiveDays.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.InGameTime, GeneralSettings.InGameTime.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.UserType, GeneralSettings.UserType.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.PremiumUser, GeneralSettings.IsPremium ? "Yes" : "No");
		userPropertiesDictionary.Add(EventUserPropertiesNames.SessionsCount, sessionCount.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.SolvedPuzzlesCount, GeneralSettings.CompletedCount.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.PaidPurchasesCount, GeneralSettings.InAppPurchasesCount.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.OwnedPacksCount, maxOwnedPacks.ToString());
		userPropertiesDictionary.Add(EventUserPropertiesNames.FacebookID, "None");
		userPropertiesDictionary.Add(EventUserPropertiesNames.PushNotificationsEnabled, Advt.Intance.ArePushNotificationsEnabled());
		userPropertiesDictionary.Add(EventUserPropertiesNames.DeviceClass, SystemUtils.CapitalizeString (SharedData.GetDeviceType ()));
		userPropertiesDictionary.Add(EventUserPropertiesNames.GDID, sharedData.GetAppIdentifier());

		var now = System.DateTime.Now;
		// Local time rounded down to the half hour: 14:47 gives "14:30" and 9:05 gives "9:00",
		// with the hour not padded.
		string curTime = now.Hour + ":" + (now.Minute < 30 ? "00" : "30");
		Advt.Intance.LogAnalyticEventWithProperties(EventNames.Session_Started, userPropertiesDictionary, EventParameterNames.SessionInterval, sessionDays.ToString(), EventParameterNames.SessionNum, sessionCount.ToString(), EventParameterNames.Start_Time, curTime, EventParameterNames.Internet, Advt.Intance.GetInternetConnectionType());
		// Updated only when a new session is counted, so sessionDays measures between counted
		// sessions.
		GeneralSettings.LastSessionDate = System.DateTime.UtcNow;
	}

	private void UpdateGDPRCondition()
    {
		IsGDPRUpdateRecieved = false;
		// Subscribes before requesting the update, so a completion fired during the call is still
		// received.
		gdprManager.GDPRManagerCallback += GdprListner;
		gdprManager.updateGDPRWithCompletion ();
	}

    public void GdprListner (GDPRConsent consent)
    {
        Debug.Log("GDPRListner resieved consent:\n\tAllowedPurposeAdPersonalisation: " + consent.AllowedPurposeAdPersonalisation + "\n\tAllowedPurposeAdSelectionAndDelivery" + consent.AllowedPurposeAdSelectionAndDelivery + "\n\tAllowedPurposeMeasurement" + consent.AllowedPurposeMeasurement + "\n\tAllowedPurposeStorageAndAccess: " + consent.AllowedPurposeStorageAndAccess);
		IsGDPRUpdateRecieved = true;
        // Unsubscribes so that later consent callbacks do not start the services again.
        gdprManager.GDPRManagerCallback -= GdprListner;
		WELLATROPushNotifications.Initialize(googleProjectNumber, NotificationHandle, PushTokenHandle, name, true);
        WELLATRODeepLink.Initialize(DeeplinkHandle, name);
		// Facebook is enabled when GDPR is not required or when ad personalisation, ad selection
		// and measurement are all allowed. Storage and access is not checked.
		FBManager.Instance.Initialize(gdprManager.CurrentGDPRRequired == GDPRManager.GDPRRequiredType.No || (consent.AllowedPurposeAdPersonalisation && consent.AllowedPurposeAdSelectionAndDelivery && consent.AllowedPurposeMeasurement));
		ConfigManager.Instance.Init ();
		Advt.Intance.SessionStarted (sharedData.GetAppIdentifier ());
		// Passes true unless GDPRRequiredType is No.
		Advt.Intance.StartServices(gdprManager.CurrentGDPRRequired == GDPRManager.GDPRRequiredType.No ? false : true, consent);
		RestartSession ();
    }
}
