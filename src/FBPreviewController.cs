/*
 * Shows a page of photos as a grid of pooled FBPreviewItem objects inside a ScrollRect, together
 * with a loading indicator, an error panel and a paging label. SetContent adds the items, sizes
 * the grid through UILayoutHelper from the item count and the content width, then checks
 * visibility one frame later. ClearData empties the label, the loader, the pool and the item list,
 * hides the error panel and scrolls back to the top, ready for the next page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FBPreviewController : MonoBehaviour {
	[SerializeField] private GameObject loadIndicator;
	[SerializeField] private GameObject localErrorGameObject;
	[SerializeField] private Text pagingText;

	public GSInstantiatePool previewPool;
	private ScrollRect scrollRect;
	private GridLayoutGroup grid;
	private ScrollDynamicLoader scrollDynamicLoader;


	private List<FBPreviewItem> previewItems = new List<FBPreviewItem>();

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		grid = scrollRect.content.GetComponent<GridLayoutGroup>();
		scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
	}

	public void ShowLoadingState()
	{
		loadIndicator.SetActive(true);
	}

	public void SetContent(FBPhotos fbPhotos)
	{
		loadIndicator.SetActive(false);
		for(int i = 0; i < fbPhotos.photos.Count; ++ i)
		{
			AddItem(fbPhotos.photos[i]);
		}
		
		// Runs only after every photo has been added, so the grid is formatted for the full count
		// of this batch and not for a partial one.
		UILayoutHelper.FormatGridLayout(grid, previewItems.Count, scrollRect.content.rect.width);

		StartCoroutine(CheckVisibilityOnNextFrame());
	}
	
	private IEnumerator CheckVisibilityOnNextFrame(){
		yield return 0;
		scrollDynamicLoader.CheckVisible();
		yield return 0;
	}
	
	private void AddItem(FBPhotos.FBPhoto photo)
	{
		FBPreviewItem fbPreviewItem = this.previewPool.instantiateUIItem(scrollRect.content).GetComponent<FBPreviewItem>();
		fbPreviewItem.InitItem(photo);
		fbPreviewItem.gameObject.name = photo.id;
		previewItems.Add(fbPreviewItem);
		scrollDynamicLoader.AddItem(fbPreviewItem);
	}

	public void ClearData()
	{
		pagingText.text = String.Empty;
		// A vertical scrollbar value of 1 is the top of the ScrollRect, so each new page starts
		// scrolled all the way up.
		scrollRect.verticalScrollbar.value = 1;
		scrollDynamicLoader.Clear();
		previewPool.unUseAll();
		previewItems.Clear();
		localErrorGameObject.SetActive(false);
	}
	
	public void ShowLocalError()
	{
		loadIndicator.SetActive(false);
		localErrorGameObject.SetActive(true);
	}

	public void SetPagingText(string s)
	{
		pagingText.text = s;
	}
}
