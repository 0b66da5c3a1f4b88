/*
 * Terms dialog filled from ConfigManager's termsData each time it is enabled; confirming logs the
 * click and stores the terms id, and the link button opens termsData.url.
 */
using UnityEngine;
using UnityEngine.UI;

public class TermsPopup : MonoBehaviour
{
    [SerializeField]
    private Text body;

    [SerializeField]
    private Text confirmText;

    [SerializeField]
    private Text urlText;

    void OnEnable()
    {
        body.text = ConfigManager.Instance.termsData.bodyText;
        confirmText.text = ConfigManager.Instance.termsData.buttonText;
        urlText.text = ConfigManager.Instance.termsData.urlButtonText;
    }

    public void OnConfirmClick()
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
            EventParameterNames.Source, EventManager.currentView,
            EventParameterNames.ButtonName, ButtonNames.TermsPopupConfirm);

        // Saves the id of the terms currently shown.
        GeneralSettings.TermsPopupId = ConfigManager.Instance.termsData.id;
    }

    public void OnTermViewClick()
    {
        SystemUtils.OpenUrl(ConfigManager.Instance.termsData.url);
    }
}
