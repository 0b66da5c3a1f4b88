/*
 * Renders one offer card in a scrolling list. InitOffer first hides every text, stores the offer,
 * fills the pack price texts, the summed price and the bundle price from the cached in-app prices,
 * then starts loading the offer image. When the image callback threadedSpriteLoaded fires,
 * UpdateLayout scales and places the texts for a card of the current height, and the prices are
 * shown only if the image loaded. Layout is recomputed on every resize. When the pool marks the
 * item unused, the image is cleared so the instance can be reused for another offer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class OfferItem : MonoBehaviour,IScrollItem, GSInstantiatePoolItem.IHandler, LORRONEXThreadedSprite.IHandler
{
    /// <summary>
    /// Image whose load result decides whether prices become visible; InitOffer makes this item its
    /// handler.
    /// </summary>
    [SerializeField]
    private LORRONEXThreadedSprite sprite;

    private float previousHeigth;

    [SerializeField]
    private Text offerTitle;
    /// <summary>
    /// Indexed by the offer's inapp position; the layout code addresses indices 0 to 3, so four
    /// entries are needed for a four-pack offer.
    /// </summary>
    [SerializeField]
    private Text[] packNames;
    /// <summary>
    /// Filled in InitOffer by inapp index; ShowPrices loops over packNames.Count and indexes this
    /// array too, so it must be at least as long as packNames.
    /// </summary>
    [SerializeField]
    private Text[] packPrices;
    [SerializeField]
    private Text totalPrice;
    [SerializeField]
    private Text discountText;
    [SerializeField]
    private Text discountPrice;
    [SerializeField]
    private Image cross;
    /// <summary>
    /// Public so the click handler can read the bundle id and offer data when starting a purchase.
    /// </summary>
    public string purchaseId;
    public string imageUrl;
    public OfferInfo offerInfo;

    public void InitOffer(string offerId, string imagePath, OfferInfo info)
    {
        // Hiding first keeps a reused card from showing the previous offer's prices until the new
        // image has loaded.
        HidePrices();

        purchaseId = offerId;
        imageUrl = imagePath;
        offerInfo = info;

        // Title, discount label and pack names are only filled when the offer asks for a title;
        // ShowPrices applies the same flag to their visibility.
        if (offerInfo.should_add_title)
        {
            SetLocalizedTexts();
        }

        // This local holds the bundle price and hides the field of the same name, so the field is
        // reached through this.totalPrice below.
        var totalPrice = SharedData.GetInAppPrice(info.purchase_id);
        var tr = GetComponent<RectTransform>();

        List<string> prices = new List<string>();
        List<long> pricesMicro = new List<long>();
        string currency = string.Empty;
        // Stops at the first pack whose price is not loaded, so the sum below covers only the
        // packs before it.
        for(int i = 0; i < info.inapps.Count; i++)
        {
            var price = new InAppPrice(info.inapps[i].inapp_id);
            
            if (!price.loaded)
            {
                Debug.Log("=====TEST==== InitOffer: BadValue1");
                break;
            }

            prices.Add(price.Price);
            pricesMicro.Add(price.PriceMicro);
            // Currency comes from the first loaded pack and is reused for the formatting of every
            // later price.
            if (string.IsNullOrEmpty(currency))
                currency = price.Currency;
            
            packPrices[i].text = ModifyPrice(price.Price, currency);
        }

        // Sum of the separate pack prices, shown as the full price; UpdateLayout places the cross
        // image over it, while discountPrice gets the bundle price.
        var totalPriceStr = Advt.Intance.GetPriceSum(prices.ToArray(), pricesMicro.ToArray(), currency);
        this.totalPrice.text = ModifyPrice(totalPriceStr, currency);
        this.discountPrice.text = ModifyPrice(totalPrice, currency);

        sprite.handler = this;
        // The result arrives later through threadedSpriteLoaded.
        Processor.shared.loadSpriteUrl(sprite, imageUrl);
    }

    /// <summary>
    /// Puts a space between amount and currency symbol when the string has none, e.g. "9.99USD"
    /// with "USD" becomes "9.99 USD " and is trimmed to "9.99 USD", and "$9.99" becomes "$ 9.99".
    /// Strings that already contain a space, lack the currency, or come with an empty currency are
    /// returned unchanged.
    /// </summary>
    private string ModifyPrice(string price, string currency)
    {
        if (!string.IsNullOrEmpty(currency) && price.Contains(currency))
        {
            //To avoid some havoc we need ensure there is a single space after price
            if (!price.Contains(" "))
                return price.Replace(currency, " " + currency + " ").Trim();
        }
        

        return price;
    }

    /// <summary>
    /// Shows the first packsCount name labels for two to four packs; any other count hides all four
    /// names plus the total, discount price and cross. Needs at least four packNames.
    /// </summary>
    private void ShowLocalizedTexts(int packsCount)
    {
        switch (packsCount)
        {
            case 2:
                packNames[0].gameObject.SetActive(true);
                packNames[1].gameObject.SetActive(true);
                packNames[2].gameObject.SetActive(false);
                packNames[3].gameObject.SetActive(false);
                break;
            case 3:
                packNames[0].gameObject.SetActive(true);
                packNames[1].gameObject.SetActive(true);
                packNames[2].gameObject.SetActive(true);
                packNames[3].gameObject.SetActive(false);
                break;
            case 4:
                packNames[0].gameObject.SetActive(true);
                packNames[1].gameObject.SetActive(true);
                packNames[2].gameObject.SetActive(true);
                packNames[3].gameObject.SetActive(true);
                break;
            default:
                packNames[0].gameObject.SetActive(false);
                packNames[1].gameObject.SetActive(false);
                packNames[2].gameObject.SetActive(false);
                packNames[3].gameObject.SetActive(false);
                totalPrice.gameObject.SetActive(false);
                discountPrice.gameObject.SetActive(false);
                cross.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Only sets text, not visibility. A Premium pack gets the premium label; other packs use the
    /// key "Pack-" plus pack_id, or an empty string when pack_id is empty.
    /// </summary>
    public void SetLocalizedTexts()
    {
        offerTitle.text = offerInfo.title;
        discountText.text = SharedData.GetLocalizedString(LocalizationKeys.DiscountSuperPrice);
        for(int i = 0; i < offerInfo.inapps.Count; i++)
        {
            if (offerInfo.inapps[i].type == OfferInappInfo.OfferInappType.Premium)
            {
                packNames[i].text = SharedData.GetLocalizedString(LocalizationKeys.MainPremium);
            }
            else
            {
                packNames[i].text = string.IsNullOrEmpty(offerInfo.inapps[i].pack_id) ? string.Empty : SharedData.GetLocalizedString("Pack-" + offerInfo.inapps[i].pack_id);
            }
        }        
    }

    /// <summary>
    /// Deactivates every price-related text and the cross; visibility is restored only by
    /// ShowPrices.
    /// </summary>
    public void HidePrices()
    {
        offerTitle.gameObject.SetActive(false);
        discountText.gameObject.SetActive(false);

        foreach (var packName in packNames)
        {
            packName.gameObject.SetActive(false);
        }

        foreach (var packPrice in packPrices)
        {
            packPrice.gameObject.SetActive(false);
        }

        discountText.gameObject.SetActive(false);
        totalPrice.gameObject.SetActive(false);
        discountPrice.gameObject.SetActive(false);
        cross.gameObject.SetActive(false);
    }

    /// <summary>
    /// The card layout supports two to four packs; any other count leaves everything hidden.
    /// </summary>
    private void ShowPrices()
    {
        if (offerInfo.inapps.Count() < 2 || offerInfo.inapps.Count > 4)
        {
            HidePrices();
            return;
        }

        if (offerInfo.should_add_title)
        {
            offerTitle.gameObject.SetActive(true);
            discountText.gameObject.SetActive(true);
        }

        // Slots beyond the offer's pack count are switched off, e.g. with three packs index 3 is
        // hidden. Names also require the title flag.
        for (int i = 0; i < packNames.Count(); i++)
        {
            var isActive = i < offerInfo.inapps.Count;
            packNames[i].gameObject.SetActive(isActive && offerInfo.should_add_title);
            packPrices[i].gameObject.SetActive(isActive);
        }

        totalPrice.gameObject.SetActive(true);
        discountPrice.gameObject.SetActive(true);
        cross.gameObject.SetActive(true);
    }

    /// <summary>
    /// Layout values are designed for a card 687 units high and scaled by ratio. For example, a
    /// height of 343.5 gives ratio 0.5, so the cross becomes 46 by 52. Rotations are fixed angles
    /// and are not scaled.
    /// </summary>
    private void UpdateLayout(int packsCount)
    {
        var ratio = transform.GetComponent<RectTransform>().rect.height / 687.0f;
        (cross.transform as RectTransform).sizeDelta = new Vector2(92 * ratio, 104 * ratio);

        for (int i = 0; i < packPrices.Count(); i++)
        {
            packPrices[i].transform.localScale = new Vector3(ratio, ratio);
        }

        (offerTitle.transform as RectTransform).anchoredPosition = new Vector3(0, 540 * ratio);
        (offerTitle.transform as RectTransform).sizeDelta = new Vector2(400 * ratio, 60 * ratio);

        // Each supported pack count has its own hand-placed positions; any other count keeps the
        // previous positions.
        switch (packsCount)
        {
            case 2:
                (packPrices[0].transform as RectTransform).anchoredPosition = new Vector3(217 * ratio, 450 * ratio);
                packPrices[0].transform.localEulerAngles = new Vector3(0, 0, 27);

                (packPrices[1].transform as RectTransform).anchoredPosition = new Vector3(555 * ratio, 428 * ratio);
                packPrices[1].transform.localEulerAngles = new Vector3(0, 0, -22);

                (totalPrice.transform as RectTransform).anchoredPosition = new Vector3(483 * ratio, 128 * ratio);
                totalPrice.transform.localEulerAngles = new Vector3(0, 0, 31);

                (discountPrice.transform as RectTransform).anchoredPosition = new Vector3(518 * ratio, 73 * ratio);
                discountPrice.transform.localEulerAngles = new Vector3(0, 0, 31);

                (cross.transform as RectTransform).anchoredPosition = new Vector3(483 * ratio, 128 * ratio);


                (packNames[0].transform as RectTransform).anchoredPosition = new Vector3(118 * ratio, 413 * ratio);
                packNames[0].transform.localEulerAngles = new Vector3(0, 0, 28);
                (packNames[0].transform as RectTransform).sizeDelta = new Vector2(145 * ratio, 50 * ratio);

                (packNames[1].transform as RectTransform).anchoredPosition = new Vector3(462 * ratio, 465 * ratio);
                packNames[1].transform.localEulerAngles = new Vector3(0, 0, -19);
                (packNames[1].transform as RectTransform).sizeDelta = new Vector2(145 * ratio, 50 * ratio);

                (discountText.transform as RectTransform).anchoredPosition = new Vector3(447 * ratio, 194 * ratio);
                discountText.transform.localEulerAngles = new Vector3(0, 0, 30);
                (discountText.transform as RectTransform).sizeDelta = new Vector2(125 * ratio, 80 * ratio);
                break;
            case 3:
                (packPrices[0].transform as RectTransform).anchoredPosition = new Vector3(131 * ratio, 384 * ratio);
                packPrices[0].transform.localEulerAngles = new Vector3(0, 0, 50);

                (packPrices[1].transform as RectTransform).anchoredPosition = new Vector3(410 * ratio, 453 * ratio);
                packPrices[1].transform.localEulerAngles = new Vector3(0, 0, -12);

                (packPrices[2].transform as RectTransform).anchoredPosition = new Vector3(578 * ratio, 410 * ratio);
                packPrices[2].transform.localEulerAngles = new Vector3(0, 0, -31);

                (totalPrice.transform as RectTransform).anchoredPosition = new Vector3(486 * ratio, 132 * ratio);
                totalPrice.transform.localEulerAngles = new Vector3(0, 0, 30);

                (discountPrice.transform as RectTransform).anchoredPosition = new Vector3(518 * ratio, 74 * ratio);
                discountPrice.transform.localEulerAngles = new Vector3(0, 0, 30);

                (cross.transform as RectTransform).anchoredPosition = new Vector3(487 * ratio, 133 * ratio);

                (packNames[0].transform as RectTransform).anchoredPosition = new Vector3(70 * ratio, 316 * ratio);
                packNames[0].transform.localEulerAngles = new Vector3(0, 0, 51);
                (packNames[0].transform as RectTransform).sizeDelta = new Vector2(130 * ratio, 45 * ratio);

                (packNames[1].transform as RectTransform).anchoredPosition = new Vector3(314 * ratio, 472 * ratio);
                packNames[1].transform.localEulerAngles = new Vector3(0, 0, -5);
                (packNames[1].transform as RectTransform).sizeDelta = new Vector2(130 * ratio, 45 * ratio);

                (packNames[2].transform as RectTransform).anchoredPosition = new Vector3(501 * ratio, 461 * ratio);
                packNames[2].transform.localEulerAngles = new Vector3(0, 0, -30);
                (packNames[2].transform as RectTransform).sizeDelta = new Vector2(130 * ratio, 45 * ratio);

                (discountText.transform as RectTransform).anchoredPosition = new Vector3(447 * ratio, 194 * ratio);
                discountText.transform.localEulerAngles = new Vector3(0, 0, 30);
                (discountText.transform as RectTransform).sizeDelta = new Vector2(125 * ratio, 80 * ratio);
                break;
            case 4:
                (packPrices[0].transform as RectTransform).anchoredPosition = new Vector3(132 * ratio, 397 * ratio);
                packPrices[0].transform.localEulerAngles = new Vector3(0, 0, 42);

                (packPrices[1].transform as RectTransform).anchoredPosition = new Vector3(301 * ratio, 455 * ratio);
                packPrices[1].transform.localEulerAngles = new Vector3(0, 0, 7);

                (packPrices[2].transform as RectTransform).anchoredPosition = new Vector3(441 * ratio, 438 * ratio);
                packPrices[2].transform.localEulerAngles = new Vector3(0, 0, -15);

                (packPrices[3].transform as RectTransform).anchoredPosition = new Vector3(599 * ratio, 387 * ratio);
                packPrices[3].transform.localEulerAngles = new Vector3(0, 0, -29);

                (totalPrice.transform as RectTransform).anchoredPosition = new Vector3(478 * ratio, 137 * ratio);
                totalPrice.transform.localEulerAngles = new Vector3(0, 0, 30);

                (discountPrice.transform as RectTransform).anchoredPosition = new Vector3(513 * ratio, 80 * ratio);
                discountPrice.transform.localEulerAngles = new Vector3(0, 0, 30);

                (cross.transform as RectTransform).anchoredPosition = new Vector3(485 * ratio, 140 * ratio);

                (packNames[0].transform as RectTransform).anchoredPosition = new Vector3(73 * ratio, 343 * ratio);
                packNames[0].transform.localEulerAngles = new Vector3(0, 0, 46);
                (packNames[0].transform as RectTransform).sizeDelta = new Vector2(116 * ratio, 40 * ratio);

                (packNames[1].transform as RectTransform).anchoredPosition = new Vector3(220 * ratio, 444 * ratio);
                packNames[1].transform.localEulerAngles = new Vector3(0, 0, 14);
                (packNames[1].transform as RectTransform).sizeDelta = new Vector2(116 * ratio, 40 * ratio);

                (packNames[2].transform as RectTransform).anchoredPosition = new Vector3(370 * ratio, 464 * ratio);
                packNames[2].transform.localEulerAngles = new Vector3(0, 0, -14);
                (packNames[2].transform as RectTransform).sizeDelta = new Vector2(115 * ratio, 40 * ratio);

                (packNames[3].transform as RectTransform).anchoredPosition = new Vector3(532 * ratio, 432 * ratio);
                packNames[3].transform.localEulerAngles = new Vector3(0, 0, -30);
                (packNames[3].transform as RectTransform).sizeDelta = new Vector2(107 * ratio, 40 * ratio);

                (discountText.transform as RectTransform).anchoredPosition = new Vector3(443 * ratio, 197 * ratio);
                discountText.transform.localEulerAngles = new Vector3(0, 0, 30);
                (discountText.transform as RectTransform).sizeDelta = new Vector2(125 * ratio, 80 * ratio);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Registers with the pool component so instantiatePoolItemChangedUsed is called when this item
    /// is taken or released.
    /// </summary>
    private void Start()
    {
        GetComponent<GSInstantiatePoolItem>().handler = this;
    }

    /// <summary>
    /// Layout runs before visibility so texts appear already in place; a failed image load leaves
    /// the prices hidden.
    /// </summary>
    public void threadedSpriteLoaded(LORRONEXThreadedSprite upjSprite, bool loaded)
    {
		UpdateLayout(offerInfo.inapps.Count);
		if (loaded) {
			ShowPrices();
		} else {
			HidePrices();
		}
    }

    /// <summary>
    /// Returns null if the transform is not a RectTransform.
    /// </summary>
    public RectTransform GetRectTransform()
    {
        return this.transform as RectTransform;
    }

    public void OnBecomeVisible()
    {
    }

    public void OnBecomeInvisible()
    {
    }

    /// <summary>
    /// Unity calls this on resize; the guard skips cards whose offer has no inapp list yet.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
		if(offerInfo.inapps != null)
        	UpdateLayout(offerInfo.inapps.Count);
    }

    /// <summary>
    /// Drops the loaded image so a pooled instance does not show it for its next offer.
    /// </summary>
    public void UnUseItem()
    {
        sprite.clear();
    }

    public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
    {
        // Reacts only to release back to the pool, not to being taken out of it.
        if (!item.poolUsed)
        {
            UnUseItem();
        }
    }
}
