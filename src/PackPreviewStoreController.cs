/*
 * Fills a grid of pack preview images from pooled items. SetPreviewContent releases the previous
 * items, adds one item per path, registers each with the dynamic loader and sizes the grid for
 * three columns. One frame later it formats the grid and checks which items are visible. ClearData
 * empties the loader, the pool and the list, and resets the scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

 
 

public class PackPreviewStoreController : MonoBehaviour {
	private const int IMAGES_IN_ROW = 3;	
    private List<StorePackPreviewItem> packPreviews = new List<StorePackPreviewItem>();

	private ScrollDynamicLoader scrollDynamicLoader;

	[SerializeField] private GSInstantiatePool previewPool;
    [SerializeField] private RectTransform contentContainer;

	void Awake() {
		scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
	}

	public void SetPreviewContent(int packId, string[] pathes){
		previewPool.unUseAll();
		packPreviews.Clear();
		for (int i = 0; i < pathes.Length; i++) {
			AddPreviewItem(packId, pathes[i]);
		} 

        UILayoutHelper.AdjustGrid(contentContainer.GetComponent<GridLayoutGroup>(), contentContainer.rect.width, 3, 1.2047619f);

        StartCoroutine(CheckVisibilityOnNextFrame());
	}

    void AddPreviewItem(int packId, string previewPath)
    {
        var preview = previewPool.instantiateUIItem(contentContainer).GetComponent<StorePackPreviewItem>();
        preview.InitPreview(packId, previewPath);
        packPreviews.Add(preview);

        scrollDynamicLoader.AddItem(preview);
        // Every preview of a pack gets the same name: the pack id, written with the invariant
        // culture.
        preview.gameObject.name = packId.ToString(CultureInfo.InvariantCulture);
    }

    IEnumerator CheckVisibilityOnNextFrame() 
    {
        yield return null;

        // Runs one frame after the items were added and uses their count, so it works on the full
        // set from the last SetPreviewContent call.
        UILayoutHelper.FormatGridLayout(contentContainer.GetComponent<GridLayoutGroup>(), packPreviews.Count, contentContainer.rect.width);

        scrollDynamicLoader.CheckVisible();

		yield return null;
    }

    public void ClearData()
    {
		scrollDynamicLoader.Clear();
        previewPool.unUseAll();
        packPreviews.Clear();
        // The vertical scrollbar value is set back to 1 so the next pack opens from the same
        // scroll position.
        gameObject.GetComponent<ScrollRect>().verticalScrollbar.value = 1f;
    }
}
