/*
 * Shows offer cards as pages of calendarLayout. SetContent clears pooled cards and pages, then
 * adds one OfferItem per OfferInfo. Each page change refreshes the labels and counter and records
 * the shown card's purchase id in SeenOffers. The hint animation plays on the first enable with
 * more than one offer across all instances, since its flag is static.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using JalteVio;

public class OfferLayoutController : MonoBehaviour
{
    [SerializeField]
    private Text lblHeader;

    [SerializeField]
    private Text lblLoadingOffer;

    [SerializeField]
    private Text count;

	[SerializeField]
	private GSInstantiatePool pool;

	[SerializeField]
	private GameObject hint;

	[SerializeField]
	private RectTransform contentContainer;

    [SerializeField]
    private CalendarLayout calendarLayout;

	/// <summary>
	/// Static, so once set it stays set for every instance.
	/// </summary>
	private static bool hintAnimationShown = false;

    public List<String> SeenOffers { get; private set; }

    private List<OfferItem> offerItems = new List<OfferItem>();

	void Awake()
	{

	}

    void Start()
    {
        UpdatePageText();
    }

	void OnEnable()
	{
		if (!hintAnimationShown && offerItems.Count > 1)
		{
			hintAnimationShown = true;
			GetComponent<Animation> ().Play ("offerHint");
		}
	}

	void OnDisable()
	{
		hint.SetActive (false);
	}
    
    void Update()
    {
    }

    private void AddItem(OfferInfo info)
	{
		var item = pool.instantiateUIItem(contentContainer).GetComponent<OfferItem>();
		item.InitOffer(info.purchase_id, info.discount_image, info);
	    offerItems.Add(item);
		item.gameObject.name = info.purchase_id;

		
		calendarLayout.AddPage(item.transform as RectTransform);
    }
    
    public void SetContent(OfferInfo info)
    {
		var list = new List<OfferInfo>();
		list.Add(info);
		SetContent(list);
    }

    public void SetContent(List<OfferInfo> infos)
    {
        ClearData();
        // Added last to first, so infos[Count - 1] becomes the first card; offerItems and
        // calendarLayout receive the cards in the same order.
        for (int i = infos.Count - 1; i >= 0; --i)
        {
            AddItem(infos[i]);
        }
        UpdatePageText();
    }

    public void ClearData()
    {
        pool.unUseAll();

		offerItems.Clear();
        calendarLayout.ClearPages();
        count.text = String.Empty;
        count.transform.parent.gameObject.SetActive(false);

        // Pages seen are reset with the content; SeenOffers is null until ClearData runs, while
        // there are no items.
        SeenOffers = new List<string>();
    }

    public  void OnPageChanged()
    {
        UpdatePageText();
    }

    private  void UpdatePageText()
    {
        lblHeader.text = SharedData.GetLocalizedString(LocalizationKeys.DiscountTitle);
        lblLoadingOffer.text = SharedData.GetLocalizedString(LocalizationKeys.DiscountWaitingText);

        // CurrentPage is 1-based, so page 1 maps to offerItems[0]; with no items no page is seen.
        if (offerItems.Count > 0 && !SeenOffers.Contains(offerItems[calendarLayout.CurrentPage - 1].purchaseId))
        {
            SeenOffers.Add(offerItems[calendarLayout.CurrentPage - 1].purchaseId);
        }

        // The counter shows only with more than one page, e.g. "2/3"; otherwise its parent is
        // hidden.
        if (calendarLayout.TotalPages > 1)
        {
            count.transform.parent.gameObject.SetActive(true);
            count.text = calendarLayout.CurrentPage + "/" + calendarLayout.TotalPages;
        }
        else
        {
            count.text = String.Empty;
            count.transform.parent.gameObject.SetActive(false);
        }
    }
}
