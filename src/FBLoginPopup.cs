/*
 * Shows Facebook login or logout controls according to whether the shared manager reports a
 * logged-in user, starts a login and passes its outcome to a subscriber. A login click sets a
 * waiting flag, shows a loading animation and hands LoginCallback to the manager. The callback
 * refreshes the controls and forwards the result only while that flag is set. Disabling the popup
 * clears the flag, so a result that arrives after it was hidden is logged and dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FBLoginPopup : MonoBehaviour {
    /// <summary>
    /// Receives the (result, cancelled) pair from LoginCallback for a login started here; left
    /// null, the result is simply not forwarded.
    /// </summary>
    public Action<bool, bool> LoginResult;

    [SerializeField]
    private Text Title = null;

    [SerializeField]
    private Text MessageText = null;

    [SerializeField]
    private Button LoginButton = null;

    [SerializeField]
    private Button LogoutButton = null;

    [SerializeField]
    private GameObject loadingAnim = null;

    [SerializeField]
    private Text LoginText = null;

    [SerializeField]
    private Text LogoutText = null;

    [SerializeField]
    private Text Cancel = null;

    [SerializeField]
    private Text Hint = null;

    /// <summary>
    /// True only between a login click and its callback, and only while the popup stays enabled.
    /// </summary>
    private bool isValidState = false;

    private void Start() {
        SetLocalizedTexts();
        UpdateState();
    }

    private void OnEnable() {
        UpdateState();
    }

    private void OnDisable() {
        isValidState = false;
    }

    private void UpdateState() {
        // With MessageText unassigned the buttons keep their current visibility, but the loading
        // animation is still hidden below.
        if (MessageText != null) {
            MessageText.text = SharedData.GetLocalizedString(FBManager.Instance.IsLogged ? LocalizationKeys.fbLoginTextLogout : LocalizationKeys.fbLoginTextLogin);
            LoginButton.gameObject.SetActive(!FBManager.Instance.IsLogged);
            LogoutButton.gameObject.SetActive(FBManager.Instance.IsLogged);
        }

        loadingAnim.SetActive(false);
    }

    public void OnFacebookLoginClick() {
        AudioUtils.PlayButtonSound();
        // Before the manager is initialized the click only plays the sound, so no login starts and
        // the flag stays false.
        if(!FBManager.Instance.IsInitialized()){
            return;
        }
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
                                          EventParameterNames.Source, EventManager.currentView,
                                          EventParameterNames.ButtonName, ButtonNames.FacebookLogin);
        isValidState = true;
        loadingAnim.SetActive(true);
        LoginButton.gameObject.SetActive(false);
        FBManager.Instance.Login(LoginCallback);
    }

    public void OnFacebbokLogoutClick() {
        AudioUtils.PlayButtonSound();
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked,
                                          EventParameterNames.Source, EventManager.currentView,
                                          EventParameterNames.ButtonName, ButtonNames.FacebookLogout);
        // Logout takes no callback here, so the controls are refreshed straight after it.
        FBManager.Instance.Logout();
        UpdateState();
    }

    private void LoginCallback(bool result, bool cancelled) {
        if (!isValidState) {
            Debug.Log("fb login invalid state callback");
            return;
        }

        UpdateState();

        if (LoginResult != null) {
            LoginResult(result, cancelled);
        }
        // Cleared after forwarding, so a second callback for the same login is ignored.
        isValidState = false;
    }

    public void SetLocalizedTexts() {
        Title.text = SharedData.GetLocalizedString(LocalizationKeys.fbLoginTitle);
        LoginText.text = SharedData.GetLocalizedString(LocalizationKeys.fbLoginButtonLogin);
        LogoutText.text = SharedData.GetLocalizedString(LocalizationKeys.fbLoginBottonLogout);

        // Cancel and Hint may be unassigned, while Title, LoginText and LogoutText are used
        // without a check.
        if (Cancel != null) {
            Cancel.text = SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultCancel);
        }

        if (Hint != null) {
            Hint.text = SharedData.GetLocalizedString(LocalizationKeys.fbLoginHint);
        }
    }
}
