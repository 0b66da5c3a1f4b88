/*
 * Shows or hides the offer button and its count badge, and adjusts the parent layout's spacing
 * when the button's visibility changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferButton : MonoBehaviour {
    [SerializeField]
    private HorizontalLayoutGroup layout;

    [SerializeField]
    private NotificationCountIndicator indicator;

    public void SetOfferCount(bool haveOffers, int i)
    {
        if(haveOffers)
        {
            // Spacing becomes 0 only when the button goes from inactive to active; hiding the
            // button sets it to 17.
            if (!gameObject.activeInHierarchy) {
                if (layout != null)
                {
                    layout.spacing = 0;
                }
                gameObject.SetActive(true);
            }

            // A count of zero or less hides the badge while the button stays visible.
            if (i > 0)
            {
                if (!indicator.gameObject.activeSelf) {
                    indicator.gameObject.SetActive(true);
                }

                indicator.SetCount(i);
            }
            else {
                indicator.gameObject.SetActive(false);
            }
        }
        else {
            if (layout != null)
            {
                layout.spacing = 17;
            }
            gameObject.SetActive(false);
        }        
    }

    
}
