/*
 * Gives the rest of the game one persistent object for camera, photo library and gallery calls,
 * picking the Android plugin or a logging fallback in Initialize. Requests go out through this
 * component to the platform object, and results come back as calls to onLibrarySuccess,
 * onCameraSuccess and onCameraFail, which forward to the public delegates when one is set.
 */
using UnityEngine;

public class WELLATROMediaUtils : MonoBehaviour
{

	public System.Action<string> OnCameraSuccess;
	public System.Action<string> OnLibrarySuccess;
	public System.Action OnCameraFail;

	private static WELLATROMediaUtils instance;

	public static WELLATROMediaUtils Instance {
		get {
			// Created on first access and kept across scene loads; its GameObject name is what the
			// Android plugin is given as its result target.
			if (instance == null) {

				GameObject go = new GameObject ("WELLATROMediaUtils");
				DontDestroyOnLoad (go);

				// AddComponent runs Awake, which initializes it.
				instance = go.AddComponent<WELLATROMediaUtils> ();
			}
			return instance;
		}
	}

	void Awake ()
	{
		instance = this;
		Initialize ();
	}

	private IUSPMediaPlatform mediaUtils;

	private void Initialize ()
	{
		SharedData.StabilityLog("uspmediaInit", string.Empty);
		if (Application.platform == RuntimePlatform.Android) {
			mediaUtils = new WELLATROMediaAndroid (this.gameObject.name);
		} else {
			mediaUtils = new WELLATROMediaEditor ();
		}
		SharedData.StabilityLog("uspmediaInited", string.Empty);
	}

	public bool HasCamera ()
	{
		return mediaUtils.HasCamera ();
	}

	public void TakePicture ()
	{
		mediaUtils.TakePicture ();
	}

	public void LoadPictureFromLibrary()
	{
		mediaUtils.LoadFromLibrary ();
	}

	public int HasUnfinishedRequest ()
	{
		return mediaUtils.HasUnfinishedRequest ();
	}

	public string GetFilePath ()
	{
		return mediaUtils.GetFilePath ();
	}

	public void AddPicToGallery (string path)
	{
		mediaUtils.SavePictureToGallery (path);
	}

	public static Texture2D textureFromFileAtPath(string filePath)
	{
		byte[] bytes = System.IO.File.ReadAllBytes(filePath);
		// The 1x1 size is only initial; LoadImage resizes the texture to the decoded image.
		Texture2D tex = new Texture2D(1, 1);
		tex.LoadImage(bytes);
		tex.Apply();
		Debug.Log ("texture size: " + tex.width + "x" + tex.height);
		return tex;
	}

	public void onLibrarySuccess (string path)
	{
		if (OnLibrarySuccess != null) {
			OnLibrarySuccess (path);
		}
	}

	public void onCameraSuccess (string path)
	{
		if (OnCameraSuccess != null) {
			OnCameraSuccess (path);
		}
	}

	public void onCameraFail ()
	{
		if (OnCameraFail != null) {
			OnCameraFail ();
		}
	}
}
