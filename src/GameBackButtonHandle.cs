/*
 * Routes the Escape key (Android back) through open UI in priority order: offers, managed popups,
 * share, premium, pause, help, preview, and finally the game screen. The first open one handles
 * the key, and the rest are skipped.
 */
using UnityEngine;

public class GameBackButtonHandle : MonoBehaviour {
	[SerializeField]
	private OfferManager offerManager;
	[SerializeField]
	private PopupManagerGame popupManager;
	[SerializeField]
	private FBSharePopup sharePopup;
	[SerializeField]
	private Popup shareRoot;
	[SerializeField]
	private Popup fbLogin;
	[SerializeField]
	private Popup premium;
	[SerializeField]
	private Popup pauseMenu;
	[SerializeField]
	private Popup help;
	[SerializeField]
	private Popup preview;

	[SerializeField]
	private GameScreen gameScreen;

	void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
			BackButton();
		}
	}

	void BackButton() {
		if(offerManager.IsOpened) {
			offerManager.Close();
			return;
		}

		if(popupManager.IsOpenedAny) {
			popupManager.HandleBackButton();
			return;
		}

		if(shareRoot.IsOpened) {
			// Inside share, an open result dialog is dismissed first; otherwise the share view
			// itself closes.
			if(sharePopup.IsOpenedConfirm) {
				sharePopup.OnConfirmShareResult();
			} else {
				gameScreen.OnFacebookShareClose();
			}
			return;
		}

		if(premium.IsOpened) {
			gameScreen.OnPremiumCloseClick();
			return;
		}

		if(pauseMenu.IsOpened) {
			gameScreen.OnResumeClick();
			return;
		}

		if(help.IsOpened) {
			gameScreen.OnHelpCloseClick();
			return;
		}

		if(preview.IsOpened) {
			gameScreen.OnClosePreviewClick();
			return;
		}

		gameScreen.HandleBackButton();
	}
}
