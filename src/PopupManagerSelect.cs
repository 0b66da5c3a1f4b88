/*
 * Shows the confirm, error, rate, terms and premium popups of the selection screen, with at most
 * one popup open and one waiting. Each Open method sets the popup's text and records what the
 * popup acts on. It opens the popup if nothing is active and otherwise puts it in the single queue
 * slot, replacing whatever was queued there. Close logs the click, plays the button sound, closes
 * the active popup and opens the queued one. Each type-specific Close resets its recorded target
 * before calling Close. Update drops a cancel-download prompt once the download it refers to has
 * stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class PopupManagerSelect : MonoBehaviour {
	/// <summary>
	/// A queued popup alone does not count, but one is only ever queued while another popup is
	/// active.
	/// </summary>
	public bool IsOpenedAny {
		get { return activePopup != null; }
	}

	/// <summary>
	/// -1 means no pending target; the matching Close methods set these back to -1.
	/// </summary>
	public int packIdToDelete = -1;
	public int packIdToCancelDownload = -1;
	public ProgressItem.ProgressInfo progressItemToDelete;
	public PackPreviewItem ownItemToDelete;
	/// <summary>
	/// Kept together with packIdToCancelDownload so Update can poll the item's isDownloading flag
	/// each frame.
	/// </summary>
	DownloadItem packItemToCancelDownload;

	[SerializeField]
	ConfirmPopup deletePack;

	[SerializeField]
	ConfirmPopup deleteProgress;

	[SerializeField]
	ConfirmPopup deleteOwn;

	[SerializeField]
	ConfirmPopup cancelDownload;

	[SerializeField]
	Popup faceboPopup;

	[SerializeField]
	Popup rate;

	[SerializeField]
	Popup connectErrorPopup;

	[SerializeField]
	Popup errorLoadingPicturePopup;

	[SerializeField]
	Popup missingCamera;

	[SerializeField]
	ConfirmPopup premiumAlbum;

	[SerializeField]
	Popup terms;

	[SerializeField]
	ConfirmPopup premiumFb;

	[SerializeField]
	private Text txtRateTitle;

	[SerializeField]
	private Text txtRateText;

	[SerializeField]
	Text txtRateConfirm;

	[SerializeField]
	Text txtRateCancel;

	Popup activePopup;
	/// <summary>
	/// One slot only: a second Open call while a popup is active replaces the previously queued
	/// popup.
	/// </summary>
	Popup queuedPopup;

    public Popup FacebookPopup {
        get {
            return faceboPopup;
        }
    }

    /// <summary>
    /// When the download behind a pending cancel prompt has finished, the prompt no longer applies.
    /// If it is on screen it is closed normally, which also opens any queued popup; if it is only
    /// queued it is discarded without opening.
    /// </summary>
    void Update() {
		// The id check comes first and the id and item are always set and reset together, so the
		// item is not null when it is read.
		if (packIdToCancelDownload != -1 && !packItemToCancelDownload.isDownloading) {
			if (activePopup == cancelDownload) {
				CloseConfirmCancelDownload(false);
			} else if (queuedPopup == cancelDownload) {
				packIdToCancelDownload = -1;
				packItemToCancelDownload = null;
				queuedPopup = null;
			}
		}
	}

	public void OpenConfirmDeletePack(int id, string packName) {
		packIdToDelete = id;
		deletePack.SetText(
			string.Empty,
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupPackRemoveText),
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupPackRemoveConfirm),
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel)
		);
		// The same open-or-queue pattern used by every Open method.
		if (activePopup == null) {
			activePopup = deletePack;
			activePopup.Open();
		} else {
			queuedPopup = deletePack;
		}
	}

	/// <summary>
	/// sendEvent adds a button-specific analytics event; Close then logs its own generic close
	/// event as well.
	/// </summary>
	public void CloseConfirmDeletePack(bool sendEvent = false) {
		if (sendEvent) {
			Advt.Intance.LogAnalyticEvent(
				EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.ConfirmDeletePackClose
			);
		}
		packIdToDelete = -1;
		Close();
	}

	public void OpenConfirmDeleteProgress(ProgressItem.ProgressInfo saveItem) {
		deleteProgress.SetText(
			string.Empty,
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupInProgressRemoveText),
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupInProgressRemoveConfirm),
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel)
		);
		progressItemToDelete = saveItem;
		if (activePopup == null) {
			activePopup = deleteProgress;
			activePopup.Open();
		} else {
			queuedPopup = deleteProgress;
		}
	}

	public void CloseConfirmDeleteProgress(bool sendEvent = false) {
		if (sendEvent) {
			Advt.Intance.LogAnalyticEvent(
				EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.ConfirmDeleteProgressClose
			);
		}
		progressItemToDelete = null;
		Close();
	}

	public void OpenConfirmDeleteOwn(PackPreviewItem item) {
		deleteOwn.SetText(
			string.Empty,
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupOwnRemoveText),
			SharedData.GetLocalizedString(LocalizationKeys.SelectPackPopupOwnRemoveConfirm),
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel)
		);
		ownItemToDelete = item;
		if (activePopup == null) {
			activePopup = deleteOwn;
			activePopup.Open();
		} else {
			queuedPopup = deleteOwn;
		}
	}

	public void CloseConfirmDeleteOwn(bool sendEvent = false) {
		if (sendEvent) {
			Advt.Intance.LogAnalyticEvent(
				EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.ConfirmDeleteOwnClose
			);
		}
		ownItemToDelete = null;
		Close();
	}

	/// <summary>
	/// The download text receives an empty first argument and the localized pack name, looked up by
	/// key "Pack-" plus the id, as its second argument, so pack 7 uses key "Pack-7".
	/// </summary>
	public void OpenConfirmCancelDownload(DownloadItem item) {
		cancelDownload.SetText(
			string.Empty,
			string.Format(
				SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingText),
				string.Empty,
				SharedData.GetLocalizedString("Pack-" + item.packId)
			),
			SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingCancel),
			SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingContinue)
		);
		// Recording the id arms the check in Update.
		packIdToCancelDownload = item.packId;
		packItemToCancelDownload = item;
		if (activePopup == null) {
			activePopup = cancelDownload;
			activePopup.Open();
		} else {
			queuedPopup = cancelDownload;
		}
	}

	public void CloseConfirmCancelDownload(bool sendEvent = false) {
		if (sendEvent) {
			Advt.Intance.LogAnalyticEvent(
				EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.ConfirmCancelDownloadClose
			);
		}
		packIdToCancelDownload = -1;
		packItemToCancelDownload = null;
		Close();
	}

	public void OpenFacebookLogin() {
		if (activePopup == null) {
			activePopup = faceboPopup;
			activePopup.Open();
		} else {
			queuedPopup = faceboPopup;
		}

		// Logged even when the popup is only queued and not yet visible.
		Advt.Intance.LogAnalyticEvent (
			EventNames.Popup_Showed,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.PopupName, "Facebook",
			EventParameterNames.AutoShow, "No"
		);
	}

	public void CloseFacebookLogin(bool sendEvent = false) {
		if (sendEvent) {
			Advt.Intance.LogAnalyticEvent(
				EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.FacebookLoginClose
			);
		}
		Close();
	}

	public void OpenConnectionErrorPopup() {
		connectErrorPopup.SetText(
			SharedData.GetLocalizedString(LocalizationKeys.ConnectionFailedText),
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk)
		);
		if (activePopup == null) {
			activePopup = connectErrorPopup;
			activePopup.Open();
		} else {
			queuedPopup = connectErrorPopup;
		}
	}

	public void CloseConnectionError() {
		Close(true);
	}

	public void OpenFailPicturePopup() {
		errorLoadingPicturePopup.SetText(
			string.Empty,
			SharedData.GetLocalizedString(LocalizationKeys.FailedGameboardPicture),
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk)
		);
		if (activePopup == null) {
			activePopup = errorLoadingPicturePopup;
			activePopup.Open();
		} else {
			queuedPopup = errorLoadingPicturePopup;
		}
	}

	public void CloseFailPicPopup() {
		Close(true);
	}

	public void OpenMissingCameraPopup() {
		missingCamera.SetText(
			string.Empty,
			SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk)
		);
		if (activePopup == null) {
			activePopup = missingCamera;
			activePopup.Open();
		} else {
			queuedPopup = missingCamera;
		}
	}

	public void CloseMissingCameraPopup() {
		Close(true);
	}

	/// <summary>
	/// When another popup is active, rate is queued and the active popup is closed through its own
	/// Close method, so its target field is reset and Close then opens rate straight away. Any
	/// popup already queued is replaced by rate.
	/// </summary>
	public void ForceOpenRate() {
		txtRateTitle.text = SharedData.GetLocalizedString(LocalizationKeys.RateTitle);
		txtRateText.text = SharedData.GetLocalizedString(LocalizationKeys.RateText);
		txtRateConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.RateConfirm);
		txtRateCancel.text = SharedData.GetLocalizedString(LocalizationKeys.RateCancel);
		if (activePopup == null) {
			activePopup = rate;
			activePopup.Open();
		} else {
			queuedPopup = rate;
			if (activePopup.Equals(cancelDownload)) {
				CloseConfirmCancelDownload();
			} else if (activePopup.Equals(deletePack)) {
				CloseConfirmDeletePack();
			} else if (activePopup.Equals(deleteOwn)) {
				CloseConfirmDeleteOwn();
			} else if (activePopup.Equals(deleteProgress)) {
				CloseConfirmDeleteProgress();
			} else {
				Close();
			}
		}
	}

	/// <summary>
	/// Both events are logged whatever sendEvent is, and the result is always recorded as declined.
	/// </summary>
	public void CloseRate(bool sendEvent = false) {
		Advt.Intance.LogAnalyticEvent(EventNames.RateUs_Result,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.AutoShow, "Yes",
			EventParameterNames.Result, "Declined"
		);
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.RateClose
		);
		Close();
	}

	public void OpenTerms() {
		if (activePopup == null) {
			activePopup = terms;
			activePopup.Open();
		} else {
			queuedPopup = terms;
		}
	}

	public void CloseTerms() {
		Close(true);
	}

	public void OpenAlbumUpgradePremium() {
		premiumAlbum.SetText(
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnTitle),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnText),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnBuy),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnCancel)
		);
		// Logged before the open-or-queue step, so a queued premium popup is counted as shown;
		// both premium popups report the same popup name.
		Advt.Intance.LogAnalyticEvent(
			EventNames.Popup_Showed,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.PopupName, "PremiumOwnLimit",
			EventParameterNames.AutoShow, "Yes"
		);
		if (activePopup == null) {
			activePopup = premiumAlbum;
			activePopup.Open();
		} else {
			queuedPopup = premiumAlbum;
		}
	}

	public void OpenFbUpgradePremium() {
		premiumFb.SetText(
			SharedData.GetLocalizedString(LocalizationKeys.LimitFBTitle),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnText),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnBuy),
			SharedData.GetLocalizedString(LocalizationKeys.LimitOwnCancel)
		);
		Advt.Intance.LogAnalyticEvent(
			EventNames.Popup_Showed,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.PopupName, "PremiumOwnLimit",
			EventParameterNames.AutoShow, "Yes"
		);
		if (activePopup == null) {
			activePopup = premiumFb;
			activePopup.Open();
		} else {
			queuedPopup = premiumFb;
		}
	}

	public void ClosePremium() {
		Close(true);
	}

	/// <summary>
	/// Needs an active popup, since its name is read for the event and it is then closed; calling
	/// this with nothing open throws. The analytics event is logged whatever sendEvent is.
	/// </summary>
	void Close(bool sendEvent = false) {
		Advt.Intance.LogAnalyticEvent(
			EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, activePopup.name + ButtonNames.PopupClose
		);
		AudioUtils.PlayButtonSound();
		activePopup.Close();
		activePopup = null;
		if (queuedPopup != null) {
			activePopup = queuedPopup;
			queuedPopup = null;
			activePopup.Open();
		}
	}

	/// <summary>
	/// Needs an active popup, so callers should check IsOpenedAny first. Confirm popups go through
	/// their own Close methods so their targets are reset, the terms popup ignores the back button,
	/// and any other popup is closed directly.
	/// </summary>
	public void HandleBackButton() {
		if (activePopup.Equals(cancelDownload)) {
			CloseConfirmCancelDownload(true);
		} else if (activePopup.Equals(deletePack)) {
			CloseConfirmDeletePack(true);
		} else if (activePopup.Equals(deleteOwn)) {
			CloseConfirmDeleteOwn(true);
		} else if (activePopup.Equals(deleteProgress)) {
			CloseConfirmDeleteProgress(true);
		} else if (activePopup.Equals(terms)) {
			return;
		} else {
			Close(true);
		}
	}
}
