/*
 * Startup screen that chooses where to go next. It returns to the game scene to restore a recent
 * save, goes to the select scene for an unfinished camera or library request, or otherwise plays
 * the start animation. OnStartScreenLoaded moves to the main scene once GameProcessorObject
 * reports the GDPR update. If that has not arrived yet, Update polls for it.
 */
using System;
using UnityEngine;
using UPJsonManaged;

public class StartScreen : MonoBehaviour
{
	private bool RESTORE_PROGRESS_REQUIRED;

	private bool DelayedStart;

	private int GAME_RESTORE_INTERVAL = 15;

	public SceneLoader sceneLoader;

	public SharedData sharedData;

	public GDPRManager gdprManager;

	private void Start()
	{
		if (NeedToResumeGameState())
		{
			sceneLoader.LoadScene(SceneLoader.gameScene);
		}
		else if (HasMediaRequest())
		{
			sceneLoader.LoadScene(SceneLoader.selectScene);
		}
		else
		{
			PlayStartAnimation();
		}
	}

	public void OnStartScreenLoaded()
	{
		if (GameProcessorObject.IsGDPRUpdateRecieved)
		{
			LoadGame();
		}
		else
		{
			DelayedStart = true;
		}
	}

	private void Update()
	{
		// Cleared before loading so the main scene is requested only once.
		if (DelayedStart && GameProcessorObject.IsGDPRUpdateRecieved)
		{
			DelayedStart = false;
			LoadGame();
		}
	}

	public void LoadGame()
	{
		sceneLoader.LoadScene(SceneLoader.mainScene);
	}

	private void PlayStartAnimation()
	{
		GetComponent<Animation>().Play("startLoad");
	}

	private bool NeedToResumeGameState()
	{
		if (!RESTORE_PROGRESS_REQUIRED)
		{
			return false;
		}
		// The flag holds a tick count. A restore happens only if it parses and is less than
		// GAME_RESTORE_INTERVAL seconds old.
		string reloadGameStateFlag = GeneralSettings.ReloadGameStateFlag;
		Debug.Log("checking restore ticks: " + reloadGameStateFlag);
		if (!string.IsNullOrEmpty(reloadGameStateFlag))
		{
			long result = 0L;
			if (long.TryParse(reloadGameStateFlag, out result))
			{
				Debug.Log("ticks: " + result);
				// Elapsed seconds since the stored ticks. Ticks from 10 seconds ago give 10, which
				// is below 15, so the last save is restored.
				int seconds = (int)new TimeSpan(DateTime.UtcNow.Ticks - result).TotalSeconds;
				Debug.Log("seconds from crash: " + seconds);
				// Cleared once parsed, whether or not a restore follows, so a later launch does
				// not reuse it.
				GeneralSettings.ReloadGameStateFlag = string.Empty;
				if (seconds < GAME_RESTORE_INTERVAL)
				{
					SharedData.StabilityLog("restoreGbSave");
					Debug.Log("restore time!");
					ProgressItem.ProgressInfo lastSave = sharedData.GetLastSave();
					if (lastSave != null)
					{
						GameboardSettings.SetProgressConfig(sharedData.GetPackIdBySaveId(lastSave.save_id), lastSave);
						return true;
					}
					Debug.Log("restore info in null");
				}
			}
			else
			{
				Debug.Log("failed to parse ticks");
			}
		}
		else
		{
			Debug.Log("ticks empty");
		}
		return false;
	}

	private bool HasMediaRequest()
	{
		int num = WELLATROMediaUtils.Instance.HasUnfinishedRequest();
		// Code 1 passes the pending file path to the select scene. Code 2 sends the same message
		// type without a path. Any other value continues normal startup.
		switch (num)
		{
		case 1:
		{
			string filePath = WELLATROMediaUtils.Instance.GetFilePath();
			SharedData.StabilityLog("restoreOwnCam");
			Messenger.AddSceneMessage(SceneMessageType.OwnTabFromCamera, filePath);
			return true;
		}
		case 2:
			SharedData.StabilityLog("restoreOwnLib");
			Messenger.AddSceneMessage(SceneMessageType.OwnTabFromCamera);
			return true;
		default:
			return false;
		}
	}
}
