/*
 * Maps the Escape key, which Unity also reports for the Android back button, to the store's layers
 * in priority order: offers, then popups, then the pack preview, then side popups, and otherwise
 * the return to selection.
 */
using UnityEngine;
using UnityEngine.UI;

 

 

 
 
 
 

 

 

public class StoreBackButtonHandle : MonoBehaviour {

    [SerializeField]
    private OfferManager offerManager;
    [SerializeField]
    private PopupManagerStore popupManager;
    [SerializeField]
    private PackPreviewStore packPreview;
    [SerializeField]
    private StoreSidePopups sidePopups;
    [SerializeField]
    private StoreMenu storeMenu;
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton();
        }
    }

	void BackButton() {
		if (offerManager.IsOpened) {
			offerManager.Close();
		} else if (popupManager.IsOpenedAny) {
            // A false result from the popup manager means it left its popup open, and this is
            // turned into the quit-store confirmation.
            if (!popupManager.HandleBackButton()) {
                storeMenu.OnConfirmQuitStoreClick();
            }
        } else if (packPreview.IsOpened) {
			storeMenu.OnPackPreviewBackClick();
		} else if(sidePopups.IsOpened) {
			sidePopups.CloseOpened();
		} else {
            storeMenu.OnBackToSelectClick();
        }
    }
}
