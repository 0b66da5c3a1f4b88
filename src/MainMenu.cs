/*
 * Controls the main menu scene. Awake hooks the scene loader and the start-game popup's error
 * event, and hides purchase buttons for premium users or when in-app purchases are disabled. Start
 * localizes labels, logs the screen-open analytics event and starts music. After each scene load,
 * a one-frame-delayed coroutine either tries the return offer or resumes unfinished downloads,
 * then sets checkedSceneMessages. Only after that, and only while the loader is not animating,
 * does Update handle queued instant messages. Each button handler plays a click sound, logs a
 * Button_Clicked event with the current view, then acts through the popup manager, settings popup,
 * scene loader, in-app manager or SystemUtils.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using System;
using System.Security.Cryptography;

public class MainMenu : MonoBehaviour 
{
	public SceneLoader sceneLoader;
	public SettingsPopupManager settingsPopupManager;
	public PopupManagerMain popupManager;
	public OfferManager offerManager;

	public Popup startGamePopup;

	public MainData mainData;

	[SerializeField]
	private GameObject premiumButton, restoreButton;

	/// <summary>
	/// Stays false until CheckForSceneMessages finishes, so no instant message is handled before
	/// the post-load check has opened its offer or downloads popup.
	/// </summary>
	private bool checkedSceneMessages;

	private void Awake()
	{
		SharedData.StabilityLog ("mmLoaded", string.Empty);

		// A coroutine is started on every SceneLoaded event raised by this loader.
		sceneLoader.SceneLoaded += (object sender, System.EventArgs args) => 
		{
			StartCoroutine(CheckForSceneMessages());
		};

		// Expects the first child of startGamePopup to carry a StartGamePopup component. Its Error
		// event opens the error popup, which is queued if another popup is active.
		startGamePopup.transform.GetChild(0).GetComponent<StartGamePopup>().Error += (object sender, System.EventArgs args) => 
		{
			Debug.Log("err");
			popupManager.OpenError();
		};

		if (GeneralSettings.IsPremium) {
			premiumButton.SetActive (false);
		}

		// Disabled in-app purchases hide both purchase buttons whether or not the user is premium.
		if (InAppManager.InAppDisabled) {
			restoreButton.SetActive(false);
			premiumButton.SetActive(false);
		}
	}

	private void Start()
	{
		SetLocalizedStrings ();
		// The application language goes in as a user property, and the event source is the
		// previous view.
		Dictionary<string, string> eventParams = new Dictionary<string, string> ();
		eventParams.Add(EventUserPropertiesNames.Application_Language, UPJPlugin.upjGetDisplayLocale());
		EventManager.ViewChanged ("Start");
		Advt.Intance.LogAnalyticEventWithProperties(EventNames.Screen_Start_Opened, eventParams, EventParameterNames.Source, EventManager.lastView);
		AudioUtils.PlayMusic ();
		// The label shows "Id: " followed by the identifier from mainData.
		aboutId.text = "Id: " + this.mainData.GetAppIdentifier ();
		GeneralSettings.CalibratePixelDragThreshold ();
	}
		
	private IEnumerator CheckForSceneMessages() {
		// Waits one frame before checking, instead of running inside the SceneLoaded callback.
		yield return 0;
		// The branches are exclusive: coming back from the select scene tries the "return_to_main"
		// offer and skips the unfinished-pack check for this load.
		if (SceneLoader.lastScene == SceneLoader.selectScene) {
			offerManager.TryOpenPosition("return_to_main");
		} else if (mainData.HasUnfinishedPacks ()) {
			popupManager.OpenDownloads ();
			mainData.RestartDownloads ();
		}
		// Set even when neither branch ran, which opens the gate in CanHandlerMessage.
		checkedSceneMessages = true;
	}

	private void Update () {
		CheckForInstantMessages ();
	}

	public void OnPlayClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Play);

		// When the rate popup is due, loading the select scene is deferred to its close delegate.
		// PopupManagerMain runs that delegate only from CloseRate, which the back button also
		// reaches while the rate popup is active.
		if (GeneralSettings.CheckShowRatePopup ()) {
			popupManager.OpenRate (() => {
				sceneLoader.LoadScene (SceneLoader.selectScene);
			}); 
		} else {
			sceneLoader.LoadScene (SceneLoader.selectScene);
		}

	}
		
	public void OnSettingsClick() {
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Settings);
		settingsPopupManager.Open ();
	}

	public void OnSettingsCloseClick() {
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.SettingsClose);
		settingsPopupManager.Close ();
	}

	public void OnPremiumPopupClick()
	{
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Premium);
		AudioUtils.PlayButtonSound ();
		popupManager.OpenPremium ();
	}

	public void OnPremiumBuyClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.SourcePrevious, EventManager.lastView,
			EventParameterNames.ButtonName, ButtonNames.PremiumBuy);
		// Passes source, previous source and AutoShow "No" as name/value pairs, matching the
		// analytics call above.
		InAppManager.InAppPremiumUpgrade(
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.SourcePrevious, EventManager.lastView,
			EventParameterNames.AutoShow, "No");
	}

	public void OnConfirmRateAppClick() 
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.RateConfirm);
		SystemUtils.OpenAppRatePage ();
	}

	public void OnBrwoseFailedPackClick() 
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.BrowseDownloads);
		// Adds a FailedPacks scene message first, then loads the select scene.
		Messenger.AddSceneMessage(SceneMessageType.FailedPacks);
		sceneLoader.LoadScene (SceneLoader.selectScene);
	}

	public void OnSettingsRateClick() 
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.SettingsRate);
		SystemUtils.OpenAppPage (false);
	}


	public void OnSettingsRestoreClick() 
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Restore);
		mainData.RestorePurchase();
	}

	public void OnSettingsShareClick() 
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Share);
		SystemUtils.ShareAppLink ();
	}

	public void OnLanguageChanged ()
	{
		// Loads the main scene again. A fresh load runs Start, which reapplies SetLocalizedStrings
		// in the new language.
		this.sceneLoader.LoadScene(SceneLoader.mainScene);
	}

	public void OnSettingsEmailClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.ShareEmail);
		// The recipient is empty and the subject is fixed. The body is the email text and the
		// store link joined by a single space.
		SystemUtils.SendEmail (string.Empty, "Jigsaw Collection", ConstantData.EmailBody + " " + ConstantData.StoreLinkToApp);
	}

	public void OnAboutClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.About);
		popupManager.OpenAbout ();
	}

	public void OnAboutFacebookClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.AboutFacebook);
		SystemUtils.OpenFacebookPage ();
	}

	public void OnAboutTwitterClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.AboutTwitter);
		SystemUtils.OpenTwitterPage ();
	}		

	public void OnAboutMarketClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.AboutGooglePlay);
		SystemUtils.OpenAppPage (false);
	}

	public void OnAboutSupportClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.AboutSupport);
		SystemUtils.SendEmailSupport ();
	}

	public void OnAboutTermsClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.AboutTerms);
		SystemUtils.OpenTerms ();
	}

	public void OnPlayDailyClick()
	{
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Play);
		// Forwards to the StartGamePopup found under startGamePopup and logs the same Play button
		// name as OnPlayClick.
		startGamePopup.GetComponentInChildren<StartGamePopup> ().PlayClick ();
	}

	public void OnDailyPackClick(DailyItem item)
	{
		// Clicks are ignored until the item reports IsInited.
		if (item.IsInited) {
			AudioUtils.PlayButtonSound ();
			Advt.Intance.LogAnalyticEvent (EventNames.Button_Clicked, 
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.Daily);
			if (GeneralSettings.CheckShowRatePopup ()) {
				// The daily config is set only when the rate popup closes through CloseRate, so
				// the board config and the popup open together in either branch.
				popupManager.OpenRate (() => {
					GameboardSettings.SetDailyItemConfig (item.FullImagePath, item.Id);
					startGamePopup.Open ();
				});
			} else {
				GameboardSettings.SetDailyItemConfig (item.FullImagePath, item.Id);
				startGamePopup.Open ();
			}
		}
	}

	/// <summary>
	/// Plays the click sound with no analytics, for UI events that need only the sound.
	/// </summary>
	public void PlayButtonSound()
	{
		AudioUtils.PlayButtonSound ();
	}


	// messaging handler
	private bool CanHandlerMessage()
	{
		// Messages wait while a scene transition animates or before the post-load check has run.
		return !sceneLoader.IsAnimating && checkedSceneMessages;
	}

	private void CheckForInstantMessages()
	{
		// Polled every frame. A message is handled at most once, because it is cleared after the
		// switch.
		if (Messenger.CurrentInstantMessage != null && CanHandlerMessage ())
		{
			Debug.Log("Received instant message");
			switch (Messenger.CurrentInstantMessage.type) 
			{
			// Gift, News, Category and Pack all add a matching scene message and load the store
			// scene. RateApp and Offer act in this scene.
			case InstantMessageType.Gift:
				// The gift code starts loading content before the store scene gets the same value
				// as a scene message.
				mainData.ContentLoadGiftCode(Messenger.CurrentInstantMessage.value);
				Messenger.AddSceneMessage(SceneMessageType.Gift, Messenger.CurrentInstantMessage.value);
				sceneLoader.LoadScene(SceneLoader.storeScene);
				break;
			case InstantMessageType.News:
				Messenger.AddSceneMessage(SceneMessageType.News);
				sceneLoader.LoadScene(SceneLoader.storeScene);
				break;
			case InstantMessageType.Category:
				Messenger.AddSceneMessage(SceneMessageType.Category, Messenger.CurrentInstantMessage.value);
				sceneLoader.LoadScene(SceneLoader.storeScene);
				break;
			case InstantMessageType.Pack:
				// The Pack message's value is converted to an int before it is queued.
				Messenger.AddSceneMessage(SceneMessageType.Pack, Messenger.CurrentInstantMessage.GetIntValue());
				sceneLoader.LoadScene(SceneLoader.storeScene);
				break;
			case InstantMessageType.RateApp:
				// Unlike OpenRate, this closes whatever popup is active so the rate popup shows at
				// once, and it sets no continuation.
				popupManager.ForceOpenRate();
				break;
			case InstantMessageType.Offer:
				offerManager.Open (Messenger.CurrentInstantMessage.value);
				break;
			}
			// Runs for any message type, so a type not matched by the switch is dropped.
			Messenger.ClearInstantMessage();
		}
	}


	/// <summary>
	/// Also called again from Start after each load of the main scene.
	/// </summary>
	public void SetLocalizedStrings() 
	{
		lblButtonPlay.text = SharedData.GetLocalizedString(LocalizationKeys.MainPlay);
		lblButtonPremium.text = SharedData.GetLocalizedString(LocalizationKeys.MainPremium);
	}


	// About popup
	[SerializeField] private Text aboutId;

	// Translatable Texts
	[SerializeField] private Text lblButtonPlay, lblButtonPremium;
}
