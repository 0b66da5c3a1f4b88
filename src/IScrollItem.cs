using UnityEngine;

/// <summary>
/// An item of a scroll list that ScrollDynamicLoader shows or hides as it scrolls in and out of view.
/// </summary>
public interface IScrollItem
{
	RectTransform GetRectTransform();

	void OnBecomeVisible();

	void OnBecomeInvisible();
}
