/*
 * Drives the offers popup. Awake starts a native load of the offer list unless in-apps are
 * disabled, and Update polls that handle each frame until it is ready. The ready JSON is parsed,
 * prices are requested, purchased or unpriced offers are filtered out, and the result goes into
 * the shared AvaibleOffers and the button's unseen count. Open(offerId) starts a separate
 * single-offer load, polled the same way and shown only once all its prices are cached. Open and
 * close animations set IsOpened, and OnOpened, OnClosing, Close and the click handler log
 * analytics and raise events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfferManager : MonoBehaviour
{
    public const string return_to_main = "return_to_main";
    public const string level_completed = "level_completed";
    public const string alttab = "alttab";
    public const string in_progress = "in_progress";
    public const string own_puzzle = "own_puzzle";
    public const string store = "store";
    public const string pause = "pause";
    public const string select_pack = "select_pack";
    public const string select_pack_from_store = "select_pack_from_store";

    /// <summary>
    /// When set, finished loads are dropped without parsing.
    /// </summary>
    public bool fakeOffers;

    [SerializeField]
    private SharedData sharedData;

    /// <summary>
    /// Native load handles; non-zero means a load is pending and Update keeps polling it.
    /// </summary>
    private IntPtr offerLoadObject = IntPtr.Zero;
    private IntPtr offerSingleLoadObject = IntPtr.Zero;
    //To log analytical events
    private bool isAutoShow = false;

    [SerializeField]
    private OfferPopup offerPopup;
    [SerializeField]
    private OfferButton offerButton;
    [SerializeField]
    private Text lblOfferButton;

    private Animation anim;

    /// <summary>
    /// Static, so all OfferManager instances share one offer list.
    /// </summary>
    private static AvaibleOffers avaibleOffers = new AvaibleOffers();

    public bool IsOpened { get; private set; }

    /// <summary>
    /// Passed to the price request as the reload flag. Awake sets it to false when the content is
    /// already ready at startup.
    /// </summary>
    private bool forceReload = true;
    private bool forceReloadSingleOffer = true;
    /// <summary>
    /// Makes the single-offer price request happen once per Open(offerId), even though Update
    /// re-parses the result on every frame until the prices are cached.
    /// </summary>
    private bool singleOfferPriceRequested = false;

    public event EventHandler OnOffersOpened;
    public event EventHandler OnOffersClosing;

    // Use this for initialization
    void Awake()
    {
        SetLocalizedTexts();

        if (!InAppManager.InAppDisabled)
        {
            offerLoadObject = sharedData.ContentLoadOffers();
        }
        // A load that is already complete here means cached content, so prices are not
        // force-reloaded.
        if (offerLoadObject != IntPtr.Zero)
        {
            IntPtr pSharedJson = IntPtr.Zero;
            int size = 0;
            forceReload = !sharedData.ContentState(offerLoadObject, ref pSharedJson, ref size);
        }

        anim = GetComponent<Animation>();
    }

    // Update is called once per frame
    void Update()
    {
        if (offerLoadObject != IntPtr.Zero)
        {
            IntPtr jsonBufferPtr = IntPtr.Zero;
            int jsonBufferSize = 0;

            bool jsonStringIsReady = sharedData.ContentState(offerLoadObject, ref jsonBufferPtr, ref jsonBufferSize);
            if (jsonStringIsReady)
            {
                // Cleared before parsing so the result is handled once, even when it is fake,
                // fails to parse or is empty.
                offerLoadObject = IntPtr.Zero;
                if (fakeOffers)
                    return;

                if (jsonBufferPtr != IntPtr.Zero)
                {
                    LORRONEXJson json = new LORRONEXJson(jsonBufferPtr);

                    OfferResponse data = RequestData.ParseOffersResponse(json);
                    if (data == null)
                        return;

                    // Prices come back through delegateInAppPricesLoaded. FilterResponse below
                    // keeps only offers whose prices are already in the cache at this moment.
                    GetOfferPrices(data.offers, forceReload);
                    forceReload = false;

                    data = FilterResponse(data);

                    avaibleOffers.CreateFromResponse(data);
                    if (avaibleOffers.OfferCount > 0 && offerButton != null)
                    {
                        offerButton.SetOfferCount(true, avaibleOffers.UnseenOfferCount);
                    }
                }
                else
                {
                    HandleOfferLoadError();
                }
            }
        }

        if (offerSingleLoadObject != IntPtr.Zero)
        {
            IntPtr jsonBufferPtr = IntPtr.Zero;
            int jsonBufferSize = 0;

            bool jsonStringIsReady = sharedData.ContentState(offerSingleLoadObject, ref jsonBufferPtr, ref jsonBufferSize);
            // The handle is cleared only when the prices are loaded, a fake result arrives or the
            // buffer is empty. Until then each frame parses the JSON again and rechecks the
            // prices.
            if (jsonStringIsReady)
            {
                if (fakeOffers)
                {
                    offerSingleLoadObject = IntPtr.Zero;
                    return;
                }
                if (jsonBufferPtr != IntPtr.Zero)
                {
                    LORRONEXJson json = new LORRONEXJson(jsonBufferPtr);
                    OfferInfo offerInfo = RequestData.ParseSingleOffersResponse(json);

                    if (!singleOfferPriceRequested)
                    {
                        var offerList = new List<OfferInfo>();
                        offerList.Add(offerInfo);
                        GetOfferPrices(offerList, forceReloadSingleOffer);
                        forceReloadSingleOffer = false;
                        singleOfferPriceRequested = true;
                    }

                    if (IsOfferPriceLoaded(offerInfo))
                    {
                        offerSingleLoadObject = IntPtr.Zero;
                        offerPopup.SetOfferContent(offerInfo);
                    }
                }
                else
                {
                    // An empty result closes the popup that Open(offerId) already opened.
                    offerSingleLoadObject = IntPtr.Zero;                    
                    PlayCloseAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Id list for one offer: the bundle id followed by each pack id.
    /// </summary>
    private List<string> GetOfferInapps(OfferInfo offer)
    {
        var inappList = new List<string>();
        inappList.Add(offer.purchase_id);
        offer.inapps.ForEach(inapp => { inappList.Add(inapp.inapp_id); });
        return inappList;
    }

    /// <summary>
    /// Collects the bundle id and pack ids of every offer into one request; nothing is requested
    /// when the list ends up empty.
    /// </summary>
    private void GetOfferPrices(List<OfferInfo> offers, bool isReloadRequired)
    {
        var inappList = new List<string>();
        foreach (var offer in offers)
        {
            inappList.Add(offer.purchase_id);
            offer.inapps.ForEach(inapp => { inappList.Add(inapp.inapp_id); });
        }

        if (inappList.Count > 0)
        {
            SharedData.LoadInappPrice(inappList, delegateInAppPricesLoaded, isReloadRequired);
        }
    }

    /// <summary>
    /// Marked for AOT so native code can call it as a price-loaded callback; it only logs.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(UPJPlugin.DelegateInAppPricesLoaded))]
    public void delegateInAppPricesLoaded(IntPtr price_json)
    {
        Debug.Log("Prices for Offers loaded");
    }


    private OfferResponse FilterResponse(OfferResponse offerResponse)
    {
        if (offerResponse.offers != null)
        {
            // Walks backwards so RemoveAt does not shift entries that are still to be checked. The
            // response is changed in place and returned.
            for (int i = offerResponse.offers.Count - 1; i >= 0; i--)
            {
                if (sharedData.InAppPurchased(offerResponse.offers[i].purchase_id) || !IsOfferPriceLoaded(offerResponse.offers[i]))
                {
                    offerResponse.offers.RemoveAt(i);
                }
            }
        }

        return offerResponse;
    }

    /// <summary>
    /// True only when the bundle price and every pack price are present in the cache.
    /// </summary>
    public static bool IsOfferPriceLoaded(OfferInfo offer)
    {
        if (string.IsNullOrEmpty(SharedData.GetInAppPrice(offer.purchase_id)))
            return false;

        for (int i = 0; i < offer.inapps.Count; i++)
        {
            if (string.IsNullOrEmpty(SharedData.GetInAppPrice(offer.inapps[i].inapp_id)))
            {
                return false;
            }
        }

        return true;
    }

    private void HandleOfferLoadError()
    {
    }

    public void Open()
    {
        PlayOpenAnimation();
        // Opens the popup with the offers for the "all" position, whatever that lookup returns.
        var offer = avaibleOffers.CheckAvaiblePosition("all");
        offerPopup.SetOfferContent(offer);
    }

    public void Open(string offerId)
    {
        if (InAppManager.InAppDisabled)
            return;

        // The popup animates open before the content arrives; Update fills it later or closes it
        // on an empty result.
        PlayOpenAnimation();
        singleOfferPriceRequested = false;
        offerSingleLoadObject = sharedData.ContentLoadSingleOffer(offerId);
        if (offerSingleLoadObject != IntPtr.Zero)
        {
            IntPtr pSharedJson = IntPtr.Zero;
            int size = 0;
            forceReloadSingleOffer = !sharedData.ContentState(offerSingleLoadObject, ref pSharedJson, ref size);
        }
    }

    public bool TryOpenPosition(string position)
    {
        var offer = avaibleOffers.CheckAvaiblePosition(position);
        // A null or empty lookup returns false without opening or logging anything.
        if (offer != null && offer.Count > 0)
        {
            Advt.Intance.LogAnalyticEvent(EventNames.Popup_Show_Attempt,
                new string[] {EventParameterNames.Source, EventManager.currentView,
                    EventParameterNames.PopupName, "Offer",
                    EventParameterNames.Showed, "Yes"
                });
            
            PlayOpenAnimation();
            offerPopup.SetOfferContent(offer);
            isAutoShow = true;
            return true;
        }
        return false;
    }

    public void OnOpened()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed,
            new string[] {
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.PopupName, "Offer",
                EventParameterNames.AutoShow, isAutoShow ? "Yes" : "No"
            });        

        if (OnOffersOpened != null)
        {
            // Raised with a null sender.
            OnOffersOpened.Invoke(null, EventArgs.Empty);
        }
    }

    public void Close()
    {//Write analytics
        // Cleared before logging, so a later manual open is not reported as an auto show.
        isAutoShow = false;

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            new string[] {EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.ButtonName, ButtonNames.OfferClose
            });

        AudioUtils.PlayButtonSound();

        // Offers the popup reports as seen stop counting toward the button's unseen badge.
        avaibleOffers.MarkAsSeen(offerPopup.SeenOffers);

        if (avaibleOffers.OfferCount > 0 && offerButton != null)
        {
            offerButton.SetOfferCount(true, avaibleOffers.UnseenOfferCount);
        }

        PlayCloseAnimation();
    }

    public void OnClosing()
    {
        offerPopup.ClearData();
        if (OnOffersClosing != null)
        {
            OnOffersClosing.Invoke(null, EventArgs.Empty);
        }
    }

    private void PlayOpenAnimation()
    {
        // IsOpened changes as soon as the animation starts, not when it ends.
        IsOpened = true;
        anim.Play("offerOpen");
    }

    private void PlayCloseAnimation()
    {
        IsOpened = false;
        anim.Play("offerClose");
    }

    public void OnOfferClick(OfferItem item)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            new string[] {EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.ButtonName, ButtonNames.Offer
            });

        // Buys the offer's bundle id. The analytics array alternates parameter name and value.
        InAppManager.Purchase(
            item.purchaseId,
            string.Empty,
            InAppManager.PurchaseType.Offer,
            new string[] {EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.SourcePrevious, EventManager.lastView,
                EventParameterNames.OfferId, item.offerInfo.id,
                EventParameterNames.AutoShow, isAutoShow?"Yes":"No",
                EventParameterNames.Contains_Premium, IsOfferWithPremium(item.offerInfo) ? "Yes" : "No"
            });
    }

    /// <summary>
    /// True as soon as any pack is of the Premium type.
    /// </summary>
    public bool IsOfferWithPremium(OfferInfo offer)
    {        
        foreach (var inapp in offer.inapps)
        {
            if (inapp.type == OfferInappInfo.OfferInappType.Premium)
            {
                return true;
            }
        }
        return false;
    }

    public void SetLocalizedTexts()
    {
        if (lblOfferButton != null)
            lblOfferButton.text = SharedData.GetLocalizedString(LocalizationKeys.SelectPackOffers);
    }
}
