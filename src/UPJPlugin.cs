using EvbeLio;

using System;
using System.Runtime.InteropServices;

public static class UPJPlugin
{
#if ((UNITY_IOS || UNITY_XBOX360) && ! UNITY_EDITOR) || UNITY_BLACKBERRY
	private const string __module__ = "__Internal";
#else
	private const string __module__ = "JalteVio.android";
#endif

	[DllImport(__module__, EntryPoint = "upjVersion")]
	public static extern string upjVersion();
	[DllImport(__module__, EntryPoint = "upjAppVersion")]
	public static extern string upjAppVersion();
	[DllImport(__module__, EntryPoint = "upjDeviceType")]
	public static extern string upjDeviceType();
    [DllImport(__module__, EntryPoint = "upjApplicationWillEnterForeground")]
	public static extern void upjApplicationWillEnterForeground();
	[DllImport(__module__, EntryPoint = "upjApplicationWillResignActive")]
	public static extern void upjApplicationWillResignActive();
	[DllImport(__module__, EntryPoint = "upjApplicationDidBecomeActive")]
	public static extern void upjApplicationDidBecomeActive(bool didResignActive);
    public delegate void DelegateApplicationAction();
    public delegate void DelegateApplicationDidBecomeActive(int didEnterBackground);
	[DllImport(__module__, EntryPoint = "upjSetActiveDelegateApplicationActive")]
	public static extern void upjSetActiveDelegateApplicationActive([MarshalAs(UnmanagedType.FunctionPtr)] DelegateApplicationAction delegateApplicationWillResignActive, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateApplicationDidBecomeActive delegateApplicationDidBecomeActive);

	[DllImport(__module__, EntryPoint = "upjGetStamp")]
	public static extern int upjGetStamp();
	[DllImport(__module__, EntryPoint = "upjGetMaxTextureSize")]
	public static extern int upjGetMaxTextureSize(ref bool allowHighResolution);
	[DllImport(__module__, EntryPoint = "upjPictureKey")]
	public static extern string upjPictureKey(int picture_id);
	[DllImport(__module__, EntryPoint = "upjRateApplication")]
	public static extern void upjRateApplication();

	[DllImport(__module__, EntryPoint = "stabilityManagerStep")]
	public static extern void stabilityManagerStep(string name, string param);
	[DllImport(__module__, EntryPoint = "upjPictureIdentity")]
	public static extern string upjPictureIdentity(int picture_id);

	[DllImport(__module__, EntryPoint = "upjInitialize_1")]
	public static extern void upjInitialize_1();
	public delegate void DelegateLog(IntPtr message);
	public delegate void DelegateLoadedTexture(IntPtr obj, IntPtr texture, int width, int height);
	public enum InAppState
	{
		InAppStarted = 1,
		InAppPurchased = 2,
		InAppCanceled = 3,
		InAppError = 4,
		InAppEnded = 5,
	}
	public delegate void DelegateInAppState(string inapp, InAppState state, string message);
	[DllImport(__module__, EntryPoint = "upjInitialize_2")]
	public static extern void upjInitialize_2([MarshalAs(UnmanagedType.FunctionPtr)] DelegateLog delegateLog, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateLoadedTexture delegateLoadedTexture, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateApplicationAction delegateMemoryWarning, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateApplicationAction delegateAdsRemoved, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateApplicationAction delegatePackListChanged);

	//ANALYTICS
	[DllImport(__module__, EntryPoint = "upjLoadGdprSettings")]
	public static extern IntPtr upjLoadGdprSettings(string content);
	[DllImport(__module__, EntryPoint = "upjSendGdprConsent")]
	public static extern void upjSendGdprConsent(string content);

	//INAPPS
	[DllImport(__module__, EntryPoint = "upjInitializeInApps")]
	public static extern void upjInitializeInApps([MarshalAs(UnmanagedType.FunctionPtr)] DelegateInAppState delegateInAppState);

    [DllImport(__module__, EntryPoint = "upjDeinitialize")]
	public static extern void upjDeinitialize();
	[DllImport(__module__, EntryPoint = "upjUnloadTexture")]
	public static extern void upjUnloadTexture(IntPtr texture);
	[DllImport(__module__, EntryPoint = "upjUrlTexture")]
	public static extern void upjUrlTexture(IntPtr obj, string url, float priority);
	[DllImport(__module__, EntryPoint = "upjFileTexture")]
	public static extern void upjFileTexture(IntPtr obj, string file, float priority);
	[DllImport(__module__, EntryPoint = "upjFacebookPhotoTexture")]
	public static extern void upjFacebookPhotoTexture(IntPtr obj, string photo, bool isUrl, float priority);
	[DllImport(__module__, EntryPoint = "upjCancelTexture")]
	public static extern void upjCancelTexture(IntPtr obj);
	[DllImport(__module__, EntryPoint = "upjUpdate")]
	public static extern void upjUpdate();

	//INAPPS
	public delegate void DelegateInAppPricesLoaded(IntPtr price_json);
	[DllImport(__module__, EntryPoint = "upjLoadInAppPrice")]
	public static extern void upjLoadInAppPrice(string inappList, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateInAppPricesLoaded delegateInAppPricesLoaded, bool forceReload);
	[DllImport(__module__, EntryPoint = "upjGetInAppPrice")]
	public static extern string upjGetInAppPrice(string inapp);
	[DllImport(__module__, EntryPoint = "upjGetInAppPriceInfo")]
	public static extern IntPtr upjGetInAppPriceInfo(string inapp);
	[DllImport(__module__, EntryPoint = "upjInAppBuy")]
	public static extern void upjInAppBuy(string inapp);
	[DllImport(__module__, EntryPoint = "upjInAppPurchased")]
	public static extern bool upjInAppPurchased(string inapp);
	[DllImport(__module__, EntryPoint = "upjRestore")]
	public static extern void upjRestore();

    //TOOLS
	public delegate void DelegatePictureTake(int picture_id);
	[DllImport(__module__, EntryPoint = "upjCropPicture")]
	public static extern int upjCropPicture(int picture_id, int x0, int y0, int w, int h, int angle);

    //CONTENT
	[DllImport(__module__, EntryPoint = "upjContentState")]
	public static extern bool upjContentState(IntPtr loadObject, ref IntPtr content, ref int successStamp);
	[DllImport(__module__, EntryPoint = "upjContentClearCache")]
	public static extern void upjContentClearCache(IntPtr loadObject);
	[DllImport(__module__, EntryPoint = "upjContentLoad")]
	public static extern IntPtr upjContentLoad(string content, bool cached, string validationShemeName);
	[DllImport(__module__, EntryPoint = "upjContentIsNull")]
	public static extern bool upjContentIsNull(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentIsObject")]
	public static extern bool upjContentIsObject(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentIsArray")]
	public static extern bool upjContentIsArray(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentIsString")]
	public static extern bool upjContentIsString(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentChildName")]
	public static extern IntPtr upjContentChildName(IntPtr content, string name);
	[DllImport(__module__, EntryPoint = "upjContentChildIndex")]
	public static extern IntPtr upjContentChildIndex(IntPtr content, int index);
	[DllImport(__module__, EntryPoint = "upjContentCount")]
	public static extern int upjContentCount(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentString")]
	public static extern string upjContentString(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentInt")]
	public static extern int upjContentInt(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentLong")]
	public static extern long upjContentLong(IntPtr content);
	[DllImport(__module__, EntryPoint = "upjContentBool")]
	public static extern bool upjContentBool(IntPtr content);

	//PACKS
	[DllImport(__module__, EntryPoint = "upjPackDownload")]
	public static extern void upjPackDownload(int pack_id);
	[DllImport(__module__, EntryPoint = "upjPackStop")]
	public static extern void upjPackStop(int pack_id);
	[DllImport(__module__, EntryPoint = "upjPackAdded")]
	public static extern bool upjPackAdded();
	[DllImport(__module__, EntryPoint = "upjPackDelete")]
	public static extern bool upjPackDelete(int pack_id);
	[DllImport(__module__, EntryPoint = "upjPackMakeFailed")]
	public static extern bool upjPackMakeFailed(int pack_id);
	public delegate void DelegateEnumeratePacks(int pack_id, float state, string name, string icon, int is_completed, int is_new);
	[DllImport(__module__, EntryPoint = "upjEnumeratePacks")]
	public static extern void upjEnumeratePacks([MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumeratePacks delegateEnumeratePacks);
	public delegate void DelegateEnumeratePackPictures(int picture_id, GameboardSettings.PictureType picture_type, string preview, int completedSome, int completed100plus);
	[DllImport(__module__, EntryPoint = "upjEnumeratePackPictures")]
	public static extern void upjEnumeratePackPictures(int pack_id, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumeratePackPictures delegateEnumeratePackPictures, ref int completed_points);
	public delegate void DelegateEnumerateSaves(string keyname, string keyname_preview, int save_id, int picture_id, float completed, int rotation, int shape, int size, GameboardSettings.PictureType picture_type);
	[DllImport(__module__, EntryPoint = "upjEnumerateSaves")]
	public static extern void upjEnumerateSaves([MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateSaves delegateEnumerateSaves);
	public delegate void DelegateEnumerateCompleted(int size, int rotation);
	[DllImport(__module__, EntryPoint = "upjEnumerateCompleted")]
	public static extern void upjEnumerateCompleted(int picture_id, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateCompleted delegateEnumerateCompleted);
	[DllImport(__module__, EntryPoint = "upjSaveCreate")]
	public static extern int upjSaveCreate(int picture_id, int rotation, int shape, int size);
	public delegate void DelegateEnumerateSaveElements(int xgrid, int ygrid, int group, double xpos, double ypos, int rotation, int flags);
	[DllImport(__module__, EntryPoint = "upjSaveLoad")]
	public static extern void upjSaveLoad(int save_id, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateSaveElements delegateEnumerateSaveElements, ref float game_time, ref int counter_preview, ref int counter_border);
	[DllImport(__module__, EntryPoint = "upjSaveDelete")]
	public static extern string upjSaveDelete(int save_id, bool preshare, bool allowRemoveIfSystem);
	[DllImport(__module__, EntryPoint = "upjPrepareShareImage")]
	public static extern string upjPrepareShareImage(string shareName);
	[DllImport(__module__, EntryPoint = "upjSavePackId")]
	public static extern int upjSavePackId(int save_id);

	//GAME
	[DllImport(__module__, EntryPoint = "upjSaveBegin")]
	public static extern void upjSaveBegin();
	[DllImport(__module__, EntryPoint = "upjSaveAdd")]
	public static extern void upjSaveAdd(int group, int xgrid, int ygrid, float xpos, float ypos, int rotation, int flags);
	[DllImport(__module__, EntryPoint = "upjSaveCommit")]
	public static extern bool upjSaveCommit(int save_id, float time, int counter_preview, int counter_border);
	[DllImport(__module__, EntryPoint = "upjSaveCommitActive")]
	public static extern bool upjSaveCommitActive(int save_id, float game_time, int counter_preview, int counter_border);
	[DllImport(__module__, EntryPoint = "upjSaveCompletedCount")]
	public static extern int upjSaveCompletedCount(int save_id, int picture_id, int size, bool rotation);
	[DllImport(__module__, EntryPoint = "upjCompletedCount")]
	public static extern int upjCompletedCount();
	[DllImport(__module__, EntryPoint = "upjCompletedCountOfSize")]
	public static extern int upjCompletedCountOfSize(int size);
	[DllImport(__module__, EntryPoint = "upjPacksCount")]
	public static extern int upjPacksCount();
	[DllImport(__module__, EntryPoint = "upjPurchasesCount")]
	public static extern int upjPurchasesCount();
	[DllImport(__module__, EntryPoint = "upjCompletedTime")]
	public static extern double upjCompletedTime();
	[DllImport(__module__, EntryPoint = "upjInGameTime")]
	public static extern double upjInGameTime();
	[DllImport(__module__, EntryPoint = "upjSaveCompleted")]
	public static extern void upjSaveCompleted(int save_id, float game_time, int counter_preview, int counter_border);
	[DllImport(__module__, EntryPoint = "upjGetLastSave")]
	public static extern void upjGetLastSave([MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateSaves delegateEnumerateSaves);
	[DllImport(__module__, EntryPoint = "upjPictureUnTemporary")]
	public static extern void upjPictureUnTemporary(int picture_id);
    [DllImport(__module__, EntryPoint = "upjSyspackDeleteTemporaryPicture")]
	public static extern void upjSyspackDeleteTemporaryPicture(int picture_id);
	[DllImport(__module__, EntryPoint = "upjPictureRemoveAllTemporary")]
	public static extern void upjPictureRemoveAllTemporary();

	[DllImport(__module__, EntryPoint = "upjSyspackAddPicture")]
	public static extern int upjSyspackAddPicture(string page, GameboardSettings.PictureType picture_type);
	[DllImport(__module__, EntryPoint = "upjSyspackIdByIdentity")]
	public static extern int upjSyspackIdByIdentity(string identity);
	[DllImport(__module__, EntryPoint = "upjSyspackDeletePicture")]
	public static extern void upjSyspackDeletePicture(int picture_id);
	//settings
	[DllImport(__module__, EntryPoint = "upjSettingsGetBool")]
	public static extern bool upjSettingsGetBool(string name, bool defaultValue);
	[DllImport(__module__, EntryPoint = "upjSettingsSetBool")]
	public static extern void upjSettingsSetBool(string name, bool value);
	[DllImport(__module__, EntryPoint = "upjSettingsGetInt")]
	public static extern uint upjSettingsGetInt(string name, uint defaultValue);
	[DllImport(__module__, EntryPoint = "upjSettingsSetInt")]
	public static extern void upjSettingsSetInt(string name, uint value);
	//NEWS
	public delegate void DelegateEnumerateNewsReaded(int news_id);
	[DllImport(__module__, EntryPoint = "upjNewsEnumerateReaded")]
	public static extern void upjNewsEnumerateReaded([MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateNewsReaded delegateEnumerateNewsReaded);
	[DllImport(__module__, EntryPoint = "upjNewsAddViewed")]
	public static extern void upjNewsAddViewed(int news_id, bool andReaded);

	//FACEBOOK
	public delegate void DelegateFacebookEnumerateAlbums(string album_id, string url_icon, string album_name);
	public delegate void DelegateFacebookEnumerateAlbumPictures(string url_icon, string url_picture);
	public enum FacebookLoginState
	{
		Except = -1,
		None = 1,
		SDKLogining,
		SDKLogged,
		ConfirmRequest_1,
		ConfirmUser,
		ConfirmRequest_2,
		DeviceLogged,
		FacebookLogged,
		Error
	}
	public enum FacebookState
	{
		Loading = 1,
		Failed,
		Loaded
	}
	public enum PointsProgressType
	{
		PuzzleSolved = 1,
		WholeContent,
		PremiumUpgradePoints,
		PremiumUpgradeInApp,
		PremiumUpgradeInAppRestored,
		Pack,
		Offer,
		PackCompleted,
		Achievement,
		DefaultTask10,
	}
	public delegate void DelegateEnumerateTasks(int task_id, int tu_id, int state, int done);

	[DllImport(__module__, EntryPoint = "upjLinkSet")]
	public static extern void upjLinkSet(string name, int paramid);
	[DllImport(__module__, EntryPoint = "upjLinkGet")]
	public static extern int upjLinkGet(string name, bool reset);

	//ACHIEVEMENTS
	public delegate void DelegateEnumerateAchievements(string name, string title, string description, int progress, int border, int isClaimed, int points, int level_id);

	[DllImport(__module__, EntryPoint = "upjAchievementsEnumerate")]
	public static extern void upjAchievementsEnumerate([MarshalAs(UnmanagedType.FunctionPtr)] DelegateEnumerateAchievements delegateEnumerateAchievements);
	[DllImport(__module__, EntryPoint = "upjAchievementsCanClaim")]
	public static extern bool upjAchievementsCanClaim(bool reset);

	[DllImport(__module__, EntryPoint = "upjAchievementInc")]
	public static extern void upjAchievementInc(string name);

	[DllImport(__module__, EntryPoint = "upjAchievementSubmit")]
	public static extern bool upjAchievementSubmit(string achievement);

	[DllImport(__module__, EntryPoint = "upjAchievementIsCompleted")]
	public static extern bool upjAchievementIsCompleted(string achievement);

	//LOCALIZATION
	[DllImport(__module__, EntryPoint = "upjGetCurrentLocale")]
	public static extern string upjGetCurrentLocale();
	[DllImport(__module__, EntryPoint = "upjGetDisplayLocale")]
	public static extern string upjGetDisplayLocale();
	[DllImport(__module__, EntryPoint = "upjSetCurrentLocale")]
	public static extern string upjSetCurrentLocale(string locale);
	[DllImport(__module__, EntryPoint = "upjGetLocalizedString")]
	public static extern string upjGetLocalizedString(string keyName);
	[DllImport(__module__, EntryPoint = "upjGetDefaultString")]
	public static extern string upjGetDefaultString(string keyName);

	//APPLICATION
	public delegate void DelegateEnteredString(string text);
	[DllImport(__module__, EntryPoint = "upjContentConfig")]
	public static extern string upjContentConfig(string data);
	[DllImport(__module__, EntryPoint = "upjRegisterPushToken")]
	public static extern void upjRegisterPushToken(string token);

    [DllImport(__module__, EntryPoint = "upjContactUs")]
    public static extern bool upjContactUs(string mail);
    [DllImport(__module__, EntryPoint = "upjGetIdentifier")]
    public static extern string upjGetIdentifier();
}
