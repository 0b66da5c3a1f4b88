/*
 * Switches scenes through an intermediate loading scene. sceneLoad marks the current scene Hiding,
 * pauses it, fades its color mesh in and then loads the loading scene. The loader there starts the
 * async load of the stored target and shows progress. The new scene calls sceneLoaded to record
 * itself and fade its mesh out, then is marked Visible. Static fields carry state across loads.
 */
using System;

using UnityEngine;

public class GSSceneIdentifier
{
	public readonly string sceneName;

	public GSSceneIdentifier(string sceneName)
	{
		this.sceneName = sceneName;
	}
}

public class GSSceneLoader : MonoBehaviour
{
	public interface IHandler : GSPopupManager.IHandler
	{
		GSColorMesh sceneLoaderColorMesh();
	}

	/// <summary>
	/// True from sceneLoad until the loader component is destroyed.
	/// </summary>
	public static bool isEndingOrLoading
	{
		get
		{
			return _loadingScene != null;
		}
	}

	/// <summary>
	/// Refuses when a scene is already recorded; sceneLoad clears the record, so each load allows
	/// one call.
	/// </summary>
	public static void sceneLoaded(IHandler scene)
	{
		if(_activeScene != null)
		{
			Debug.LogWarning("not plan while loading scene");
			return;
		}

		_activeScene = scene;

		if(scene != null)
		{
			var cmesh = scene.sceneLoaderColorMesh();
			if(cmesh != null)
			{
				cmesh.gameObject.SetActive(true);

				EvbeLioHelper.RunAction(scene.popupGetRoot(), new EvbeLio.Delegate(0.3f, (action, target) => 
				{
					var color = cmesh.color;
					color.a = 1.0f - action.time01;
					cmesh.color = color;

					if(action.completed)
					{
						cmesh.gameObject.SetActive(false);
						GSPopupManager.shared.setVisibilityOf(scene, GSPopupManager.VisibilityState.Visible);
					}
				}));
			}
		}
	}

	public static void sceneLoad(GSSceneIdentifier sceneIdentifier, string loadSceneName = "load", IHandler activeScene = null)
	{
		if(_loadingScene != null)
		{
			Debug.LogWarning(string.Format("actualy loading some other scene '{0}'", _loadingScene));
			return;
		}

		// A recorded scene wins over the one passed in; the record is cleared so the next scene
		// can call sceneLoaded.
		IHandler activeScene2 = _activeScene == null ? activeScene : _activeScene;

		_activeScene = null;
		_loadingScene = sceneIdentifier;

		if(activeScene2 != null)
		{
			GSPopupManager.shared.setVisibilityOf(activeScene2, GSPopupManager.VisibilityState.Hiding);
			GSPauseObject.pause(activeScene2.popupGetRoot().transform);
			var cmesh = activeScene2.sceneLoaderColorMesh();
			if(cmesh != null)
			{
				cmesh.gameObject.SetActive(true);

				EvbeLioHelper.RunAction(activeScene2.popupGetRoot(), new EvbeLio.Delegate(0.3f, (action, target) => 
				{
					var color = cmesh.color;
					color.a = action.time01;
					cmesh.color = color;

					if(action.completed)
					{
						Application.LoadLevel(loadSceneName);
					}
				}));
			}
			else
			{
				Application.LoadLevel(loadSceneName);
			}
		}
		else
		{
			Application.LoadLevel(loadSceneName);
		}
	}

	static IHandler _activeScene = null;

	static GSSceneIdentifier _loadingScene = null;

	void OnDestroy()
	{
		_loadingScene = null;
	}

	AsyncOperation _asyncOperation;
	float _timer;
	bool _calctimer = true;

	/// <summary>
	/// Needs _loadingScene set. The async load starts on the first frame; if progress is still
	/// below 0.2 after 0.3 seconds the section root is shown, once; the progress sprite is clipped
	/// to the load fraction.
	/// </summary>
	void Update()
	{
		if(_asyncOperation == null)
		{
			_asyncOperation = Application.LoadLevelAsync(_loadingScene.sceneName);
		}

		if(_calctimer)
		{
			_timer += Time.deltaTime;
			if(_timer >= 0.3f && _asyncOperation.progress < 0.2f)
			{
				if(_sectionRoot != null)
				{
					_sectionRoot.SetActive(true);
				}
				_calctimer = false;
			}
		}

		if(_clippedProgressSprite != null)
		{
			_clippedProgressSprite.ClipRect = new Rect(0.0f, 0.0f, _asyncOperation.progress, 1.0f);
		}
	}

	[SerializeField]
	tk2dClippedSprite _clippedProgressSprite;
	[SerializeField]
	GameObject _sectionRoot;
}
