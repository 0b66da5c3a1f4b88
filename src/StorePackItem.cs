/*
 * A store tile for one pack. Either InitPack overload records the pack, sets the localized name
 * and download count, starts the icon load, shows the sale clock, decides IsFreePack and then
 * calls SetPrice. For paid packs, SetPrice disables the buy button and starts a coroutine that
 * polls SharedData.GetInAppPrice until a price string appears. SetState switches between buy,
 * progress and play by download state, and previousPackState lets it skip repeated states. When
 * the pool releases the tile, UnUseItem stops any running price poll and resets that remembered
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class StorePackItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
	public struct StorePackInfo
	{
		public int id;
		public string name;
		public string icon_pack;
		public string labels;

		public string purchseId;
		public int downloads;

		public int app_store_price;
		public int saleleft;
		public string salemsg;
		public int stamp;
		public int normal_price;
		public bool isGift;
	}

	public const float IMAGE_PREVIEW_ASPECT_RATIO = 1.2047619f;

	/// <summary>
	/// Picked by rowIndex % 2, so at least two entries are needed.
	/// </summary>
	[SerializeField] private Sprite[] cartSprites;
	/// <summary>
	/// Indexed by colour: 0 green, 1 orange, 2 yellow, 3 blue, 4 violet, so at least five entries
	/// are needed.
	/// </summary>
	[SerializeField] private Sprite[] labels;

	[SerializeField] LORRONEXThreadedSprite spriteIcon;

	[SerializeField] private Text packName;
	[SerializeField] private Text categoryName;
	[SerializeField] private Text downloads;

	[SerializeField] private Image cart;

	[SerializeField] private Button buyButton;
	[SerializeField] private Button playButton;
	[SerializeField] private DownloadProgress progress;
	[SerializeField] protected Text priceLabel;
	[SerializeField] protected Text getLabel;
	[SerializeField] protected Text playLabel;
	[SerializeField] protected Image priceAnimation;

	[SerializeField] private Text labelText;
	[SerializeField] private Image label;

	[SerializeField] private SaleClock saleClock;
	private const int UNDEFSTATE = - 666;
	/// <summary>
	/// Starts at the sentinel and UnUseItem resets it to the sentinel, so the first SetState after
	/// init or reuse is always applied unless state is exactly -666.
	/// </summary>
	private float previousPackState = UNDEFSTATE;
	/// <summary>
	/// Kept so UnUseItem can stop a price poll still running for the previous pack.
	/// </summary>
	private Coroutine loadPricesCoroutine;
	public int packId;

	public string PurchaseId { get; private set; }

	public bool IsFreePack { get; private set; }

	public StorePackInfo packInfo { get; private set; }

	private void Start()
	{
		SetLocalizedTexts();
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if (item != null)
			item.handler = this;
	}

	/// <summary>
	/// Splits a label such as "Sale green" into text and colour. The first colour word that ends
	/// the string picks the sprite, and the text is the string with that word removed. Sets
	/// labelText as a side effect. Returns null when in-apps are disabled or no colour matches, and
	/// expects a non-null string.
	/// </summary>
	private Sprite ParseLabel(string str)
	{
		Sprite result = null;
		if (InAppManager.InAppDisabled)
		{
			return null;
		}

		// The leading spaces make a colour match only as a separate trailing word.
		List<string> colors = new List<string>() { " green", " orange", " yellow", " blue", " violet" };
		string color = string.Empty;
		string text = string.Empty;
		foreach (string _color in colors)
		{
			if (str.EndsWith(_color))
			{
				color = _color.Trim();
				// Replace removes every occurrence of the colour word, not only the trailing one.
				text = str.Replace(_color, string.Empty);
				break;
			}
		}

		if (!string.IsNullOrEmpty(color))
		{
			switch (color)
			{
				case "green":
					result = labels[0];
					labelText.text = text;
					break;
				case "orange":
					result = labels[1];
					labelText.text = text;
					break;
				case "yellow":
					result = labels[2];
					labelText.text = text;
					break;
				case "blue":
					result = labels[3];
					labelText.text = text;
					break;
				case "violet":
					result = labels[4];
					labelText.text = text;
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// With clearTextData, also hides the action buttons and blanks the texts. The pool handler
	/// calls this without it, so the old texts stay until the next InitPack.
	/// </summary>
	public void UnUseItem(bool clearTextData = false)
	{
		if (loadPricesCoroutine != null)
		{
			StopCoroutine(loadPricesCoroutine);
			loadPricesCoroutine = null;
		}
		spriteIcon.clear();
		saleClock.gameObject.SetActive(false);
		previousPackState = UNDEFSTATE;
		if (clearTextData)
		{
			progress.gameObject.SetActive(false);
			playButton.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(false);
			priceLabel.text = string.Empty;
			downloads.text = string.Empty;
			packName.text = string.Empty;
		}
	}

	public void InitPack(StorePackInfo info, int rowIndex)
	{
		packInfo = info;
		if (cart != null)
			cart.sprite = cartSprites[rowIndex % 2];
		PurchaseId = info.purchseId;
		packId = info.id;
		// The display name comes from the localization key "Pack-" plus the id, not from
		// info.name.
		SharedData.SetText(packName, SharedData.GetLocalizedString("Pack-" + packId));
		// The localized format receives null as argument 0 and the count as argument 1, so the
		// string must place the count at {1}.
		SharedData.SetText(downloads,
			string.Format(SharedData.GetLocalizedString(LocalizationKeys.PackStoreDownloadsCount), null,
				info.downloads.ToString("0")));

		Processor.shared.loadSpriteUrl(spriteIcon, info.icon_pack);
		if (info.saleleft > 0 && !InAppManager.InAppDisabled)
		{
			saleClock.gameObject.SetActive(true);
			saleClock.Init(info.salemsg, info.saleleft, info.stamp);
		}
		else
			saleClock.gameObject.SetActive(false);
		Sprite lbl = ParseLabel(info.labels);
		if (lbl == null)
			label.gameObject.SetActive(false);
		else
		{
			label.gameObject.SetActive(true);
			label.sprite = lbl;
		}

		// A pack is free when its price is zero, when in-apps are disabled, or when its id appears
		// in FacebookStorePopup.fbPackInfos.
		IsFreePack = info.app_store_price == 0 || InAppManager.InAppDisabled;
		foreach (NewsItem.NewsInfo fbPackInfo in FacebookStorePopup.fbPackInfos)
		{
			if (fbPackInfo.id == info.id)
			{
				IsFreePack = true;
				break;
			}
		}

		// Must come after the IsFreePack decision, because SetPrice reads it.
		SetPrice(info.app_store_price);
	}

	public void InitNewPack(StorePackInfo info)
	{
		InitPack(info, 0);
		SharedData.SetText(getLabel, SharedData.GetLocalizedString(LocalizationKeys.PackGet));
		// Paid packs keep the price flow that SetPrice started. Free ones lose the Get text
		// SetPrice wrote, and their animation is hidden.
		if (info.app_store_price > 0 && !InAppManager.InAppDisabled && !IsFreePack)
			return;
		priceLabel.text = string.Empty;
		priceAnimation.gameObject.SetActive(false);
	}

	private void SetPackInfo(PackPreviewStore.PackPreviewInfo info)
	{
		// normal_price is left at 0 and isGift is false, since the preview info supplies neither.
		packInfo = new StorePackInfo()
		{
			id = info.id,
			name = info.name,
			icon_pack = info.icon_pack,
			labels = info.labels,

			purchseId = info.purchase_id,
			downloads = info.downloads,

			app_store_price = info.app_store_price,
			saleleft = info.saleleft,
			salemsg = info.salemsg,
			stamp = info.stamp,
			isGift = false
		};
	}

	/// <summary>
	/// Preview variant: also sets the category text, but leaves the cart sprite and colour label
	/// unchanged.
	/// </summary>
	public void InitPack(PackPreviewStore.PackPreviewInfo info)
	{
		SetPackInfo(info);
		packId = info.id;
		SharedData.SetText(packName, SharedData.GetLocalizedString("Pack-" + packId));
		SharedData.SetText(categoryName, SharedData.GetLocalizedString("Category-" + info.category_name));
		SharedData.SetText(downloads,
			string.Format(SharedData.GetLocalizedString(LocalizationKeys.PackStoreDownloadsCount), null,
				info.downloads.ToString("0")));

		PurchaseId = info.purchase_id;
		

		Processor.shared.loadSpriteUrl(spriteIcon, info.icon_pack);
		if (info.saleleft > 0 && !InAppManager.InAppDisabled)
		{
			saleClock.gameObject.SetActive(true);
			saleClock.Init(info.salemsg, info.saleleft, info.stamp);
		}
		else
			saleClock.gameObject.SetActive(false);

		IsFreePack = info.app_store_price == 0 || InAppManager.InAppDisabled;
		foreach (NewsItem.NewsInfo fbPackInfo in FacebookStorePopup.fbPackInfos)
		{
			if (fbPackInfo.id == info.id)
			{
				IsFreePack = true;
				break;
			}
		}

		SetPrice(info.app_store_price);
	}

	public void SetPrice(int price)
	{
		// Paid path: the buy button stays disabled and the loading animation shows until
		// LoadPackPrices fills in the price.
		if (price > 0 && !InAppManager.InAppDisabled && !IsFreePack)
		{
			priceLabel.text = string.Empty;
			buyButton.enabled = false;
			priceLabel.gameObject.SetActive(false);
			priceAnimation.gameObject.SetActive(true);
			loadPricesCoroutine = StartCoroutine(LoadPackPrices());
		}
		else
		{
			priceLabel.text = SharedData.GetLocalizedString(LocalizationKeys.PackGet);
			buyButton.enabled = true;
			priceLabel.gameObject.SetActive(true);
			priceAnimation.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits for the end of the frame and then polls with growing pauses. The coroutine ends only
	/// when a price string arrives or UnUseItem stops it.
	/// </summary>
	private IEnumerator LoadPackPrices()
	{
		yield return new WaitForEndOfFrame();
		float delay = 0.5f;
		while (true)
		{
			string price = SharedData.GetInAppPrice(PurchaseId);
			if (!string.IsNullOrEmpty(price))
			{
				priceLabel.text = price;
				priceLabel.gameObject.SetActive(true);
				priceAnimation.gameObject.SetActive(false);
				buyButton.enabled = true;
				yield break;
			}
			// Example: pauses run 1.0, 1.5, 2.0, 2.5, 3.0 seconds, then stay at 3.
			delay = delay < 3 ? delay += 0.5f : delay;
			yield return new WaitForSeconds(delay);
		}
	}

	public void OnBecomeInvisible()
	{
		if (spriteIcon.isActiveAndEnabled)
			spriteIcon.gameObject.SetActive(false);
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible()
	{
		if (!spriteIcon.isActiveAndEnabled)
			spriteIcon.gameObject.SetActive(true);
	}

	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		// Only a release from the pool triggers cleanup; taking the item from the pool does
		// nothing here.
		if (item.poolUsed == false)
		{
			UnUseItem();
		}
	}

	public void SetState(bool noState, float state)
	{
		// An exact float compare against the last applied state. noState also records state, so a
		// later call with the same state and noState false is skipped.
		if (state == previousPackState)
			return;

		if (noState)
		{
			playButton.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(true);
			progress.gameObject.SetActive(false);
		}
		else
		{
			if (state < 0) //pack available to download
			{
				playButton.gameObject.SetActive(false);
				buyButton.gameObject.SetActive(true);
				progress.gameObject.SetActive(false);
			}
			else if (state >= 0 && state < 1) //pack downloading
			{
				playButton.gameObject.SetActive(false);
				buyButton.gameObject.SetActive(false);
				progress.gameObject.SetActive(true);
				progress.SetState(state);
			}
			else //pack downloaded
			{
				playButton.gameObject.SetActive(true);
				buyButton.gameObject.SetActive(false);
				progress.gameObject.SetActive(false);
				saleClock.gameObject.SetActive(false);
			}
		}
		previousPackState = state;
	}

	public void SetLocalizedTexts()
	{
		SharedData.SetText(playLabel, SharedData.GetLocalizedString(LocalizationKeys.PackPlay));
	}
}
