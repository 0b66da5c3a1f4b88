/*
 * Drives the store scene: it starts an asynchronous store-content load, polls it each frame in
 * Update, and on completion parses the returned JSON into StoreData and hands the parsed arrays to
 * the main page, featured strip and category toggle views. The panel components are wired to each
 * other through events in Awake, so the downloaded-content panel hides while offers or a pack
 * preview are open. Scene messages waiting at startup are handled once, two frames after the first
 * successful load. Instant messages are then polled every frame, but only after that startup pass
 * has run and while the scene loader is not animating. Button handlers log analytics, play a sound
 * and route to the matching panel, purchase path or scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreMenu : MonoBehaviour {

    /// <summary>
    /// When set, a completed load pushes whatever is already held in storeData to the views instead
    /// of parsing JSON, and a fake load handle is created half a second after Start.
    /// </summary>
    public bool fakeStore;
	public SceneLoader sceneLoader;
	public StoreData storeData;

	public CategoriesToggleController categoriesToggle;
	public StoreMainPage storeMainPage;
	public CategoriesStore categories;
	public FeaturedStore featured;
	public PackPreviewStore packPreview;
	public StoreSidePopups sidePopups;
	public FacebookStorePopup facebookPopup;

	public PopupManagerStore popupManager;
	public OfferManager offerManager;
    public GSInstantiatePool loadingIndcatorPool;
    public StoreDownloadedContent downloadedContent;
    public AchievementAnimController achievementAnim;

    /// <summary>
    /// Stays active from scene start until the first successful content load, when Update turns it
    /// off.
    /// </summary>
    public GameObject startLoadTouchBlock;

    public GameObject restoreButton;
    [SerializeField]
    private Text lblRestoreButton;
    public Text txtStoreDownloadsHint;

    /// <summary>
    /// Handle of the load currently in progress; IntPtr.Zero means nothing is being polled. Start
    /// and MainCategoryOpen set it, and Update clears it once ContentState reports completion.
    /// </summary>
    IntPtr loadObjectStore;
	/// <summary>
	/// Set after the first successful load so that later reloads, such as those from
	/// MainCategoryOpen, do not run CheckSceneMessages again.
	/// </summary>
	bool reloadingStore = false;
	/// <summary>
	/// Category currently shown; 0 stands for the main page, which every open/close decision below
	/// compares against.
	/// </summary>
	int openedCategoryId;
	/// <summary>
	/// Gate for CanHandlerMessage: instant messages are held back until the startup scene messages
	/// have been processed.
	/// </summary>
	bool checkedSceneMessages;

    /// <summary>
    /// Publishes the loading-indicator pool through the static LoadIndicator.activePool, which
    /// OnDestroy resets to null, and subscribes to the component events before any of them can
    /// fire.
    /// </summary>
    void Awake () {
        SharedData.StabilityLog("storeLoaded", string.Empty);
        LoadIndicator.activePool = loadingIndcatorPool;

        // A page-load failure in either the category list or the pack preview opens the same
        // fail-store confirmation.
        categories.ErrorLoadingPage += OnErrorLoadingPage;
        packPreview.ErrorLoadingPage += OnErrorLoadingPage;
		// The downloaded-content panel is hidden while an offer or a pack preview is on screen and
		// shown again when that view closes.
		offerManager.OnOffersClosing += (sender, args) => {
		    downloadedContent.ShowContent ();
		};
		offerManager.OnOffersOpened += (sender, args) => {
		    downloadedContent.HideContent ();
		};
		packPreview.OnOpenedPreview += (sender, args) => {
		    downloadedContent.HideContent ();
		};
		packPreview.OnClosingPreview += (sender, args) => {
		    downloadedContent.ShowContent ();
		};
		// Closing a preview also re-logs the store as the current view, the same call Start makes.
		packPreview.OnClosingPreview += (sender, args) => {
		    StoreViewOpened ();
		};

		// Gift packs arriving from the Facebook popup are ignored until CanHandlerMessage allows;
		// otherwise the store returns to the main page and the gift content is shown, either by
		// opening the popup through the side popups or by refreshing it if it is already open.
		facebookPopup.GiftPacksLoaded += (sender, args) => {
			if (CanHandlerMessage ()) {
				MainCategoryOpen ("External");
			    popupManager.CloseFacebook (false);
			    if (!facebookPopup.IsOpened) {
			        sidePopups.FacebookClick (false);
			    } else {
			        facebookPopup.UpdateContent ();
			    }
			}
		};

        // The restore-purchases button is only meaningful with in-app purchases enabled.
        if(InAppManager.InAppDisabled)
            restoreButton.SetActive(false);
	}

    void OnErrorLoadingPage (object sender, EventArgs eventArgs) {
        popupManager.OpenConfirmFailStore ();
    }

    void Start () {
        SetLocalizedTexts ();
		StoreViewOpened ();
		StartCoroutine(HideUnusedScreens ());
		// Starts the real load; Update polls the returned handle until ContentState reports it
		// finished.
		loadObjectStore = storeData.ContentLoadStore ();
		GeneralSettings.CalibratePixelDragThreshold ();

		// In fake mode, FakeStoreRespDelay writes a non-zero handle after 0.5 seconds so that
		// Update's completion path runs.
		if (fakeStore) {
			StartCoroutine (FakeStoreRespDelay(0.5f));
		}
	}

    /// <summary>
    /// CheckForInstantMessages runs on every frame, whether or not a load is pending.
    /// </summary>
    void Update () {
        if (loadObjectStore != IntPtr.Zero) {
            IntPtr contentStore = IntPtr.Zero;
            int state = 0;
            // ContentState returns true once the load is finished, filling contentStore with the
            // JSON pointer and state with a stamp that SetContentJson passes on to the parsers.
            if (storeData.ContentState (loadObjectStore, ref contentStore, ref state)) {
                // Cleared first, so a finished load is handled exactly once even if the later
                // steps fail.
                loadObjectStore = IntPtr.Zero;
				// Fake mode skips both JSON parsing and the touch-block removal and returns before
				// CheckForInstantMessages on this frame.
				if (fakeStore) {
					storeMainPage.SetMainPageContent (storeData.cellInfo);
					featured.SetFeaturedContent (storeData.featured);
					categoriesToggle.SetToggleContent (storeData.toggleInfo);
					StartCoroutine (CheckSceneMessages ());
					return;
                } else if(contentStore != IntPtr.Zero) {
                    LORRONEXJson jStore = new LORRONEXJson(contentStore);
                    if (SetContentJson(jStore, state)) {
                        // Only the first successful load runs the startup scene-message pass;
                        // reloads just refresh the views.
                        if (!reloadingStore) {
                            StartCoroutine(CheckSceneMessages());
                            reloadingStore = true;
                        }
                        HelpManager.Instance.TryShowStore (HelpManager.StoreHelpState.CategoryAndPack);
                        startLoadTouchBlock.SetActive (false);
                    } else {
                        ShowFailLoadStorePopup();
                    }
                } else {
                    ShowFailLoadStorePopup();
                }
            }
        }
		CheckForInstantMessages ();
	}

	/// <summary>
	/// Waits two frames before reading the pending messages, so the views filled in this frame have
	/// a chance to update first. Each message is cleared after its switch, which stops it from
	/// being handled again; type values with no case are still cleared.
	/// </summary>
	IEnumerator CheckSceneMessages () {
		yield return 0;
		yield return 0;
		if (Messenger.CurrentSceneMessage != null) {
			switch (Messenger.CurrentSceneMessage.type) {
			case SceneMessageType.Category:
				OnMessageOpenCategory (Messenger.CurrentSceneMessage.strValue);
				break;
			case SceneMessageType.Pack:
				packPreview.Open (Messenger.CurrentSceneMessage.value);
				break;
			case SceneMessageType.Gift:
				facebookPopup.LoadGift (Messenger.CurrentSceneMessage.strValue);
				break;
			case SceneMessageType.News:
				sidePopups.NewsClick (false);
				break;
			} 

			Messenger.ClearSceneMessage ();
		}

		// The secondary message is read and cleared independently of the primary one, so both can
		// be handled in the same pass.
		if (Messenger.SecondarySceneMessage != null) {
			switch (Messenger.SecondarySceneMessage.type) {
				case SceneMessageType.Terms:
					popupManager.OpenTerms();
					break;
			}
			Messenger.SecondarySceneMessage = null;
		}

		// The "store" offer position is tried after the messages, whether or not any were present.
		offerManager.TryOpenPosition ("store");

		// From here on CanHandlerMessage can return true and instant messages begin to be
		// processed.
		checkedSceneMessages = true;
	}

	/// <summary>
	/// ViewChanged is called first and the analytics event is logged afterwards, passing
	/// EventManager.lastView as the source.
	/// </summary>
	public void StoreViewOpened () {
		EventManager.ViewChanged ("Store");
		Advt.Intance.LogAnalyticEvent (EventNames.Screen_Store_Opened,
			EventParameterNames.Source, EventManager.lastView);
	}

	void OnDestroy() {
        LoadIndicator.activePool = null;
    }

	/// <summary>
	/// Stands in for a finished native load: Update sees a non-zero handle and asks storeData for
	/// its state.
	/// </summary>
	IEnumerator FakeStoreRespDelay (float seconds) {
		yield return new WaitForSeconds (seconds);
		loadObjectStore = new IntPtr (1);
	}

    /// <summary>
    /// Stops the main-page loading indicator before the failure popup opens, so the two are not
    /// shown together.
    /// </summary>
    void ShowFailLoadStorePopup () {
        storeMainPage.StopLoadingIndicator ();
        popupManager.OpenConfirmFailStore ();
    }

	/// <summary>
	/// Returns true only when both the category cells and the toggle entries are non-empty; the
	/// views are filled only in that case, but the storeData fields are assigned either way.
	/// </summary>
	bool SetContentJson (LORRONEXJson jStore, int stamp) {
		LORRONEXJson jFeatured = jStore["featured"];
		LORRONEXJson jFeaturedSettings = jStore["featured_settings"];
		LORRONEXJson jCategories = jStore["categories"];
		LORRONEXJson jMainCategories = jStore["main_categories"];
		// Main categories are parsed first because the toggle parser takes the resulting cellInfo
		// as input.
		storeData.cellInfo = RequestData.ParseMainCategoriesResponce(jMainCategories, stamp);
		storeData.featured = FilterFeatured (RequestData.ParseFeaturedContentJson(jFeatured, stamp), jFeaturedSettings);
		storeData.toggleInfo = RequestData.ParseCategoriesToggleResponce(jCategories, storeData.cellInfo);
		// Example: a response with three main categories but an empty categories node gives
		// toggleInfo.Length 0, so the method returns false and Update shows the fail popup.
		if (storeData.toggleInfo.Length > 0 && storeData.cellInfo.Length > 0) {
			StartCoroutine (LoadPackPrices (storeData.cellInfo));
			featured.SetFeaturedContent (storeData.featured);
			categoriesToggle.SetToggleContent (storeData.toggleInfo);
			storeMainPage.SetMainPageContent (storeData.cellInfo);

            return true;
		} else {
            return false;
        }
	}

    /// <summary>
    /// Waits until the end of the frame, then gathers the purchase ids of paid packs across all
    /// category cells and asks SharedData for their prices in a single request.
    /// </summary>
    IEnumerator LoadPackPrices (CategoryCellItem.CategoryCellInfo[] cellInfo) {
        yield return new WaitForEndOfFrame ();
        List<string> inappList = new List<string> ();
        for (int i = 0; i < cellInfo.Length; i++) {
            for (int j = 0; j < cellInfo[i].packInfos.Length; j++) {
                // Packs with a price of 0 are left out, so a store made only of free packs sends
                // no request at all.
                if (cellInfo[i].packInfos[j].app_store_price > 0) {
                    inappList.Add (cellInfo[i].packInfos[j].purchseId);
                }
            }
        }
        if (inappList.Count > 0) {
            SharedData.LoadInappPrice (inappList, delegateInAppPricesLoaded, false);
        }
    }

    /// <summary>
    /// Marked for native callback through MonoPInvokeCallback with the plugin's delegate type; it
    /// only writes a log line.
    /// </summary>
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateInAppPricesLoaded))]
    public void delegateInAppPricesLoaded(System.IntPtr price_json)
    {
		Debug.Log ("MainPageStore prices loaded");
    }

	#region Featured	

	/// <summary>
	/// Caps the featured list at GeneralSettings.FeaturedLimit, first updating that limit from the
	/// "limit" field of featured_settings when that field is present.
	/// </summary>
	FeaturedItem.FeaturedItemInfo[] FilterFeatured (FeaturedItem.FeaturedItemInfo[] featuredItems, LORRONEXJson jFeaturedSettings) {
		// Any exception while reading the settings is swallowed, and the current FeaturedLimit
		// stays in effect.
		try {
			if (!jFeaturedSettings.isNull) {
				if (!jFeaturedSettings ["limit"].isNull) {
					GeneralSettings.FeaturedLimit = jFeaturedSettings ["limit"].asInt;
				}
			}
		} catch { }
		// maxCount is the smaller of the item count and the limit: 8 items with a limit of 5 gives
		// 5, and 3 items with a limit of 5 gives 3.
		int maxCount = featuredItems.Length < GeneralSettings.FeaturedLimit ? featuredItems.Length : GeneralSettings.FeaturedLimit;
		List<PackItem.PackInfo> packInfos = storeData.SelectPackList ();
		List<FeaturedItem.FeaturedItemInfo> featuredList = new List<FeaturedItem.FeaturedItemInfo> ();
		// Items are scanned in order and only added items count toward maxCount, so a skipped item
		// lets the scan continue further down the array.
		for (int i = 0; i < featuredItems.Length && featuredList.Count < maxCount; i++) {
			PackItem.PackInfo pack = storeData.GetPackInfoById (featuredItems [i].id);

            if (pack == null) {
                featuredList.Add (featuredItems[i]);
            }
        }

		return featuredList.ToArray ();
	}
	#endregion

	#region SceneLogic
	/// <summary>
	/// Lets the panels run for two frames before deactivating the preview and the category screens.
	/// </summary>
	IEnumerator HideUnusedScreens () {
		yield return 0;
		yield return 0;
        packPreview.Deactivate ();
		categories.Deactivate ();
        yield return null;
	}

	public void OnCategoryTabClick (CategoryTabItem categoryTabItem) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.CategoryTab);

		// Re-clicking the open category does nothing beyond the analytics event.
		if (categoryTabItem.categoryId != openedCategoryId) {
			AudioUtils.PlayButtonSound ();
			Debug.Log ("on " + categoryTabItem.categoryId);
			CategoryOpen (categoryTabItem.categoryId, "RibbonMenu");
		}
	}

	public void OnCategoryTabMainPageClick (CategoryTabItem categoryTabItem) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.CategorySeeAll);

		AudioUtils.PlayButtonSound ();
		CategoryOpen (categoryTabItem.categoryId, "SeeAll");
	}

	public void OnMainCategoryClick() {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.CategoryMain);

		// Only leaves a category; on the main page the click is just logged.
		if (openedCategoryId != 0) {
			AudioUtils.PlayButtonSound ();
			MainCategoryOpen("RibbonMenu");
		}
	}

	public void OnFeaturingClick (FeaturedItem item) {
		AudioUtils.PlayButtonSound ();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Featured);

		// Pack featurings open the preview and also log the featured position; URL featurings open
		// the link; any other type only logs the click.
		if (item.Type == FeaturedItem.FeaturedType.Pack) {
			packPreview.Open (item.packId);
			Advt.Intance.LogAnalyticEvent(EventNames.Feature_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.FeatureId, item.packId.ToString(),
				EventParameterNames.Position, storeData.GetFeaturedPosition (item.packId).ToString());
		} else if (item.Type == FeaturedItem.FeaturedType.Url) {
			SystemUtils.OpenUrl (item.url);
		}
	}

	public void OnPackClick (StorePackItem packItem) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Pack);

		AudioUtils.PlayButtonSound ();
		packPreview.Open (packItem.packId);
	}

	public void OnPackBuyClick (StorePackItem packItem) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.PackBuy);

		AudioUtils.PlayButtonSound ();
		// The label tag is the second word only when labels holds exactly two space-separated
		// words: "a b" gives "b", while "a" or "a b c" gives "None".
		string[] tagSplit = packItem.packInfo.labels.Split (' ');
		string packTag = (tagSplit.Length == 2) ? tagSplit [1] : "None";

		// Free packs skip the store purchase: started and completed are logged back to back and
		// the download begins right away; paid packs pass the same analytics parameters to
		// InAppManager.Purchase.
		if (packItem.IsFreePack) {
			Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Pack_Started,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.SourcePrevious, EventManager.lastView,
				EventParameterNames.PackId, packItem.packInfo.id.ToString(),
				EventParameterNames.PackName, packItem.packInfo.name,
				EventParameterNames.Free, "Yes",
				EventParameterNames.Label, SystemUtils.CapitalizeString(packTag),
				EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
				EventParameterNames.Featured, "None",
				EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());

			// The achievement check counts this download, so it runs once, before the Completed event.
			achievementAnim.SetContent (AchievementsManager.Instance.CheckStoreFreePackAchievements (), null);
			
			Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Pack_Completed,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.SourcePrevious, EventManager.lastView,
				EventParameterNames.PackId, packItem.packInfo.id.ToString(),
				EventParameterNames.PackName, packItem.packInfo.name,
				EventParameterNames.Free, "Yes",
				EventParameterNames.Label, SystemUtils.CapitalizeString(packTag),
				EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
				EventParameterNames.Featured, "None",
				EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());

			// The download counter is updated before the download is requested.
			EventManager.TrackDownloadsCount ();
			storeData.DownloadPack (packItem.packId);
		} else {
            InAppManager.Purchase (
				packItem.PurchaseId,
				packItem.packInfo.app_store_price.ToString(),
				InAppManager.PurchaseType.Pack,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.SourcePrevious, EventManager.lastView,
				EventParameterNames.PackId, packItem.packInfo.id.ToString(),
				EventParameterNames.PackName, packItem.packInfo.name,
				EventParameterNames.Free, "No",
				EventParameterNames.Label, SystemUtils.CapitalizeString(packTag),
				EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
				EventParameterNames.Featured, "None",
				EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());
		}
	}

	/// <summary>
	/// Buy-pack counterpart of the free-pack achievement check done in OnPackBuyClick.
	/// </summary>
	public void CheckBuyAchivement() {
		achievementAnim.SetContent (AchievementsManager.Instance.CheckStoreBuyPackAchievements (), null);
	}

	public void OnPackPlayClick (StorePackItem packItem) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.PackPlay);

		AudioUtils.PlayButtonSound ();

		// Queues a Pack scene message so the select scene receives the pack id after loading.
		Messenger.AddSceneMessage (SceneMessageType.Pack, packItem.packId);
		sceneLoader.LoadScene (SceneLoader.selectScene);
	}

	public void OnBackToSelectClick () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Back);

		AudioUtils.PlayButtonSound ();
		sceneLoader.LoadScene (SceneLoader.selectScene);
	}

	public void OnFacebookSeeMoreClick () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.FacebookSeeMore);

		AudioUtils.PlayButtonSound ();
		SystemUtils.OpenFacebookPage ();
	}

	public void OnOfferButtonClick () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.OfferButton);

		AudioUtils.PlayButtonSound ();
		offerManager.Open();
	}

	public void OnNewsItemClick (NewsItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.NewsItem);

		Advt.Intance.LogAnalyticEvent(EventNames.News_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.NewsType, item.newsType.ToString(),
			EventParameterNames.Item_Id, item.GetStringValue());

		AudioUtils.PlayButtonSound ();
		// Text news items do nothing beyond the two analytics events and the sound.
		switch (item.newsType) {
		case NewsItem.NewsType.Pack:
			packPreview.Open(item.GetIntValue ());
			break;
		case NewsItem.NewsType.Category:
			categories.Open(item.GetIntValue ());
			break;
		case NewsItem.NewsType.Offer:
			offerManager.Open(item.GetStringValue ());
			break;
		case NewsItem.NewsType.Link:
			SystemUtils.OpenUrl (item.GetStringValue ());
            break;
        case NewsItem.NewsType.Text:
			break;
		}
	}

	public void OnDlPackClick (DownloadItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.DownloadPopup);

		AudioUtils.PlayButtonSound ();
		packPreview.Open(item.packId);
	}

	public void OnDlPackCancel (DownloadItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemCancel);

		AudioUtils.PlayButtonSound ();
		popupManager.OpenConfirmCancelDownload (item);
	}

	public void OnDlPackPause (DownloadItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemPause);

		AudioUtils.PlayButtonSound ();
		storeData.PauseDownload (item.packId);
	}

	public void OnDlPackResume (DownloadItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemResume);

		AudioUtils.PlayButtonSound ();
		storeData.ResumeDownload (item.packId);
	}

	public void OnGiftPackClick (NewsItem item) {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.GiftPack);

		AudioUtils.PlayButtonSound();
		packPreview.Open(item.GetIntValue ());
		
	}
	
	public void OnPackRestoreClick() {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Restore);

		AudioUtils.PlayButtonSound();
		popupManager.OpenRestorePopup();

	}

	public void OnConfirmRestoreClick() {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.RestartConfirm);
		storeData.RestorePurchase();
	}

	public void OnPackPreviewBackClick () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.Back);

		AudioUtils.PlayButtonSound ();
		packPreview.Close ();
	}

	public void OnConfirmQuitStoreClick () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.ConnectionErrorConfirm);

		AudioUtils.PlayButtonSound();
		sceneLoader.LoadScene (SceneLoader.selectScene);
	}

	public void OnConfirmCancelDownload () {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.DownloadCancelConfirm);

		AudioUtils.PlayButtonSound();
		// Cancels the pack id held by popupManager, not a value passed in, then closes the
		// confirmation.
		storeData.CancelDownload (popupManager.packIdToCancelDownload);
		popupManager.CloseConfirmCancelDownload (false);
	}

	public void OnConfirmRateAppClick() {
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
			EventParameterNames.Source, EventManager.currentView,
			EventParameterNames.ButtonName, ButtonNames.RateConfirm);

		AudioUtils.PlayButtonSound();
		SystemUtils.OpenAppRatePage();
	}

	#endregion

	#region ScreenLogic
	/// <summary>
	/// Takes a category given as a numeric id or as a name. When parsing fails and cellInfo is
	/// still null, int.TryParse has set categoryId to 0, so the request falls through to the main
	/// page.
	/// </summary>
	void OnMessageOpenCategory (string cat) {
		int categoryId;
		// Example: "12" gives id 12; a name is looked up through storeData.GetCategoryIdByName.
		bool parsed = int.TryParse (cat, out categoryId);
		if (!parsed && storeData.cellInfo != null) {
			categoryId = storeData.GetCategoryIdByName (cat);
		} 
		if (categoryId != openedCategoryId) {
			// An id of 0 or one not present in the store is sent to the main page, and only when a
			// category is currently open, which avoids reloading the main page when it is already
			// showing.
			if (categoryId == 0 || !storeData.IsCategoryPresent (categoryId)) {
				if (openedCategoryId != 0) {
					MainCategoryOpen ("External");
				}
			} else {
				CategoryOpen (categoryId, "External");
			}
		}
	}

	/// <summary>
	/// Besides switching panels, this starts a new content load, so Update refreshes the main page
	/// once it completes; reloadingStore keeps that reload from repeating the scene-message pass.
	/// </summary>
	void MainCategoryOpen (string trigger = "") {
		Advt.Intance.LogAnalyticEvent(EventNames.Store_Category_Selected,
			EventParameterNames.CategoryId, "0",
			EventParameterNames.Trigger, trigger);

		openedCategoryId = 0;
		categories.Close ();
		storeMainPage.Open ();
		loadObjectStore = storeData.ContentLoadStore ();
	}

	/// <summary>
	/// The main page is closed only when it is the current screen (openedCategoryId 0); switching
	/// between two categories leaves it untouched.
	/// </summary>
	void CategoryOpen (int catId, string trigger = "") {
		Advt.Intance.LogAnalyticEvent(EventNames.Store_Category_Selected,
			EventParameterNames.CategoryId, catId.ToString(),
			EventParameterNames.Trigger, trigger);

		if (openedCategoryId == 0) {
			storeMainPage.Close ();
		}
		openedCategoryId = catId;
		categoriesToggle.HightlightCategory (catId);
		categories.Open (catId);
	}

	/// <summary>
	/// Both conditions are needed: no scene transition running, and the startup scene messages
	/// already processed.
	/// </summary>
	bool CanHandlerMessage () {
		return !sceneLoader.IsAnimating && checkedSceneMessages;
	}

	/// <summary>
	/// Called from Update, so a pending instant message waits frame by frame until
	/// CanHandlerMessage allows it, then is handled once and cleared; type values with no case are
	/// cleared unhandled.
	/// </summary>
	void CheckForInstantMessages () {
		if (Messenger.CurrentInstantMessage != null && CanHandlerMessage()) {
			switch (Messenger.CurrentInstantMessage.type) {
			case InstantMessageType.Gift:
				facebookPopup.LoadGift (Messenger.CurrentInstantMessage.value);
				break;
			case InstantMessageType.News:
				sidePopups.NewsClick (false);
				break;
			case InstantMessageType.Category:
				OnMessageOpenCategory (Messenger.CurrentInstantMessage.value);
				break;
			case InstantMessageType.Pack:
				packPreview.Open (Messenger.CurrentInstantMessage.GetIntValue());
				break;
			case InstantMessageType.RateApp:
				popupManager.ForceOpenRate ();
				break;
			case InstantMessageType.Offer:
				offerManager.Open(Messenger.CurrentInstantMessage.value);
				break;
			}
			Messenger.ClearInstantMessage ();
		}
	}

	#endregion

    /// <summary>
    /// Called from Start before anything else, filling the downloads hint and the restore button
    /// label from the localization table.
    /// </summary>
    public void SetLocalizedTexts () {
        txtStoreDownloadsHint.text = SharedData.GetLocalizedString (LocalizationKeys.TipsStoreDownloads);
        lblRestoreButton.text = SharedData.GetLocalizedString (LocalizationKeys.ButtonRestorePurchases);
    }
}
