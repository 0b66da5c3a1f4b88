/*
 * Manages game-screen popups so that at most one is active, with a single slot for the next one to
 * show. Each open method first fills the target popup's localized texts, then either opens it at
 * once or queues it behind the active popup. Closing promotes the queued popup to active and opens
 * it. Close also logs an analytics event named after the popup, while SilentClose does the same
 * work without logging.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupManagerGame : MonoBehaviour
{
    private Popup activePopup;
    private Popup queuedPopup;

    [SerializeField]
    private Popup exit;

    [SerializeField]
    private Popup restart;

    [SerializeField]
    private Popup rate;

    [SerializeField]
    private Popup connectionError;

    [SerializeField]
    private Popup shareConfirm;
    
    [SerializeField]
    private Text txtRateTitle;
    [SerializeField]
    private Text txtRateText;
    [SerializeField]
    private Text txtRateConfirm;
    [SerializeField]
    private Text txtRateCancel;
    [SerializeField]
    private Text txtRestartText;
    [SerializeField]
    private Text txtRestartConfirm;
    [SerializeField]
    private Text txtRestartCancel;
    [SerializeField]
    private Text txtExitText;
    [SerializeField]
    private Text txtExitConfirm;
    [SerializeField]
    private Text txtExitCancel;

    public bool IsOpenedAny
    {
        get { return activePopup != null; }
    }

    /// <summary>
    /// Expects an active popup: activePopup.name is read before anything else, so calling this with
    /// none active throws.
    /// </summary>
    public void Close()
    {
        Debug.Log("Close" + activePopup.name);
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName,
                activePopup.name + ButtonNames.PopupClose);
        activePopup.Close();
        activePopup = null;

        // Example: with exit active and restart queued, closing exit opens restart and leaves the
        // queue empty.
        if (queuedPopup != null)
        {
            activePopup = queuedPopup;
            queuedPopup = null;
            activePopup.Open();
        }
    }

    public void SilentClose()
    {
        Debug.Log("Close" + activePopup.name);
        activePopup.Close();
        activePopup = null;

        if (queuedPopup != null)
        {
            activePopup = queuedPopup;
            queuedPopup = null;
            activePopup.Open();
        }
    }

    /// <summary>
    /// Unlike Open, this does not wait behind an active popup. It queues rate and closes the
    /// current popup, which opens rate in its place at once and replaces anything that was already
    /// queued.
    /// </summary>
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
        }
        else
        {
            queuedPopup = rate;
            Close();
        }
    }

    public void OpenExit()
    {
        txtExitText.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseSaveAndQuitText);
        txtExitConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupYes);
        txtExitCancel.text = SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel);
        Open(exit);
    }

    public void OpenRestart()
    {
        txtRestartText.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseRestartText);
        txtRestartConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupYes);
        txtRestartCancel.text = SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel);
        Open(restart);
    }

    public void OpenError()
    {
        connectionError.SetText(SharedData.GetLocalizedString(LocalizationKeys.ConnectionFailed),
                                SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk));
        Open(connectionError);
    }

    public void OpenShareConfirm()
    {
        shareConfirm.SetText(SharedData.GetLocalizedString(LocalizationKeys.GameShareConfirmText),
                                 SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk));
        Open(shareConfirm);
    }

    /// <summary>
    /// The queue holds one popup, so a second Open while a popup is active overwrites the earlier
    /// queued one instead of showing both.
    /// </summary>
    private void Open(Popup popup)
    {
        if (activePopup == null)
        {
            activePopup = popup;
            activePopup.Open();
        }
        else
        {
            queuedPopup = popup;
        }
    }

    /// <summary>
    /// Goes through Close, so back presses are logged as popup-close clicks.
    /// </summary>
    public void HandleBackButton()
    {
        Close();
    }
}
