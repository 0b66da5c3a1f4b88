/// <summary>
/// The platform bridge for push messages: the Android plug-in or the no-op handler.
/// </summary>
public interface IPushHandler
{
	void Register();

	void OnApplicationPause(bool paused);

	void EnableDebugMode();
}

/// <summary>
/// The platform bridge for deep links: the Android plug-in or the no-op handler.
/// </summary>
public interface IDeepLinkHandler
{
	void CheckForMessage();
}

/// <summary>
/// The platform bridge for the camera and the photo library.
/// </summary>
public interface IUSPMediaPlatform
{
	bool HasCamera();

	void TakePicture();

	void LoadFromLibrary();

	int HasUnfinishedRequest();

	string GetFilePath();

	void SavePictureToGallery(string path);
}
