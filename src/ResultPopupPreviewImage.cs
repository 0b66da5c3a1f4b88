/*
 * The completed-puzzle tile. Init only places it, Show does nothing, and Awake clears the save
 * label and fills the share label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPopupPreviewImage : ResultPopupImage {
	public Text lblSave;
	public Text lblShare;

	private void Awake() {
		SetLocalizedText();
	}

	public override void Init(Vector3 initialPosition, Vector2 fullSize, Texture texture) {
		ResetState(initialPosition, fullSize, texture);
	}

	public override void Show() {
	}

	private void SetLocalizedText() {
		lblSave.text = string.Empty;
		lblShare.text = SharedData.GetLocalizedString(LocalizationKeys.ResultShareAndSave);
	}
}
