/*
 * Builds a scrollable list of language toggles and changes the app locale after the user confirms.
 * Start sets the texts, then FetchData returns any pooled rows and adds a device-language row
 * first, followed by each supported locale ordered by its display title. The row for the plugin's
 * current locale starts switched on. The list then scrolls to that row. A click stores the row and
 * opens a confirm popup. Confirming switches that row's toggle on and passes its locale to the
 * plugin, and cancelling discards it. Every row joins the one ToggleGroup tg.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour
{
    /// <summary>
    /// Key for the row that follows the device language. Its title is filled in from localization
    /// in FetchData.
    /// </summary>
    private const string defaultLoc = "default";

    [SerializeField]
    private MainData mainData = null;
    [SerializeField]
    private Text title = null;

    [SerializeField]
    private ConfirmPopup confirmPopup = null;

    /// <summary>
    /// Row awaiting confirmation. OnClick sets it, cancel clears it, and OnSelectLanguageConfirmed
    /// reads it.
    /// </summary>
    private LanguageItem pressedItem = null;

    [SerializeField]
    private GSInstantiatePool pool = null;
    [SerializeField]
    private RectTransform contentContainer = null;
    [SerializeField]
    private List<LanguageItem> languageItems = new List<LanguageItem>();

    public int itemsCount = 0;

    public ToggleGroup tg;

    /// <summary>
    /// Display titles keyed by locale. The default entry's empty title is replaced on every
    /// FetchData.
    /// </summary>
    private Dictionary<string, string> localizationTitles = new Dictionary<string, string>()
    {
        { defaultLoc, string.Empty},
        { "en", "English"},
        { "ru", "Русский"},
        { "zh-Hans", "简体中文"},
        { "zh-Hant", "繁體中文"},
        { "da", "Dansk"},
        { "nl", "Nederlands"},
        { "fi", "Suomi"},
        { "fr", "Français"},
        { "de", "Deutsch"},
        { "el", "Ελληνικά"},
        { "id", "Indonesia"},
        { "it", "Italiano"},
        { "ja", "日本語"},
        { "ko", "한국어"},
        { "ms", "Melayu"},
        { "nb", "Norsk"},
        { "pt", "Português"},
        { "es", "Español"},
        { "sv", "Svenska"},
        { "th", "ไทย"},
        { "tr", "Türkçe"},
        { "vi", "Tiếng Việt" }
    };

    /// <summary>
    /// Flipped after every added row, so row backgrounds alternate between alpha 0.2 and 0.1. The
    /// last value is kept across FetchData calls.
    /// </summary>
    public bool bgAlphaLight;

    private void SpanToSelectedItem()
    {
        if (languageItems.Count < 1) return;

        // Scroll offset is index times row height, e.g. index 3 with rows 80 high moves the
        // container by 240. The offset replaces the current vertical position.
        var drag = languageItems.IndexOf(languageItems.Where(i => i.toggle.isOn).FirstOrDefault());
        // The first row's height is used for every row.
        var height = languageItems[0].transform.GetComponent<RectTransform>().rect.height;

        contentContainer.anchoredPosition = new Vector2(contentContainer.anchoredPosition.x, drag * height);
    }

    void FetchData()
    {
        localizationTitles[defaultLoc] = SharedData.GetLocalizedString(LocalizationKeys.SettingsDeviceLanguage);
        // Only keys in this list get rows, so a dictionary title without a matching entry here is
        // never shown.
        var locaes = new List<string>() { "en", "ru", "zh-Hans", "zh-Hant", "da", "nl", "fi", "fr", "de", "el", "id", "it", "ja", "ko", "ms", "nb", "pt", "es", "sv", "th", "tr", "vi" };
        var curLocale = UPJPlugin.upjGetCurrentLocale();
        // Clearing before adding means a repeat call does not duplicate rows.
        ClearData();
        AddItem(defaultLoc, curLocale == defaultLoc);

        // The default key is not in locaes, so the loop skips it and the device-language row stays
        // on top.
        var perms = localizationTitles.OrderBy(i => i.Value);
        foreach (var e in perms)
        {

            if (locaes.Contains(e.Key))
            {
                AddItem(e.Key, e.Key == curLocale);
            }
        }
    }

    void Start()
    {
        SetLocalizedTexts();

        FetchData();

        SpanToSelectedItem();
    }

    private void AddItem(string locale, bool setActive)
    {
        LanguageItem pokemonController = pool.instantiateUIItem(contentContainer).GetComponent<LanguageItem>();
        // Init switches the toggle off, and setActive then decides it. For example, if
        // bgAlphaLight starts false, the rows get 0.1, 0.2, 0.1 and so on.
        pokemonController.Init(locale, localizationTitles[locale], false, tg, bgAlphaLight ? 0.2f : 0.1f);
        bgAlphaLight = !bgAlphaLight;
        pokemonController.toggle.group = tg;
        pokemonController.toggle.isOn = setActive;
        languageItems.Add(pokemonController);
    }

    private void OnEnable()
    {
        // On first activation this runs before Start has filled the list, so Start scrolls again
        // afterwards.
        SpanToSelectedItem();
    }

    private void ClearData()
    {
        pool.unUseAll();
        languageItems.Clear();
    }

    public void OnClick(LanguageItem languageItem)
    {
        pressedItem = languageItem;
        AudioUtils.PlayButtonSound();
        // The pressed row's title fills both placeholders of the localized message.
        confirmPopup.SetText(string.Empty, string.Format(SharedData.GetLocalizedString(LocalizationKeys.SettingsLanguageConfirmChange), pressedItem.languageTitle.text, pressedItem.languageTitle.text), SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupYes), SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupNo));
        confirmPopup.Open();
    }

    public void OnSelectLanguageConfirmed()
    {

        // The toggle is switched on only after confirmation, and the group then switches the
        // others off.
        pressedItem.toggle.isOn = true;
        UPJPlugin.upjSetCurrentLocale(pressedItem.locale);
        confirmPopup.Close();
    }
    public void OnSelectLanguageCanceled()
    {
        // The previously selected toggle is left as it was.
        pressedItem = null;

        confirmPopup.Close();
    }

    public void SetLocalizedTexts()
    {
        title.text = SharedData.GetLocalizedString(LocalizationKeys.SettingsLanguageTitle);
        // OnClick replaces this message with the formatted one before the popup opens.
        confirmPopup.SetText(string.Empty, SharedData.GetLocalizedString(LocalizationKeys.SettingsLanguageConfirmChange), SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupYes), SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupNo));
    }
}
