/*
 * Drives the settings menu: a root popup whose buttons open sub-popups for settings, language,
 * achievements, Facebook, consent revocation, statistics and auto-posting. Opening most sub-popups
 * closes the root and disables the shadow button, and their back handlers reopen the root and
 * re-enable it. Statistics and auto-posting swap with the settings popup instead, and language
 * opens over the root. IsOpened is set by Open and Close and gates several click handlers. The
 * audio toggles are inverted: a checked toggle means sound or music is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupManager : MonoBehaviour
{
    [SerializeField]
    private Button shadowButton;
    [SerializeField]
    private Popup rootSettings;
    [SerializeField]
    private Popup settings;
    [SerializeField]
    private Popup language;
    [SerializeField]
    private Popup achievements;
    [SerializeField]
    private Toggle soundToggle;
    [SerializeField]
    private Toggle musicToggle;
    [SerializeField]
    private Popup facebook;
    [SerializeField]
    private Popup autoPosting;
    [SerializeField]
    private Popup statistics;
    [SerializeField]
    private GDPRConsentRevokePopup reviseConsent;

    [SerializeField]
    private Text txtRestore;
    [SerializeField]
    private Text txtAchievements;
    [SerializeField]
    private Text txtLanguage;
    [SerializeField]
    private Text txtRateapp;
    [SerializeField]
    private Text txtFacebook;
    [SerializeField]
    private Text txtShare;
    [SerializeField]
    private Text txtReviseConsent;

    [SerializeField]
    private Button btnReviseConsent;

    /// <summary>
    /// True between Open and Close; handlers that check it ignore clicks while the menu is closed.
    /// </summary>
    public bool IsOpened { get; private set; }

    public void Open()
    {
        // The consent button is shown only when GDPRManager reports that consent is required.
        // Texts are refreshed on every open.
        btnReviseConsent.gameObject.SetActive(GDPRManager.IsConsentRequired);

        SetSettingsTexts();
        // The toggles show the inverse of the enabled flags, matching the inversion in
        // OnMusicValueChanged and OnSoundcValueChanged.
        soundToggle.Set(!AudioUtils.SoundEnabled, false);
        musicToggle.Set(!AudioUtils.MusicEnabled, false);
        IsOpened = true;
        GetComponent<Animation>().Play("popupManagerOpen");
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, EventManager.currentView, EventParameterNames.PopupName, "Settings", EventParameterNames.AutoShow, "No");
    }

    public void Close()
    {
        IsOpened = false;
        GetComponent<Animation>().Play("popupManagerClose");
    }

    public void HandleBackButton()
    {
        // Back closes Facebook first, then achievements, and otherwise closes the whole menu, even
        // if another sub-popup is open.
        if (facebook.IsOpened)
        {
            OnBackFromFacebookClick();
        }
        else if (achievements.IsOpened)
        {
            OnBackFromAchievementsClick();
        }
        else
        {
            Close();
        }
    }

    public void OnSettingsClick()
    {
        // Unlike the Facebook, achievements, language and consent handlers, this one does not
        // check IsOpened.
        AudioUtils.PlayButtonSound();
        settings.Open();
        CloseRootPopup();
    }

    public void OnFacebookPopupClick()
    {
        if (!IsOpened)
            return;
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.SettingsFacebook);
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, EventManager.currentView, EventParameterNames.PopupName, "Facebook", EventParameterNames.AutoShow, "No");
        facebook.Open();
        CloseRootPopup();
    }

    public void OnAchievementsClick()
    {
        if (!IsOpened)
            return;
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.Achievements);
        achievements.Open();
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed, EventParameterNames.Source, EventManager.currentView, EventParameterNames.PopupName, "Achievements", EventParameterNames.AutoShow, "No");
        CloseRootPopup();
    }

    public void OnLanguageClick()
    {
        if (!IsOpened)
            return;
        AudioUtils.PlayButtonSound();
        // Language opens without closing the root, so OnBackFromLanguageClick only closes it.
        language.Open();
    }

    public void OnReviseConsentsClick()
    {
        if (!IsOpened)
            return;
        
        AudioUtils.PlayButtonSound();
        reviseConsent.Open();
        CloseRootPopup();
    }

    public void OnMusicValueChanged(bool value)
    {
        // A checked toggle (value true) disables music; the button sound plays after the change.
        AudioUtils.MusicEnabled = !value;
        AudioUtils.PlayButtonSound();
    }

    public void OnSoundcValueChanged(bool value)
    {
        AudioUtils.SoundEnabled = !value;
        AudioUtils.PlayButtonSound();
    }

    private void SetSettingsTexts()
    {
        txtRestore.text = SharedData.GetLocalizedString(LocalizationKeys.ButtonRestorePurchases);
        txtRateapp.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonRateApp);
        txtFacebook.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonFacebook);
        txtAchievements.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonAchievements);
        txtShare.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonShare);
        txtLanguage.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonLanguage);
        txtReviseConsent.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsButtonReviseConsent);
    }

    public void OnBackFromSettingsClick()
    {
        AudioUtils.PlayButtonSound();
        settings.Close();
        OpenRootPopup();
    }

    public void OnStatisticsClick()
    {
        // Statistics replaces the settings popup while the root stays closed, so its back handler
        // returns to settings, not the root.
        AudioUtils.PlayButtonSound();
        statistics.Open();
        settings.Close();
    }

    public void OnAutoPostingClick()
    {
        AudioUtils.PlayButtonSound();
        settings.Close();
        autoPosting.Open();
    }

    public void OnBackFromAutoPosting()
    {
        AudioUtils.PlayButtonSound();
        autoPosting.Close();
        settings.Open();
    }

    public void OnBackFromStatistics()
    {
        AudioUtils.PlayButtonSound();
        settings.Open();
        statistics.Close();
    }
    public void OnBackFromAchievementsClick()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.AchievementsClose);
        achievements.Close();
        OpenRootPopup();
    }

    public void OnBackFromFacebookClick()
    {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.FacebookClose);
        facebook.Close();
        OpenRootPopup();
    }

    public void OnBackFromLanguageClick()
    {
        AudioUtils.PlayButtonSound();
        language.Close();
    }

    public void OnBackReviseConsentClick()
    {
        AudioUtils.PlayButtonSound();
        reviseConsent.Close();
        OpenRootPopup();
    }

    public void OnConfirmReviseConsentsClick()
    {
        AudioUtils.PlayButtonSound();
        // Revokes consent through GDPRManager before closing the popup and returning to the root.
        GDPRManager.RevokeConsent();
        reviseConsent.Close();
        OpenRootPopup();
    }

    private void CloseRootPopup()
    {
        // Every sub-popup that hides the root also disables the shadow button; OpenRootPopup
        // undoes both.
        rootSettings.Close();
        shadowButton.interactable = false;
    }

    private void OpenRootPopup()
    {
        rootSettings.Open();
        shadowButton.interactable = true;
    }
}
