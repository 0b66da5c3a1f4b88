/*
 * One pooled row of the language list. Init sets its locale, title, toggle and background alpha,
 * and the row clears its title and toggle when the pool marks it unused.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("[GS]/GS Test")]
public class LanguageItem : MonoBehaviour, GSInstantiatePoolItem.IHandler
{
    [SerializeField]
    private Image background = null;

    public string locale = null;
    public Text languageTitle = null;
    public Toggle toggle = null;

    public void Init(string locale, string languageTitle, bool isOn, ToggleGroup tg, float bgAlpha)
    {
        this.locale = locale;
        this.languageTitle.text = languageTitle;
        toggle.isOn = isOn;
        toggle.group = tg;

        var newColor = background.color;
        // The remainder by 1 keeps alpha below 1, so 0.2 stays 0.2 but 1.0 becomes 0.
        newColor.a = bgAlpha % 1f;
        background.color = newColor;
    }

    public void UnUseItem()
    {
        languageTitle.text = string.Empty;
        toggle.isOn = false;
    }

    public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
    {
        // Called whenever the pool changes this item's state, but only a release clears the row.
        if (!item.poolUsed)
        {
            UnUseItem();
        }
    }
}
