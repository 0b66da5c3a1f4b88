/*
 * A grid cell for one Facebook photo. It loads the preview thumbnail at once and keeps the photo's
 * images list, so the full-size URL nearest 1000 px wide can be resolved on demand. It registers
 * as its pool's handler and clears the image when the pool marks it unused.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class FBPreviewItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
	[SerializeField] private LORRONEXThreadedSprite image;
	public string id;
	
	private List<object> imagesData;
	
	private string previewPath;

	protected void Start()
	{
		var pool = GetComponent<GSInstantiatePoolItem>();
		if (pool != null)
		{
			pool.handler = this;
		}
	}

	public void InitItem(FBPhotos.FBPhoto photo)
	{
		id = photo.id;
		imagesData = photo.fullImagesJsonData;
		
		previewPath = photo.preview;
		Processor.shared.loadSpriteFbPhoto(image, previewPath, true);
	}

	public string GetFullImagePath()
	{
		// Reads data saved by InitItem, so call it afterwards. It returns null when no image entry
		// parses.
		return FBPhotos.GetImagePath(imagesData, 1000);
	}
	
	public void OnBecomeInvisible()
	{
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible()
	{
	}

	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		if (!item.poolUsed)
		{
			UnUseItem();
		}
	}

	public void UnUseItem()
	{
		image.clear();
	}
}
