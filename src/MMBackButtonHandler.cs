/*
 * Each frame it checks for the Escape key and closes the topmost open UI layer: the offer, then
 * any popup-manager popup, then the start-game popup, then settings. When none of these is open,
 * it quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;

public class MMBackButtonHandler : MonoBehaviour 
{
	[SerializeField] private OfferManager offerManager;
	[SerializeField] private PopupManagerMain popupManager;
	[SerializeField] private Popup startGamePopup;
	[SerializeField] private SettingsPopupManager settingsPopup;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButton();
		}
	}

	private void BackButton()
	{
		// The if-chain sets the priority, and a press affects only the first open layer, so
		// stacked layers close one per press.
		if (offerManager.IsOpened) {
			offerManager.Close();
		} else if (popupManager.IsOpenedAny) {
			popupManager.HandleBackButton();
		} else if (startGamePopup.IsOpened) {
			startGamePopup.Close();
		} else if (settingsPopup.IsOpened) {
			settingsPopup.HandleBackButton();
		} else {
			Application.Quit();
		}

			
	}

}
