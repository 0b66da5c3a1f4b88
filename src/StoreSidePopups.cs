/*
 * Coordinates the download, news and Facebook side popups. Each click handler can log a button
 * analytics event, then ignores the click while its popup is animating, plays the button sound and
 * toggles its popup. Opening one popup through these handlers closes the other two if they are
 * open.
 */
using UnityEngine;

public class StoreSidePopups : MonoBehaviour
{
	public DownloadPopup downloadPopup;
	public NewsPopup newsPopup;
	public FacebookStorePopup facebookPopup;
	public PopupManagerStore popupManager;

	public bool IsOpened => downloadPopup.IsOpened ||
	                        newsPopup.IsOpened ||
	                        facebookPopup.IsOpened;

	private void Awake()
	{
		// Download failures go to popupManager, which opens the fail dialog with the pack name.
		downloadPopup.ErrorDownloading += packName => { popupManager.OpenFailDownload(packName); };
	}

	public void DownloadsClick(bool sendEvent = false)
	{
		if (sendEvent)
			Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.DownloadPopup);
		// The animation check comes before the sound, so ignored clicks stay silent.
		if (downloadPopup.IsAnimating)
			return;
		AudioUtils.PlayButtonSound();
		if (!downloadPopup.IsOpened)
		{
			downloadPopup.Open();
			if (newsPopup.IsOpened)
				newsPopup.Close();
			if (facebookPopup.IsOpened)
				facebookPopup.Close();
		}
		else
		{
			downloadPopup.Close();
		}
	}

	public void NewsClick(bool sendEvent = false)
	{
		if (sendEvent)
			Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.NewsPopup);
		if (newsPopup.IsAnimating)
			return;
		AudioUtils.PlayButtonSound();
		if (!newsPopup.IsOpened)
		{
			// A popup-shown event, marked as not auto-shown, is logged only on opening.
			Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.PopupName, "News",
				EventParameterNames.AutoShow, "No");
			newsPopup.Open();
			if (downloadPopup.IsOpened)
				downloadPopup.Close();
			if (facebookPopup.IsOpened)
				facebookPopup.Close();
		}
		else
		{
			newsPopup.Close();
		}
	}

	public void FacebookClick(bool sendEvent = false)
	{
		if (sendEvent)
			Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
				EventParameterNames.Source, EventManager.currentView,
				EventParameterNames.ButtonName, ButtonNames.FacebookPopup);
		if (facebookPopup.IsAnimating)
			return;
		AudioUtils.PlayButtonSound();
		if (!facebookPopup.IsOpened)
		{
			// With no Facebook packs, popupManager's Facebook popup opens instead, and the other
			// side popups stay as they are.
			if (FacebookStorePopup.HavePacks)
			{
				facebookPopup.Open();
				if (downloadPopup.IsOpened)
					downloadPopup.Close();
				if (newsPopup.IsOpened)
					newsPopup.Close();
			}
			else
			{
				popupManager.OpenFacebookPopup();
			}
		}
		else
		{
			facebookPopup.Close();
		}
	}

	/// <summary>
	/// Closes any open popup with no sound, analytics or animation check.
	/// </summary>
	public void CloseOpened()
	{
		if (downloadPopup.IsOpened)
			downloadPopup.Close();
		if (newsPopup.IsOpened)
			newsPopup.Close();
		if (facebookPopup.IsOpened)
			facebookPopup.Close();
	}
}
