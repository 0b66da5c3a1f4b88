/*
 * One pooled tile in the in-progress grid, built from a saved game's ProgressInfo. InitItem loads
 * the preview sprite and fills in the percentage, the piece count and the shape icon, whose
 * animation plays only for saves with rotation. The tile hides its sprite while it is scrolled out
 * of view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class ProgressItem : MonoBehaviour, IScrollItem {
	public class ProgressInfo {
		public string keyname;
		public string keyname_preview;
		public int save_id;
		public int pictureId;
		public float completed;
		public bool rotation;
		public GameboardSettings.GameShape shape;
		public GameboardSettings.GameSize size;
		public GameboardSettings.PictureType picture_type;
	}

	[SerializeField]
	List<Sprite> shapeTypeSprites;

	[SerializeField]
	Image shapeType;

	[SerializeField]
	LORRONEXThreadedSprite sprite;

	[SerializeField]
	Text progressText;

	[SerializeField]
	Text sizeText;

	ProgressInfo progressInfo;
	/// <summary>
	/// Set by InitItem, so it returns the save the tile was last built from, or null before the
	/// first InitItem call.
	/// </summary>
	public ProgressInfo GetProgressInfo { get; private set; }

	void Start() {}

	void Update() {}

	public void InitItem(ProgressInfo info) {
		GetProgressInfo = info;
		Processor.shared.loadSpriteFile(sprite, info.keyname_preview);
		// Truncated after clamping, so 0.005 shows "1 %" and 0.999 shows "99 %".
		progressText.text = ((int)Mathf.Clamp(info.completed * 100f, 1f, 99f)).ToString() + " %";
		sizeText.text = GameboardSettings.GameSizeToPieceCount(info.size).ToString();
		// Shape enum values are treated as 1-based: value 1 selects the first sprite, and a value
		// of 0 would index -1 and throw.
		shapeType.sprite = shapeTypeSprites[(int) info.shape - 1];
		shapeType.GetComponent<Animation>().enabled = info.rotation;
	}

	/// <summary>
	/// Hides only the sprite object, and only when it is currently shown.
	/// </summary>
	public void OnBecomeInvisible() {
		if (sprite.isActiveAndEnabled) {
			sprite.gameObject.SetActive(false);
		}
	}

	public RectTransform GetRectTransform() {
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible() {
		if (!sprite.isActiveAndEnabled) {
			sprite.gameObject.SetActive(true);
		}
	}
}
