/*
 * Drives a two-page help popup nested under a parent Popup, which is found on this object's
 * transform parent. Start fills every label once from localized strings, covering both the tablet
 * and phone layouts. OnEnable opens the first page, shows only the layout that matches
 * GeneralSettings.IsTablet and logs a popup-shown analytics event. The next-page handler swaps the
 * first page for the second. Close shuts whichever page is open, then closes the parent a few
 * frames later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GbHelpController : MonoBehaviour
{
    [SerializeField] private Popup firstPage;
    [SerializeField] Text lblZoom;
    [SerializeField] Text lblRotate;

    [SerializeField] Popup secondPage;
    [SerializeField] GameObject tabletImage;
    [SerializeField] Text lblTabletClock;
    [SerializeField] Text lblTabletPreview;
    [SerializeField] Text lblTabletEdgeTiles;
    [SerializeField] Text lblTabletPause;

    [SerializeField] GameObject phoneImage;
    [SerializeField] Text lblPhoneClock;
    [SerializeField] Text lblPhonePreview;
    [SerializeField] Text lblPhoneEdgeTiles;
    [SerializeField] Text lblPhonePause;

    public void Start()
    {
        SetLocalizedTexts();
    }

    /// <summary>
    /// Requires the transform parent to carry a Popup component; GetComponent returns null
    /// otherwise, and this call then throws.
    /// </summary>
    public void Open()
    {
        gameObject.transform.parent.GetComponent<Popup>().Open();
    }

    public void Close()
    {
        if (firstPage.IsOpened)
        {
            firstPage.Close();
        }
        if (secondPage.IsOpened)
        {
            secondPage.Close();
        }

        // The parent is not closed here; the coroutine closes it after waiting four frames.
        StartCoroutine(DelayedClose());
    }

    IEnumerator DelayedClose()
    {
        // Each yield return 0 resumes on the next frame, so the parent Popup closes four frames
        // after Close was called.
        yield return 0;
        yield return 0;
        yield return 0;
        yield return 0;
        gameObject.transform.parent.GetComponent<Popup>().Close();
    }

    void OnEnable()
    {
        firstPage.Open();
        // Exactly one of the two images is active, because the two flags are negations of each
        // other.
        tabletImage.SetActive(GeneralSettings.IsTablet);
        phoneImage.SetActive(!GeneralSettings.IsTablet);
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, "Gameboard",
            EventParameterNames.PopupName, "Game_Help", EventParameterNames.AutoShow, "No");
    }

    public void OnNextPageClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, 
            ButtonNames.HelpNextPage);
        firstPage.Close();
        secondPage.Open();
    }

    public void OnCloseClick()
    {
        // Closes only the second page; the parent Popup stays open.
        secondPage.Close();
    }

    public void SetLocalizedTexts()
    {
        lblZoom.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpZoom);
        lblRotate.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpRotate);

        lblTabletClock.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpClock);
        lblTabletPreview.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpPreview);
        lblTabletEdgeTiles.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpEdgeTiles);
        lblTabletPause.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpPause);

        lblPhoneClock.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpClock);
        lblPhonePreview.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpPreview);
        lblPhoneEdgeTiles.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpEdgeTiles);
        lblPhonePause.text = SharedData.GetLocalizedString(LocalizationKeys.GameHelpPause);
    }
}
