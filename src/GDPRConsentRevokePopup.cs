/*
 * Confirmation popup for revising GDPR consent that, each time it opens, sets its title,
 * description, warning and both button labels from localized strings, skipping any label that is
 * not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UPJ;

using UPJ.Internal.Json;

public class GDPRConsentRevokePopup : ConfirmPopup
{
    [SerializeField]
    public Text lblWarning;

    /// <summary>
    /// Hides ConfirmPopup.Open via new, so only calls made through this type refresh the texts.
    /// </summary>
    public new void Open()
    {
        SetLocalizedTexts();
        base.Open();
    }

    private void SetLocalizedTexts()
    {
        if (title != null)
        {
            title.text = SharedData.GetLocalizedString(LocalizationKeys.GDPRReviseConsentTitle);
        }
        if (content != null)
        {
            content.text = SharedData.GetLocalizedString(LocalizationKeys.GDPRReviseConsentDescription);
        }
        if (lblWarning != null)
        {
            lblWarning.text = SharedData.GetLocalizedString(LocalizationKeys.GDPRReviseConsentWarning);
        }
        if (lblConfirm != null)
        {
            lblConfirm.text = SharedData.GetLocalizedString(LocalizationKeys.GDPRReviseConsentRevoke);
        }
        if (lblCancel != null)
        {
            lblCancel.text = SharedData.GetLocalizedString(LocalizationKeys.GDPRReviseConsentBack);
        }
    }
}
