/*
 * Holds the identifier strings for UI buttons and controls, one public static field per button,
 * for code that needs a button's name. The values mostly follow a Screen_Element_Action pattern,
 * such as GamePause_Restart and then GamePause_Restart_Confirm, and may differ from the field
 * names. The fields are static but not readonly or const, so any code can reassign one, and every
 * later reader sees the new value.
 */
using UnityEngine;

public class ButtonNames
{
	
    /// <summary>
    /// Code that matches button names compares these values and not the field names, so renaming a
    /// field is safe but changing a value changes what is matched.
    /// </summary>
    public static string About = "About";
    public static string Achievements = "Achievements";
    /// <summary>
    /// This value ends in a semicolon that belongs to the string itself, so a match must include
    /// it.
    /// </summary>
    public static string AchievementsClose = "Achievements_Close;";
    public static string AboutGooglePlay = "GoTo_GooglePlay";
    /// <summary>
    /// The stored value is "GoTo_Facecbook" exactly as written, and matches use that spelling.
    /// </summary>
    public static string AboutFacebook = "GoTo_Facecbook";
    public static string AboutSupport = "Email_Support";
    public static string AboutTerms = "GoTo_Terms";
    public static string AboutTwitter = "GoTo_Twitter";
    public static string Back = "Back";
    public static string BrowseDownloads = "UnfinishedDownloadsOnStart_Continue";
    public static string CameraRoll = "Own_Create_TakePhoto";
    public static string CategoryTab = "Category_Specific";
    public static string CategoryMain = "Category_All";
    public static string CategorySeeAll = "Category_SeeAll";
	/// <summary>
	/// The field name and its value share no words; the control is identified as "Select".
	/// </summary>
	public static string CategoriesTab = "Select";
    public static string ChangeColor = "Setup_Color";
    public static string ChangeRotation = "Setup_Rotation";
    public static string ChangeSize = "Setup_PuzzleSize";
    /// <summary>
    /// Close and Cancel fields name the dismiss action of a popup, and the matching Confirm fields
    /// name the accept action.
    /// </summary>
    public static string ConfirmCancelDownloadClose = "Downloads_Element_Cancel_Close";
    public static string ConfirmDeleteOwnClose = "Own_Delete_Cancel";
    public static string ConfirmDeletePackClose = "Pack_Delete_Cancel";
    public static string ConfirmDeleteProgressClose = "InProgress_Delete_Cancel";
    public static string ConnectionErrorConfirm = "Connection_Error_Confirm";
    public static string Daily = "DailyPuzzle";
    public static string DeletePack = "Pack_Delete";
    public static string DeletePackConfirm = "Pack_Delete_Confirm";
    public static string DeleteProgressConfirm = "InProgress_Delete_Confirm";
    public static string DownloadCancelConfirm = "Downloads_Element_Cancel_Confirm";
    public static string DownloadPopup = "Downloads";
    public static string DownloadPopupItem = "Downloads_Element";
    public static string DownloadPopupItemCancel = "Downloads_Element_Cancel";
    public static string DownloadPopupItemPause = "Downloads_Element_Pause";
    public static string DownloadPopupItemResume = "Downloads_Element_Resume";
    public static string FacebookAlbum = "Own_Create_FBImage_Album_Choose";
    public static string FacebookAlbumNextPage = "Own_Create_FBImage_Album_NextPage";
    public static string FacebookAlbumPreviousPage = "Own_Create_FBImage_Album_PreviousPage";
    public static string FacebookClose = "Facebook_Close";
    public static string FacebookLogin = "FacebookAccount_Login";
    public static string FacebookLoginClose = "FacebookAccount_Close";
    public static string FacebookLogout = "FacebookAccount_Logout";
    public static string FacebookPhotos = "Own_Create_FBImage";
    public static string FacebookPopup = "FacebookInfo";
    public static string FacebookPreview = "Own_Create_FBImage_Album_Image";
    public static string FacebookSeeMore = "FacebookInfo_FacebookPage";
    public static string FailDownloadClose = "UnfinishedDownloadsOnStart_Cancel";
    public static string FailedPack = "Failed_Download_Restart";
    public static string Featured = "Featured";
    public static string FinishExit = "GameEnd_Quit";
    /// <summary>
    /// This field maps to the device-image action of the own-picture creation screen.
    /// </summary>
    public static string Galery = "Own_Create_DeviceImage";
    public static string GiftPack = "Gift_Element";
    public static string Help = "GamePause_Help";
    public static string HelpNextPage = "GamePause_Help_NextPage";
    public static string HelpClose = "GamePause_Help_Close";
    public static string LockGameboard = "Game_ZoomLock";
    public static string NewsItem = "News_Element";
    public static string NewsPopup = "News";
    public static string Offer = "Offer_Purchase";
    public static string OfferButton = "Offer";
    public static string OfferClose = "Offer_Cancel";
    public static string OnlyBordersGameboard = "Game_SidePieces";
    public static string OnlyBordersPause = "GamePause_SidePieces";
    public static string OwnDelete = "Own_Delete";
    public static string OwnDeleteConfirm = "Own_Delete_Confirm";
    public static string OwnPicture = "Own_Image";
    public static string OwnTab = "Own";
    public static string Pack = "Pack";
    public static string PackBuy = "Pack_Purchase";
    public static string PackPicture = "Pack_Image";
    public static string PackPlay = "Pack_Play";
    public static string PauseExit = "GamePause_Exit";
    public static string PauseExitConfirm = "GamePause_Exit_Confirm";
    public static string Pause = "GamePause";
    public static string Play = "Start_Game";
    public static string PopupClose = "Popup_Close";
    public static string Premium = "Premium";
    public static string PremiumBuy = "Premium_Purchase";
    public static string PremiumClose = "Premium_Close";
    public static string PremiumUpgradeConfirm = "Premium_Upgrade_Confirm";
    public static string PreviewImage = "Game_PreviewPuzzle";
    /// <summary>
    /// Like AchievementsClose, this value ends in a semicolon that is part of the stored string.
    /// </summary>
    public static string PreviewImageClose = "Preview_Image_Close;"; 
    public static string ProgressTab = "InProgress";
    public static string ProgressDelete = "InProgress_Delete";
    public static string ProgressPlay = "InProgress_ImageTap";
    public static string Settings = "Settings";
    public static string SettingsClose = "Settings_Close";
    public static string RateConfirm = "RateUs_Confirm";
    public static string RateClose = "RateUs_Cancel";
    public static string Restart = "GamePause_Restart";
    public static string RestartConfirm = "GamePause_Restart_Confirm";
    public static string Restore = "PurchaseRestore"; 
    public static string Resume = "GamePause_Resume";
    public static string ScaleAndCropCancel = "Crop_Cancel";
    public static string SaveToLibrary = "GameEnd_SaveImage";
    public static string SettingsFacebook = "FacebookAccount";
    public static string SettingsRate = "RateUs";
	public static string SlicingClassic = "Slicing_Classic";
    public static string SlicingWave = "Slicing_Wave";
    public static string SlicingRectangle = "Slicing_Rectangle";
    public static string Share = "Share";
    public static string ShareEmail = "Share_Email";
    public static string ShareFacebook = "Share_Facebook";
    public static string ShareFacebookClose = "Share_Facebook_Cancel";
    public static string Store = "Store";
    public static string TapToContinue = "GameEnd_NextPuzzle";
    /// <summary>
    /// Terms_Popup_Confirm is the only identifier here for the terms popup.
    /// </summary>
    public static string TermsPopupConfirm = "Terms_Popup_Confirm";
}
