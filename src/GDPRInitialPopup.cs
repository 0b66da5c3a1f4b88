/*
 * Popup for the first consent choice. Init fills its texts and the EULA link from a JSON settings
 * object. Button handlers play a sound, then open the EULA link or hand the choice to the assigned
 * GDPRManager.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GDPRInitialPopup : Popup
{
    /// <summary>
    /// Consent screen number passed with an accept-all choice made on this popup.
    /// </summary>
    static int CONSENT_SCREEN_NUMBER = 1;

    static string TAG_TITLE = "title";
    static string TAG_TEXT = "text";
    static string TAG_EULA_TEXT = "eula_text";
    static string TAG_EULA_URL = "eula_url";
    static string TAG_ACCEPT_BTN = "accept_btn";
    static string TAG_MANAGE_BTN = "manage_btn";

    [SerializeField]
    GDPRManager gdprManager;

    [SerializeField]
    Text EulaText;
    [SerializeField]
    string EulaUrl;

    [SerializeField]
    Text BtnAcceptText;
    [SerializeField]
    Text BtnManageText;

    public void Init(LORRONEXJson jSettings)
    {
        // A null or empty settings object leaves the current texts and serialized URL unchanged.
        if (jSettings.isNull || jSettings.empty)
            return;

        // title and content are inherited from Popup.
        title.text = jSettings[TAG_TITLE].asString;
        content.text = jSettings[TAG_TEXT].asString;

        EulaText.text = jSettings[TAG_EULA_TEXT].asString;
        EulaUrl = jSettings[TAG_EULA_URL].asString;

        BtnAcceptText.text = jSettings[TAG_ACCEPT_BTN].asString;
        BtnManageText.text = jSettings[TAG_MANAGE_BTN].asString;
    }

	public void OnEULAClick()
	{
		AudioUtils.PlayButtonSound();
		// With no URL set, the click only plays the sound.
		if (!string.IsNullOrEmpty(EulaUrl))
		{
            SystemUtils.OpenUrl(EulaUrl);
        }
	}

	public void OnAcceptClick()
	{
		AudioUtils.PlayButtonSound();
		// Without an assigned manager, both buttons only play the sound.
		if(gdprManager != null) 
		{
			gdprManager.ConsentChoiceCompleted (GDPRConsent.AllEnabled (), CONSENT_SCREEN_NUMBER);
		}
	}

	public void OnManageClick()
	{
		AudioUtils.PlayButtonSound();
		if (gdprManager != null) 
		{
			gdprManager.ManageConsentChoice ();
		}
	}
}
