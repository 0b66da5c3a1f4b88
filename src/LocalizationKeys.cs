/// <summary>
/// Every field holds a translation table key, not the text shown. A value must match its table
/// entry exactly, spelling and case included, so renaming a field is safe but editing a value
/// changes what is looked up.
/// </summary>
public class LocalizationKeys {
	public LocalizationKeys ()
	{
	}

	// ===========
	// Popups
	// ===========

	// MainMenu
	public static string MainPlay = "MainPlay";
	/// <summary>
	/// These are static fields, not constants, so any code can reassign a key at run time.
	/// </summary>
	public static string MainPremium = "MainPremium";
	public static string MainMenuDailyText = "MainMenuDailyText";
	public static string MainMenuDailyTitle = "MainMenuDailyTitle";

	// about
	public static string AboutHeared = "AboutTitile";
	/// <summary>
	/// The field name and its key differ here. Lookups use the string value, never the field name.
	/// </summary>
	public static string AboutTitle = "About-1";
	public static string AboutText = "About-2";
	/// <summary>
	/// Keys may be shared across screens. Changing the entry in the table changes every place that
	/// uses it.
	/// </summary>
	public static string AboutSupport = "ValidationMessageSupport";
	public static string AboutTerms = "Terms of Use";

	// settings
	public static string ButtonRestorePurchases = "RestorePurchases";
	public static string SettingsButtonRateApp = "Rate App";
	public static string SettingsButtonFacebook = "Facebook";
	public static string SettingsButtonAchievements = "Achievements";
	public static string SettingsButtonShare = "Share";
	public static string SettingsButtonLanguage = "SettingsLanguageTitle";
	public static string SettingsDeviceLanguage = "DeviceLanguage";
	public static string SettingsButtonReviseConsent = "ReviseConsentTitle";

	// Unfinished downloads
	public static string UnfinishedDownloadsHead = "UnfinishedDownloadsDownloads";
	public static string UnfinishedDownloadsText = "UnfinishedDownloadsText";
	public static string UnfinishedDownloadsBrowse = "UnfinishedDownloadsBrowse";
	/// <summary>
	/// This reuses the generic cancel key, so it reads the same as other cancel buttons.
	/// </summary>
	public static string UnfinishedDownloadsCancel = "ConfirmPopupDefaultCancel";

	// rate
	public static string RateTitle = "RateTitle";
	public static string RateText = "RateText";
	public static string RateConfirm = "RateRate";
	public static string RateCancel = "RateSkip";

	// connection
	public static string ConnectionErrorText = "ConnectionFailed";
	/// <summary>
	/// This is the generic OK key, also used by ConfirmPopupDefaultOk.
	/// </summary>
	public static string ConnectionErrorConfirm = "ConfirmPopupDefaultOk";

	// login
	public static string fbLoginTitle = "FBLimitLogInText";
	public static string fbLoginTextLogin = "FBLimitAccountInText";
	public static string fbLoginTextLogout = "FBLimitAccountOutText";
	public static string fbLoginButtonLogin = "FBLimitLogIn";
	public static string fbLoginBottonLogout = "FBLimitLogOut";
	public static string fbLoginHint = "FBLimitText";

	// ===========
	// Select
	// ===========

	public static string SelectCategoriesHelpPack = "TipsSelecPack";
	/// <summary>
	/// Both help fields point to the same key, so the pack view and the all view show the same tip.
	/// </summary>
	public static string SelectCategoriesHelpAll = "TipsSelecPack";

	public static string SelectButtonCollection = "SelectButtonCollection";
	public static string SelectButtonInProgress = "SelectPackInProgress";
	public static string SelectButtonOwnPuzzles = "SelectPackOwnPuzzles";
	public static string SelectButtonStore = "SelectPackStore";
	public static string SelectButtonOffers = "SelectPackOffers";

	public static string PackPreviewHelp = "TipsViewPack";

	// ===========
	// Select > InProgress, Owned, Own Puzzles
	public static string InProgressEmptyProgress = "SelectPackInProgressEmpty";

	// Select > Own
	public static string OwnButtonFacebookPhotos = "SelectPackFacebookPhotos";
	public static string OwnButtonLibrary = "SelectPackOwnPictures";
	public static string OwnButtonTakePhoto = "SelectPackTakePhoto";

	// Own Puzzles
	public static string OwnEmptyProgress = "SelectPackOwnedEmpty";

	// ===========
	// Own FBAlbums
	public static string OwnFBAlbumsTitle = "FacebookAlbumsTitle";
	/// <summary>
	/// There are three keys for the album photo count, one each for counts of 1, 2-4 and 5-0. The
	/// caller picks which one applies to a given count.
	/// </summary>
	public static string OwnFBAlbumsXPhotos_1 = "FacebookAlbumsXPhotos1";
	public static string OwnFBAlbumsXPhotos_2_4 = "FacebookAlbumsXPhotos2-4";
	public static string OwnFBAlbumsXPhotos_5_0 = "FacebookAlbumsXPhotos5-0";

	// ==========
	// Own Help 
	public static string OwnHelpFB = "TipsOwnPuzzles_2";
	public static string OwnHelpGallegy = "TipsOwnPuzzles_1";
	public static string OwnHelpCamera = "TipsOwnPuzzles_3";

	/// <summary>
	/// This has the same value as SelectButtonInProgress; both read one entry.
	/// </summary>
	public static string SelectPackInProgress = "SelectPackInProgress";
	public static string SelectPackInProgressHint = "TipsSelectPackAfterGame_1";

	/// <summary>
	/// This has the same value as SelectButtonOwnPuzzles.
	/// </summary>
	public static string SelectPackOwnPuzzles = "SelectPackOwnPuzzles";
	public static string SelectPackOwnPuzzlesHint = "TipsSelectPackAfterGame_2";

	/// <summary>
	/// This has the same value as SelectButtonStore.
	/// </summary>
	public static string SelectPackStore = "SelectPackStore";
	public static string SelectPackStoreHint = "TipsSelectPackAfterGame_3";

	/// <summary>
	/// This has the same value as SelectButtonOffers.
	/// </summary>
	public static string SelectPackOffers = "SelectPackOffers";

	// ===========
	// Store
	// ===========
	public static string DiscountTitle = "DiscountTitle";
	public static string DiscountWaitingText = "DiscountWaitingText"; // {0} will be replaced with remaining time
	public static string DiscountSuperPrice = "DiscountSuperPrice";

	public static string StoreLableFeatured = "StoreLableFeatured";

	// ===========
	// Store > Categories
	// ===========
	public static string Category_All = "Category-All";

	// ===========
	// Store > Pack
	// ===========
	public static string TipsStoreMainPagePack = "TipsStore_1"; // To view more   puzzles tap on a pack
	public static string TipsStoreMainPageCategory = "TipsStore_2";
	public static string TipsStoreDownloads = "TipsStoreDownloads";

	public static string LoadTimeoutToAlternative = "LoadTimeoutToAlternative"; // 'opps, we are here'

	public static string StoreButtonSeeAll = "SelectPackSeeAll"; // See all

	// =========== Store Pack  
	public static string PackPlay = "PackPlay"; // Play
	public static string PackGet = "PackGet"; // Get
	/// <summary>
	/// The text must contain a {0} placeholder that the caller fills in with the count.
	/// </summary>
	public static string PackStoreDownloadsCount = "DownloadsCount"; // {0} Downloads
	public static string PackStoreGet = "SelectPackLabelGet"; // Get
	public static string PackStoreBuy = "SelectPackLabelBuy"; // Buy
	public static string PackSelectLabelDone = "SelectPackLabelDone"; // Done

	// ===========
	// Result
	// ===========
	public static string GameResultTapToContinue = "GameResultTapToContinue";

	// ===========
	// Pause
	// ===========

	// Game help
	public static string GameHelpZoom = "GameHelpText6"; // Pinch in and out to   zoom the view.
	public static string GameHelpRotate = "GameHelpText3"; // Swipe left or right to   rotate.
	public static string GameHelpClock = "GameHelpText1"; // Press and hold for five   seconds to see how much time has passed since you started playing the   jigsaw.
	public static string GameHelpPreview = "GameHelpText8";
	// Tap the reference picture to   compare the progress with it.
	public static string GameHelpEdgeTiles = "PauseShowOnlyEdgedTiles"; // Show pieces with two straight edges
	public static string GameHelpPause = "GameHelpText9"; // Tap the pause button to   access the game's menu.

	// GameResult

	// Screen 1
	public static string ResultSimilar = "ResultSimilar"; // Play similar puzzles
	public static string ResultStoreText = "ResultStoreText"; // Take a look at what more we   have to offer. There are puzzles just like this one! 

	// Screen 2
	public static string ResultSimilarText = "ResultSimilarText"; // Here are more than two thousand   puzzles you may like! Tap on up to three images to download them.
	public static string ResultTimeLimitedOfferText = "ResultTimeLimitedOfferText"; // Special discount, open the sale before this special offer ends.
	public static string ResultNoRecommendationTextPart1 = "ResultNoRecommendationTextPart1"; // We don't know more puzzles like this yet, but we are working hard to learn.
	public static string ResultNoRecommendationTextPart2 = "ResultNoRecommendationTextPart2";

	// Option from result
	public static string ResultShareAndSave = "ResultShareAndSave"; // Share and save
	public static string ResultPlayNext = "ResultPlayNext"; // Play Next
	public static string ResultGetNewPuzzles = "ResultGetNewPuzzles"; // Get new puzzles

	// Post game suggested download

	// Screen 1
	public static string ResultMysteryNext = "ResultMysteryNext"; // Mystery Next
	public static string ResultNextImageText = "ResultNextImageText"; // Have some fun with this mystery puzzle!

	// Screen 2
	public static string ResultMysteryDailyText = "ResultMysteryDailyText"; // Today's picture is a big surprise! Add it to your   collection and have fun with this mystery jigsaw.
	public static string ResultMysteryPackText = "ResultMysteryPackText"; // Try a fun and free mystery puzzle from this pack!

	// GameSet popup
	public static string GamePauseTitle = "PauseTitle";
	/// <summary>
	/// This has the same value as GameSettingsChangeBackground.
	/// </summary>
	public static string SettingsChangeBackground = "SettingsChangeBackground";
	public static string GamePauseShowOnlyEdgedTiles = "PauseShowOnlyEdgedTiles";
	public static string GamePauseBringAllFreeTilesBackToTheList = "PauseBringAllFreeTilesBackToTheList";
	public static string GamePauseMoveAllTilesToField = "PauseMoveAllTilesToField";
	public static string GamePauseHelp = "PauseHelp"; // Help
	public static string GamePauseRestart = "PauseRestart"; // Restart
	public static string GamePauseExit = "PauseExit"; // Exit

	// ===========
	// SelectPack
	// ===========
	// Packs in progress
	// Owned Puzzles
	public static string SelectPackPopupPackRemoveText = "SelectPackConfirmPackRemove";
	public static string SelectPackPopupPackRemoveConfirm = "SelectPackConfirmPackRemoveDelete";
	public static string SelectPackPopupInProgressRemoveText = "SelectPackConfirmInProgressRemove";
	public static string SelectPackPopupInProgressRemoveConfirm = "SelectPackConfirmInProgressRemoveDelete";

	// Confirm popups
	public static string SelectPackPopupOwnRemoveText = "SelectPackConfirmOwnedRemove";
	public static string SelectPackPopupOwnRemoveConfirm = "SelectPackConfirmOwnedRemoveDelete";

	// Cancel picture load
	public static string CancelDownloadingText = "CancelDownloadingText";
	public static string CancelDownloadingContinue = "CancelDownloadingContinue";
	public static string CancelDownloadingCancel = "CancelDownloadingCancel";

	// Failed Download
	public static string ConnectionFailedText = "ConnectionFailed";

	// Limit Popups
	public static string LimitFBTitle = "LimitFBTitle";
	public static string LimitOwnTitle = "LimitOwnTitle";
	public static string LimitOwnText = "LimitOwnText";
	public static string LimitOwnBuy = "LimitOwnBuy";
	public static string LimitOwnCancel = "LimitOwnCancel";

	//  GameBoard
	public static string FailedGameboardPicture = "GameFailedToLoadPicture";

	//  Ownpuzzles
	public static string MissingCameraText = "SelectOwnMissingCamera";
	public static string CropImageDone = "CropImageDone";

	// GameView
	public static string GameRotationIsOff = "GameRotationIsOff";

	// GameSettings
	public static string GameSettingsChooseSize = "SettingsChooseSize"; //Choose size
	public static string GameSettingsChangeBackground = "SettingsChangeBackground"; //Change background
	public static string GameSettingsSlicing = "SettingsSlicing"; // Slicing
	public static string GameSettingsRotation = "SettingsRotation"; // Rotation
	/// <summary>
	/// This reuses the main menu Play key.
	/// </summary>
	public static string GameSettingsPlay = "MainPlay"; //Play

	//  Store Premium Popup
	public static string StoreFacebookPopupText = "FacebookLikeText";
	public static string StoreFacebookPopupConfirm = "FBGiftPopupSeeMore";

	// Restore Puchases
	public static string RestoreConfirmTitle = "RestorePurchases";
	public static string RestoreConfirmText = "RestoreConfirmText";
	public static string RestoreConfirmConfirm = "RestoreConfirmRestore";
	public static string RestoreConfirmCancel = "RestoreConfirmCancel";

	// Share
	public static string GameShareConfirmText = "GamePictureSaved"; // Picture was saved to gallery. post to Facebook?
	public static string GamePauseRestartText = "PauseRestartText";
	public static string GamePauseSaveAndQuitText = "PauseSaveAndQuitText";
	public static string GameShareCompleted = "GameShareCompleted";
	public static string GameShareFailed = "GameShareFailed";

	// PremiumUpgrade
	public static string PremiumUpgradeTitle = "UpgradeTitle";
	public static string PremiumUpgradeSubTitle = "UpgradeSubTitle";
	public static string PremiumUpgradeOwnDesc = "UpgradeOwnDesc";
	public static string PremiumUpgradeAdsDesc = "UpgradeAdsDesc";
	public static string PremiumUpgradeOnlyFor = "UpgradeOnlyFor";

	// GDPR REvise Consent
	public static string GDPRReviseConsentTitle = "ReviseConsentTitle";
	public static string GDPRReviseConsentDescription = "ReviseConsentDescription";
	public static string GDPRReviseConsentWarning = "ReviseConsentWarning";
	public static string GDPRReviseConsentBack = "ReviseConsentBack";
	public static string GDPRReviseConsentRevoke = "ReviseConsentRevoke";

	// Language popup
	public static string SettingsLanguageTitle = "SettingsLanguageTitle";
	public static string SettingsLanguageConfirmChange = "SettingsLanguageConfirmChange";

	// Failed Download Pack flow
	public static string ConnectionFailed = "ConnectionFailed";
	public static string FailedDownloadPackText = "FailedDownloadPack";

	// Generic confirm keys
	public static string ConfirmPopupYes = "ConfirmPopupYes";
	public static string ConfirmPopupNo = "ConfirmPopupNo";
	public static string ConfirmPopupDefaultOk = "ConfirmPopupDefaultOk";
	public static string ConfirmPopupDefaultCancel = "ConfirmPopupDefaultCancel";

	// Game states, loading
	public static string LoadingText = "LoadingText";
}
