/*
 * Shows store popups one at a time, with a single waiting slot. Each Open method sets localized
 * texts and then either opens its popup at once, when none is active, or stores it in queuedPopup.
 * A later call overwrites an earlier queued popup. Close closes the active popup and opens the
 * queued one, if there is one. The close methods tied to each popup add analytics and button
 * sounds before calling Close, and HandleBackButton maps the back key to those methods.
 */
using UnityEngine;
using UnityEngine.UI;
using  Facebook.Unity;

 
 
 

 

public class PopupManagerStore : MonoBehaviour {
    
	[SerializeField] private ConfirmPopup cancelDownload;
    [SerializeField] private ConfirmPopup failDownload;
    [SerializeField] private Popup failOpenStore;
    [SerializeField] private ConfirmPopup facebook;
    [SerializeField] private Popup rate;
    [SerializeField] private Popup restore;
    [SerializeField] private Popup terms;

    [SerializeField] Text txtFacebookText;
    [SerializeField] Text txtFacebookConfirm;
    [SerializeField] Text txtFacebookCancel;

    [SerializeField] Text txtRateTitle;
    [SerializeField] Text txtRateText;
    [SerializeField] Text txtRateConfirm;
    [SerializeField] Text txtRateCancel;

    [SerializeField] Text txtRestoreTitle;
    [SerializeField] Text txtRestoreText;
    [SerializeField] Text txtRestoreConfirm;
    [SerializeField] Text txtRestoreCancel;

	/// <summary>
	/// -1 means no download cancel is pending. Update dereferences packItemToCancelDownload only
	/// while this is not -1, so the two fields are set and cleared together.
	/// </summary>
	public int packIdToCancelDownload = -1;

    private DownloadItem packItemToCancelDownload;
    private Popup activePopup;
    /// <summary>
    /// Holds at most one popup. Opening another popup while one is active and one is queued drops
    /// the earlier queued popup.
    /// </summary>
    private Popup queuedPopup;
	
    public bool IsOpenedAny {
		get{
			return activePopup != null;
		}
	}

	void Update() {
		// Once the download in question is no longer running, the cancel question no longer
		// applies. The pending cancel is cleared, and the popup is removed from the queue, or
		// closed if it is showing.
		if(packIdToCancelDownload != -1 && !packItemToCancelDownload.isDownloading){
			packIdToCancelDownload = -1;
			packItemToCancelDownload = null;
			if (queuedPopup == cancelDownload)
			{
				queuedPopup = null;
			}
			if (activePopup == cancelDownload)
			{
				Close();
			}
		}
	}

	public void OpenConfirmCancelDownload(DownloadItem item)
    {
		packIdToCancelDownload = item.packId;
        packItemToCancelDownload = item;
        // The format string receives an empty string and the localized pack name looked up by
        // "Pack-" plus the id, so pack 7 uses the key "Pack-7".
        cancelDownload.SetText(string.Empty, string.Format(SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingText), string.Empty, SharedData.GetLocalizedString("Pack-"+item.packId)),
            SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingCancel), SharedData.GetLocalizedString(LocalizationKeys.CancelDownloadingContinue));

        if (activePopup == null)
        {
            activePopup = cancelDownload;
            activePopup.Open();
        }
        else
        {
            queuedPopup = cancelDownload;
        }
    }

    public void CloseConfirmCancelDownload(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[] 
        {
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.ConfirmCancelDownloadClose
        });
             
        AudioUtils.PlayButtonSound();
		// The pending cancel is cleared before Close so that Update stops watching the item.
		packIdToCancelDownload = -1;
        packItemToCancelDownload = null;
		Close();
    }

	public void OpenFailDownload(string packName)
    {
        failDownload.SetText(SharedData.GetLocalizedString(LocalizationKeys.FailedDownloadPackText),
            SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk));

        if (activePopup == null)
        {
            activePopup = failDownload;
            activePopup.Open();
        }
        else
        {
            queuedPopup = failDownload;
        }
    }

    public void CloseFailDownload()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[] 
        {
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.FailDownloadClose
        });
             
        AudioUtils.PlayButtonSound();
        Close();
    }

    public void OpenConfirmFailStore()
    {
        failOpenStore.SetText(SharedData.GetLocalizedString(LocalizationKeys.ConnectionFailed),
            SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk));

        if (activePopup == null)
        {
            activePopup = failOpenStore;
            activePopup.Open();
        } else
        {
            queuedPopup = failOpenStore;
        }
    }

    public void OpenFacebookPopup()
    {
        facebook.SetText(string.Empty, SharedData.GetLocalizedString(LocalizationKeys.StoreFacebookPopupText), SharedData.GetLocalizedString(LocalizationKeys.StoreFacebookPopupConfirm), 
            SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel));

        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, new string[]
        { 
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.PopupName, "Facebook",
            EventParameterNames.AutoShow, "No"
        });

        if (activePopup == null)
        {
            activePopup = facebook;
            activePopup.Open();
        }
        else
        {
            queuedPopup = facebook;
        }
    }

    public void CloseFacebook(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[]
        {
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.FacebookClose
        });

        // Unlike most close methods, this one checks which popup is showing. A queued facebook
        // popup is only dropped, and a different active popup stays open.
        if (queuedPopup == facebook)
        {
            queuedPopup = null;
        }

        if (activePopup == facebook)
        {
            Close();
        }
    }

    public void OpenRestorePopup()
    {
        txtRestoreTitle.text = SharedData.GetLocalizedString(LocalizationKeys.RestoreConfirmTitle);
        txtRestoreText.text = SharedData.GetLocalizedString(LocalizationKeys.RestoreConfirmText);
        txtRestoreConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.RestoreConfirmConfirm);
		txtRestoreCancel.text = SharedData.GetLocalizedString(LocalizationKeys.RestoreConfirmCancel);

        if (activePopup == null)
        {
            activePopup = restore;
            activePopup.Open();
        }
        else
        {
            queuedPopup = restore;
        }
    }

    public void CloseRestore(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[]
        {
            EventParameterNames.Source, EventManager.currentView,
            EventNames.Button_Clicked, activePopup + ButtonNames.PopupClose
        });
        AudioUtils.PlayButtonSound();
        Close();
    }

    /// <summary>
    /// A popup must be active when this is called, since activePopup is closed without a null
    /// check. Promoting the queued popup here is what makes queued Open calls appear.
    /// </summary>
    public void Close()
    {
        activePopup.Close();
        activePopup = null;

        if (queuedPopup != null)
        {
            activePopup = queuedPopup;
            queuedPopup = null;
            activePopup.Open();
        }
    }

    public void ForceOpenRate()
    {
        txtRateTitle.text = SharedData.GetLocalizedString(LocalizationKeys.RateTitle);
        txtRateText.text = SharedData.GetLocalizedString(LocalizationKeys.RateText);
        txtRateConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.RateConfirm);
        txtRateCancel.text = SharedData.GetLocalizedString(LocalizationKeys.RateCancel);

        if (activePopup == null)
        {
            activePopup = rate;
            activePopup.Open();
        } else
        {
            queuedPopup = rate;

            // Rate is queued first and the active popup is then closed, so Close opens rate right
            // away, and any popup queued before is replaced. The cancel popup goes through
            // CloseConfirmCancelDownload so that the pending cancel fields are reset too; that
            // path also logs a click and plays a sound.
            if (activePopup == cancelDownload)
            {
                CloseConfirmCancelDownload();
            } else {
                Close();
            }
        }
    }

    /// <summary>
    /// Closing rate always logs a declined result with AutoShow "Yes", including when ForceOpenRate
    /// opened it.
    /// </summary>
    public void CloseRate(bool sendEvent = false)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.RateUs_Result,
            new string[]{
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.AutoShow, "Yes",
                EventParameterNames.Result, "Declined"
            });

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, new string[]
        {
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.RateClose
        });

        AudioUtils.PlayButtonSound();
        Close();
    }

    public void OpenTerms()
    {
        if (activePopup == null)
        {
            activePopup = terms;
            activePopup.Open();
        }
        else
        {
            queuedPopup = terms;
        }
    }

    public void CloseTerms()
    {
        AudioUtils.PlayButtonSound();        
        Close();
    }

    /// <summary>
    /// Returns false only when the store failure popup is showing, and leaves that popup open for
    /// the caller to handle. The terms popup stays open and the key is reported as handled. Every
    /// other known popup is closed through its own close method, and any other active popup through
    /// Close.
    /// </summary>
    public bool HandleBackButton()
    {
		if(activePopup == (Popup)cancelDownload){
			CloseConfirmCancelDownload();
		}
        else if (activePopup == (Popup)terms)
        {
            Debug.Log("terms back button");
            return true;
        } else if (activePopup == (Popup)failDownload)
        {
            CloseFailDownload();
        } else if (activePopup == (Popup)facebook)
        {
            CloseFacebook(true);
        } else if (activePopup == (Popup)rate)
        {
            CloseRate(true);
        } else if (activePopup == (Popup)restore)
        {
            CloseRestore(true);
        } else if(activePopup == (Popup)failOpenStore)
        {
			return false;
        } else
        {
            Close(); 
        }
        return true;
    }
}
