/*
 * Loads gift packs for a store popup from a gift code and shows them in a grid. A code can be
 * recorded statically through AddGiftCode before the popup starts, or passed to LoadGift. Either
 * way a request handle is stored, and Update polls it each frame until the request finishes, then
 * parses the result into the static fbPackInfos list. Open plays the slide animation and passes
 * that list to the grid at the end of the frame, so the grid shows whatever the last finished load
 * produced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System.Collections;

public class FacebookStorePopup : MonoBehaviour {
	[SerializeField] private SharedData sharedData;
	[SerializeField] private Button shadowButton;
    [SerializeField] private GiftGridController giftGridController;

	/// <summary>
	/// Static, so a code recorded before any popup instance exists is picked up in Start. It is
	/// cleared once a load finishes, whether or not that load returned content.
	/// </summary>
	private static string lastGiftCode = null;
    /// <summary>
    /// Also static. Both AddGiftCode and LoadGift set it, and it is cleared only when
    /// GiftPacksLoaded is actually raised, so with no subscriber it stays set for the next load.
    /// </summary>
    private static bool shouldSendLoadedCallback = false;
	public event EventHandler GiftPacksLoaded;

	/// <summary>
	/// Replaced as a whole on each load that returns content, and left as is when a load returns
	/// null content.
	/// </summary>
	public static List<NewsItem.NewsInfo> fbPackInfos = new List<NewsItem.NewsInfo>();

	private bool fake;

    public bool IsAnimating {
		get { return GetComponent<Animation>().isPlaying; }
	}

	public bool IsOpened {
		get;
		set;
	}

    public static void AddGiftCode(string code)
    {
        lastGiftCode = code;
        shouldSendLoadedCallback = true;
    }

	public static bool HavePacks {
		get { return fbPackInfos.Count > 0; }
	}

    public void LoadGift(string code) {
		if (!string.IsNullOrEmpty(code)){
			giftsLoadObject = sharedData.ContentLoadGiftCode(code);
            shouldSendLoadedCallback = true;
		}
	}

    private void Start()
    {
        if (!string.IsNullOrEmpty(lastGiftCode))
        {
            giftsLoadObject = sharedData.ContentLoadGiftCode(lastGiftCode);
        }

        if (fake)
        {
            StartCoroutine(FakeDelay());
        }
    }

    IEnumerator FakeDelay() 
	{
		yield return new WaitForSeconds(1f);
		giftsLoadObject = new IntPtr(2);
	}

	/// <summary>
	/// Non-zero while a request is pending; Update resets it to zero as soon as ContentState
	/// reports that the request finished.
	/// </summary>
	private IntPtr giftsLoadObject;

    void Update() {
        if (giftsLoadObject != IntPtr.Zero)
        {
            IntPtr content = IntPtr.Zero;
            int stamp = 0;
            if (sharedData.ContentState(giftsLoadObject, ref content, ref stamp))
            {
                giftsLoadObject = IntPtr.Zero;

                if (fake)
                {
                    return;
                }

                if (content != IntPtr.Zero)
                {
                    var giftsCJSON = new LORRONEXJson(content);
                    fbPackInfos = RequestData.ParseGifts(giftsCJSON).ToList();

                    lastGiftCode = null;
                    
                    // The event fires at most once each time the flag is set. A finished load with
                    // no subscriber leaves the flag true, so a later load can still raise it.
                    if(shouldSendLoadedCallback && GiftPacksLoaded != null) 
                    {
                        shouldSendLoadedCallback = false; 
                        GiftPacksLoaded(null, EventArgs.Empty);
                    }
                } 
                else 
                {
                    lastGiftCode = null;
                }
            }
        }
    }

 	public void Open() {
		IsOpened = true;
		
        GetComponent<Animation>().Play("slidePopupOpen");

        StartCoroutine(FetchCoroutine());
	}

    IEnumerator FetchCoroutine()
    {
        // The grid is filled at the end of the frame in which the open animation was started.
        yield return new WaitForEndOfFrame();
        giftGridController.FetchData(fbPackInfos);
    }

    void OnOpened() {
        shadowButton.interactable = true;
    }

	/// <summary>
	/// The shadow button is disabled at once, while IsOpened stays true until OnClosed runs.
	/// </summary>
	public void Close() {
		GetComponent<Animation>().Play("slidePopupClose");
        
		shadowButton.interactable = false;
	}

	void OnClosed() {
		IsOpened = false;
	}

	public void UpdateContent() {
        StartCoroutine(FetchCoroutine());
	}
}
