/*
 * Implements IUSPMediaPlatform on Android by forwarding each call to the singleton object of a
 * Java plugin class; results that arrive later are sent by the plugin to the named GameObject
 * rather than returned here.
 */
using UnityEngine;

public class WELLATROMediaAndroid : IUSPMediaPlatform
{
    private AndroidJavaObject plugin;

	#region IUSPMediaPlatform implementation


    /// <summary>
    /// The GameObject name is where the plugin sends its results. It must match the object carrying
    /// WELLATROMediaUtils.
    /// </summary>
    public WELLATROMediaAndroid(string gameobjectName)
    {
		// The using block disposes only the class handle; the instance from getInstance is kept in
		// plugin for all later calls.
		using (AndroidJavaClass pluginClass = new AndroidJavaClass ("wellatro.mediautils.MediaUtilsPlugin")) {
			plugin = pluginClass.CallStatic<AndroidJavaObject> ("getInstance");
			plugin.Call ("InitUnity", gameobjectName);
		}
    }

	public void LoadFromLibrary()
	{
		plugin.Call("ChoosePictureFromLibrary");
	}

	public bool HasCamera()
	{
		return plugin.Call<bool>("HasCamera");
	}

	public void TakePicture()
	{
		plugin.Call("TakePicture");
	}

	public int HasUnfinishedRequest()
	{
		int ret = plugin.Call<int>("HasUnfinishedRequest");
		return ret;
	}

	public string GetFilePath()
	{
		string path = plugin.Call<string>("GetFilePath");
		return path;
	}

	public void SavePictureToGallery(string path)
	{
		plugin.Call ("AddImageToGallery", path);
    }
	#endregion
}
