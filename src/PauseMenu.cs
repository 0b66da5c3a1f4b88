/*
 * Backs the in-game pause panel. Each time the panel is enabled, it syncs the sound and music
 * toggles and the background color slider with the stored settings and logs a popup-shown
 * analytics event. Its handlers write the user's changes back to those settings. The toggles are
 * inverted, so a toggle that is on means the sound or music is off. Labels are localized once, in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private Toggle soundToggle;

    [SerializeField]
    private Toggle musicToggle;

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Text lblPauseTitle;

    [SerializeField]
    private Text lblChangeBg;

    [SerializeField]
    private Text lblOnlyBorders;

    [SerializeField]
    private Text lblMoveOutFromBoard;

    [SerializeField]
    private Text lblMoveInBoard;

    [SerializeField]
    private Text lblHelp;

    [SerializeField]
    private Text lblRestart;

    [SerializeField]
    private Text lblExit;

    [SerializeField]
    private ColorTheme colorTheme;

    public bool colorThemeWasChanged;

    void Start()
    {
        SetLocalizedTexts();
        
    }

    void OnEnable()
    {
        // The stored flag is negated before it goes to the toggle, matching the inversion in the
        // change handlers.
        soundToggle.Set(!AudioUtils.SoundEnabled, false);
        musicToggle.Set(!AudioUtils.MusicEnabled, false);
        // If the slider is wired to OnColorValueChanged, this assignment reaches the handler with
        // the current index, and the equality check there makes it a no-op.
        slider.value = GameboardSettings.ThemeColorIndex;
        Advt.Intance.LogAnalyticEvent(EventNames.Popup_Showed,
            EventParameterNames.Source, "Gameboard", EventParameterNames.PopupName,
            "Game_Pause", EventParameterNames.AutoShow, "No");
    }

    public void OnMusicValueChanged(bool value)
    {
        AudioUtils.MusicEnabled = !value;
        AudioUtils.PlayButtonSound();
    }

    public void OnSoundcValueChanged(bool value)
    {
        AudioUtils.SoundEnabled = !value;
        AudioUtils.PlayButtonSound();
    }

    public void OnColorValueChanged(float value)
    {
        // The float is truncated, so 2.7 compares as 2. Only a different whole index marks the
        // change, recolors the theme and refreshes the static camera background.
        if ((int) value != GameboardSettings.ThemeColorIndex)
        {
            GameboardSettings.ThemeColorIndexWasChanged = true;
            colorTheme.ChangeColor((int) value);

            GameStaticCamera.Instance.UpdateBackground();
        }
    }

    public void SetLocalizedTexts()
    {
        lblPauseTitle.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseTitle);
        lblChangeBg.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsChangeBackground);
        lblOnlyBorders.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseShowOnlyEdgedTiles);
        lblMoveOutFromBoard.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseBringAllFreeTilesBackToTheList);
        lblMoveInBoard.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseMoveAllTilesToField);
        lblHelp.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseHelp);
        lblRestart.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseRestart);
        lblExit.text = SharedData.GetLocalizedString(LocalizationKeys.GamePauseExit);
    }
}
