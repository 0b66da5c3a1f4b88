/*
 * Runs the screen where the user picks their own picture from the camera, the photo library or
 * Facebook albums and hands it to ScaleAndCrop. Open moves the screen to its start position and
 * loads the previews of the system storage pack. Close clears those previews and moves the screen
 * to closedPosition. Camera and library callbacks stay subscribed only while the object is
 * enabled. A Facebook album fetch error closes the album panel and is raised again as
 * connectionError. Each picture that ScaleAndCrop adds reloads the previews.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class OwnSelectPack : MonoBehaviour {
	[SerializeField] private ScaleAndCrop scaleAndCrop;
	[SerializeField] private FacebookSelect facebookSelect;
	[SerializeField] private PackPreviewController packPreviewController;
	[SerializeField] private Text lblButtonFb;
	[SerializeField] private Text lblButtonLibrary;
	[SerializeField] private Text lblButtonPhoto;
	[SerializeField] private Text lblEmptyProgress;
	[SerializeField] private Text lblFBAlbumsTitle;
	[SerializeField] private Text lblHelpFB;
	[SerializeField] private Text lblHelpGallery;
	[SerializeField] private Text lblHelpCamera;

	/// <summary>
	/// Read from the layout in Start, so Open restores the real position only once Start has run.
	/// Before that it holds the zero vector.
	/// </summary>
	private Vector2 initPosition;
	/// <summary>
	/// Hides the screen by moving it far off to the side instead of deactivating it, so the
	/// subscriptions made in OnEnable stay live.
	/// </summary>
	public Vector2 closedPosition = new Vector2(6000, 0);

	public bool IsOpenedFB 
	{
		get{
			return facebookSelect.isOpened;
		}
	}
	
	public event EventHandler connectionError;
	
	public void CloseFacebookAlbums(){
		if (facebookSelect.isOpened){
			facebookSelect.Close();
		}
	}

	void Awake(){
		facebookSelect.ErrorFetchingAlbums += (object sender, EventArgs args) => {
			facebookSelect.Close();
			// Listeners receive a null sender and empty arguments.
			if (connectionError != null){
				connectionError(null, EventArgs.Empty);
			}
		};
		scaleAndCrop.PictureAdded += OnPictureAdded;
	}

	void OnPictureAdded(int picId){
		UpdateOwnData();
	}

	void Start(){
		initPosition = GetComponent<RectTransform>().anchoredPosition;
		SetLocalizedTexts();
	}

	private void OnEnable(){
		// Subscribed here and removed in OnDisable, so a disabled screen does not handle camera or
		// library results.
		WELLATROMediaUtils.Instance.OnCameraSuccess += ImageCameraNativeLoaded; 
		WELLATROMediaUtils.Instance.OnLibrarySuccess += ImageGaleryNativeLoaded; 
	}
	
	private void OnDisable(){
		WELLATROMediaUtils.Instance.OnCameraSuccess -= ImageCameraNativeLoaded; 
		WELLATROMediaUtils.Instance.OnLibrarySuccess -= ImageGaleryNativeLoaded;
	}

	/// <summary>
	/// Both native callbacks pass a file path. The texture is loaded from that path and tagged
	/// OwnLibrary or OwnCamera according to which callback fired.
	/// </summary>
	private void ImageGaleryNativeLoaded(string imagePath)
	{
		scaleAndCrop.InitFromTexture(WELLATROMediaUtils.textureFromFileAtPath(imagePath), imagePath, GameboardSettings.PictureType.OwnLibrary);
	}
	
	private void ImageCameraNativeLoaded(string imagePath)
	{
		scaleAndCrop.InitFromTexture(WELLATROMediaUtils.textureFromFileAtPath(imagePath), imagePath, GameboardSettings.PictureType.OwnCamera);

	}

	public void UpdateOwnData(){
		// This screen's pictures are those of the storage system pack.
		packPreviewController.LoadPreviewData(SharedData.SystemPackStorage);
	}

	public void Open(){
		EventManager.ViewChanged("Own");
		Advt.Intance.LogAnalyticEvent(EventNames.Screen_Own_Opened, new string[]{EventParameterNames.Source, EventManager.lastView});

		GetComponent<RectTransform>().anchoredPosition = initPosition;

		UpdateOwnData();
	}

	public void Close(){
		packPreviewController.ClearData();
		GetComponent<RectTransform>().anchoredPosition = closedPosition;

		if (facebookSelect.isOpened){
			facebookSelect.Close();
		}
	}

	public void OpenCameraRollTask(){
		GameProcessorObject.IgnoreNextOnResumeAction = true;
		WELLATROMediaUtils.Instance.TakePicture();
		// Outside Android, ScaleAndCrop is started at once with no texture and no path instead of
		// waiting for a native result.
		if (Application.platform != RuntimePlatform.Android)
		{
			scaleAndCrop.InitFromTexture(null, null, GameboardSettings.PictureType.OwnCamera);
		}
	}

	public void OpenGalleryChooserTask(){
		GameProcessorObject.IgnoreNextOnResumeAction = true;
		
		WELLATROMediaUtils.Instance.LoadPictureFromLibrary();
        
		// Outside Android, a fixed test image is loaded by URL instead, tagged as a camera
		// picture.
		if (Application.platform != RuntimePlatform.Android) scaleAndCrop.InitFromUrl("http://images.example/uploads/test-image.png", GameboardSettings.PictureType.OwnCamera);
	}

	public void OpenFacebookAlbums(){
		if (!facebookSelect.isOpened){
			facebookSelect.Open();
		}
		else {
			facebookSelect.Close();
		}
	}

	public void OnFacebookAlbumClick(FBAlbumItem item){
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[]{EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.FacebookAlbum});
		AudioUtils.PlayButtonSound();
		facebookSelect.OnFbAlbumClick(item);
	}
	
	public void OnFacebookPreviewClick(FBPreviewItem item){
		AudioUtils.PlayButtonSound();
		Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[]{EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.FacebookPreview});
		// The album panel is shut before the full-size image is requested, whichever state the
		// panel was in.
		if (facebookSelect.isOpened){
			facebookSelect.Close();
		}
		Debug.Log("pic id " + item.id);
		Debug.Log("full image url: " + item.GetFullImagePath());
		scaleAndCrop.InitFromUrl(item.GetFullImagePath(), GameboardSettings.PictureType.Facebook);
	}

	/// <summary>
	/// A restored path always goes through the camera handler, so it is tagged OwnCamera. A null or
	/// empty path does nothing.
	/// </summary>
	public void RestoreState(string filePath){
		if (!String.IsNullOrEmpty(filePath)){
			ImageCameraNativeLoaded(filePath);
		}
	}

	public void SetLocalizedTexts(){
		lblButtonFb.text = SharedData.GetLocalizedString(LocalizationKeys.OwnButtonFacebookPhotos);
		lblButtonLibrary.text = SharedData.GetLocalizedString(LocalizationKeys.OwnButtonLibrary);
		lblButtonPhoto.text = SharedData.GetLocalizedString(LocalizationKeys.OwnButtonTakePhoto);
		lblEmptyProgress.text = SharedData.GetLocalizedString(LocalizationKeys.OwnEmptyProgress);
		lblFBAlbumsTitle.text = SharedData.GetLocalizedString(LocalizationKeys.OwnFBAlbumsTitle);
		lblHelpFB.text = SharedData.GetLocalizedString(LocalizationKeys.OwnHelpFB);
		lblHelpGallery.text = SharedData.GetLocalizedString(LocalizationKeys.OwnHelpGallegy);
		lblHelpCamera.text = SharedData.GetLocalizedString(LocalizationKeys.OwnHelpCamera);
	}
}
