/*
 * Maps the Escape key, which Unity also raises for the Android back button, to closing the topmost
 * open screen. Each press checks screens in a fixed priority order and acts only on the first open
 * one. It falls back to returning to the menu.
 */
using UnityEngine;

public class SelectBackButtonHandle : MonoBehaviour
{
    [SerializeField]
    private OfferManager offerManager;
    [SerializeField]
    private ScaleAndCrop scaleAndCrop;
    [SerializeField]
    private PopupManagerSelect popupManager;
    [SerializeField]
    private Popup startGamePopup;
    [SerializeField]
    private PackPreview packPreview;
    [SerializeField]
    private SelectSidePopups sidePopups;
    [SerializeField]
    private SelectPackMenu selectPackMenu;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton();
        }
    }

    private void BackButton()
    {
        // The order sets precedence: offers above the crop panel, then popups, start-game popup,
        // pack preview, side popups and Facebook albums.
        if (offerManager.IsOpened)
            offerManager.Close();
        else if (scaleAndCrop.IsOpened)
            scaleAndCrop.Cancel();
        else if (popupManager.IsOpenedAny)
            popupManager.HandleBackButton();
        else if (startGamePopup.IsOpened)
            startGamePopup.Close();
        else if (packPreview.IsOpened)
            selectPackMenu.OnPackPreviewBackClick();
        else if (sidePopups.IsOpened)
            sidePopups.CloseOpened();
        else if (selectPackMenu.own.IsOpenedFB)
            selectPackMenu.own.CloseFacebookAlbums();
        else
            selectPackMenu.OnBackToMenuClick();
    }
}
