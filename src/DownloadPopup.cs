using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LORRONEXSocket;

/// <summary>
/// Polls for active downloads, keeps the badge count up to date, and refreshes the list while the
/// popup is open.
/// </summary>
public class DownloadPopup : MonoBehaviour
{
    [SerializeField]
    private SharedData sharedData;

    [SerializeField]
    private DownloadPopupButton downloadButton;

    public Action<string> ErrorDownloading;

    [SerializeField]
    private Assets.Scripts.UI.DownloadPopupController downloadPopupController;

    [SerializeField]
    private Button shadowButton;

    public bool IsAnimating { get { return GetComponent<Animation>().isPlaying; } }
    public bool IsOpened { get; private set; }
    bool haveActiveDownloads;
    bool isOpened = false;
    List<PackItem.PackInfo> dlPackInfos = new List<PackItem.PackInfo>();

    void Start()
    {
        StartCoroutine(CheckForActiveDownloads());

        downloadPopupController.RemovedFromList += OnItemRemovedFromList; //to check with listener if the last thing removed
        //from list is actually something with success or not
	
    }

    /// <summary>
    /// A pack that leaves the list with a negative state is reported as failed. Packs that
    /// completed are not reported.
    /// </summary>
    private void OnItemRemovedFromList(int id) //just to check if the last thing removed is really unsucccessed
    {
        PackItem.PackInfo packInfo = sharedData.GetPackInfoById(id);
        if (packInfo != null && packInfo.state < 0 && ErrorDownloading != null)
        {
            ErrorDownloading(packInfo.name);
        }
    }

    /// <summary>
    /// While nothing is downloading, Update does nothing, and this two-second poll is the only way
    /// new downloads are found.
    /// </summary>
    IEnumerator CheckForActiveDownloads()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            if (!haveActiveDownloads)
            {
                UpdateNotificationCount();
            }
            yield return 0;
        }
    }

    private void FetchData()
    {
        dlPackInfos = sharedData.GetDownloadingPackInfos();
        haveActiveDownloads = dlPackInfos.Count > 0;
    }

    /// <summary>
    /// Once downloads exist, the data is fetched every frame through UpdateNotificationCount.
    /// </summary>
    void Update()
    {
        //check the state of the download
        if (!haveActiveDownloads)
        {
            return;
        }
        UpdateNotificationCount();
        if (isOpened)
        {
            // When the last download finishes, the badge is zeroed and the popup closes itself.
            if (dlPackInfos.Count > 0)
            {
                downloadPopupController.UpdateDownloadState(dlPackInfos);
            }
            else
            {
                downloadButton.SetDownloadCount(0);
                Close();
            }
        }
    }

    private void UpdateNotificationCount()
    {
        FetchData();
        downloadButton.SetDownloadCount(dlPackInfos.Count);
    }

    public void Open()
    {
        IsOpened = true;
        GetComponent<Animation>().Play("slidePopupOpen");
        StartCoroutine(FetchCoroutine());
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, new string[]{
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.PopupName, "Downloads", 
            EventParameterNames.AutoShow, "No"});
    }

    /// <summary>
    /// Waiting until the end of the frame lets the open animation begin before the list is built.
    /// </summary>
    private IEnumerator FetchCoroutine()
    {
        yield return new WaitForEndOfFrame();
        downloadPopupController.FetchData(dlPackInfos);
        // The internal flag is set only after the list is built, so Update never calls
        // UpdateDownloadState on a list that is still empty.
        isOpened = true;
    }

    /// <summary>
    /// OnOpened and OnClosed are called by name, most likely from animation events.
    /// </summary>
    void OnOpened()
    {
        shadowButton.interactable = true;
    }

    public void Close()
    {

        isOpened = false;
        GetComponent<Animation>().Play("slidePopupClose");
        shadowButton.interactable = false;
    }

    public void PauseItem(DownloadItem item)
    {
        item.Pause();
    }

    public void ResumeItem(DownloadItem item)
    {
        item.Resume();
    }

    public void CancelItem(int packId)
    {
    }

    void OnClosed()
    {
        downloadPopupController.OnClosed();
        IsOpened = false;
    }
}
