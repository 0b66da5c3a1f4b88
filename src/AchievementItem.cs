/*
 * Displays one achievement row. Init picks a state sprite by comparing progress with border, then
 * fills the title and description with localized text chosen by the achievement id. Tile-count ids
 * format a shared localized template with their number. Any other id is used directly as a
 * localization key, and the same id plus "Description" gives the description key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    [SerializeField]
    private Sprite[] stateSprites;
    [SerializeField]
    private Image stateImage;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text description;

    /// <summary>
    /// Plain data passed to Init: id chooses the texts, and progress compared with border chooses
    /// the sprite.
    /// </summary>
    public class AchievementInfo
    {
        public string id;
        public string title;
        public string description;
        public int progress;
        public int border;
    }

    public void Init(AchievementInfo achievementInfo) {
        // stateSprites needs at least two elements: progress below border shows element 0, and
        // progress equal to or above it shows element 1; for example, progress 3 with border 5
        // gives element 0.
        stateImage.sprite = achievementInfo.progress < achievementInfo.border ? stateSprites[0] : stateSprites[1];
        SetLocalizationTextsById(achievementInfo.id);
    }

    /// <summary>
    /// Each tile-count case uses either the XTiles5-0 or the XTiles2-4 title template, as listed
    /// per case, and all of them share the CompletePuzzleXTiles description template.
    /// </summary>
    void SetLocalizationTextsById(string id)
    {
        switch (id) {
            case "12tiles":
                    // string.Format puts the count into the template's {0} placeholder; a template
                    // without a placeholder shows unchanged, and one that refers to a higher index
                    // throws FormatException.
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 12);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 12);
                break;
            case "42tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles2-4"), 42);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 42);
                break;
            case "63tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles2-4"), 63);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 63);
                break;
            case "99tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 99);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 99);
                break;
            case "120tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 120);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 120);
                break;
            case "168tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 168);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 168);
                break;
            case "224tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles2-4"), 224);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 224);
                break;
            case "288tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 288);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 288);
                break;
            case "360tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 360);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 360);
                break;
            case "440tiles":
                    title.text = string.Format(SharedData.GetLocalizedString("XTiles5-0"), 440);
                    description.text = string.Format(SharedData.GetLocalizedString("CompletePuzzleXTiles"), 440);
                break;
          // Ids without a case are taken as keys as they stand; for example, id "x" reads the keys
          // "x" and "xDescription".
          default:
                    title.text = SharedData.GetLocalizedString(id);
                    description.text = SharedData.GetLocalizedString(id + "Description");
                break;  
                }
    }
}
