/*
 * Settings popup whose phone layout swaps the root image to bgSprites[1] and resizes the root to
 * fit it; nothing changes on tablets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : Popup
{
	[SerializeField]
	private Sprite[] bgSprites;

    void Start()
    {
        if (scaleForPhones)
        {
		    ApplyPlatformSpecificSettings();
        }
    }
    
    void Update()
    {
        
    }
    
    private void ApplyPlatformSpecificSettings()
    {
        if (!GeneralSettings.IsTablet)
        {
            // The as cast also yields null when the child has no RectTransform.
            var popup = transform.Find("rootPopup") as RectTransform;
            if (popup == null)
			{
				Debug.Log(name + ": Root popup is not foun. Scaling for phones failed.");
				return;
			}

            Sprite newSpr = bgSprites[1];
            Image bg = popup.gameObject.GetComponent<Image>();

            // The root is scaled by the width factor and its height stretched by height over
            // width. Example: new 800x1200 against current 1000x1000 gives scale 0.8, ratio 1.5,
            // so a height of 500 becomes 750.
            float width_scale = (float)newSpr.texture.width / bg.sprite.texture.width;
            float height_scale = (float)newSpr.texture.height / bg.sprite.texture.height;

            float ratio = height_scale / width_scale;

            popup.localPosition = new Vector3(popup.localPosition.x, popup.localPosition.y + 4);
            popup.localScale = new Vector3(width_scale, width_scale, 1f);
            popup.sizeDelta = new Vector3(popup.sizeDelta.x, popup.sizeDelta.y * ratio);
         
            bg.sprite = newSpr;
        }
    }
}
