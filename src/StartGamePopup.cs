/*
 * Game setup popup shown before play. On enable it localizes labels and logs that it was shown. A
 * frame later it scales for phones, reflects the current gameboard config in the toggles and
 * slider, and starts downloading the daily picture when the config is a new daily one. Setting
 * handlers write straight to GameboardSettings. PlayClick and OnImageLoaded share the play
 * button's active state: if Play comes before the download finishes, the button is hidden, and
 * OnImageLoaded then saves the picture and loads the game scene. Failures raise Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartGamePopup : MonoBehaviour
{
	[SerializeField]
	private SharedData sharedData;

	[SerializeField]
	private ToggleExtended rotationToggle;

	[SerializeField]
	private ToggleExtended classicShape;

	[SerializeField]
	private ToggleExtended waveShape;

	[SerializeField]
	private ToggleExtended rectangleShape;

	[SerializeField]
	private Slider colorSlider;

	[SerializeField]
	private List<GameboardSizeToggle> toggles;

	[SerializeField]
	private DailyDownloader dailyDownloader;

	[SerializeField]
	private GameObject playButton;

	[SerializeField]
	private GameObject loadingAnimation;

	[SerializeField]
	private SceneLoader sceneLoader;

	[SerializeField]
	private Text lblChooseSize;

	[SerializeField]
	private Text lblChangeBackground;

	[SerializeField]
	private Text lblSlicing;

	[SerializeField]
	private Text lblRotation;

	[SerializeField]
	private Text lblButtonPlay;

	public event EventHandler Error;

	private void OnEnable()
	{
		SetLocalizedTexts();
		StartCoroutine(SetPopupSettings());
		// Reset here so a button hidden during an earlier opening does not read as Play already
		// pressed.
		playButton.SetActive(true);
		loadingAnimation.SetActive(false);
		Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, EventManager.currentView, EventParameterNames.PopupName, "GameSetup", EventParameterNames.AutoShow, "No");
	}

	private void OnDisable()
	{
		// Removes the subscription added in SetPopupSettings, so a closed popup no longer reacts
		// to downloads.
		dailyDownloader.ImageLoaded -= OnImageLoaded;
		dailyDownloader.Clear();
	}

	private void OnImageLoaded()
	{
		if (dailyDownloader.IsImageLoaded)
		{
			Debug.Log("daily loaded");
			// The picture is stored and registered in the config before the scene can load.
			if (TrySavePic())
			{
				// An inactive play button means PlayClick already ran and is waiting on this
				// download.
				if (!playButton.activeSelf)
				{
					Debug.Log("play btn inactive, loading game scene");
					sharedData.SavePictureToSystemPack(GameboardSettings.Config.ActivePictureId);
					sceneLoader.LoadScene(SceneLoader.gameScene);
				}
				else
				{
					Debug.Log("play btn not pressed yet");
				}
			}
			else
			{
				Debug.Log("failed to save tmp pic");
				ErrorLoadingDaily();
			}
		}
		else
		{
			Debug.Log("daily fail load");
			// A failed download is only reported here once Play has been pressed. Before that,
			// PlayClick reports it through dailyDownloader.Error.
			if (!playButton.activeSelf)
			{
				Debug.Log("play btn inactive, show error");
				ErrorLoadingDaily();
			}
			else
			{
				Debug.Log("daily fail load, but play btn not pressed yet");
			}
		}
	}

	private bool TrySavePic()
	{
		int num;
		// A positive id from the downloader is reused. Otherwise the picture is added to the
		// system album, where a negative id means failure.
		if (dailyDownloader.PictureId > 0)
		{
			num = dailyDownloader.PictureId;
		}
		else
		{
			num = sharedData.AddDailyPicture(GameboardSettings.Config.PicturePath);
			if (num < 0)
			{
				Debug.Log("failed add daily pic to sys album");
				return false;
			}
		}
		string text = sharedData.PicturePathById(num);
		// Fails without touching the config when the id has no path.
		if (string.IsNullOrEmpty(text))
		{
			Debug.Log("empty path");
			return false;
		}
		Debug.Log("Updating config with new pic path: " + text + " id: " + num);
		GameboardSettings.Config.UpdateDailyPackInfo(num, text);
		return true;
	}

	private IEnumerator SetPopupSettings()
	{
		// Waits until the end of the frame before reading the layout and config.
		yield return new WaitForEndOfFrame();
		if (!GeneralSettings.IsTablet)
		{
			try
			{
				// A missing "content" child is turned into an exception so the same catch logs it.
				// The rest of the setup still runs.
				Transform transform = base.transform.Find("content");
				if (transform == null)
				{
					throw new Exception();
				}
				Popup.Scale(transform);
			}
			catch (Exception)
			{
				Debug.Log(base.name + ": Settings popup is not found. Scaling for phones failed.");
			}
		}
		rotationToggle.IsActive = GameboardSettings.Config.ActiveRotation;
		// Only the toggle matching the active shape is set. Any other shape leaves all three
		// unchanged.
		switch (GameboardSettings.Config.ActiveGameShape)
		{
		case GameboardSettings.GameShape.Classic:
			classicShape.IsActive = true;
			break;
		case GameboardSettings.GameShape.Rectangle:
			rectangleShape.IsActive = true;
			break;
		case GameboardSettings.GameShape.Wave:
			waveShape.IsActive = true;
			break;
		}
		for (int i = 0; i < toggles.Count; i++)
		{
			// The first size toggle whose gameSize matches is activated.
			if (toggles[i].gameSize == GameboardSettings.Config.ActiveGameSize)
			{
				toggles[i].GetComponent<ToggleExtended>().IsActive = true;
				break;
			}
		}
		colorSlider.value = GameboardSettings.ThemeColorIndex;
		// Downloading starts only for a new daily game. ImageLoaded is unsubscribed in OnDisable.
		if (IsNewDailyConfig())
		{
			dailyDownloader.ImageLoaded += OnImageLoaded;
			dailyDownloader.LoadImage(GameboardSettings.Config.PicturePath);
		}
	}

	public void OnRotationChange(bool value)
	{
		Debug.Log("rot v: " + value);
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ChangeRotation);
		AudioUtils.PlayButtonSound();
		GameboardSettings.Config.UpdateRotation(value);
	}

	public void OnClassicToggleClick()
	{
		AudioUtils.PlayButtonSound();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.SlicingClassic);
		GameboardSettings.Config.UpdateShape(GameboardSettings.GameShape.Classic);
	}

	public void OnWaveToggleClick()
	{
		AudioUtils.PlayButtonSound();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.SlicingWave);
		GameboardSettings.Config.UpdateShape(GameboardSettings.GameShape.Wave);
	}

	public void OnSquareToggleClick()
	{
		AudioUtils.PlayButtonSound();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.SlicingRectangle);
		GameboardSettings.Config.UpdateShape(GameboardSettings.GameShape.Rectangle);
	}

	public void OnSizeClick(GameboardSizeToggle toggle)
	{
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ChangeSize);
		AudioUtils.PlayButtonSound();
		GameboardSettings.Config.UpdateSize(toggle.gameSize);
	}

	public void OnColorChange(float value)
	{
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.ChangeColor);
		// The slider value is truncated to an int, so 2.7 becomes theme index 2.
		GameboardSettings.SyncThemeColor((int)value);
	}

	public void FindSaveWithCurrentConfig()
	{
		List<ProgressItem.ProgressInfo> list = sharedData.SaveList();
		for (int i = 0; i < list.Count; i++)
		{
			// Takes the first save matching picture, shape, rotation and size, and reapplies the
			// config with that save's id and picture type. With no match the config is left as is.
			if (list[i].pictureId == GameboardSettings.Config.ActivePictureId && list[i].shape == GameboardSettings.Config.ActiveGameShape && list[i].rotation == GameboardSettings.Config.ActiveRotation && list[i].size == GameboardSettings.Config.ActiveGameSize)
			{
				GameboardSettings.SetPackItemConfig(GameboardSettings.Config.ActivePackId, list[i].save_id, GameboardSettings.Config.ActivePictureId, list[i].picture_type, GameboardSettings.Config.PicturePath, list[i].shape, list[i].size, list[i].rotation);
				break;
			}
		}
	}

	public void PlayClick()
	{
		AudioUtils.PlayButtonSound();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Play);
		// Runs before the daily check so a matching save is applied first.
		FindSaveWithCurrentConfig();
		if (IsNewDailyConfig())
		{
			// Three outcomes: a ready picture starts the game now, a download error is reported,
			// and otherwise the button is swapped for the loading animation so OnImageLoaded can
			// finish the job.
			if (dailyDownloader.IsImageLoaded)
			{
				sharedData.SavePictureToSystemPack(GameboardSettings.Config.ActivePictureId);
				sceneLoader.LoadScene(SceneLoader.gameScene);
			}
			else if (dailyDownloader.Error)
			{
				Debug.Log("play click error");
				ErrorLoadingDaily();
			}
			else
			{
				playButton.SetActive(false);
				loadingAnimation.SetActive(true);
			}
		}
		else
		{
			sceneLoader.LoadScene(SceneLoader.gameScene);
		}
	}

	private void ErrorLoadingDaily()
	{
		if (this.Error != null)
		{
			this.Error(null, EventArgs.Empty);
		}
	}

	private bool IsNewDailyConfig()
	{
		// A daily picture whose save id and picture id are both still -1 counts as new.
		return GameboardSettings.Config.PictureType == GameboardSettings.PictureType.Daily && GameboardSettings.Config.ActiveSaveId == -1 && GameboardSettings.Config.ActivePictureId == -1;
	}

	public void SetLocalizedTexts()
	{
		lblChooseSize.text = SharedData.GetLocalizedString(LocalizationKeys.GameSettingsChooseSize);
		lblChangeBackground.text = SharedData.GetLocalizedString(LocalizationKeys.GameSettingsChangeBackground);
		lblSlicing.text = SharedData.GetLocalizedString(LocalizationKeys.GameSettingsSlicing);
		lblRotation.text = SharedData.GetLocalizedString(LocalizationKeys.GameSettingsRotation);
		lblButtonPlay.text = SharedData.GetLocalizedString(LocalizationKeys.GameSettingsPlay);
	}
}
