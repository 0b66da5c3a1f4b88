/*
 * A list row for one Facebook album. It shows the name and a localized photo count on alternating
 * backgrounds, then asks the Graph API for the cover photo's picture URL and loads it into the
 * threaded sprite. When the pool marks the item unused, it clears the image and the toggle. Clicks
 * raise OnClick.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JalteVio;
using Image = UnityEngine.UI.Image;

public class FBAlbumItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler, IPointerClickHandler
{
	[SerializeField] private Text albumName;
	[SerializeField] private Text countText;
	[SerializeField] private LORRONEXThreadedSprite image;
	[SerializeField] private Sprite[] sprites;
	[SerializeField] private Image bgImage;
	
	public string albumId;
	
	public int count;
	
	private string coverId;
	
	private UnityEvent onClick = new UnityEvent();

	public UnityEvent OnClick
	{
		get
		{
			return onClick;
		}
		set
		{
			onClick = value;
		}
	}
	
	protected void Start()
	{
		var pool = GetComponent<GSInstantiatePoolItem>();
		if (pool != null)
		{
			pool.handler = this;
		}
	}

	public void InitItem(FBAlbums.Album album, int spriteIndex)
	{
		// Alternates the two background sprites by index parity; this needs at least two sprites
		// and a non-negative index.
		bgImage.sprite = sprites[spriteIndex % 2];

		albumName.text = album.name;

		count = album.count;
		countText.text = GetCountTexts(count);
		coverId = album.cover_photo;
		albumId = album.id;

		// Captures the requested id. If InitItem runs again for another album before the reply,
		// the stale reply no longer matches coverId and is dropped.
		string requestedCoverId = coverId;
		FB.API(String.Format("/{0}?fields=picture", coverId), HttpMethod.GET,
			result => {
				if (requestedCoverId != coverId)
				{
					return;
				}
				if (result != null && string.IsNullOrEmpty(result.Error))
				{
					try
					{
						// A malformed reply throws here and is caught below, leaving the previous
						// image.
						Dictionary<string, object> parameters = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
						if (parameters.ContainsKey("picture"))
						{
							string picturePath = (string)parameters["picture"];
							Processor.shared.loadSpriteFbPhoto(image, picturePath, true);
						}
					}
					catch(Exception)
					{
						Debug.Log("error setting album cover");
					}
				}
				else
				{
					Debug.Log("error loading cover: " + (result == null ? "no result" : result.Error));
				}
		});
	}
	
	public void Highlight()
	{
		GetComponent<Toggle>().isOn = true;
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
		GetComponent<Toggle>().isOn = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		onClick.Invoke();
	}
	
	public string GetCountTexts(int count)
	{
		// Picks the plural form from the last digit: 1 uses _1, 2–4 use _2_4, and anything else
		// uses _5_0. So 21 gives _1, 12 gives _2_4 and 15 gives _5_0.
		int currentLocaleCount = count%10;
		if (currentLocaleCount == 1)
		{
			// The count is the second format argument, so the localized text must use {1}; {0}
			// receives null.
			return String.Format(SharedData.GetLocalizedString(LocalizationKeys.OwnFBAlbumsXPhotos_1), null, count);
		}
		else if (currentLocaleCount >= 2 && currentLocaleCount <= 4)
		{
			return String.Format(SharedData.GetLocalizedString(LocalizationKeys.OwnFBAlbumsXPhotos_2_4), null, count);
		}
		else
		{
			return String.Format(SharedData.GetLocalizedString(LocalizationKeys.OwnFBAlbumsXPhotos_5_0), null, count);
		}
	}
}
