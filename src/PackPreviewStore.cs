/*
 * Shows a pack preview panel for one pack id. Open starts a content request and the open
 * animation. Update polls the request, parses the returned data into PackPreviewInfo, logs an
 * analytics event, and fills the image grid and the pack item. From then on it refreshes the pack
 * item's state every frame from the store's pack list. Load failures surface through
 * ErrorLoadingPage, and closing is split into Close, which animates and notifies, and OnClosed,
 * which cleans up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
 

public class PackPreviewStore : MonoBehaviour {
	/// <summary>
	/// Filled either by RequestData.ParsePreviewInfos from a finished request or by
	/// storeData.FakeStorePreview.
	/// </summary>
	public struct PackPreviewInfo
	{
		public int id;
        public int downloads;
		public int app_store_price;
		public string name;
		public string purchase_id;
		public string icon_pack;
		public int saleleft;
		public string salemsg;
		public int stamp;
		public string[] preview_image_path;
		public string labels;
        public string category_name;
	}

    public event EventHandler ErrorLoadingPage;
    public event EventHandler OnOpenedPreview;
    public event EventHandler OnClosingPreview;

    public bool IsOpened { get; private set; }

    public bool fakePreview;
    public bool fakeDelay;

    Animation anim;

	[SerializeField]
	private StoreData storeData;
	[SerializeField]
    private StorePackItem packItem;
    [SerializeField]
    private PackPreviewStoreController packPreviewController;
	[SerializeField]
	private GameObject loadingIndicator;

    void Awake() {
        anim = GetComponent<Animation>();
    }

    /// <summary>
    /// Stays false until SetPackDescriptionData has run for the current pack, so the per-frame
    /// state refresh only touches an item that was initialised.
    /// </summary>
    bool canUpdatePackState = false;
    /// <summary>
    /// Zero means no request is pending; Update clears it as soon as ContentState reports
    /// completion.
    /// </summary>
    IntPtr loadObjectPack;

    void Update()
    {
        if(loadObjectPack != IntPtr.Zero)
        {
            IntPtr content = IntPtr.Zero;
            int stamp = 0;
            if(storeData.ContentState(loadObjectPack, ref content, ref stamp))
            {            
                loadObjectPack = IntPtr.Zero;
				loadingIndicator.SetActive(false);

                // With fakePreview set, the panel is filled from storeData.FakeStorePreview, and
                // the content check below then runs as well.
                if(fakePreview)
                {
                    PackPreviewInfo packItemInfo = storeData.FakeStorePreview();
                    packPreviewController.SetPreviewContent(packItemInfo.id, packItemInfo.preview_image_path);
                    SetPackDescriptionData(packItemInfo);
                }

                if (content != IntPtr.Zero) {
                    ParsePackPreview(content, stamp);                    
                } else 
                {
					// A finished request with no content raises ErrorLoadingPage to any
					// subscriber.
					ShowErrorPopup();
                }
            }                
        }

        if(canUpdatePackState)
        {
            // The pack list is scanned every frame, and the first entry with the item's pack id
            // supplies the state.
            List<PackItem.PackInfo> packs = storeData.SelectPackList(); 
            bool packFound = false;
            for(int i=0; i<packs.Count; i++)
            {
                if(packs[i].pack_id == packItem.packId)
                {
					packItem.SetState(false, packs[i].state);
                    packFound = true;
                    break;
                }
            }        

            if(!packFound)
            {
                // When the pack is not in the list, the item is given true and -2 instead.
                packItem.SetState(true, -2f);
            }
        }
    }

	void ShowErrorPopup()
	{
        if (ErrorLoadingPage != null)
        {
            ErrorLoadingPage(null, EventArgs.Empty);
        }
	}

    void ParsePackPreview(IntPtr content, int stamp){ 
        var packPreviewCJSON = new LORRONEXJson(content);
        
		PackPreviewStore.PackPreviewInfo packInfo = RequestData.ParsePreviewInfos(packPreviewCJSON, stamp);

		EventManager.ViewChanged("StorePack");
		
		// Only labels with exactly two space-separated parts yield a label: "sale new" gives
		// "new", while "new" or "" gives "None". A price of zero or below is logged as Free "Yes".
		var packLabels = packInfo.labels.Split(new char[]{' '});
		var packLabel = packLabels.Length == 2 ? packLabels[1] : "None";
		Advt.Intance.LogAnalyticEvent(EventNames.Screen_StorePack_Opened,
			new string[]
			{
				EventParameterNames.Source, EventManager.lastView,
				EventParameterNames.PackId, packInfo.id.ToString(),
				EventParameterNames.PackName, packInfo.name,
				EventParameterNames.Free, packInfo.app_store_price > 0 ? "No" : "Yes", 
				EventParameterNames.Label, SystemUtils.CapitalizeString(packLabel)
			});
		
		packPreviewController.SetPreviewContent(packInfo.id, packInfo.preview_image_path);
        // InitPack sets the price, once the pack's free state is known.
        SetPackDescriptionData(packInfo);
    }

	public void Open(int packId) {
        // Reset first so that a pack item left over from the previous pack is not refreshed while
        // the new request is pending.
        canUpdatePackState = false;
        gameObject.SetActive(true);
		loadingIndicator.SetActive(true);

        LoadPackInfo(packId);
		PlayOpenAnimation();
	}

    void LoadPackInfo(int packId)
    {
        // fakeDelay postpones the real request by 2 seconds. fakePreview additionally sets a
        // non-zero handle after 3 seconds, which replaces whatever handle is pending at that
        // moment.
        if (fakeDelay) 
        {
            StartCoroutine(FakeModuleDelay(2f, packId));
        } else 
        {
            loadObjectPack = storeData.ContentLoadPack(packId);
        }

        if(fakePreview)
        {
            StartCoroutine(FakeDelayResponse(3f));
        }
    }

    IEnumerator FakeModuleDelay(float f, int packId)
    {
        yield return new WaitForSeconds(f);
        loadObjectPack = storeData.ContentLoadPack(packId);
    }

    IEnumerator FakeDelayResponse(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        loadObjectPack = new IntPtr(1);
    }

    void SetPackDescriptionData(PackPreviewInfo item)
    {
        packItem.InitPack(item);
        canUpdatePackState = true;
    }

    void PlayOpenAnimation()
    {
		IsOpened = true;
		anim.Play("preview_open");
    }

    void PlayCloseAnimation()
    {
		IsOpened = false;
		anim.Play("preview_close");
    }

    public void Deactivate() 
    {
		gameObject.SetActive(false);
    }

    public void Close() {
        PlayCloseAnimation();

        if (OnClosingPreview != null) {
            OnClosingPreview(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Cleanup after the close animation: releases the pack item, clears the preview grid and hides
    /// the panel, whereas Deactivate only hides it.
    /// </summary>
    public void OnClosed() {
        packItem.UnUseItem(true);
		packPreviewController.ClearData();
        gameObject.SetActive(false);
    }

    public void OnOpened()
    {
        if (OnOpenedPreview != null)
        {
            OnOpenedPreview(null, EventArgs.Empty);
        }
    }

}
