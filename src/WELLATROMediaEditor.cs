/*
 * Serves IUSPMediaPlatform where Android is not the runtime platform: each method only logs and
 * returns false, 0 or null, so callers see no camera, no pending request and no file.
 */
using UnityEngine;

public class WELLATROMediaEditor : IUSPMediaPlatform {

	#region IUSPMediaPlatform implementation
	public bool HasCamera ()
	{
		Debug.Log ("WELLATRO media Editor stub");
		return false;
	}

	public void TakePicture ()
	{
		Debug.Log ("WELLATRO media Editor stub");
	}

	public void LoadFromLibrary ()
	{
		Debug.Log ("WELLATRO media Editor stub");
	}

	public int HasUnfinishedRequest ()
	{
		Debug.Log ("WELLATRO media Editor stub");
		return 0;
	}

	public string GetFilePath ()
	{
		Debug.Log ("WELLATRO media Editor stub");
		return null;
	}

	public void SavePictureToGallery (string path)
	{
		Debug.Log ("WELLATRO media Editor stub");
	}
	#endregion
}
