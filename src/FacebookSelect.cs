/*
 * Drives an album browser. Open sizes the page limit from the preview grid, plays the open
 * animation and requests the user's albums; when they arrive the first album is highlighted and
 * its first preview page loaded. Pages are cached per album id in arrival order, and next and
 * previous navigation read that cache, requesting a new page with the last page's after cursor
 * only past its end. currentAlbumId and currentPage describe the page shown, and replies for an
 * album no longer open are dropped. A null album reply raises ErrorFetchingAlbums.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JalteVio;

public class FacebookSelect : MonoBehaviour
{
    [SerializeField]
	private FBAlbumController albumController;
    
    [SerializeField]
    private FBPreviewController previewController;

    [SerializeField]
    private Button nextButton;

    [SerializeField]
    private Button prevButton;

    [SerializeField]
    private Button closeAlbumButton;

	/// <summary>
	/// Album id to the pages fetched so far; created in Start.
	/// </summary>
	private Dictionary<string, List<FBPhotos>> cacheAlbums;
    private string currentAlbumId;
    /// <summary>
    /// Album last highlighted; clicking it again does nothing. Starting empty lets the first album
    /// load.
    /// </summary>
    private string openedAlbumId = string.Empty;
    private int currentPage;
    /// <summary>
    /// Rows per page; times the grid's column count gives the page size.
    /// </summary>
    private readonly int previewRows = 7;
    [HideInInspector]
    public bool isOpened;

    public event EventHandler ErrorFetchingAlbums;

    void Start()
    {
        closeAlbumButton.gameObject.SetActive(false);
        cacheAlbums = new Dictionary<string, List<FBPhotos>>();
    }

    public void Open()
    {
        isOpened = true;
        closeAlbumButton.gameObject.SetActive(isOpened);

        // Example: 4 columns fit the preview width, so 28 photos per page.
        FBManager.Instance.albumPhotosCountLimit = UILayoutHelper.GetMaxColumnNumber(
            previewController.GetComponent<ScrollRect>().content.GetComponent<GridLayoutGroup>(),
            previewController.GetComponent<RectTransform>().rect.width) * previewRows;

        GetComponent<Animation>().Play("fbOpenAlbums");

        FetchAlbums();
    }

    public void Close()
    {
        isOpened = false;
        closeAlbumButton.gameObject.SetActive(isOpened);
        GetComponent<Animation>().Play("fbCloseAlbums");
        // Both lists scroll back to the top, value 1, for the next open.
        albumController.GetComponent<ScrollRect>().verticalScrollbar.value = 1;
        previewController.GetComponent<ScrollRect>().verticalScrollbar.value = 1;
    }

    private void OnClosed()
    {
        albumController.ClearData();
        previewController.ClearData();
    }

    private void FetchAlbums()
    {
        albumController.ClearData();
        albumController.ShowLoadingState();
        FBManager.Instance.LoadUserAlbums(AlbumsDownloaded);
    }

    private void AlbumsDownloaded(FBAlbums albums)
    {
        if (albums != null)
        {
            albumController.SetContent(albums);

            // Only the first album opens on its own; with no albums the preview is left as it is.
            var item = albumController.GetFirstAlbum();

            if (item != null)
            {
                openedAlbumId = item.albumId;
                item.Highlight();
                LoadAlbumPreview(item);
            }
        }
        else
        {
            if (ErrorFetchingAlbums != null)
            {
                ErrorFetchingAlbums(null, EventArgs.Empty);
            }
            Debug.Log("error");
        }
    }

    public void OnFbAlbumClick(FBAlbumItem item)
    {
        if (openedAlbumId.Equals(item.albumId))
        {
            return;
        }

        openedAlbumId = item.albumId;
        item.Highlight();
        LoadAlbumPreview(item);
    }

    private void LoadAlbumPreview(FBAlbumItem item)
    {
        currentAlbumId = item.albumId;
        currentPage = 0;
        // Paging stays disabled until a page is shown.
        prevButton.interactable = false;
        nextButton.interactable = false;
        previewController.ClearData();
        previewController.ShowLoadingState();

        List<FBPhotos> photosList;
        // TryGetValue leaves photosList null on a miss, so a missing or empty entry both lead to a
        // request.
        cacheAlbums.TryGetValue(item.albumId, out photosList);

        if (photosList == null || photosList.Count == 0)
        {
            // The id is captured so the reply is checked against the album it was requested for,
            // even if currentAlbumId changes first.
            string requestedAlbumId = item.albumId;
            FBManager.Instance.LoadAlbumPreview(requestedAlbumId, photos => PreviewsDownloaded(requestedAlbumId, photos));
        }
        else
        {
            SetPreviewContent(photosList[0]);
        }
    }

    /// <summary>
    /// Pages are always added to currentAlbumId; a reply for an album that is no longer open is
    /// dropped.
    /// </summary>
    private void PreviewsDownloaded(string albumId, FBPhotos photos)
    {
        if (albumId != currentAlbumId)
        {
            return;
        }
        if (photos != null)
        {
            if (!cacheAlbums.ContainsKey(currentAlbumId))
            {
                cacheAlbums.Add(currentAlbumId, new List<FBPhotos> {});
            }
            
            cacheAlbums[currentAlbumId].Add(photos);
            SetPreviewContent(photos);
        }
        else
        {
            // A null page shows an error and is not cached.
            previewController.ShowLocalError();
        }
    }

    private void SetPreviewContent(FBPhotos photos)
    {
        // Previous is allowed on any page after the first.
        prevButton.interactable = currentPage != 0;

        // Next is enabled only when paging exists and its before and after cursors differ.
        nextButton.interactable = photos.paging != null && !photos.paging.before.Equals(photos.paging.after);

        // Example: limit 28, currentPage 2, 28 photos gives "57 - 84".
        var photoCountString = (currentPage * FBManager.Instance.albumPhotosCountLimit + 1) + " - "
            + (currentPage * FBManager.Instance.albumPhotosCountLimit + photos.photos.Count);

        previewController.SetContent(photos);
        previewController.SetPagingText(photoCountString);
    }

    public void OnNextPageClick()
    {
        AudioUtils.PlayButtonSound();

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.FacebookAlbumNextPage);

        currentPage++;

        // The index is advanced first; a cached page is shown from memory, otherwise the previous
        // page's after cursor requests the next one.
        if (currentPage <= cacheAlbums[currentAlbumId].Count - 1)
        {
            previewController.ClearData();
            SetPreviewContent(cacheAlbums[currentAlbumId][currentPage]);
        }
        else
        {
            LoadAlbumPreviewPage(currentAlbumId, cacheAlbums[currentAlbumId][currentPage - 1].paging.after, true);
        }
    }

    public void OnPreviousPageClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.FacebookAlbumPreviousPage);

        AudioUtils.PlayButtonSound();

        currentPage--;

        previewController.ClearData();
        // The previous page is read from the cache with no request.
        SetPreviewContent(cacheAlbums[currentAlbumId][currentPage]);
    }

    private void LoadAlbumPreviewPage(string albumId, string cursorValue, bool isNextPage)
    {
        // Both buttons stay disabled while the request is pending; SetPreviewContent sets them
        // again when a page arrives.
        prevButton.interactable = false;
        nextButton.interactable = false;
        previewController.ClearData();
        previewController.ShowLoadingState();
        FBManager.Instance.LoadAlbumPreview(albumId, cursorValue, isNextPage, photos => PreviewsDownloaded(albumId, photos));
    }
}
