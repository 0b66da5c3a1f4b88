/*
 * Manages the main menu's popups with one active slot and one queued slot. Each Open method fills
 * the popup's localized texts, and some also log an analytics event. The popup is then opened if
 * nothing is active; otherwise it is put in the queue, replacing anything already there. Close
 * hides the active popup and promotes the queued one, so at most two requests are kept at a time.
 * The rate popup also carries an optional continuation that is run by CloseRate, which is how
 * MainMenu delays scene loads behind it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupManagerMain : MonoBehaviour 
{
	[SerializeField] private Popup premium;
	[SerializeField] private Popup rateIt;
	[SerializeField] private Popup downloads;
	[SerializeField] private Popup about;
	[SerializeField] private Popup error;

	/// <summary>
	/// Null means no popup is showing; IsOpenedAny and every Open method test this.
	/// </summary>
	private Popup activePopup;
	/// <summary>
	/// Holds a single slot. For example, with About open, calling OpenError and then OpenPremium
	/// leaves only Premium to appear after Close.
	/// </summary>
	private Popup queuedPopup;

	/// <summary>
	/// Replaced only by a non-null argument to OpenRate, and cleared after CloseRate invokes it.
	/// </summary>
	private Action rateCloseDelegate;
		
	private void Start() 
	{
		
	}

	public bool IsOpenedAny 
	{
		get
		{
			return !(activePopup == null);
		}
	}

	public void OpenPremium() 
	{
		// The source is the fixed "Start" here, not the current view as in the other popups.
		Advt.Intance.LogAnalyticEvent (EventNames.Popup_Showed, 
			EventParameterNames.Source, "Start",
			EventParameterNames.PopupName, "Premium",
			EventParameterNames.AutoShow, "No");
		if (activePopup == null) {
			activePopup = premium;
			activePopup.Open ();
		} else {
			queuedPopup = premium;
		}
	}

	public void ClosePremium()  
	{
		// Does nothing if premium is only queued, so a queued premium popup still opens on the
		// next Close.
		if (activePopup == premium) {
			Close ();
		}
	}

	public void OpenDownloads ()
	{
		txtDownloadsHead.text = SharedData.GetLocalizedString(LocalizationKeys.UnfinishedDownloadsHead);
		txtDownloadsText.text = SharedData.GetLocalizedString(LocalizationKeys.UnfinishedDownloadsText);
		txtDownloadsBrowse.text = SharedData.GetLocalizedString(LocalizationKeys.UnfinishedDownloadsBrowse);
		txtDownloadsCancel.text = SharedData.GetLocalizedString(LocalizationKeys.UnfinishedDownloadsCancel);
		if (activePopup == null) {
			activePopup = downloads;
			activePopup.Open ();
		} else {
			queuedPopup = downloads;
		}
	}

	public void OpenAbout ()
	{
		txtAboutHead.text = SharedData.GetLocalizedString(LocalizationKeys.AboutHeared);
		// AppVersion is passed twice, filling the format string's first two placeholders with the
		// same value.
		txtAboutTitle.text = string.Format(SharedData.GetLocalizedString(LocalizationKeys.AboutTitle), GeneralSettings.AppVersion, GeneralSettings.AppVersion);
		txtAboutText.text = SharedData.GetLocalizedString(LocalizationKeys.AboutText);
		txtAboutFacebook.text =  SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonFacebook);
		txtAboutRate.text =  SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonRateApp);
		txtAboutSupport.text = SharedData.GetLocalizedString(LocalizationKeys.AboutSupport);
		txtAboutTerms.text = SharedData.GetLocalizedString(LocalizationKeys.AboutTerms); 

		Advt.Intance.LogAnalyticEvent (EventNames.Popup_Showed, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.PopupName, "About",
			EventParameterNames.AutoShow, "No");
		if (activePopup == null) {
			activePopup = about;
			activePopup.Open ();
		} else {
			queuedPopup = about;
		}
	}

	public void OpenError()
	{
		error.SetText (
			SharedData.GetLocalizedString (LocalizationKeys.ConnectionErrorText), SharedData.GetLocalizedString(LocalizationKeys.ConnectionErrorConfirm));
		if (activePopup == null) {
			activePopup = error;
			activePopup.Open ();
		} else {
			queuedPopup = error;
		}
	}

	public void CloseRate()
	{
		Advt.Intance.LogAnalyticEvent (EventNames.RateUs_Result,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.AutoShow, "Yes",
			EventParameterNames.Result, "Declined");
		// The continuation runs before the popup closes and before any queued popup is promoted.
		if (rateCloseDelegate != null) {
			rateCloseDelegate ();
			rateCloseDelegate = null;
		}
		Close ();
	}

	/// <summary>
	/// Closes the active popup; with none open it does nothing.
	/// </summary>
	public void Close() 
	{
		if (activePopup == null)
			return;
		Debug.Log ("Close" + activePopup.name);
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, activePopup.name + ButtonNames.PopupClose);
		activePopup.Close ();
		activePopup = null;
		// Promotion happens after the active popup is cleared, so a promoted popup becomes the new
		// active one.
		if (queuedPopup != null) {
			activePopup = queuedPopup;
			queuedPopup = null;
			activePopup.Open ();
		}
	}

	public void OpenRate(Action rateDelegate = null)
	{
		txtRateTitle.text = SharedData.GetLocalizedString(LocalizationKeys.RateTitle);
		txtRateText.text = SharedData.GetLocalizedString(LocalizationKeys.RateText);
		txtRateConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.RateConfirm);
		txtRateCancel.text = SharedData.GetLocalizedString(LocalizationKeys.RateCancel);

		if (rateDelegate != null) {
			rateCloseDelegate = rateDelegate;
		}
		if (activePopup == null) {
			activePopup = rateIt;
			activePopup.Open ();
		} else {
			queuedPopup = rateIt;
		}
	}

	/// <summary>
	/// Sets no texts and no continuation. When another popup is active, queuing the rate popup and
	/// then calling Close makes it show immediately, and any previously queued popup is dropped.
	/// </summary>
	public void ForceOpenRate()
	{
		if (activePopup == null) {
			activePopup = rateIt;
			activePopup.Open ();
		} else {
			queuedPopup = rateIt;
			Close ();
		}
	}

	public void HandleBackButton()
	{
		// Routing through CloseRate logs the "Declined" result and runs any pending continuation,
		// such as MainMenu's scene load.
		if (activePopup == rateIt) {
			CloseRate();
		} else {
			Close();
		}
	}

	// About popup
	[SerializeField] private Text txtAboutHead, txtAboutTitle, txtAboutText,
	txtAboutFacebook, txtAboutRate, txtAboutSupport, txtAboutTerms;

	// Downloads popup
	[SerializeField] private Text txtDownloadsHead, txtDownloadsText, txtDownloadsBrowse, 
	txtDownloadsCancel;

	// Rate popup
	[SerializeField] private Text txtRateTitle, txtRateText, 
	txtRateConfirm, txtRateCancel;

}
