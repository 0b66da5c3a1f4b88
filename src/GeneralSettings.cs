/*
 * Keeps the app's persistent settings and counters as static properties, nearly all backed by
 * SharedData key-value storage, so each get and set goes straight to that store and a missing key
 * returns the stated default. A few counts are read live from UPJPlugin instead of being stored.
 * Initialize must run once at startup: it fills IsTablet, AppVersion and IsPremium and copies the
 * stored in-app flag into InAppManager.InAppDisabled, which the popup and photo-limit checks then
 * read. The rate and upgrade checks advance stored counters on every eligible call, the photo
 * checks compare stored counters with a fixed limit, and PremiumUpgraded updates the loaded scene
 * after a purchase.
 */
using UnityEngine;
using System;

public class GeneralSettings
{
    /// <summary>
    /// Bit set of SharePopup flags read by IsSharingAllowed. It is a plain static field and is not
    /// stored, so it starts at 0 each run. While it is 0, only pictures whose required mask is 0
    /// may be shared.
    /// </summary>
    public static int PictureShareMask;
    #region Properties

    //application version
    public static bool IsPremium { get; private set; }
    /// <summary>
    /// Null until Initialize runs. CheckShowRatePopup calls Equals on it, so that check needs
    /// Initialize to have run first.
    /// </summary>
    public static string AppVersion { get; private set; }
    /// <summary>
    /// When the stored text is missing or does not parse, TryParse leaves DateTime.MinValue, so the
    /// getter stamps the current UTC time and stores it. Later reads return that stamp, which makes
    /// the first read the recorded first session.
    /// </summary>
    public static DateTime FirstSessionDate
    {
        get
        {
            var firstSession = SharedData.SettingsGetString("s_first_session", string.Empty);
            DateTime firstSessionValue;
            DateTime.TryParse(firstSession, out firstSessionValue);
            if (firstSessionValue == DateTime.MinValue)
            {
                firstSessionValue = DateTime.UtcNow;
                SharedData.SettingsSetString("s_first_session", firstSessionValue.ToString());
            }
            return firstSessionValue;
        }
    }
    /// <summary>
    /// Uses the same lazy stamping as FirstSessionDate, so reading it before any purchase writes
    /// the current time. TrackPurchase sets it explicitly on the first paid purchase.
    /// </summary>
    public static DateTime FirstPurchaseDate
    {
        get
        {
            var firstPurchase = SharedData.SettingsGetString("s_first_purchase", string.Empty);
            DateTime firstPurchaseValue;
            DateTime.TryParse(firstPurchase, out firstPurchaseValue);
            if (firstPurchaseValue == DateTime.MinValue) 
            {
                firstPurchaseValue = DateTime.UtcNow;
                SharedData.SettingsSetString("s_first_purchase", firstPurchaseValue.ToString());
            }
            return firstPurchaseValue;
        }
        set
        {
            SharedData.SettingsSetString("s_first_purchase", value.ToString());
        }
    }
    /// <summary>
    /// Unlike the first-session date, a missing or unparsable value is returned as
    /// DateTime.MinValue and nothing is written back. LastUserReportDate and CollapseTime behave
    /// the same way.
    /// </summary>
    public static DateTime LastSessionDate
    {
        get
        {
            var lastSession = SharedData.SettingsGetString("s_last_session", string.Empty);
            DateTime lastSessionValue;
            DateTime.TryParse(lastSession, out lastSessionValue);
            return lastSessionValue;
            
        }
        set 
        {
            SharedData.SettingsSetString("s_last_session", value.ToString());
        }
    }
    public static DateTime LastUserReportDate
    {
        get
        {
            var lastUserReport = SharedData.SettingsGetString("s_last_user_report", string.Empty);
            DateTime lastUserReportValue;
            DateTime.TryParse(lastUserReport, out lastUserReportValue);
            return lastUserReportValue;

        }
        set
        {
			SharedData.SettingsSetString("s_last_user_report", value.ToString());
        }
    }
    public static DateTime CollapseTime
    {
        get
        {
            var lastSession = SharedData.SettingsGetString("s_collapse_time", string.Empty);
            DateTime lastSessionValue;
            DateTime.TryParse(lastSession, out lastSessionValue);
            return lastSessionValue;
        }
        set 
        {
            SharedData.SettingsSetString("s_collapse_time", value.ToString());
        }
    }
    public static int SessionsCount
    {
        get
        {
            return SharedData.SettingsGetInt("s_sessions_count", 0);
        }
        set
        {
            SharedData.SettingsSetInt("s_sessions_count", value);
        }
    }
    /// <summary>
    /// Defaults to 1 rather than 0 when the key is absent.
    /// </summary>
    public static int ActiveDays
    {
        get
        {
			return  SharedData.SettingsGetInt("s_active_days", 1);
        }
        set
        {
			SharedData.SettingsSetInt("s_active_days", value);
        }
    }
    /// <summary>
    /// Read live from UPJPlugin on each access and never stored. CompletedCount,
    /// CompletedCountOfSize and InAppPurchasesCount work the same way.
    /// </summary>
    public static int OwnedPacks
    {
        get
        {
			return UPJPlugin.upjPacksCount();
        }
    }
    public static int MaxOwnedPacks
    {
        get
        {
			return SharedData.SettingsGetInt("s_max_owned_packs", 2);
        }
        set
        {
			SharedData.SettingsSetInt("s_max_owned_packs", value);
        }
    }
    public static int DownloadsCount
    {
        get
        {
			return SharedData.SettingsGetInt("s_downloads_count", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_downloads_count", value);
        }
    }
    public static int CompletedCount
    {
        get
        {
			return UPJPlugin.upjCompletedCount();
        }
    }
    public static int CompletedCountOfSize(int size)
    {
		return UPJPlugin.upjCompletedCountOfSize(size);
    }
    public static int InAppPurchasesCount
    {
        get
        {
			return UPJPlugin.upjPurchasesCount();
        }
    }
    public static int InGameTime
    {
        get 
        {
			// Divides the plugin's value by 60 and rounds with Math.Round's default halves-to-even
			// rule: 150 gives 2.5 and then 2, and 90 gives 1.5 and then 2.
			return Convert.ToInt32(Math.Round((UPJPlugin.upjInGameTime() / 60d)));
        }
    }
    public static int ActiveUserStepsCompleted
    {
        get
        {
			return SharedData.SettingsGetInt("s_active_user_step", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_active_user_step", value);
        }
    }
    public static int PlayTimeFlags
    {
        get
        {
			return SharedData.SettingsGetInt("s_play_time_flags", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_play_time_flags", value);
        }
    }
    public static bool TwitterAutoPostEnabled
    {
        get
        {
			return SharedData.SettingsGetBool("s_tw_autopost", false);
        }
        set
        {
			SharedData.SettingsSetBool("s_tw_autopost", value);
        }
    }
    /// <summary>
    /// HelpManager.Init loads these three values and HelpManager writes them back as it marks steps
    /// shown. The Select and Store values hold OR-ed step flags; the Gameboard value holds 0 or 1.
    /// </summary>
    public static int SelectHelpState
    {
        get
        {
			return SharedData.SettingsGetInt("s_select_help_state", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_select_help_state", value);
        }
    }
    public static int StoreHelpState
    {
        get
        {
			return SharedData.SettingsGetInt("s_store_help_state", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_store_help_state", value);
        }
    }
    public static int GameboardHelpState
    {
        get
        {
			return SharedData.SettingsGetInt("s_gb_help_state", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_gb_help_state", value);
        }
    }
    public static bool GaleryAutoPost
    {
        get
        {
			return SharedData.SettingsGetBool("s_galery_autopost", false);
        }
        set
        {
			SharedData.SettingsSetBool("s_galery_autopost", value);
        }
    }
    public static bool GameboardTimerIsVisible
    {
        get
        {
			return SharedData.SettingsGetBool("s_gb_timer_visible", true);
        }
        set
        {
			SharedData.SettingsSetBool("s_gb_timer_visible", value);
        }
    }
    public static bool AllowPushNotification
    {
        get
        {
            return SharedData.SettingsGetBool("s_push_enabled", false);
        }
        set
        {
            SharedData.SettingsSetBool("s_push_enabled", value);
        }
    }


    //popup
    private static readonly int ratePopupStep = 3;
    /// <summary>
    /// With a step of 3, the rate and upgrade checks return true on every third eligible call. The
    /// counter trace is in CheckShowRatePopup.
    /// </summary>
    private static readonly int premiumPopupStep = 3;
    /// <summary>
    /// Cycles through 0, 1, 2 and back to 0 as CheckShowRatePopup runs. It is stored so the cycle
    /// continues across launches.
    /// </summary>
    private static int RatePopupShowCount
    {
        get
        {
			return SharedData.SettingsGetInt("s_ratepopup_count", 0);
        } 
        set
        {
			SharedData.SettingsSetInt("s_ratepopup_count", value);
        }
    }
    /// <summary>
    /// Holds the AppVersion recorded by the last MarkRatePopupAsSeen call. While it equals the
    /// current version, the rate popup is never offered.
    /// </summary>
    private static string RatePopupVersionLastShow
    {
        get
        {
			return SharedData.SettingsGetString("s_ratepopup_version_show", string.Empty);
        }
        set
        {
			SharedData.SettingsSetString("s_ratepopup_version_show", value);
        }
    }
    private static int PremiumPopupShowCount
    {
        get
        {
            return SharedData.SettingsGetInt("s_prempopup_count", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_prempopup_count", value);
        }
    }

    //own photos limits
    private static readonly int ownPicturesLimit = 5;
    /// <summary>
    /// Counts own-album photos loaded while in-app purchases are enabled.
    /// CheckAccessAlbumOwnPictures compares it with ownPicturesLimit; the Facebook counter below
    /// works the same way.
    /// </summary>
    private static int OwnAlbumPhotoCounter
    {
        get
        {
			return SharedData.SettingsGetInt("s_own_album_limit", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_own_album_limit", value);
        }
    }
    private static int OwnFbPhotoCounter
    {
        get
        {
			return SharedData.SettingsGetInt("s_own_fb_limit", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_own_fb_limit", value);
        }
    }
    private static readonly uint defaultPrice = 4;
    public static readonly float phonePopupScale = 1.3f;

    public static int TermsPopupId
    {
        get
        {
			return SharedData.SettingsGetInt("s_terms_id", 0);
        }
        set
        {
			SharedData.SettingsSetInt("s_terms_id", value);
        }
    }

    public static string ReloadGameStateFlag
    {
        get
        {
			return SharedData.SettingsGetString("s_game_reload_flag", string.Empty);
        }
        set
        {
			SharedData.SettingsSetString("s_game_reload_flag", value);
        }
    }
    public static int FeaturedLimit = 4;

    public static bool AllowRate
    {
        get
		{
			return SharedData.SettingsGetBool("s_allow_rate", true);
        }
        set
        {
			SharedData.SettingsSetBool("s_allow_rate", value);
        }
    }
    /// <summary>
    /// Default returned by BannerPosition when no position has been stored.
    /// </summary>
    public static readonly uint UndefBannerPosition = 404;
    public static int BannerPosition
    {
        get
        {
            return SharedData.SettingsGetInt("s_banner_pos", UndefBannerPosition);
        }
        set
        {
            SharedData.SettingsSetInt("s_banner_pos", value);
        }
    }

    public static int InterstitialBlockShow
    {
        get
        {
            return SharedData.SettingsGetInt("s_intads_block_show", 20);
        }
        set
        {
            SharedData.SettingsSetInt("s_intads_block_show", value);
        }
    }

    ///dialog
    public static int UserType
    {
        get
        {
            return SharedData.SettingsGetInt("s_user_type", 1);
        }
        set
        {
            SharedData.SettingsSetInt("s_user_type", value);
        }
    }
    public static int UserAge
    {
        get
        {
            return SharedData.SettingsGetInt("s_user_age", 0);
        }
        set
        {
            SharedData.SettingsSetInt("s_user_age", value);
        }
    }
    public static string UserGender
    {
        get
        {
            return SharedData.SettingsGetString("s_user_gender", string.Empty);
        }
        set
        {
            SharedData.SettingsSetString("s_user_gender", value);
        }
    }
    public static string UserDateOfBirth
    {
        get
        {
            return SharedData.SettingsGetString("s_user_dob", string.Empty);
        }
        set
        {
            SharedData.SettingsSetString("s_user_dob", value);
        }
    }
    public static string UserLanguage
    {
        get
        {
            return SharedData.SettingsGetString("s_lang", string.Empty);
        }
        set
        {
            SharedData.SettingsSetString("s_lang", value);
        }
    }
    public static bool IsTablet { get; private set; }

    #endregion //Properties

    #region INITIALIZE
	/// <summary>
	/// Guards Initialize so repeat calls do nothing. It is never reset, so the values fixed at the
	/// first call stay for the rest of the process.
	/// </summary>
	private static bool inited = false;
    /// <summary>
    /// Must run before the popup, photo and purchase checks. It pushes the stored in-app flag into
    /// InAppManager.InAppDisabled, whose own default is true, and fills AppVersion and IsPremium,
    /// which those checks read.
    /// </summary>
    public static void Initialize()
    {
		if (!inited) 
		{
			InAppManager.InAppDisabled = InAppsDisabled;
			Input.multiTouchEnabled = false;

	        IsTablet = Advt.Intance.IsTabletAdsPosition;
	        AppVersion = SharedData.GetAppVersion();
	        IsPremium = Advt.Intance.IsAdsRemoved();

	        AudioUtils.Initialize();



			inited = true;
		}
    }
    #endregion //INITIALIZE

    #region POPUP CHECKING AND ACTIONS
    /// <summary>
    /// Returns false without touching the counter when the popup was already marked seen for this
    /// version or rating is disabled. Otherwise the result comes from the counter before it is
    /// incremented: counts 0 and 1 give false and become 1 and 2, and count 2 gives true and wraps
    /// to 0. Each eligible call is logged as a show attempt along with its outcome.
    /// </summary>
    public static bool CheckShowRatePopup()
    {
        //attempt to show rate popup after updating
        if (AppVersion.Equals(RatePopupVersionLastShow))
        {
            return false;
        }

        if (!AllowRate)
        {
            return false;
        }

        int count = RatePopupShowCount;
        bool result = count >= (ratePopupStep - 1);

        count++;
        if (count > (ratePopupStep - 1))
        {
            count = 0;
        }
        RatePopupShowCount = count;

        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Show_Attempt, EventParameterNames.Source, EventManager.currentView, 
                                EventParameterNames.PopupName, "RateUs",
                                EventParameterNames.Showed,  result ? "Yes" : "No");
    
        return result;
    }
    /// <summary>
    /// Call this after the rate popup is shown, so CheckShowRatePopup stays false until AppVersion
    /// changes.
    /// </summary>
    public static void MarkRatePopupAsSeen()
    {
        RatePopupVersionLastShow = AppVersion;
    }
    /// <summary>
    /// Uses the same every-third-call counter as the rate check. It is skipped entirely for premium
    /// users or when in-app purchases are disabled, and it has no per-version suppression.
    /// </summary>
    public static bool CheckShowUpgradePopup()
    {
        if (IsPremium)
            return false;
        if (InAppManager.InAppDisabled)
            return false;

        int count = PremiumPopupShowCount;
        bool result = count >= (premiumPopupStep - 1);
        
        count++;
        if (count > (premiumPopupStep - 1))
        {
            count = 0;
        }

        PremiumPopupShowCount = count;
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Show_Attempt, EventParameterNames.Source, EventManager.currentView, 
                                EventParameterNames.PopupName, "Premium",
                                EventParameterNames.Showed,  result ? "Yes" : "No");

        return result;
    }


    #endregion //POPUP CHECKING AND ACTIONS

    #region PHOTO POPUP CHECKING AND ACTIVITY
    /// <summary>
    /// Grants access to premium users and whenever in-app purchases are disabled. Otherwise access
    /// holds only while fewer than ownPicturesLimit album photos have been counted, so once five
    /// loads are counted, 5 &lt; 5 fails and requests are refused.
    /// </summary>
    public static bool CheckAccessAlbumOwnPictures()
    {
        if (IsPremium)
        {
            return true;
        }
        if (InAppManager.InAppDisabled)
        {
            return true;
        }
        if (OwnAlbumPhotoCounter < ownPicturesLimit)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Follows the same rule as the album check, using the separate Facebook counter.
    /// </summary>
    public static bool CheckAccessFbOwnPictures()
    {
        if (IsPremium)
        {
            return true;
        }
        if (InAppManager.InAppDisabled)
        {
            return true;
        }
        if (OwnFbPhotoCounter < ownPicturesLimit)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Nothing is counted while in-app purchases are disabled, which matches the access checks
    /// ignoring the counter in that case. Premium users are still counted.
    /// </summary>
    public static void IncrementLoadedOwnAlbumCount()
    {
        if (InAppManager.InAppDisabled)
            return;
        OwnAlbumPhotoCounter++;
    }
    public static void IncrementLoadedOwnFacebookCount()
    {
        if (InAppManager.InAppDisabled)
            return;
        OwnFbPhotoCounter++;
    }
    #endregion //PHOTO POPUP CHECKING AND ACTIVITY

	/// <summary>
	/// Marks the user premium for this run and removes ads, then updates whichever scene is loaded.
	/// In the main scene it hides the object named premium and closes the premium popup if the
	/// popup manager has any popup open. Any exception there is swallowed, including indexing an
	/// empty result when no manager exists. In the game scene it reloads that scene immediately.
	/// </summary>
	public static void PremiumUpgraded()
	{
		IsPremium = true;
		Advt.Intance.RemoveAds();
		Debug.Log("Premium Upgraded");
		if (SceneLoader.currentScene == SceneLoader.mainScene) {
			try {

				var premiumToCancel 		= GameObject.Find("premium");
				if (premiumToCancel != null)
					premiumToCancel.SetActive (false);

				var menuManager = UnityEngine.Object.FindObjectsOfType<PopupManagerMain> () [0];
				if (menuManager != null && menuManager.IsOpenedAny) {
					menuManager.ClosePremium ();
				}

			} catch { }
		}

		if(SceneLoader.currentScene == SceneLoader.gameScene)
		{
			var loader = new SceneLoader();
			loader.LoadSceneImmidietly(SceneLoader.gameScene);
		}
	}


    /// <summary>
    /// Persisted copy of InAppManager.InAppDisabled. It is read once in Initialize and written only
    /// through InAppsStateUpdate.
    /// </summary>
    private static bool InAppsDisabled
    {
        get
        {
			return SharedData.SettingsGetBool("s_ia_state", false);
        }
        set
        {
			SharedData.SettingsSetBool("s_ia_state", value);
        }
    }
    /// <summary>
    /// Does nothing when the new value matches the current runtime flag. Otherwise it sets the
    /// runtime flag and the stored one together, so the next launch starts with the same state.
    /// </summary>
    public static void InAppsStateUpdate(bool inAppsDisabled)
    {
        if (inAppsDisabled == InAppManager.InAppDisabled)
            return;
        InAppsDisabled = InAppManager.InAppDisabled = inAppsDisabled;
    }
    
    /// <summary>
    /// Scales the EventSystem drag threshold by screen dpi over 80 and never lowers it. A threshold
    /// of 10 at 320 dpi becomes 40, while at 80 dpi or less, or when Screen.dpi reports 0, it stays
    /// at 10. EventSystem.current must exist when this is called.
    /// </summary>
    public static void CalibratePixelDragThreshold()
    {
        int threshold = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Mathf.Max(
            threshold, Mathf.RoundToInt(threshold * Screen.dpi / 80f));
    }

    //show popup message instead of sharing?
    public enum SharePopup : int
    {
        /// <summary>
        /// Single-bit flags that are combined into PictureShareMask. IsSharingAllowed maps each
        /// picture source to one of them.
        /// </summary>
        OwnMask = 1,
        DailyMask = 2,
        DefPackMask = 4,
        StorePackMask = 8
    }
    /// <summary>
    /// Chooses the required flag from GameboardSettings.Config: a pack with ActivePackId above 0
    /// needs StorePackMask (8) and other packs need DefPackMask (4). Camera, library and Facebook
    /// pictures need OwnMask (1), and Daily or any other type needs no bit. Sharing is allowed only
    /// if PictureShareMask holds every required bit, so with a mask of 5 a store pack is refused
    /// while a default pack is allowed.
    /// </summary>
    public static bool IsSharingAllowed(GameboardSettings.PictureType type)
    {
        int mask = 0;
        switch (GameboardSettings.Config.PictureType)
        {
            case GameboardSettings.PictureType.Pack:
                mask = GameboardSettings.Config.ActivePackId > 0 ? (int)SharePopup.StorePackMask : (int)SharePopup.DefPackMask;
                break;
            case GameboardSettings.PictureType.Daily:
                break;
            case GameboardSettings.PictureType.OwnCamera:
            case GameboardSettings.PictureType.OwnLibrary:
            case GameboardSettings.PictureType.Facebook:
                mask = (int)SharePopup.OwnMask;
                break;
        }

        Debug.Log("mask " + PictureShareMask + " p " + mask);
        if ((PictureShareMask & mask) != mask)
        {
            Debug.Log("MASKED, Turn off share");
            return false;
        }
        return true;
    }
}
