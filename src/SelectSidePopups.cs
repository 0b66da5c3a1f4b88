/*
 * Toggles two side popups, downloads and news, so that opening one closes the other. A click is
 * ignored while its target popup is animating. IsOpened reports whether either popup is open, and
 * CloseOpened closes whichever are open.
 */
using UnityEngine;

public class SelectSidePopups : MonoBehaviour
{
    public DownloadPopup downloadPopup;
	public NewsPopup newsPopup;

    public bool IsOpened
    {
        get
        {
            return downloadPopup.IsOpened || newsPopup.IsOpened;
        }
    }

    public void DownloadsClick(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.DownloadPopup);

        // The click is logged before this animation check, so ignored clicks are still recorded.
        if (downloadPopup.IsAnimating)
            return;

        AudioUtils.PlayButtonSound();

        if (!downloadPopup.IsOpened)
        {
            downloadPopup.Open();

            if (newsPopup.IsOpened)
                newsPopup.Close();
        }
        else
        {
            downloadPopup.Close();
        }
    }

    public void NewsClick(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.NewsPopup);

        if (newsPopup.IsAnimating)
            return;

        AudioUtils.PlayButtonSound();

        if (!newsPopup.IsOpened)
        {
            newsPopup.Open();

            // Popup_Showed is logged only when news opens, with AutoShow set to No.
            Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, EventManager.currentView, EventParameterNames.PopupName, "News", EventParameterNames.AutoShow, "No");

            if (downloadPopup.IsOpened)
                downloadPopup.Close();
        }
        else
        {
            newsPopup.Close();
        }
    }

    /// <summary>
    /// Closes each popup that is open and leaves closed ones untouched.
    /// </summary>
    public void CloseOpened()
    {
        if (downloadPopup.IsOpened)
            downloadPopup.Close();

        if (newsPopup.IsOpened)
            newsPopup.Close();
        
    }
}
