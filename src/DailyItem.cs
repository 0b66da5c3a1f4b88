/*
 * A scroll-list entry for a daily item. Init stores the full-image path and id, then starts
 * loading the preview sprite through Processor.shared. UnUseItem clears the sprite and resets
 * IsInited so the object can be reused. A scroll loader shows or hides the icon's GameObject
 * through the two visibility calls.
 */
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class DailyItem : MonoBehaviour, IScrollItem
{
	[SerializeField] private Sprite failImage;

	[SerializeField] protected LORRONEXThreadedSprite spriteIcon;

	[SerializeField] protected Text DailyTitle;
	/// <summary>
	/// Only stored here; the icon loads from the preview path, not from this one.
	/// </summary>
	public string FullImagePath { get; private set; }
	public int Id { get; private set; }

	public bool IsInited { get; private set; }

	public void Start()
	{
		SetLocalizedTexts();
	}

	public void UnUseItem()
	{
		spriteIcon.clear();
		IsInited = false;
	}

	public void Init(DailyInfo info)
	{
		FullImagePath = info.pathFull;
		Id = info.id;

		Processor.shared.loadSpriteUrl(spriteIcon, info.pathPreview);
		IsInited = true;
	}

	public void OnBecomeInvisible()
	{
		if (spriteIcon.isActiveAndEnabled)
			spriteIcon.gameObject.SetActive(false);
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible()
	{
		if (!spriteIcon.isActiveAndEnabled)
			spriteIcon.gameObject.SetActive(true);
	}

	private void SetLocalizedTexts()
	{
		DailyTitle.text = SharedData.GetLocalizedString(LocalizationKeys.MainMenuDailyTitle);
	}
}
