/*
 * Lets the player grant or refuse each of four GDPR consent purposes. Init fills the title,
 * purpose texts and button labels from a JSON settings object, and Open turns all four toggles off
 * before showing the popup. The Accept Selected button is enabled and fully opaque only while at
 * least one toggle is on. Every button plays the button sound and hands the result to the
 * inspector-assigned GDPRManager, tagging consent results with screen number 2.
 */
using UnityEngine;
using UnityEngine.UI;

using UPJ.Internal.Json;

public class GDPRConsentChoicePopup : Popup
{
    /// <summary>
    /// Passed with every consent result this popup sends to GDPRManager.
    /// </summary>
    private static int CONSENT_SCREEN_NUMBER = 2;

    /// <summary>
    /// Keys read from the settings JSON in Init.
    /// </summary>
    private static string TAG_TITLE = "title";

    private static string TAG_PURPOSE_STORAGE_AND_ACCESS_TITLE       = "purpose_storage_and_access_title";
    private static string TAG_PURPOSE_STORAGE_AND_ACCESS_DESCRIPTION = "purpose_storage_and_access_description";

    private static string TAG_PURPOSE_AD_PERSONALIZATION_TITLE       = "purpose_ad_personalisation_title";
    private static string TAG_PURPOSE_AD_PERSONALIZATION_DESCRIPTION = "purpose_ad_personalisation_description";

    private static string TAG_PURPOSE_AD_SELECTION_AND_DELIVERY_TITLE       = "purpose_ad_selection_and_delivery_title";
    private static string TAG_PURPOSE_AD_SELECTION_AND_DELIVERY_DESCRIPTION = "purpose_ad_selection_and_delivery_description";

    private static string TAG_PURPOSE_MEASUREMENT_TITLE       = "purpose_measurement_title";
    private static string TAG_PURPOSE_MEASUREMENT_DESCRIPTION = "purpose_measurement_description";

    private static string TAG_ACCEPT_ALL_BTN    = "accept_all_btn";
    private static string TAG_ACCEPT_SELECTED_BTN = "accept_selected_btn";
    private static string TAG_DECLINE_ALL_BTN = "decline_all_btn";

    /// <summary>
    /// Assigned in the inspector; every button handler calls it, so leaving it null makes those
    /// handlers throw.
    /// </summary>
    [SerializeField]
    private GDPRManager gdprManager = null;

    [SerializeField]
    private Text PurposeStorageAndAccessTitle = null;
    [SerializeField]
    private Text PurposeStorageAndAccessDescription = null;

    [SerializeField]
    private Text PurposeAdPersonalisationTitle = null;
    [SerializeField]
    private Text PurposeAdPersonalisationDescription = null;

    [SerializeField]
    private Text PurposeAdSelectionAndDeliveryTitle = null;
    [SerializeField]
    private Text PurposeAdSelectionAndDeliveryDescription = null;

    [SerializeField]
    private Text PurposeMeasurementTitle = null;
    [SerializeField]
    private Text PurposeMeasurementDescription = null;

    [SerializeField]
    private Text BtnAcceptAllText = null;
    [SerializeField]
    private Text BtnRejectAllText = null;
    [SerializeField]
    private Button BtnAcceptSelected = null;
    [SerializeField]
    private Text BtnAcceptSelectedText = null;

    public Toggle StorageAndAccess;
    public Toggle AdPersonalisation;
    public Toggle AdSelectionAndDelivery;
    public Toggle Measurement;

    /// <summary>
    /// Returns without touching any text when the settings are null or empty, so the prefab's texts
    /// stay; otherwise every label is overwritten, the title being the one inherited from Popup.
    /// </summary>
    public void Init(LORRONEXJson jSettings)
    {
        if (jSettings.isNull || jSettings.empty)
        {
            return;
        }

        title.text = jSettings[TAG_TITLE].asString;

        PurposeStorageAndAccessTitle.text = jSettings[TAG_PURPOSE_STORAGE_AND_ACCESS_TITLE].asString;
        PurposeStorageAndAccessDescription.text = jSettings[TAG_PURPOSE_STORAGE_AND_ACCESS_DESCRIPTION].asString;

        PurposeAdPersonalisationTitle.text = jSettings[TAG_PURPOSE_AD_PERSONALIZATION_TITLE].asString;
        PurposeAdPersonalisationDescription.text = jSettings[TAG_PURPOSE_AD_PERSONALIZATION_DESCRIPTION].asString;

        PurposeAdSelectionAndDeliveryTitle.text = jSettings[TAG_PURPOSE_AD_SELECTION_AND_DELIVERY_TITLE].asString;
        PurposeAdSelectionAndDeliveryDescription.text = jSettings[TAG_PURPOSE_AD_SELECTION_AND_DELIVERY_DESCRIPTION].asString;

        PurposeMeasurementTitle.text = jSettings[TAG_PURPOSE_MEASUREMENT_TITLE].asString;
        PurposeMeasurementDescription.text = jSettings[TAG_PURPOSE_MEASUREMENT_DESCRIPTION].asString;

        BtnAcceptAllText.text = jSettings[TAG_ACCEPT_ALL_BTN].asString;
        BtnAcceptSelectedText.text = jSettings[TAG_ACCEPT_SELECTED_BTN].asString;
        BtnRejectAllText.text = jSettings[TAG_DECLINE_ALL_BTN].asString;
    }

    /// <summary>
    /// Declared with new, so it hides Popup.Open: calling Open through a Popup reference shows the
    /// popup without resetting the toggles or the button.
    /// </summary>
    public new void Open()
    {
        // Each opening starts with no purpose granted; setting isOn to the value it already has
        // raises no change event, so the button state is refreshed explicitly below.
        StorageAndAccess.isOn = false;
        AdPersonalisation.isOn = false;
        AdSelectionAndDelivery.isOn = false;
        Measurement.isOn = false;

        UpdateAcceptSelectedButtonState();

        base.Open();
    }

    /// <summary>
    /// The toggle argument is unused; the button state is recomputed from all four toggles.
    /// </summary>
    public void OnPurposeToggled(Toggle toggle)
    {
        UpdateAcceptSelectedButtonState();
    }

    private void UpdateAcceptSelectedButtonState()
    {
        // Any single purpose enables the button; with none on it is disabled and both its image
        // and label are drawn at alpha 0.5.
        if (StorageAndAccess.isOn || AdPersonalisation.isOn || AdSelectionAndDelivery.isOn || Measurement.isOn)
        {
            BtnAcceptSelected.interactable = true;
            BtnAcceptSelected.image.color = new Color(1, 1, 1, 1);
            BtnAcceptSelectedText.color = new Color(1, 1, 1, 1);
        }
        else
        {
            BtnAcceptSelected.interactable = false;
            BtnAcceptSelected.image.color = new Color(1, 1, 1, 0.5f);
            BtnAcceptSelectedText.color = new Color(1, 1, 1, 0.5f);
        }
    }

    /// <summary>
    /// Hands control back to GDPRManager without any consent value.
    /// </summary>
    public void OnConsentChoicePopupBack()
    {
        AudioUtils.PlayButtonSound();
        gdprManager.BackFromConsentChoice();
    }

    public void OnConsentChoicePopupRejectAll()
    {
        AudioUtils.PlayButtonSound();
        // Sends all four purposes refused, whatever the toggles show.
        gdprManager.ConsentChoiceCompleted(GDPRConsent.AllDisabled(), CONSENT_SCREEN_NUMBER);
    }

    public void OnConsentChoicePopupAcceptSelected()
    {
        AudioUtils.PlayButtonSound();

        // Argument order must match the GDPRConsent constructor: storage and access,
        // personalisation, selection and delivery, measurement.
        gdprManager.ConsentChoiceCompleted(new GDPRConsent(StorageAndAccess.isOn,
                                                           AdPersonalisation.isOn,
                                                           AdSelectionAndDelivery.isOn,
                                                           Measurement.isOn), 
                                          CONSENT_SCREEN_NUMBER);
    }

    public void OnConsentChoicePopupAcceptAll()
    {
        AudioUtils.PlayButtonSound();
        // Sends all four purposes granted, ignoring the toggles.
        gdprManager.ConsentChoiceCompleted(GDPRConsent.AllEnabled(),  CONSENT_SCREEN_NUMBER);
    }
}
