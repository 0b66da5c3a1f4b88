/*
 * Animates a featured panel open or closed from a 0 to 1 value given to CheckFeaturingVisibility,
 * and can move the object off-screen and back. Calls do nothing while the featured store lacks
 * content or Block(true) is set; StoreMainPageController blocks the panel while clearing and
 * unblocks it after new content. After each open or close, no further change happens until the
 * value hits exactly 0 or 1 or the first touch ends.
 */
using System;
using UnityEngine;

public class StoreDownloadedContent : MonoBehaviour
{
    [SerializeField]
    private FeaturedStore featuredStore;
    
    private bool canChangeFeatureVisibility = true;
    private bool bloackAnimation = false;
    private bool isOpened;
    private static readonly Vector2 hidenPosition = new Vector2(4000, 0);
    private float lastOpenState;
    
    private Animation anim;
    private Vector2 initialPosition;

    private void Awake()
    {
        initialPosition = GetComponent<RectTransform>().anchoredPosition;
        anim = GetComponent<Animation>();
    }

    public void Block(bool state)
    {
        bloackAnimation = state;
    }

    public void CheckFeaturingVisibility(float value)
    {
        if (!featuredStore.haveContent)
        {
            return;
        }
        
        if (bloackAnimation)
        {
            return;
        }
        // Near-equal values are dropped without updating lastOpenState, so slow drift is measured
        // from the last handled value; exact 0 and 1 always pass.
        if (Math.Abs(value - lastOpenState) < 0.001 && value != 1 && value != 0)
        {
            return;
        }
		if (value >= 0.98 && value >= lastOpenState && canChangeFeatureVisibility && !isOpened && !anim.isPlaying)
		{
			OpenFeaturing();
		}
		else if (value <= 0.98 && value <= lastOpenState && canChangeFeatureVisibility && isOpened &&!anim.isPlaying)
		{
			CloseFeaturing();
		}
        if (value == 1f || value == 0f || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			canChangeFeatureVisibility = true;
		}

		lastOpenState = value;
    }

    void OpenFeaturing()
    {
        isOpened = true;
        canChangeFeatureVisibility = false;
        anim.Play("featuringOpen");
    }

    void CloseFeaturing()
    {
        isOpened = false;
        canChangeFeatureVisibility = false;
        anim.Play("featuringClose");
    }

    public void HideContent()
    {
        var rectTransform = (RectTransform)transform;
        // Saving is skipped when already hidden, so a second HideContent keeps the real position
        // for ShowContent.
        if (rectTransform.anchoredPosition != hidenPosition)
        {
            initialPosition = rectTransform.anchoredPosition;
        }
        rectTransform.anchoredPosition = hidenPosition;
    }

    public void ShowContent()
    {
        ((RectTransform)transform).anchoredPosition = initialPosition;
    }
}
