/*
 * Lazily creates one FBManager around the Facebook SDK. It starts the SDK only once consent is
 * granted, logs in with read permissions and then sends the user's profile, and lists albums and
 * pages of album photos. Login and album-list callbacks are kept in fields, so each kind allows
 * one pending request; photo-page callbacks travel with their own request. The initialized and
 * consent flags are static and shared by every access.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FBManager
{
    public List<string> permissions;

    private static bool isInitialized = false;
    private static bool isConsentGranted = false;

    public int albumPhotosCountLimit;
    public int albumsCountLimit;

    public FBManager()
    {
	    var perms = new List<string>() { "public_profile", "email", "user_friends", "user_likes", "user_photos"};
		permissions = perms;
		
        // These limits become the limit parameter of the album and photo queries.
        albumPhotosCountLimit = 20;
        albumsCountLimit = 100;
	}

    private static FBManager instance = null;
    public static FBManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FBManager();
            }

            // Until Initialize(true) is called, every access runs Initialize(false) again, which
            // only records that consent is missing.
            if (!isInitialized)
            {
                instance.Initialize(isConsentGranted);
            }
            
            return instance;
        }
    }

    public bool IsLogged
    {
        get { return FB.IsLoggedIn; }
    }

    public void Initialize(bool consentGranted)
    {
        isConsentGranted = consentGranted;
        if (consentGranted)
        {
            FB.Init(OnInitComplete, OnHideUnity);
            // Set as soon as FB.Init is called, before OnInitComplete, so IsInitialized can report
            // true while the SDK is still starting.
            isInitialized = true;
        }
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public void ActivateApp()
    {
        if (isConsentGranted)
        {
            FB.ActivateApp();
        }
    }

    private void OnHideUnity(bool isunityshown)
    {
	    Debug.Log("OnHideUnity " + isunityshown);
    }

    private void OnInitComplete()
    {
	    Debug.Log("OnInitComplete");
	    Debug.Log("log " + FB.IsLoggedIn);

	    // Activation follows a finished init, and only if consent was granted.
	    ActivateApp();
    }
 
    /// <summary>
    /// A second Login before the first completes replaces this, so only the latest caller is
    /// notified.
    /// </summary>
    private System.Action <bool, bool> loginCallback;
    public void Login(System.Action <bool, bool> loginResult)
    {
	    loginCallback = loginResult;
	    GameProcessorObject.IgnoreNextOnResumeAction = true;
		FB.LogInWithReadPermissions (permissions, LoginCallback);
	}

    private void LoginCallback(ILoginResult result)
    {
	    // A null result counts as not cancelled; the callback receives (logged in, cancelled).
	    bool cancelled = false;
	    if (result != null) {
		    Debug.Log("LoginCallback r.e: "+ result.Error);
		    cancelled = result.Cancelled;
	    }

	    if (loginCallback != null)
	    {
		    loginCallback.Invoke(FB.IsLoggedIn, cancelled);
	    }

	    // Cleared so a later SDK callback cannot call the old caller again.
	    loginCallback = null;
	    
	    // Profile data is fetched only after a login that succeeded.
	    if (FB.IsLoggedIn)
	    {
		    GetUserInfo();
	    } 
	}

    public void Logout()
    {
		FB.LogOut ();
	}
    
    
    private System.Action <bool> shareImageCallback;
    
    public void ShareImage(string path2img, string description, System.Action <bool> callback)
    {
	    Advt.Intance.SharePicture("Jigsaw Collection", path2img);
	    // The share sheet gives no result back: handing the picture to it counts as shared.
	    if (callback != null) callback(true);
	}

    private void PostImageCallback(IResult result)
    {
	    bool success = false;
	    if (result != null)
	    {
		    Debug.Log("result text: " + result.RawResult);
		    Debug.Log("Error: " + result.Error);
		    success = String.IsNullOrEmpty(result.Error);
		}
		
		if (shareImageCallback != null)
		{
		    shareImageCallback.Invoke(success);
		}
	}
	
	private System.Action <FBAlbums> albumsCallback;
	
	public void LoadUserAlbums(System.Action <FBAlbums> callback)
	{
		// Cleared after the reply, so one album request should be pending at a time.
		albumsCallback = callback;
		// With the default limit the path is
		// "me/albums?fields=id,name,count,cover_photo&limit=100".
		FB.API("me/albums?fields=id,name,count,cover_photo&limit=" + this.albumsCountLimit, Facebook.Unity.HttpMethod.GET, OnAlbumsResult);
	}
	
	public void OnAlbumsResult(IResult fbResult)
	{
		if (fbResult != null && string.IsNullOrEmpty(fbResult.Error))
		{
			Debug.Log("fb album: " + fbResult.RawResult);
			FBAlbums album = FBAlbums.FromJSON(fbResult.RawResult);

			albumsCallback.Invoke(album);
		}
		else
		{
			Debug.Log("ffb album error: " + (fbResult == null ? "empty error" : fbResult.Error));
			// Callers receive null on any failure and must check for it.
			albumsCallback.Invoke(null);
		}

		albumsCallback = null;
	}
	
	public void LoadAlbumPreview(string albumId, System.Action <FBPhotos> callback)
	{
		Debug.Log ("LoadAlbumPreview " + albumId );
		// The callback is captured in the lambda rather than a field, so several preview requests
		// may be in flight at once.
		FB.API(albumId + "/photos?fields=picture,id,images&limit=" + this.albumPhotosCountLimit, Facebook.Unity.HttpMethod.GET, result => OnAlbumsPreviewResult(result, callback));
	}

	public void LoadAlbumPreview(string albumId, string cursorValue, bool isAfter, System.Action <FBPhotos> callback)
	{
		Debug.Log ("LoadAlbumPreview " + albumId );
		// The cursor comes from Paging; isAfter chooses "&after=" for the next page or "&before="
		// for the previous one.
		FB.API(albumId + "/photos?fields=picture,id,images&limit=" + this.albumPhotosCountLimit + "&" + (isAfter ? "after" : "before") + "=" + cursorValue, Facebook.Unity.HttpMethod.GET, result => OnAlbumsPreviewResult(result, callback));
	}
	
	private void OnAlbumsPreviewResult(IResult fbResult, System.Action <FBPhotos> albumPreviewCallback)
	{
		if (fbResult != null && string.IsNullOrEmpty(fbResult.Error))
		{	
			FBPhotos photos = FBPhotos.FromJSON(fbResult.RawResult);
	
			albumPreviewCallback.Invoke(photos);
		}
		else
		{
			Debug.Log("fb alb preview error: " + (fbResult == null ? "empty error" : fbResult.Error));
			albumPreviewCallback.Invoke(null);
		}
	}

	private void GetUserInfo()
	{
		// Builds {"me": <raw reply>, "friends":[]} by string joining, then percent-encodes the
		// whole text before sending it.
		string fbInfo = "{\"me\": ";
		
		FB.API("/me?fields=gender,timezone,locale,email,birthday,first_name,last_name,is_verified,link,updated_time,name", HttpMethod.GET, result =>
		{
			// Only a null or cancelled result is skipped.
			if (result != null && !result.Cancelled)
			{
				fbInfo += result.RawResult + ", \"friends\":[]}";
				Debug.Log("fbInfo: " + fbInfo);
				
				fbInfo = Uri.EscapeDataString(fbInfo);
				
				Debug.Log("esc uri: " + fbInfo);
				
				SharedData.SendFbInfo(fbInfo);
			}
		});
	}
}
