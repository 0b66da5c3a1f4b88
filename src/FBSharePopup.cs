/*
 * Shows a Facebook share popup. On enable, it copies the source texture into the preview. On
 * confirm, it shows loading and, after the frame ends, asks FBManager to share the image file
 * under the persistent data path with the typed text. The callback restores the button and shows a
 * localized success or failure dialog, but only if the popup stayed enabled since confirm.
 * Dismissing that dialog after a success closes the parent popup half a second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FBSharePopup : MonoBehaviour {
	[SerializeField]
	private RawImage source;
	[SerializeField]
	private RawImage shareImage;
	[SerializeField]
	private InputField inputField;
	[SerializeField]
	private ConfirmPopup resultPopup;
	[SerializeField]
	private GameObject shareButton;
	[SerializeField]
	private GameObject loadingAnimation;

	public bool IsOpenedConfirm { get { return resultPopup.IsOpened; } }
	/// <summary>
	/// Set on confirm and cleared on disable, so a callback that arrives after the popup was hidden
	/// shows no dialog.
	/// </summary>
	private bool isValidState = false;
	private bool sharedPic = false;

	private string successText;
	private string failText;

	void Start() {
		SetLocalizedTexts();
	}

	void OnEnable() {
		shareImage.texture = source.texture;
	}

	void OnDisable() {
		isValidState = false;
	}

	public void OnConfirmShareClick() {
		AudioUtils.PlayButtonSound();
		isValidState = true;

		loadingAnimation.SetActive(true);
		shareButton.SetActive(false);
	    StartCoroutine(PostPictureCoroutine((Texture2D) ((Graphic)shareImage).mainTexture, inputField.text, ShareCallback));
	}

    private IEnumerator PostPictureCoroutine(Texture2D texure, string description, System.Action<bool> callback)
    {
	    yield return new WaitForEndOfFrame();
        FBManager.Instance.ShareImage(Application.persistentDataPath + "/pictures/share", description, callback);
    }

    void ShareCallback(bool succes) {
		loadingAnimation.SetActive(false);
		shareButton.SetActive(true);

		if(!isValidState) {
            Debug.Log("share callback popup invalid state");
			return;
		}

		// Remembered so OnConfirmShareResult knows whether to close the whole popup.
		sharedPic = succes;
		resultPopup.SetText(succes ? successText : failText, SharedData.GetLocalizedString(LocalizationKeys.ConfirmPopupDefaultOk));
		resultPopup.Open();

		Debug.Log("fb share result: " + succes);
	}

	public void OnConfirmShareResult() {
		resultPopup.Close();

		if(sharedPic) {
			sharedPic = false;
			StartCoroutine(ClosePopupCoroutine());
		}
	}

	IEnumerator ClosePopupCoroutine() {
		yield return new WaitForSeconds(0.5f);
		GetComponentInParent<Popup>().Close();
	}

	public void BackButtonHandle() { }

	public void SetLocalizedTexts() {
		successText = SharedData.GetLocalizedString(LocalizationKeys.GameShareCompleted);
		failText = SharedData.GetLocalizedString(LocalizationKeys.GameShareFailed);
	}
}
