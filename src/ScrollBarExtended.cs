/*
 * Each frame, checks a Scrollbar on the same object and raises onValueSizeChanged with the current
 * value when the bar sits at 0.99 or more and its handle size has shrunk since the previous frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScrollBarExtended : MonoBehaviour
{
	private Scrollbar scrollbar;
	[System.Serializable]
	public class ScrollEventTwo : UnityEvent<float>
	{
	}

	[SerializeField]
	private ScrollEventTwo mOnValueSizeChanged = new ScrollEventTwo();

	public ScrollEventTwo onValueSizeChanged
	{
		get { return mOnValueSizeChanged; }
		set { mOnValueSizeChanged = value; }
	}

	private float lastScrollbarState;
	private void Awake()
	{
		scrollbar = GetComponent<Scrollbar>();
		// Seeded here so the first LateUpdate compares against the starting size and does not fire
		// spuriously.
		lastScrollbarState = scrollbar.size;
	}

	// Use this for initialization
	void Start()
	{

	}

	void LateUpdate()
	{
		if (scrollbar.value >= 0.99 && scrollbar.size < lastScrollbarState)
		{
			onValueSizeChanged.Invoke(scrollbar.value);
		}
		// Stored after the check, so the next frame compares against this frame's size.
		lastScrollbarState = scrollbar.size;
	}
}
