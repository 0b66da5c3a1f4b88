/*
 * Fills a scrollable grid with preview tiles for the pictures of one pack, taking each tile from
 * an instantiate pool and pairing it with that picture's saved progress when one exists.
 * LoadPreviewData first releases the previous tiles, then builds the new ones, shows the empty
 * label when the pack has no pictures, and sizes the grid cells. It waits one frame before
 * formatting the grid and asking the ScrollDynamicLoader which tiles are visible. Every tile is
 * registered with the loader, which switches tiles on or off as they scroll in or out of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PackPreviewController : MonoBehaviour {
	const int IMAGES_IN_ROW = 3;

	[SerializeField]
	SelectData selectData;

	[SerializeField]
	GSInstantiatePool previewPool;

	[SerializeField]
	RectTransform contentContainer;

	[SerializeField]
	GameObject emptyText;

	ScrollDynamicLoader scrollDynamicLoader;

	/// <summary>
	/// Holds the tiles built by the current load; only its count is read, to format the grid, and
	/// ClearData empties it.
	/// </summary>
	List<PackPreviewItem> packPreviews = new List<PackPreviewItem>();

	void Awake() {
		scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
	}

	public void LoadPreviewData(int packId) {
		ClearData();
		List<PackPreviewItem.PictureInfo> packInfo = selectData.SelectPackInfo(packId);
		List<ProgressItem.ProgressInfo> saves = selectData.SaveList();
		for (int i = 0; i < packInfo.Count; i++) {
			AddPreviewItem(packInfo[i], packId, GetProgressInfoByPicId(packInfo[i].pictureId, saves));
		}

		if (emptyText != null) {
			emptyText.SetActive(packInfo.Count <= 0);
		}

		UILayoutHelper.AdjustGrid(
			contentContainer.GetComponent<GridLayoutGroup>(),
			contentContainer.rect.width,
			IMAGES_IN_ROW,
			1.2047619f);

		StartCoroutine(CheckVisibilityOnNextFrame());
	}

	void AddPreviewItem(PackPreviewItem.PictureInfo packInfo, int packId, ProgressItem.ProgressInfo progressInfo) {
		PackPreviewItem item = previewPool.instantiateUIItem(contentContainer).GetComponent<PackPreviewItem>();
		item.InitItem(packInfo, packId, progressInfo);
		packPreviews.Add(item);
		scrollDynamicLoader.AddItem(item);
	}

	/// <summary>
	/// Linear search that returns the first save for the picture, or null when the picture has
	/// never been started; a null makes the tile show its completed label instead of a percentage.
	/// </summary>
	ProgressItem.ProgressInfo GetProgressInfoByPicId(int pictureId, List<ProgressItem.ProgressInfo> saves) {
		for (int i = 0; i < saves.Count; i++) {
			if (saves[i].pictureId == pictureId) {
				return saves[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Waits a frame so the freshly added tiles belong to the layout before the grid is formatted
	/// and visibility is checked.
	/// </summary>
	IEnumerator CheckVisibilityOnNextFrame() {
		yield return 0;
		UILayoutHelper.FormatGridLayout(contentContainer.GetComponent<GridLayoutGroup>(), packPreviews.Count, contentContainer.rect.width);
		scrollDynamicLoader.CheckVisible();
		yield return 0;
	}

	public void ClearData() {
		previewPool.unUseAll();
		scrollDynamicLoader.Clear();
		packPreviews.Clear();
		// Value 1 is the upper end of a Unity scrollbar, so a reloaded pack starts scrolled to
		// that end.
		gameObject.GetComponent<ScrollRect>().verticalScrollbar.value = 1f;
	}
}
