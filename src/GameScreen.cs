/*
 * Runs the puzzle game scene. Awake records analytics identifiers, wires up the gameboard, scene
 * loader, picture preview and Facebook login events, then loads the picture, or builds a fake
 * board. In the normal path the board is built only after the preview image has loaded and one
 * frame has passed. When the scene loader reports the scene as loaded, the timer resumes and
 * CheckMessages picks one start-up action; it then sets checkedSceneMessages, which gates the
 * per-frame handling of instant messages in Update. The remaining methods are UI callbacks that
 * log a button event, play a sound, open or close popups and pause or resume the gameboard timer.
 * Leaving the game queues scene messages through Messenger before another scene is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameScreen : MonoBehaviour
{
    public Popup resultPopup;
    public ResultPopupRecommendations recommendations;
    public StoreData storeData;
    public PicturePreviewGameboard picturePreview;
    public GameData gameData;
    public SceneLoader sceneLoader;
    public Gameboard gameboard;
    public Popup pauseMenu;
    public Popup preview;
    public GbHelpController help;
    public Popup premium;
    public Popup facebookLogin;
    public Popup facebookShare;
    public GameObject buttonGroup;
    public AchievementAnimController achievementAnimController;
    public PopupManagerGame popupManager;
    public OfferManager offerManager;

    /// <summary>
    /// Stays false until CheckMessages has finished its start-up choice. CanHandlerMessage requires
    /// it to be true, so instant messages wait until any start-up popup or interstitial has been
    /// decided.
    /// </summary>
    private bool checkedSceneMessages = false;

    #region Prepare screen

    /// <summary>
    /// Assigned to LoadIndicator.activePool in Awake, so loading indicators shown in this scene
    /// come from this pool.
    /// </summary>
    [SerializeField]
    private GSInstantiatePool loadingIndcatorPool;
    void Awake()
    {
        // event
        EventManager.ViewChanged("Gameboard");
        // for analytics
        string n = GameData.PictureIdenty(GameboardSettings.Config.ActivePictureId);
        // The analytics picture id falls back in order: picture identity, then picture path, then
        // "None". With an empty identity and an empty path the stored value is "None".
        string s = string.IsNullOrEmpty(n) ? GameboardSettings.Config.PicturePath : n;
        GameboardSettings.Config.ActivePictureIdForAnalytics = string.IsNullOrEmpty(s) ? "None" : s;
        // for analytics
        string p = GameboardSettings.Config.ActivePackId.ToString();
        GameboardSettings.Config.ActivePackIdForAnalytics = string.IsNullOrEmpty(p) ? "None" : p;
        // event
        string picType = EventManager.AdjustPictureType(GameboardSettings.Config.PictureType);
        Advt.Intance.LogAnalyticEvent(EventNames.Screen_Game_Opened,
            EventParameterNames.Source, EventManager.lastView,
            EventParameterNames.GameMode, picType,
            EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
            EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
            EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
            EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
            EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics);

        SharedData.StabilityLog("gbLoaded", string.Empty);
        LoadIndicator.activePool = loadingIndcatorPool;

        // Routes the gameboard's pause, preview and borders buttons to this class's handlers.
        gameboard.SetButtonCallbacks(OnPauseMenuClick, OnPreviewClick, OnOnlyBordersClick);
        gameboard.PuzzleCompleted += OnPuzzleCompleted;

        // The timer resumes only here, once loading ends. CheckMessages is then started, and it is
        // the only place that sets checkedSceneMessages.
        sceneLoader.SceneLoaded += delegate
        {
            gameboard.ResumeTimer();
            StartCoroutine(this.CheckMessages());
        };

        // On success the board is built a frame later. On failure a scene message is queued for
        // the select scene and it is loaded at once, without a transition.
        picturePreview.ImageLoaded += delegate (bool success)
        {
            if (success)
            {
                StartCoroutine(this.PicturePreviewLoadedCoroutine());
            }
            else
            {
                // error case
                Messenger.AddSceneMessage(SceneMessageType.FailedLoadGameboardPicture);
                sceneLoader.LoadSceneImmidietly(SceneLoader.selectScene);
            }
        };

        // The result counts only while the login popup is still open. Success opens the share
        // popup, a failure that was not a cancel shows the error popup, and the login popup closes
        // in both cases. Late callbacks are only logged.
        facebookLogin.transform.GetChild(0).GetComponent<FBLoginPopup>().LoginResult += (success, cannceled) =>
        {
            if (facebookLogin.IsOpened)
            {
                if (success)
                {
                    this.facebookShare.Open();
                }
                else if (!cannceled)
                {
                    popupManager.OpenError();
                }

                this.facebookLogin.Close();
            }
            else
            {
                Debug.Log("fb login callback " + success + " is ingored, popup already closed");
            }
        };

        // The fake path builds the board from the current config without loading any picture.
        if (gameData.fake)
        {
            StartCoroutine(FakeLoad());
        }
        else
        {
            // An explicit PicturePath takes precedence over looking the path up by picture id. A
            // null lookup sends the player back to the select scene.
            string picturePath = string.IsNullOrEmpty(GameboardSettings.Config.PicturePath) ? gameData.PicturePathById(GameboardSettings.Config.ActivePictureId) : GameboardSettings.Config.PicturePath;
            if (picturePath != null)
            {
                picturePreview.LoadImage(picturePath);
            }
            else
            {
                sceneLoader.LoadSceneImmidietly(SceneLoader.selectScene);
            }
        }

        // Recommendations are requested at start and again when the puzzle is completed.
        this.GetRecommendations();
    }

    /// <summary>
    /// Maps the picture type to a mode string and object id for ResultPopupRecommendations. For
    /// packs it also finds the active picture's position in the pack. For example, a pack with
    /// pictures [10, 11, 12] and active picture 11 gives imjIndex 1. Other types keep an empty mode
    /// and -1 for both ids.
    /// </summary>
    private void GetRecommendations()
    {
        string gameMode = string.Empty;
        int objId = -1;
        int imjIndex = -1;

        switch (GameboardSettings.Config.PictureType)
        {
            case GameboardSettings.PictureType.Daily:
                gameMode = "daily_puzzle";
                objId = GameboardSettings.Config.DailyId;
                break;
            case GameboardSettings.PictureType.Pack:
                gameMode = "pack";
                objId = GameboardSettings.Config.ActivePackId;
                List <PackPreviewItem.PictureInfo> packInfo = gameData.SelectPackInfo(GameboardSettings.Config.ActivePackId);
                for (int i = 0; i < packInfo.Count; i++)
                {
                    if (packInfo[i].pictureId == GameboardSettings.Config.ActivePictureId)
                    {
                        imjIndex = i;
                        break;
                    }
                }
                break;
        }

        // The actual load is deferred by one frame through LoadRecommendations.
        StartCoroutine(this.LoadRecommendations(objId, imjIndex, gameMode));
    }

    /// <summary>
    /// A game resumed from a save (ActiveSaveId not -1) always uses the in-progress placement,
    /// whatever the picture type. Types not listed in the switch show no interstitial.
    /// </summary>
    private void ShowInterstitialOnStart()
    {
        if (GameboardSettings.Config.ActiveSaveId != -1)
        {
            Advt.Intance.TryShowInterstitial(AdPlacement.game_from_inprogress);

            return;
        }

        switch (GameboardSettings.Config.PictureType)
        {
            case GameboardSettings.PictureType.Daily:
                Advt.Intance.TryShowInterstitial(AdPlacement.game_from_daily);
                break;
            case GameboardSettings.PictureType.Pack:
                Advt.Intance.TryShowInterstitial(AdPlacement.game_from_selectpack);
                break;
            case GameboardSettings.PictureType.OwnCamera:
            case GameboardSettings.PictureType.OwnLibrary:
            case GameboardSettings.PictureType.Facebook:
                Advt.Intance.TryShowInterstitial(AdPlacement.game_from_own);
                break;
        }
    }
    IEnumerator PicturePreviewLoadedCoroutine()
    {
        yield return 0; // jump one frame to allow rect transforms to update
        
        // The board is created before ManualFinishSceneLoading, so the loader is only told to
        // finish once the board exists.
        gameboard.CreateGameboard(GameboardSettings.Config);

        sceneLoader.ManualFinishSceneLoading();
        // Marks the point where the board is built, matching the "gbLoaded" entry logged at the
        // start of Awake.
        SharedData.StabilityLog("gbCreated", string.Empty);
    }

    /// <summary>
    /// Runs a frame after the scene loads and does at most one of three things: show gameboard
    /// help, auto-show the premium popup, or try a start interstitial. The timer is paused when a
    /// popup covers the board. OnHelpCloseClick or OnPremiumCloseClick resumes it.
    /// </summary>
    IEnumerator CheckMessages()
    {
        yield return 0;

        if (HelpManager.Instance.TryShowGameBoard())
        {
            gameboard.PauseTimer();
        }
        else if (GeneralSettings.CheckShowUpgradePopup())
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, 
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.PopupName, "Premium",
                EventParameterNames.AutoShow, "Yes");
            gameboard.PauseTimer();
            premium.Open();
        }
        else
        {
            ShowInterstitialOnStart();
        }

        // Set on every path, so instant messages can be handled from the next Update onward.
        checkedSceneMessages = true;
    }

    IEnumerator LoadRecommendations(int objectId, int imajeIndex, string gameMode)
    {
        yield return 0;

        ResultPopupRecommendations.LoadRecomendations(objectId, imajeIndex, gameMode);
    }

    #endregion

    /// <summary>
    /// Queues a scene message chosen by the view the game was launched from, so the select scene
    /// can reopen that place. From a pack it queues the pack id as the primary message and the
    /// picture id as the secondary one. Any other view queues nothing and just loads the select
    /// scene.
    /// </summary>
    void BackToSelectScreen()
    {
        switch (EventManager.gameLaunchedFromView)
        {
            case "InProgress": Messenger.AddSceneMessage(SceneMessageType.InProgressTab); break;
            case "Own": Messenger.AddSceneMessage(SceneMessageType.OwnTabFromGame); break;
            case "SelectPack":
                Messenger.AddSceneMessage(SceneMessageType.Pack, GameboardSettings.Config.ActivePackId);
                Messenger.AddSecondarySceneMessage(SceneMessageType.Pack, GameboardSettings.Config.ActivePictureId);
                break;
        }
        sceneLoader.LoadScene(SceneLoader.selectScene);
    }

    /// <summary>
    /// Waits two frames instead of one and logs no "gbCreated" stability entry. Otherwise it
    /// matches PicturePreviewLoadedCoroutine.
    /// </summary>
    IEnumerator FakeLoad()
    {
        yield return 0;
        yield return 0;

        gameboard.CreateGameboard(GameboardSettings.Config);
        sceneLoader.ManualFinishSceneLoading();
    }

    void Start()
    {
        // The cast requires this object's transform to be a RectTransform. A plain Transform would
        // throw InvalidCastException.
        tk2dUIHelper.Init(((RectTransform)transform).rect.width, ((RectTransform)transform).rect.height);

        GeneralSettings.CalibratePixelDragThreshold();
    }

    void Update()
    {
        // Instant messages are polled every frame. Each message waits until CanHandlerMessage
        // allows it.
        CheckForInstantMessages();
    }

	/// <summary>
	/// In play mode the back button acts like the pause button (menu, then ad or offer, then sound)
	/// but logs no button event. Otherwise it behaves like tap-to-continue on the result screen.
	/// </summary>
	public void HandleBackButton()
	{
		if(gameboard.IsPlayMode)
		{
			OpenMenu();
            CheckPauseClickAd();
			AudioUtils.PlayButtonSound();
		}
		else
		{
			OnNextPictureClick();
		}
	}

	/// <summary>
	/// On pause, the timer stops only in play mode and only if the pause menu is not open, because
	/// opening the menu already paused it. While playing, ReloadGameStateFlag is set to the current
	/// UTC ticks. On resume the flag is always cleared, and the timer restarts unless the pause
	/// menu is open.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			if(!pauseMenu.IsOpened && gameboard.IsPlayMode)
			{
				gameboard.PauseTimer();
			}

            if (gameboard.IsPlayMode)
            {
                GeneralSettings.ReloadGameStateFlag = DateTime.UtcNow.Ticks.ToString();
            }
		}
		else
		{
			if(!pauseMenu.IsOpened && gameboard.IsPlayMode)
			{
				gameboard.ResumeTimer();
			}

            GeneralSettings.ReloadGameStateFlag = string.Empty;
		}
	}

    /// <summary>
    /// Messages are handled only when no scene transition is animating and the start-up checks are
    /// done.
    /// </summary>
    private bool CanHandlerMessage()
    {
        return !sceneLoader.IsAnimating && checkedSceneMessages;
    }

    /// <summary>
    /// The cases that navigate to the store commit the current save first, so progress is written
    /// before the scene changes. The rate and offer cases open popups in place.
    /// </summary>
    private void CheckForInstantMessages()
    {
        if (Messenger.CurrentInstantMessage != null && CanHandlerMessage())
        {
            switch (Messenger.CurrentInstantMessage.type)
            {
                case InstantMessageType.Gift:
                    gameboard.CommitSave();
                    gameData.ContentLoadGiftCode(Messenger.CurrentInstantMessage.value);
                    Messenger.AddSceneMessage(SceneMessageType.Gift, Messenger.CurrentInstantMessage.value);
                    sceneLoader.LoadScene(SceneLoader.storeScene);
                    break;
                case InstantMessageType.News:
                    gameboard.CommitSave();
                    Messenger.AddSceneMessage(SceneMessageType.News);
                    sceneLoader.LoadScene(SceneLoader.storeScene);
                    break;
                case InstantMessageType.Category:
                    gameboard.CommitSave();
                    Messenger.AddSceneMessage(SceneMessageType.Category, Messenger.CurrentInstantMessage.value);
                    sceneLoader.LoadScene(SceneLoader.storeScene);
                    break;
                case InstantMessageType.Pack:
                    gameboard.CommitSave();
                    Messenger.AddSceneMessage(SceneMessageType.Pack, Messenger.CurrentInstantMessage.GetIntValue());
                    sceneLoader.LoadScene(SceneLoader.storeScene);
                    break;
                case InstantMessageType.RateApp:
                    this.popupManager.ForceOpenRate();
                    break;
                case InstantMessageType.Offer:
                    this.offerManager.Open(Messenger.CurrentInstantMessage.value);
                    break;
            }

            // Cleared after every handled message, including types without a case, so each message
            // is processed once.
            Messenger.ClearInstantMessage();
        }
    }

    /// <summary>
    /// The achievement animation plays first. Only its completion callback refreshes
    /// recommendations, hides the button group, tries the level-completed interstitial and opens
    /// the result popup.
    /// </summary>
    void OnPuzzleCompleted()
    {
        achievementAnimController.SetContent(AchievementsManager.Instance.CheckGamescreenForCompletedAchievements(gameboard), () =>
        {
            GetRecommendations();
            buttonGroup.SetActive(false);
            Advt.Intance.TryShowInterstitial(AdPlacement.level_completed);
            resultPopup.Open();
        });
    }

    #region Callbacks


    public void OnNextPictureClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.TapToContinue);

        // Games resumed from a save always return to the select screen instead of advancing.
        if (GameboardSettings.Config.ActiveSaveId != -1)
        {
            BackToSelectScreen();
            return;
        }

        // Only pack games with a valid pack id advance to another picture.
        if (GameboardSettings.Config.PictureType == GameboardSettings.PictureType.Pack && GameboardSettings.Config.ActivePackId != -1)
        {
            // 1. Find next not-completed picture in the pack that has saves with same gamesettings
            // 2. Set picture and continue with actual gamesettings
            // 3. Load gameboard or select screen

            int currentPictureIndex=-1;
            List<PackPreviewItem.PictureInfo> packInfos = gameData.SelectPackInfo(GameboardSettings.Config.ActivePackId);
            List<ProgressItem.ProgressInfo> saveInfos = gameData.SaveList();

            // Find index of current picture
            for (var i = 0; i < packInfos.Count; i++)
            {
                if (packInfos[i].pictureId == GameboardSettings.Config.ActivePictureId)
                {
                    currentPictureIndex = i;
                    break;
                }
            }

            if (currentPictureIndex!=-1)
            {
                // Search next pictures
                for (var i = currentPictureIndex+1; i < currentPictureIndex + packInfos.Count; ++i)
                {
                    var nextPictureIndex = i%packInfos.Count;
                    // Pictures already completed in some configuration are skipped.
                    if(packInfos[nextPictureIndex].completedSome)
                        continue;
                    
                    List<ProgressItem.ProgressInfo> saves = saveInfos.FindAll((ProgressItem.ProgressInfo save) => { return save.pictureId == packInfos[nextPictureIndex].pictureId; });
                    for (int k = 0; k < saves.Count; k++)
                    {
                        // A save matches only if its shape, rotation and size all equal the active
                        // settings. The first match is resumed, with its pack id taken from the
                        // save.
                        if (saves[k].shape == GameboardSettings.Config.ActiveGameShape && saves[k].rotation == GameboardSettings.Config.ActiveRotation && saves[k].size == GameboardSettings.Config.ActiveGameSize)
                        {
                            GameboardSettings.SetProgressConfig(gameData.GetPackIdBySaveId(saves[k].save_id), saves[k]);
                            sceneLoader.LoadScene(SceneLoader.gameScene);
                            return;
                        }
                    }
                    // Without save
                    GameboardSettings.Config.NextPicture(packInfos[nextPictureIndex].pictureId, gameData.PicturePathById(packInfos[nextPictureIndex].pictureId));
                    sceneLoader.LoadScene(SceneLoader.gameScene);
                    return;
                }
            }
            // Reached when the current picture is not in the pack info or every other picture is
            // completedSome. This includes a pack with a single picture.
            BackToSelectScreen();
        }
        else
        {
            BackToSelectScreen();
        }
    }

    void OnPauseMenuClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.Pause);

        AudioUtils.PlayButtonSound();

        OpenMenu();

        CheckPauseClickAd();
    }

    /// <summary>
    /// The pause offer is tried only when no interstitial was shown.
    /// </summary>
    void CheckPauseClickAd()
    {
        if (!Advt.Intance.TryShowInterstitial(AdPlacement.pause))
        {
        this.offerManager.TryOpenPosition("pause");
        }
    }

    void OpenMenu()
    {
        gameboard.PauseTimer();
        pauseMenu.Open();
    }

    void CloseMenu()
    {
        // A theme colour change made in the menu is logged once when the menu closes, and the flag
        // is reset so it is not logged again.
        if (GameboardSettings.ThemeColorIndexWasChanged)
        {
            GameboardSettings.ThemeColorIndexWasChanged = false;

            Advt.Intance.LogAnalyticEvent(EventNames.Game_BackgroundColor_Changed,
                EventParameterNames.Color, GameboardSettings.ThemeColorIndex.ToString());
        }

        gameboard.ResumeTimer();
        pauseMenu.Close();
    }

    void OnPreviewClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.PreviewImage);

        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.PopupName, "Game_PuzzlePreview",
            EventParameterNames.AutoShow, "No");

        AudioUtils.PlayButtonSound();

        // The banner is hidden while the preview is open. OnClosePreviewClick shows it again.
        Advt.Intance.HideBanner();
        preview.Open();
    }

    public void OnClosePreviewClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.PreviewImageClose);

        AudioUtils.PlayButtonSound();

        Advt.Intance.ShowBanner();
        preview.Close();
    }

    public void OnPremiumBuyClick()
    {
        AudioUtils.PlayButtonSound();

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.SourcePrevious, EventManager.lastView,
            EventParameterNames.ButtonName, ButtonNames.PremiumBuy);

        InAppManager.InAppPremiumUpgrade(EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.SourcePrevious, EventManager.lastView,
            EventParameterNames.AutoShow, "No");
    }

    public void OnPremiumCloseClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.PremiumClose);

        AudioUtils.PlayButtonSound();

        // Resumes the timer that CheckMessages paused when it auto-opened the premium popup.
        gameboard.ResumeTimer();
        premium.Close();
    }

    public void OnTryExitClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.PauseExit);

        AudioUtils.PlayButtonSound();

        this.popupManager.OpenExit();
    }

    public void OnConfirmExitClick()
    {
        // Spent time is rounded to the nearest integer by Convert.ToInt32. Size is reported as a
        // piece count here.
        Advt.Intance.LogAnalyticEvent(EventNames.Game_Puzzle_Postponed,
            EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
            EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
            EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
            EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
            EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
            EventParameterNames.SpentTime, Convert.ToInt32(gameboard.CompleteTimeSeconds).ToString(),
            EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics);

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.PauseExitConfirm);

        AudioUtils.PlayButtonSound();

        // The save is committed before leaving, so the postponed puzzle can be resumed later.
        gameboard.CommitSave();

        BackToSelectScreen();
    }

    public void OnResumeClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.Resume);

        AudioUtils.PlayButtonSound();

        CloseMenu();
    }

	public void OnTryRestartClick()
	{
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.Restart);

        AudioUtils.PlayButtonSound();

        this.popupManager.OpenRestart();
	}

    public void OnConfirmRestartClick()
    {
        AudioUtils.PlayButtonSound();

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.RestartConfirm);

        Advt.Intance.LogAnalyticEvent(EventNames.Game_Puzzle_Restarted,
            EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
            EventParameterNames.Size, GameboardSettings.Config.ActiveGameSize.ToString().Trim(new char[] { '_' }),
            EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
            EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
            EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
            EventParameterNames.SpentTime, Convert.ToInt32(gameboard.CompleteTimeSeconds).ToString(),
            EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics);

        // The save is deleted and the config's save id cleared before the game scene is reloaded
        // with the same picture and settings.
        gameboard.DeleteCurrentSave();
        GameboardSettings.Config.ClearSaveId();
        sceneLoader.LoadScene(SceneLoader.gameScene);
    }

    public void OnOnlyBordersClick()
    {
    }

    public void OnHelpClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.Help);

        AudioUtils.PlayButtonSound();

        // The pause menu closes without resuming the timer, so the timer stays paused while help
        // is shown. OnHelpCloseClick resumes it.
        pauseMenu.Close();
        help.Open();
    }

    public void OnHelpCloseClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.HelpClose);

        gameboard.ResumeTimer();
        help.Close();
    }

    public void OnFinishExitClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.FinishExit);

        AudioUtils.PlayButtonSound();

        BackToSelectScreen();
    }

    public void OnShareClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.ShareFacebook);

        AudioUtils.PlayButtonSound();

        // The share, save-to-library and email actions all use the same share.jpg under
        // persistentDataPath/pictures.
        SystemUtils.SharePicture(
            Application.persistentDataPath + "/pictures/share.jpg");
    }

    public void OnFacebookShareClose()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.ButtonName, ButtonNames.ShareFacebookClose);

        AudioUtils.PlayButtonSound();

        this.facebookShare.Close();
    }

    public void OnSaveToLibraryClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.SaveToLibrary);

        AudioUtils.PlayButtonSound();

        // The active picture id is passed as a string, as the third argument.
        SystemUtils.SaveImageToLibrary(Application.persistentDataPath + "/pictures", "share.jpg", ""+GameboardSettings.Config.ActivePictureId);
        this.popupManager.OpenShareConfirm();
    }

    public void OnEmailShareClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.ShareEmail);

        AudioUtils.PlayButtonSound();

        SystemUtils.ShareEmail("Jigsaw Collection", ConstantData.EmailBody + " " + ConstantData.StoreLinkToApp, Application.persistentDataPath + "/pictures/share.jpg");
    }

    public void OnConfirmRateClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.RateConfirm);

        AudioUtils.PlayButtonSound();

        SystemUtils.OpenAppRatePage();
    }
    #endregion

    public void PlayButtonSound()
    {
        AudioUtils.PlayButtonSound();
    }

    public void OnPackClick(StorePackItem packItem)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.Pack);

        AudioUtils.PlayButtonSound();
        Messenger.AddSceneMessage(SceneMessageType.Pack, packItem.packId);
        this.sceneLoader.LoadScene(SceneLoader.storeScene);
    }

    public void OnPackBuyClick(StorePackItem packItem)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.PackBuy);
        
        AudioUtils.PlayButtonSound();

        // The label is the second word only when labels has exactly two space-separated words;
        // otherwise it is "None". For example, "a b" gives "b", which is later capitalized for the
        // events.
        string[] parts = packItem.packInfo.labels.Split(' ');
        string label = parts.Length == 2 ? parts[1] : "None";

        // A free pack logs both the purchase-started and purchase-completed events at once, checks
        // store achievements, counts the download and starts it. A paid pack goes through
        // InAppManager.Purchase with the same parameters and Free set to "No".
        if (packItem.IsFreePack)
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Pack_Started,
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.SourcePrevious, EventManager.lastView,
                EventParameterNames.PackId, packItem.packInfo.id.ToString(),
                EventParameterNames.PackName, packItem.packInfo.name,
                EventParameterNames.Free, "Yes",
                EventParameterNames.Label, SystemUtils.CapitalizeString(label),
                EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
                EventParameterNames.Featured, "None",

                EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());

            this.achievementAnimController.SetContent(AchievementsManager.Instance.CheckStoreFreePackAchievements(), null);
            Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Pack_Completed,
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.SourcePrevious, EventManager.lastView,
                EventParameterNames.PackId, packItem.packInfo.id.ToString(),
                EventParameterNames.PackName, packItem.packInfo.name,
                EventParameterNames.Free, "Yes",
                EventParameterNames.Label, SystemUtils.CapitalizeString(label),
                EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
                EventParameterNames.Featured, "None",

                EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());

            EventManager.TrackDownloadsCount();
            this.storeData.DownloadPack(packItem.packId);
        }
        else
        {
            InAppManager.Purchase(
                packItem.PurchaseId,
                packItem.packInfo.app_store_price.ToString(),
                InAppManager.PurchaseType.Pack,
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.SourcePrevious, EventManager.lastView,
                EventParameterNames.PackId, packItem.packInfo.id.ToString(),
                EventParameterNames.PackName, packItem.packInfo.name,
                EventParameterNames.Free, "No",
                EventParameterNames.Label, SystemUtils.CapitalizeString(label),
                EventParameterNames.Discount, packItem.packInfo.saleleft > 0 ? "Yes" : "No",
                EventParameterNames.Featured, "None",

                EventParameterNames.Price, packItem.packInfo.app_store_price.ToString());
        }
    }

    public void OnPackPlayClick(StorePackItem packItem)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
            EventParameterNames.Source, EventManager.currentView, 
            EventParameterNames.ButtonName, ButtonNames.PackPlay);

        AudioUtils.PlayButtonSound();
        Messenger.AddSceneMessage(SceneMessageType.Pack, packItem.packId);
        // Unlike OnPackClick, which opens the pack in the store scene, this opens it in the select
        // scene.
        this.sceneLoader.LoadScene(SceneLoader.selectScene);
    }
}
