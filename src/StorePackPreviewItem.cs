/*
 * A preview image entry. InitPreview records the pack id and starts the sprite load. The
 * visibility calls switch the sprite's GameObject only when it is not already in the requested
 * state.
 */
using UnityEngine;
using JalteVio;

public class StorePackPreviewItem : MonoBehaviour, IScrollItem {
	[SerializeField]
	public LORRONEXThreadedSprite sprite;
	public int packId;
	
	public void InitPreview(int id, string path) {
		packId = id;
		Processor.shared.loadSpriteUrl(sprite, path);
	}
	
	public void OnBecomeInvisible() {
		if (sprite.isActiveAndEnabled)
			sprite.gameObject.SetActive(false);
	}
	
	public RectTransform GetRectTransform() {
		return GetComponent<RectTransform>();
	}
	
	public void OnBecomeVisible() {
		if (!sprite.isActiveAndEnabled)
			sprite.gameObject.SetActive(true);
	}
}
