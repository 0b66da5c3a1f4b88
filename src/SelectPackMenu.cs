/*
 * Drives the pack selection screen. Awake wires the child panels and popups together, and public
 * handlers respond to the screen's buttons and tab toggles. The categories, progress and own
 * panels are switched through selectPackState, which the toggle handlers also read to decide which
 * panel to close when a toggle turns off. After Start, one coroutine consumes any scene message
 * the previous scene left in Messenger, tries an interstitial or an offer, and only then sets
 * checkedSceneMessages. Update polls for instant messages but acts on them only after that flag is
 * set and no scene transition is animating. Many handlers pass data to another scene by queuing a
 * Messenger scene message before loading that scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отвечает за переключение между табами, и обработку событий на странице select.
/// </summary>
public class SelectPackMenu : MonoBehaviour
{
    public CategoriesSelectPack categories;
    public ProgressSelectPack progress;
    public OwnSelectPack own;
    public PackPreview packPreview;
	public SelectSidePopups sidePopups;
    public PopupManagerSelect popupManager;
    public Popup startGamePopup;
    public OfferManager offerManager;
    public SceneLoader sceneLoader;
	/// <summary>
	/// Published as LoadIndicator.activePool in Awake and reset to null in OnDestroy, so loading
	/// indicators use this scene's pool only while the menu exists.
	/// </summary>
	public GSInstantiatePool loadingIndcatorPool;
    /// <summary>
    /// Parent of the tab bar. While offers are open it is moved off-screen instead of being
    /// deactivated.
    /// </summary>
    public RectTransform tabsRoot;
    public Toggle ownTabToggle;
    public Toggle progressTabToggle;

    /// <summary>
    /// Taken from this same GameObject in Awake, so a SelectData component must sit next to this
    /// one.
    /// </summary>
    private SelectData selectData;
    /// <summary>
    /// Names the tab that is currently open. It starts at Categories, the enum's first value, which
    /// matches HideUnusedScreens leaving only the categories panel open.
    /// </summary>
    private SelectPackState selectPackState;

    /// <summary>
    /// Stays false until CheckSceneMessages has run to its end. CanHandlerMessage reads it, so
    /// instant messages wait for the scene messages and the opening ad attempt.
    /// </summary>
    private bool checkedSceneMessages;

    [SerializeField]
    private Text lblCategoriesButton;
    [SerializeField]
    private Text lblInProgressButton;
    [SerializeField]
    private Text lblOwnButton;
    [SerializeField]
    private Text lblStoreButton;
    [SerializeField]
    private Text lblOffersButton;

    void Awake()
    { 
        SharedData.StabilityLog("selectLoaded", string.Empty);
		LoadIndicator.activePool = loadingIndcatorPool;
        
        selectData = GetComponent<SelectData>();
        // The preview and the categories panel replace each other: opening a preview closes
        // categories, and closing it reopens them.
        packPreview.OnOpenedPreview += (sender, args) =>
        {
            categories.Close();
        };

        packPreview.OnClosingPreview += (sender, args) =>
        {
            categories.Open();
        };

        // While offers are shown, HideSelectPackTabs pushes the tab bar down, and
        // ShowSelectPackTabs restores it when the offers start closing.
        offerManager.OnOffersOpened += (sender, args) =>
        {
            HideSelectPackTabs();
        };

        offerManager.OnOffersClosing += (sender, args) =>
        {
            ShowSelectPackTabs();
        };

        own.connectionError += (sender, args) =>
        {
            popupManager.OpenConnectionErrorPopup();
        };


        // The error event lives on the StartGamePopup component of the popup's first child. The
        // popup therefore needs at least one child carrying that component, and OnPlayClick finds
        // the same component with GetComponentInChildren.
        startGamePopup.transform.GetChild(0).GetComponent<StartGamePopup>().Error
            += (sender, args) =>
        {
            popupManager.OpenConnectionErrorPopup();
        };

        popupManager.FacebookPopup.transform.GetChild(0).GetComponent<FBLoginPopup>().LoginResult
            += (bool success, bool cannceled) =>
        {
            // The login result is acted on only while the Facebook popup is still open. Success
            // opens the albums, a failure that was not a cancel shows the connection error, and a
            // cancel does neither; in every case the popup is then closed.
            if (popupManager.FacebookPopup.IsOpened)
            {
                if (success)
                {
                    own.OpenFacebookAlbums();
                }
                else if (!cannceled)
                {
                    popupManager.OpenConnectionErrorPopup();
                }

                popupManager.CloseFacebookLogin(false);
            }
            else
            {
                Debug.Log("fb login callback " + success + " is ingored, popup already closed");
            }
        };

    }

    void Start()
    {
        // Labels are filled first, so the tab texts are localized before the coroutines below can
        // open any tab.
        SetLocalizationTexts();

        // The view is switched to Select before logging, and the analytics source is
        // EventManager.lastView as read after that switch.
        EventManager.ViewChanged("Select");
        Advt.Intance.LogAnalyticEvent(EventNames.Screen_Select_Opened, EventParameterNames.Source, EventManager.lastView);

        // Both coroutines start in the same frame. HideUnusedScreens acts after one frame and
        // CheckSceneMessages after two, so the progress and own panels are closed before a scene
        // message can reopen one of them. Reversing the waits would hide a tab that had just been
        // opened.
        StartCoroutine(HideUnusedScreens());
        StartCoroutine(CheckSceneMessages());

        GeneralSettings.CalibratePixelDragThreshold();

    }

    void Update()
    {
        // Instant messages are polled every frame, and nothing happens until CanHandlerMessage
        // allows it.
        CheckForInstantMessages();
    }
    
    void OnDestroy()
    {
		LoadIndicator.activePool = null;
    }

    /// <summary>
    /// Consumes the messages the previous scene left in Messenger. It then tries an interstitial
    /// and, if none is shown, an offer, and finally opens the gate for instant messages.
    /// </summary>
    System.Collections.IEnumerator CheckSceneMessages()
    {
        // Two frames are skipped so that HideUnusedScreens has already closed the other tabs.
        yield return 0;
        yield return 0;

        // Pack opens a preview, FailedPacks scrolls the categories, a failed gameboard picture
        // opens its popup, and the tab types switch tabs. Any other type is cleared without
        // action.
        if (Messenger.CurrentSceneMessage != null)
        {
            switch (Messenger.CurrentSceneMessage.type)
            {
                case SceneMessageType.Pack:

                    packPreview.Open(Messenger.CurrentSceneMessage.value);

                    break;
                case SceneMessageType.FailedPacks:

                    categories.ScrollToFailedPacks();

                    break;
                case SceneMessageType.FailedLoadGameboardPicture:

                    popupManager.OpenFailPicturePopup();

                    break;
                case SceneMessageType.InProgressTab:

                    // The toggle is turned on for its visual state and the handler is called
                    // directly. If a toggle callback already ran, the handler finds the state
                    // already equal to Progress and does nothing, so the second call is harmless.
                    progressTabToggle.isOn = true;
                    OnProgressClick(true);

                    break;
                case SceneMessageType.OwnTabFromGame:

                    ownTabToggle.isOn = true;
                    OnOwnPuzzlesClick(true);

                    break;
                case SceneMessageType.OwnTabFromCamera:

                    // Unlike OwnTabFromGame, OnOwnPuzzlesClick is not called here. Instead, the
                    // own panel receives the message's strValue through RestoreState.
                    ownTabToggle.isOn = true;
                    own.RestoreState(Messenger.CurrentSceneMessage.strValue);

                    break;
            }

            // Cleared after handling so the same message is not acted on again.
            Messenger.ClearSceneMessage();
        }

        if (Messenger.SecondarySceneMessage != null)
        {

            switch (Messenger.SecondarySceneMessage.type)
            {
                case SceneMessageType.Terms:

                    popupManager.OpenTerms();

                    break;
            }

            // The secondary message is reset directly, and only Terms opens anything.
            Messenger.SecondarySceneMessage = null;
        }

        // An interstitial is tried first, and an offer only when none was shown. The placement and
        // offer position are select_pack_from_store after returning from the store scene, and
        // select_pack otherwise.
        if (SceneLoader.lastScene == SceneLoader.storeScene)
        {
            if (!Advt.Intance.TryShowInterstitial(AdPlacement.select_pack_from_store))
            {
                offerManager.TryOpenPosition("select_pack_from_store");
            }
        }
        else
        {
            if (!Advt.Intance.TryShowInterstitial(AdPlacement.select_pack))
            {
                offerManager.TryOpenPosition("select_pack");
            }
        }

        // Set last, so instant messages also wait for the ad or offer attempt above.
        checkedSceneMessages = true;
    }

	/// <summary>
	/// Shows the ChoosePack and TopControls help tips, then closes the progress and own panels and
	/// deactivates the preview. This leaves only categories open, as selectPackState assumes.
	/// </summary>
	System.Collections.IEnumerator HideUnusedScreens()
    {
        yield return 0;

        HelpManager.Instance.TryShowSelect(HelpManager.SelectHelpState.ChoosePack);
        HelpManager.Instance.TryShowSelect(HelpManager.SelectHelpState.TopControls);

        progress.Close();
        own.Close();

        packPreview.Deactivate();

        yield return null;
    }

    void ShowSelectPackTabs()
    {
        tabsRoot.anchoredPosition = Vector2.zero;
    }

    void HideSelectPackTabs()
    {
        // Pushes the tab bar 1200 units down; ShowSelectPackTabs puts it back at zero.
        tabsRoot.anchoredPosition = new Vector2(0f, -1200f);
    }

    #region buttonsHandlers

    //click
    public void OnDailyClick(DailyItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Daily);

        // The daily picture is stored in GameboardSettings before the start-game popup opens.
        GameboardSettings.SetDailyItemConfig(item.FullImagePath, item.Id);
        startGamePopup.Open();
    }

    //click
    public void OnPackClick(PackItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Pack);

        // The new label is removed as soon as the pack is picked, before its preview opens.
        item.RemoveNewLabel();

        packPreview.Open(item);
    }

    //click
    public void OnPackPreviewBackClick()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Back);

        packPreview.Close();
    }

    //click
    public void OnFailedPackClick(PackItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.FailedPack);

        // The pack's download is started again through SelectData, and the item is reset for the
        // new attempt.
        selectData.DownloadPack(item.packId);
        item.PrepareForRedownloading();
    }

    //click
    public void OnPackPreviewClick(PackPreviewItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.PackPicture);

        // Pictures without saved progress pass only the pack, picture, type and path. With
        // progressInfo, the overload also takes -1 and the saved shape, size and rotation.
        if (item.progressInfo == null)
        {
            GameboardSettings.SetPackItemConfig(item.packId, item.pictureId, item.pictureType, selectData.PicturePathById(item.pictureId));
        }
        else
        {
            GameboardSettings.SetPackItemConfig(item.packId, -1, item.pictureId, item.pictureType, selectData.PicturePathById(item.pictureId), item.progressInfo.shape, item.progressInfo.size, item.progressInfo.rotation);
        }

        startGamePopup.Open();
    }

    //click
    public void OnPlayClick()
    {
        AudioUtils.PlayButtonSound();

        // Playing is delegated to the StartGamePopup in the popup's children, the same component
        // whose Error event Awake listens to.
        startGamePopup.GetComponentInChildren<StartGamePopup>().PlayClick();
    }

    //click
    public void OnPackDeleteClick(PreviewHeader item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DeletePack);

        // Only opens the confirmation. The deletion happens in OnConfirmDeletePack, which reads
        // popupManager.packIdToDelete.
        popupManager.OpenConfirmDeletePack(item.packId,item.PackName);
    }

    //click
    public void OnFeaturedClick(FeaturedItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Featured);

        // Pack features log Feature_Clicked with their position in the categories and hand the
        // pack id to the store scene. Url features open the link, and any other type only logs the
        // button click.
        if (item.Type == FeaturedItem.FeaturedType.Pack)
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Feature_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.FeatureId, item.packId.ToString(), EventParameterNames.Position, categories.GetFeaturedPosition(item.packId).ToString());

            Messenger.AddSceneMessage(SceneMessageType.Pack, item.packId);
            sceneLoader.LoadScene(SceneLoader.storeScene);
        }
        else if (item.Type == FeaturedItem.FeaturedType.Url)
        {
            SystemUtils.OpenUrl(item.url);
        }
 
    }

    //click
    public void OnProgressDeleteClick(ProgressItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ProgressDelete);

        // Deletion waits for OnConfirmDeleteProgress, which reads
        // popupManager.progressItemToDelete.
        popupManager.OpenConfirmDeleteProgress(item.GetProgressInfo);
    }

    //click
    public void OnPregressPlayClick(ProgressItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ProgressPlay);

        // The pack id is looked up from the save id, and the game scene is loaded directly without
        // the start-game popup.
        GameboardSettings.SetProgressConfig(selectData.GetPackIdBySaveId(item.GetProgressInfo.save_id), item.GetProgressInfo);
        sceneLoader.LoadScene(SceneLoader.gameScene);
    }


    //click
    public void OnOwnPlayClick(PackPreviewItem item)
    {
        AudioUtils.PlayButtonSound();

        // The logged button name depends on the open tab: OwnPicture on the own tab, PackPicture
        // elsewhere. The game config then follows the same two paths as OnPackPreviewClick.
        if (selectPackState == SelectPackState.OwnPuzzles)
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OwnPicture);
        }
        else
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.PackPicture);
        }

        if (item.progressInfo == null)
        {
            GameboardSettings.SetPackItemConfig(item.packId, item.pictureId, item.pictureType, selectData.PicturePathById(item.pictureId));
        }
        else
        {
            GameboardSettings.SetPackItemConfig(item.packId, -1, item.pictureId, item.pictureType, selectData.PicturePathById(item.pictureId), item.progressInfo.shape, item.progressInfo.size, item.progressInfo.rotation);
        }
        
        startGamePopup.Open();
    }

    //click
    public void OnOwnDeleteClick(PackPreviewItem item)
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OwnDelete);

        // Only asks for confirmation. OnConfirmDeleteOwn later reads the item back from
        // popupManager.ownItemToDelete.
        popupManager.OpenConfirmDeleteOwn(item);
    }

	//click
	public void OnConfirmDeleteOwn() 
	{
		AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OwnDeleteConfirm);

        // The picture type is logged before DeleteOwn is called.
        Advt.Intance.LogAnalyticEvent(EventNames.Own_Puzzle_Deleted, EventParameterNames.Type, popupManager.ownItemToDelete.pictureType.ToString());

        selectData.DeleteOwn(popupManager.ownItemToDelete);
		
		// Refreshed after the deletion so the own panel reflects SelectData.
		own.UpdateOwnData();
		
		popupManager.CloseConfirmDeleteOwn(false);
	}


    //click
    public void OnFacebookPhotosClick()
    {
        AudioUtils.PlayButtonSound();

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.FacebookPhotos);
        Advt.Intance.LogAnalyticEvent(EventNames.Own_Puzzle_Creation_Started, EventParameterNames.Type, GameboardSettings.PictureType.OwnCamera.ToString());

        // Premium access is checked first. With access, a logged-in user goes straight to the
        // albums and anyone else gets the login popup, whose result is handled by the LoginResult
        // callback set in Awake.
        if (GeneralSettings.CheckAccessFbOwnPictures())
        {
            if (FBManager.Instance.IsLogged)
            {
                own.OpenFacebookAlbums();
            }
            else
            {
                popupManager.OpenFacebookLogin();
            }
        }
        else
        {
            popupManager.OpenFbUpgradePremium();
        }
    }

    //click
    public void OnCameraRollClick()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.CameraRoll);

        Advt.Intance.LogAnalyticEvent(EventNames.Own_Puzzle_Creation_Started, EventParameterNames.Type, GameboardSettings.PictureType.OwnCamera.ToString());

        // A device without a camera gets the missing-camera popup before any access check.
        // Otherwise, access decides between the camera task and the upgrade offer.
        if (!WELLATROMediaUtils.Instance.HasCamera())
        {
            popupManager.OpenMissingCameraPopup();
        }
        else
        {
            if (GeneralSettings.CheckAccessAlbumOwnPictures())
            {
                own.OpenCameraRollTask();
            }
            else
            {
                popupManager.OpenAlbumUpgradePremium();
            }
        }
    }

    //click
    public void OnGalleryChooserClick()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Own_Puzzle_Creation_Started, EventParameterNames.Type, GameboardSettings.PictureType.OwnLibrary.ToString());

        // Same access rule as the camera path, but without the camera check.
        if (GeneralSettings.CheckAccessAlbumOwnPictures())
        {
            own.OpenGalleryChooserTask();
        }
        else
        {
            popupManager.OpenAlbumUpgradePremium();
        }
    }

    //click
    public void ConfirmPremiumUpgrade()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.PremiumUpgradeConfirm);
        // Arguments are name/value pairs: the source, the previous source, and AutoShow set to
        // Yes.
        InAppManager.InAppPremiumUpgrade(
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.SourcePrevious, EventManager.lastView,
                EventParameterNames.AutoShow, "Yes"
            );
    }

    //click
    public void OnBackToMenuClick()
    {
        AudioUtils.PlayButtonSound();

        // The interstitial result is ignored, and the main scene loads either way.
        Advt.Intance.TryShowInterstitial(AdPlacement.return_to_main);

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Back);

        sceneLoader.LoadScene(SceneLoader.mainScene);
    }

    //radio toggle
    public void OnCategoriesClick(bool state)
    {
        // On: opens this tab only if it is not already open, so repeated on events do nothing.
        // Off: closes whichever panel selectPackState names, using the same switch as the other
        // two tab handlers. The previous panel is therefore closed only if the off call arrives
        // before the new tab's on call changes the state.
        if (state)
        {
            if (selectPackState != SelectPackState.Categories)
            {
                AudioUtils.PlayButtonSound();

                Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.CategoriesTab);

                selectPackState = SelectPackState.Categories;
                categories.Open();
                offerManager.TryOpenPosition("select_pack");
            }
        }
        else
        {
            switch (selectPackState)
            {
                case SelectPackState.Categories:
                    categories.Close();
                    break;
                case SelectPackState.Progress:
                    progress.Close();
                    break;
                case SelectPackState.OwnPuzzles:
                    own.Close();
                    break;
            }
        }
    }

    //radio toggle
    public void OnProgressClick(bool state)
    {
        if (state)
        {
            if (selectPackState != SelectPackState.Progress)
            {
                AudioUtils.PlayButtonSound();

                Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ProgressTab);

                // Besides opening its panel, the progress tab tries the in_progress interstitial
                // and offer position.
                Advt.Intance.TryShowInterstitial(AdPlacement.in_progress);

                selectPackState = SelectPackState.Progress;
                progress.Open();
                offerManager.TryOpenPosition("in_progress");
            }
        }
        else
        {
            switch (selectPackState)
            {
                case SelectPackState.Categories:
                    categories.Close();
                    break;
                case SelectPackState.Progress:
                    progress.Close();
                    break;
                case SelectPackState.OwnPuzzles:
                    own.Close();
                    break;
            }
        }
    }

    //radio toggle
    public void OnOwnPuzzlesClick(bool state)
    {
        if (state)
        {
            if (selectPackState != SelectPackState.OwnPuzzles)
            {
                AudioUtils.PlayButtonSound();

                Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OwnTab);

                // The own tab tries its own interstitial, and shows the Own help tip after the
                // panel opens.
                Advt.Intance.TryShowInterstitial(AdPlacement.own_puzzle);

                selectPackState = SelectPackState.OwnPuzzles;
                own.Open();

                HelpManager.Instance.TryShowSelect(HelpManager.SelectHelpState.Own);
                offerManager.TryOpenPosition("own_puzzle");
            }
        }
        else
        {
            switch (selectPackState)
            {
                case SelectPackState.Categories:
                    categories.Close();
                    break;
                case SelectPackState.Progress:
                    progress.Close();
                    break;
                case SelectPackState.OwnPuzzles:
                    own.Close();
                    break;
            }
        }
    }

    //click
    public void OnOfferButtonClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OfferButton);

        AudioUtils.PlayButtonSound();
        
        // Opens the offer manager with no argument, unlike the news and instant-message paths,
        // which pass an offer value.
        offerManager.Open();
    }

    //click
    public void OnStoreClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Store);

        AudioUtils.PlayButtonSound();

        // The interstitial is tried before the store scene loads.
        Advt.Intance.TryShowInterstitial(AdPlacement.store);
        sceneLoader.LoadScene(SceneLoader.storeScene);
    }

    //event triggers
    public void OnNewsPopupClick(bool state)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.NewsPopup);

        AudioUtils.PlayButtonSound();
        // NewsClick toggles the news popup, so this also closes it when it is already open.
        sidePopups.NewsClick(false);
    }

    //event triggers
    public void OnDlPopupClick(bool state)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopup);
        AudioUtils.PlayButtonSound();
        // DownloadsClick toggles the downloads popup and closes news when opening it.
        sidePopups.DownloadsClick(false);
    }

    public void OnNewsItemClick(NewsItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.NewsItem);
        Advt.Intance.LogAnalyticEvent(EventNames.News_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.NewsType, item.newsType.ToString(), EventParameterNames.Item_Id, item.GetStringValue());

        AudioUtils.PlayButtonSound();

        // Each news type either hands a value to the store scene, opens an offer or a link, or,
        // for Text, does nothing.
        switch (item.newsType)
        {
            case NewsItem.NewsType.Pack:

                // Pack news is passed to the store scene with the int id, Category news with the
                // string value the store reads.
                Messenger.AddSceneMessage(SceneMessageType.Pack, item.GetIntValue());
                sceneLoader.LoadScene(SceneLoader.storeScene);

                break;
            case NewsItem.NewsType.Category:
                
                Messenger.AddSceneMessage(SceneMessageType.Category, item.GetStringValue());
                sceneLoader.LoadScene(SceneLoader.storeScene);

                break;
            case NewsItem.NewsType.Offer:

                offerManager.Open(item.GetStringValue());

                break;
            case NewsItem.NewsType.Link:

                SystemUtils.OpenUrl(item.GetStringValue());

                break;
            case NewsItem.NewsType.Text:
                //do nothing
                break;

        }

    }

    public void OnDlPackClick(DownloadItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopupItem);
        AudioUtils.PlayButtonSound();
        // The pack id travels to the store scene as a Pack scene message.
        Messenger.AddSceneMessage(SceneMessageType.Pack, item.packId);
        sceneLoader.LoadScene(SceneLoader.storeScene);
    }

    public void OnDlPackCancel(DownloadItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemCancel);
        AudioUtils.PlayButtonSound();
        // Only asks for confirmation. OnConfirmCancelDownload cancels using
        // popupManager.packIdToCancelDownload.
        popupManager.OpenConfirmCancelDownload(item);
    }

    public void OnDlPackPause(DownloadItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemPause);
        AudioUtils.PlayButtonSound();
        // Pause and resume act on the download right away, without a confirmation step.
        selectData.PauseDownload(item.packId);
    }

    public void OnDlPackResume(DownloadItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopupItemResume);
        AudioUtils.PlayButtonSound();
        selectData.ResumeDownload(item.packId);
    }

    public void OnConfirmCancelDownload()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadCancelConfirm);
        AudioUtils.PlayButtonSound();
        selectData.CancelDownload(popupManager.packIdToCancelDownload);
        popupManager.CloseConfirmCancelDownload(false);
    }

    public void OnConfirmDeletePack()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DeletePackConfirm);

        Advt.Intance.LogAnalyticEvent(EventNames.Screen_Select_Pack_Deleted, EventParameterNames.PackId, popupManager.packIdToDelete.ToString());

        AudioUtils.PlayButtonSound();
        // The pack is deleted through DeletePack and then reported with SendPackDeleted using the
        // same id. After that, the confirm popup and the preview are closed.
        selectData.DeletePack(popupManager.packIdToDelete);
        selectData.SendPackDeleted(popupManager.packIdToDelete);

        popupManager.CloseConfirmDeletePack(false);
        packPreview.Close();
    }

    public void OnConfirmDeleteProgress()
    {
        // Taken from the save being deleted; if no identity is found its picture path is logged.
        ProgressItem.ProgressInfo save = popupManager.progressItemToDelete;
        // No save means no identity; otherwise the identity comes from the save's picture id.
        string pictureIdenty = save == null ? null : GameData.PictureIdenty(save.pictureId);

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DeleteProgressConfirm);

        // Fallback order is the identity, then the save's keyname when the identity is empty. With
        // neither, ImageId is logged as None.
        string picturePath = string.IsNullOrEmpty(pictureIdenty) && save != null ? save.keyname : pictureIdenty;

        if (popupManager.progressItemToDelete != null)
        {
            // Progress is completed times 100, clamped to 1..99 and truncated: 0.004 logs 1%,
            // 0.456 logs 45%, and 1.0 logs 99%.
            Advt.Intance.LogAnalyticEvent(EventNames.InProgress_Puzzle_Deleted,
                EventParameterNames.GameMode, EventManager.AdjustPictureType(popupManager.progressItemToDelete.picture_type),
                EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(popupManager.progressItemToDelete.size).ToString(),
                EventParameterNames.Slice, popupManager.progressItemToDelete.shape.ToString(),
                EventParameterNames.Rotation, popupManager.progressItemToDelete.rotation ? "Yes" : "No",
                EventParameterNames.ImageId, string.IsNullOrEmpty(picturePath) ? "None" : picturePath,
                EventParameterNames.Progress, ((int)Mathf.Clamp(popupManager.progressItemToDelete.completed*100, 1, 99)).ToString()+"%"
                );
        }
        else
        {
            // Without a selected save, only Type None is logged.
            Advt.Intance.LogAnalyticEvent(EventNames.InProgress_Puzzle_Deleted, EventParameterNames.Type, "None");
        }


        AudioUtils.PlayButtonSound();
        selectData.DeleteProgress(popupManager.progressItemToDelete);
        // The progress list is refreshed after the deletion and before the popup closes.
        progress.UpdateProgressData();

        popupManager.CloseConfirmDeleteProgress(false);
    }

    /// <summary>
    /// Sound-only handler for UI elements that need no analytics.
    /// </summary>
    public void PlayButtonSound()
    {
        AudioUtils.PlayButtonSound();
    }

    public void OnConfirmRateClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.RateConfirm);

        AudioUtils.PlayButtonSound();
        SystemUtils.OpenAppRatePage();
    }
    #endregion


    private bool CanHandlerMessage()
    {
        // Messages are handled only when no scene transition is animating and CheckSceneMessages
        // has finished.
        return !(sceneLoader.IsAnimating) && checkedSceneMessages;
    }
    
    //Сообщения от сервера
    private void CheckForInstantMessages()
    {
        // A pending message stays in Messenger until this check passes, then is handled once and
        // cleared.
        if (Messenger.CurrentInstantMessage != null && CanHandlerMessage())
        {
            switch (Messenger.CurrentInstantMessage.type)
            {
                case InstantMessageType.Gift:
                    // The gift code is loaded here and also passed on to the store scene as a Gift
                    // scene message.
                    selectData.ContentLoadGiftCode(Messenger.CurrentInstantMessage.value);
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
                    // Pack messages carry an int id to the store, while Category messages carry
                    // the raw value.
                    Messenger.AddSceneMessage(SceneMessageType.Pack, Messenger.CurrentInstantMessage.GetIntValue());
                    sceneLoader.LoadScene(SceneLoader.storeScene);
                    break;
                case InstantMessageType.RateApp:
                    popupManager.ForceOpenRate();

                    break;
                case InstantMessageType.Offer:
                    offerManager.Open(Messenger.CurrentInstantMessage.value);
                    break;
            }
            // Cleared for every type, including types the switch does not handle.
            Messenger.ClearInstantMessage();
        }

    }


    void OnGUI()
    {
    }

    /// <summary>
    /// Categories is first, so it is the default value of selectPackState.
    /// </summary>
    private enum SelectPackState
    {
        Categories,
        Progress,
        OwnPuzzles
    }

    public void SetLocalizationTexts()
    {
        // Sets the five tab and button labels from localized strings. Start calls this before
        // anything else.
        lblCategoriesButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectButtonCollection);
        lblInProgressButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectButtonInProgress);
        lblOwnButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectButtonOwnPuzzles);
        lblStoreButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectButtonStore);
        lblOffersButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectButtonOffers);
    }
}
