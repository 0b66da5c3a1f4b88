/*
 * Drives one featured tile, which is either a link tile (Url type, with url set) or a pack tile
 * (Pack type, with packId set), recycled through GSInstantiatePool. InitItem hides the optional
 * labels, picks a layout from the info and always starts loading the banner image from
 * featured_image_path. The scroll loader's visibility callbacks toggle the sprite object, and
 * returning the tile to its pool clears the sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using JalteVio;

public class FeaturedItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
	[SerializeField] private Sprite[] saleBackgrounds;
	[SerializeField] private Sprite[] labels;
	[SerializeField] private JalteVio.LORRONEXThreadedSprite sprite;
	[SerializeField] private SaleClock saleClock;

	//We need this data only for localized pack
	[SerializeField] private Image imgPackTitle;
	[SerializeField] private Text lblPackName;
	[SerializeField] private Text lblPackLabel;

	public int packId;
	public string url;

	/// <summary>
	/// Data for one tile. A non-empty url makes it a link tile, otherwise id names the pack. A
	/// saleleft above zero shows the sale clock, which is set up with salemsg and stamp.
	/// </summary>
	public struct FeaturedItemInfo   
	{
		public int id;
		public string featured_image_path;
		public string url;
		public bool should_add_titles;
		public string label;
		public int saleleft;
		public string salemsg;
		public int stamp;
	}

	public enum FeaturedType
	{
		Pack,
		Url
	}

	public FeaturedType Type { get; private set; }
	
	private void Start()
	{
		// Registering as the pool item's handler lets instantiatePoolItemChangedUsed run whenever
		// the tile's pool use changes.
		GetComponent<GSInstantiatePoolItem>().handler = this;
	}

	private void Update () {}
	
	public void InitItem(FeaturedItemInfo info)
	{
		HideElements();
		// Pack tiles with should_add_titles get the layout with a localized name label. All other
		// pack tiles show only the image and a possible sale clock.
		if (string.IsNullOrEmpty(info.url))
		{
			if (info.should_add_titles)
			{
                InitLocalizedPack(info);

            }
            else
			{
                InitNotLocalizedPack(info);
            }
		}
		else
		{
			Type = FeaturedType.Url;
			this.url = info.url;
		}
		Processor.shared.loadSpriteUrl(this.sprite, info.featured_image_path);
	}

	private void HideElements()
	{
		if (this.imgPackTitle != null) {this.imgPackTitle.gameObject.SetActive(false);}
		if (this.lblPackName != null) {this.lblPackName.gameObject.SetActive(false);}
		if (this.lblPackLabel != null) {this.lblPackLabel.gameObject.SetActive(false);}
	}

	private void InitNotLocalizedPack(FeaturedItemInfo info)
	{
		Type = FeaturedType.Pack;
		packId = info.id;
		if(info.saleleft > 0 && !InAppManager.InAppDisabled)
		{
			saleClock.background.sprite = saleBackgrounds[0];
			saleClock.gameObject.SetActive(true);
			saleClock.Init(info.salemsg, info.saleleft, info.stamp);
		}
	}

	private void InitLocalizedPack(FeaturedItemInfo info)
	{
		Type = FeaturedType.Pack;
		packId = info.id;
		lblPackName.text = SharedData.GetLocalizedString("Pack-" + info.id);
		lblPackName.gameObject.SetActive(true);
		if(info.saleleft > 0 && !InAppManager.InAppDisabled)
		{
			// Localized packs use the second sale background, while plain packs use the first.
			saleClock.background.sprite = saleBackgrounds[1];
			saleClock.gameObject.SetActive(true);
			saleClock.Init(info.salemsg, info.saleleft, info.stamp);
		}
		else
		{
			ParseLabel(info.label);
			imgPackTitle.gameObject.SetActive(true);
		}
	}

	public void OnBecomeInvisible()
	{
		if (sprite.isActiveAndEnabled){
			sprite.gameObject.SetActive(false);
		}
	}
	
	public RectTransform GetRectTransform(){
		return GetComponent<RectTransform>();
	}
	
	public void OnBecomeVisible()
	{
		if (!sprite.isActiveAndEnabled){
			sprite.gameObject.SetActive(true);
		}
	}

	public void instantiatePoolItemChangedUsed (GSInstantiatePoolItem item)
	{
		if (!item.poolUsed)
		{
			sprite.clear();
		}
	}

	/// <summary>
	/// Chooses a title colour from a trailing colour word. For example, "Hot blue" ends with "
	/// blue", which gives labels[3] and the label text "Hot". A string with no known colour falls
	/// through to labels[5] and the localized featured caption. When in-app purchases are disabled,
	/// the method returns without setting anything.
	/// </summary>
	private void ParseLabel(string str)
	{
		if (InAppManager.InAppDisabled)
		{
			return;
		}

		// Each entry starts with a space, so only a colour word separated from the text matches.
		// Trim then leaves the bare name that the switch below compares.
		List<string> everyLabel = new List<string> { " green", " orange", " yellow", " blue", " violet"};
		string labelColorString = string.Empty;
		string text = string.Empty;
		foreach (string color in everyLabel)
		{
			if (str.EndsWith(color))
			{
				labelColorString = color.Trim();
				text = str.Replace(color, string.Empty);
				break;
			}
		}

		if (!string.IsNullOrEmpty(labelColorString)) 
		{
			switch(labelColorString)
			{
			case "green":
				imgPackTitle.sprite = labels[0];
				lblPackLabel.text = text;
				lblPackLabel.gameObject.SetActive(true);
				return;
			case "orange":
				imgPackTitle.sprite = labels[1];
				lblPackLabel.text = text;
				lblPackLabel.gameObject.SetActive(true);
				return;
			case "yellow":
				imgPackTitle.sprite = labels[2];
				lblPackLabel.text = text;
				lblPackLabel.gameObject.SetActive(true);
				return;
			case "blue":
				imgPackTitle.sprite = labels[3];
				lblPackLabel.text = text;
				lblPackLabel.gameObject.SetActive(true);
				return;
			case "violet":
				imgPackTitle.sprite = labels[4];
				lblPackLabel.text = text;
				lblPackLabel.gameObject.SetActive(true);
				return;
			}
		}
		
		imgPackTitle.sprite = labels[5];
		lblPackLabel.text = SharedData.GetLocalizedString(LocalizationKeys.StoreLableFeatured);
		lblPackLabel.gameObject.SetActive(true);
	}
}
