/*
 * Fills a ScrollRect with one pooled FBAlbumItem per album and registers each item with the
 * ScrollDynamicLoader on the same object, which toggles items as they scroll in or out of view.
 * Call ShowLoadingState before a fetch and SetContent with the result. Call ClearData before
 * refilling, because SetContent appends to the existing items instead of replacing them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FBAlbumController : MonoBehaviour {
	
	[SerializeField] private GameObject loadIndicator;
	public GSInstantiatePool albumPool;

	private List<FBAlbumItem> albumItems = new List<FBAlbumItem>();
	private ScrollRect scrollRect;
	private ScrollDynamicLoader scrollDynamicLoader;
	/// <summary>
	/// A running index passed to each item's InitItem. SetContent resets it to 0, so the first
	/// album of every batch gets 0, the second 1, and so on.
	/// </summary>
	private int spriteIndex;

	void Awake(){
		scrollRect = GetComponent<ScrollRect>();
		scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
	}

	public void ShowLoadingState(){
		loadIndicator.SetActive(true);
	}

	public void SetContent(FBAlbums fbAlbums){
        Debug.Log("SetContent fbAlbums");
		loadIndicator.SetActive(false);
		spriteIndex = 0;
		for (int i = 0; i < fbAlbums.albums.Count; i ++){
			AddItem(fbAlbums.albums[i]);
		}

		StartCoroutine(CheckVisibilityOnNextFrame());
	}

	/// <summary>
	/// Waits one frame before asking the loader which items are visible, which gives the layout a
	/// frame to place the items that were just added.
	/// </summary>
	private IEnumerator CheckVisibilityOnNextFrame(){
		yield return 0;
		scrollDynamicLoader.CheckVisible();
		yield return 0;
	}
	
	private void AddItem(FBAlbums.Album album){

		FBAlbumItem fbAlbumItem = this.albumPool.instantiateUIItem(this.scrollRect.content).GetComponent<FBAlbumItem>();
		fbAlbumItem.InitItem(album, spriteIndex);
		fbAlbumItem.gameObject.name = album.name;
        albumItems.Add(fbAlbumItem);
		scrollDynamicLoader.AddItem(fbAlbumItem);
		spriteIndex ++;
	}

	public void ClearData(){
		scrollDynamicLoader.Clear();
		albumPool.unUseAll();
		albumItems.Clear();
	}

	public FBAlbumItem GetFirstAlbum(){
		if (albumItems.Count > 0) return albumItems[0];
		return null;
	}
}
