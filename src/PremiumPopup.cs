/*
 * Fills the premium upgrade popup with localized texts on Start. Each time the popup is enabled,
 * it plays its price animation and a sound and requests the premium product price. The request is
 * made from a coroutine through SharedData.LoadInappPrice. Its callback parses the returned JSON
 * and, for the entry matching the premium id, hides the loading indicator and shows the price
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumPopup : MonoBehaviour
{
    [SerializeField]
    private SharedData mainData;
    [SerializeField]
    private Text lblTitle;
    [SerializeField]
    private Text lblSubtitle;
    [SerializeField]
    private Text lblOwnDescription;
    [SerializeField]
    private Text lblAdsDescription;
    [SerializeField]
    private Text lblPrice;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private GameObject loadingIndocator;
    [SerializeField]
    private Animation showPriceAnimation;

    private System.IntPtr loadPriceObject;
    private readonly int defaultPrice = 3;

    private void Start()
    {
        SetLocalizedTexts();
    }


    /// <summary>
    /// Waiting for the end of frame delays the request until the current frame is done. This
    /// coroutine overload differs from LoadPrice(string), which applies the result.
    /// </summary>
    private System.Collections.IEnumerator LoadPrice()
    {
        yield return new WaitForEndOfFrame();

        System.Collections.Generic.List<string> inappIds = new System.Collections.Generic.List<string>();
        inappIds.Add(InAppManager.premiumPurchaseId);
        SharedData.LoadInappPrice(inappIds, delegateInAppPricesLoaded, false);
    }


    /// <summary>
    /// The attribute marks the method as a callback handed to native code. A zero pointer means no
    /// price data and leaves the loading indicator showing.
    /// </summary>
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateInAppPricesLoaded))]
    public void delegateInAppPricesLoaded(System.IntPtr price_json)
    {
        // Any exception while parsing is swallowed, leaving the indicator visible and the price
        // hidden.
        try
        {
            
            Debug.Log("Prices for Premium loaded");
            if (price_json != System.IntPtr.Zero)
            {
                LORRONEXJson OTAprices = new LORRONEXJson(price_json);
                for (int i = 0; i < OTAprices.count; i++)
                {
                    if
                        (OTAprices[i]["inapp_id"].asString == InAppManager.premiumPurchaseId)
                    {
                        LoadPrice(OTAprices[i]["price"].asString);
                    }
                }
            }
        }
        catch (System.Exception)
        {

        }
    }
    private void LoadPrice(string price)
    {
        loadingIndocator.SetActive(false);
        priceText.text = price;
        priceText.enabled = true;
    }
    private void OnEnable()
    {
        StartCoroutine(LoadPrice());
        showPriceAnimation.Play("showPremiumPrice");
        AudioUtils.PlayRedSound();
    }

    public void SetLocalizedTexts()
    {
        lblTitle.text = SharedData.GetLocalizedString(LocalizationKeys.PremiumUpgradeTitle);
        lblSubtitle.text = SharedData.GetLocalizedString(LocalizationKeys.PremiumUpgradeSubTitle);
        lblOwnDescription.text = SharedData.GetLocalizedString(LocalizationKeys.PremiumUpgradeOwnDesc);
        lblAdsDescription.text = SharedData.GetLocalizedString(LocalizationKeys.PremiumUpgradeAdsDesc);
        lblPrice.text = SharedData.GetLocalizedString(LocalizationKeys.PremiumUpgradeOnlyFor);
    }
}
