/*
 * Shows a localized rotation-off notice. Play starts the rotationOff clip unless an animation is
 * already playing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotationOffPopup : MonoBehaviour {
	[SerializeField]
	private Text label;

	private Animation animation;

	// Use this for initialization
	private void Start () {
		animation = GetComponent<Animation>();
		label.text = SharedData.GetLocalizedString(LocalizationKeys.GameRotationIsOff);
	}

	public void Play() {
		if (animation.isPlaying) {
			return;
		}
		animation.Play("rotationOff");
	}
	
}
