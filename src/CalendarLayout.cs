/*
 * A draggable stack of page RectTransforms, where pages[topPage] is the page being moved.
 * OnBeginDrag records the cursor and the page's start position, and moves the page under
 * topContent. OnDrag makes the page follow the pointer and keeps the last pointer delta. OnEndDrag
 * turns that delta into a fling of 1800 units. LateUpdate animates the fling with rotation. When
 * it ends, LateUpdate puts the page back under content as the first child, moves topPage down by
 * one with wraparound, and raises OnPageChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CalendarLayout: UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	[SerializeField] private RectTransform topContent;
	[SerializeField] private RectTransform content;
	private RectTransform m_ViewRect;
	private readonly Vector2  originalPosition = Vector2.zero;
	
	public float         m_DecelerationRate = 1.2f;
	
	private float offset = 0;

	private Vector2 offsetDirection;
	
	private float offsetVelocity;

	private int topPage;
	
	[SerializeField]
	private List<RectTransform> pages;

	/// <summary>
	/// The page currently on top; reading it while pages is empty throws, because the List indexer
	/// is out of range.
	/// </summary>
	private RectTransform m_Content
	{get
	{return pages[topPage];}}

	[SerializeField] private RectTransform viewRect;
	private Vector2 m_PointerStartLocalCursor = Vector2.zero;
	private Vector2 m_ContentStartPosition = Vector2.zero;
	private Vector2 delta;

	private int lastPapperCutPage = -1;



	/// <summary>
	/// Counts from the end of the list: topPage = Count - 1 gives 1 and topPage = 0 gives Count.
	/// </summary>
	public int CurrentPage
	{
		get { return  pages.Count - topPage; }
	}

	public int TotalPages
	{
		get { return pages.Count; }
	}
	
	[SerializeField]
	private UnityEvent onPageChanged = new UnityEvent();

	
	public UnityEvent OnPageChanged
	{
		get
		{
			return onPageChanged;
		}
		set
		{
			onPageChanged = value;
		}
	}
	
	public void AddPage(RectTransform page)
	{
		pages.Add(page);
		// The newly added page becomes the top page; zero offsets make its edges sit exactly on
		// its anchors.
		topPage = pages.Count - 1;
		page.anchoredPosition = originalPosition;
		page.offsetMin = Vector2.zero;
		page.offsetMax = Vector2.zero;
		page.transform.rotation = Quaternion.identity;
	}

	public void RemovePage(RectTransform page)
	{
	}

	protected override void Start()
	{
		StartCoroutine(PositionOffers());
		base.Start();
	}

	IEnumerator PositionOffers()
	{
		// Waits one frame so the parent's rect has its laid-out height. The view is then 95% of
		// that height tall and 1.13 times as wide, e.g. 1000 gives 1073.5 by 950.
		yield return 0;
		RectTransform t = gameObject.transform.parent.GetComponent<RectTransform>();
		float rHeight = t.rect.height;
		viewRect.sizeDelta = new Vector2(rHeight * 1.13f * 0.95f, rHeight * 0.95f);
	}

	void LateUpdate()
	{
		// offset is above zero only while a fling started by OnEndDrag is running.
		if (offset > 0)
		{	
			Vector2 position = m_Content.anchoredPosition;
			position = new Vector2(
				position.x + offsetVelocity * offsetDirection.x * Time.deltaTime,
				position.y + offsetVelocity * offsetDirection.y * Time.deltaTime);

			// offset is the remaining fling distance, reduced by the distance covered this frame.
			offset -= offsetVelocity * Time.deltaTime;
			// The default rate of 1.2 is above 1, so the speed grows each frame: about 1.2^1.016 ≈
			// 1.203 times at 60 fps.
			offsetVelocity *= Mathf.Pow(m_DecelerationRate, 1f + Time.unscaledDeltaTime);

			// Spins at 100 degrees per second about the z axis; Mathf.Sign returns 1 for zero, so
			// a straight-down fling turns the positive way.
			m_Content.Rotate(Vector3.forward, Mathf.Sign(offsetDirection.x) * 100f * Time.unscaledDeltaTime);

			SetContentAnchoredPosition(position);

			// Under one unit left, the fling ends. The page goes back to index 0 under content,
			// and the previous list entry becomes the top page, wrapping from 0 to the last index.
			if (offset < 1)
			{
				offset = 0;
				ResetPagePosition(pages[topPage]);
				topPage--;
				if (topPage < 0)
				{
					topPage = pages.Count - 1;
				}

				OnPageChanged.Invoke();
			}
		}
	}

	private void ResetPagePosition(RectTransform rectTransform)
	{
		rectTransform.SetParent(content);
		rectTransform.SetSiblingIndex(0);
		rectTransform.anchoredPosition = originalPosition;
		rectTransform.transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Dragging needs at least two pages; with one page every drag handler returns early.
	/// </summary>
	private bool HavePages()
	{
		return pages.Count > 1;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Any new drag stops a running fling, even one made with a non-left button.
		offset = 0;
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		if (!HavePages())
			return;
		
		m_PointerStartLocalCursor = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
		m_ContentStartPosition = m_Content.anchoredPosition;

		// The sound and the reparenting happen once per top page, so repeated drags on the same
		// page skip them until topPage changes.
		if (topPage != lastPapperCutPage)
		{
			lastPapperCutPage = topPage;
			AudioUtils.PlayPapperCutSound();
			m_Content.SetParent(topContent);
		}
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		if (!HavePages())
			return;
		
		// The fling goes along the last per-event pointer delta, or straight down when that delta
		// was zero.
		offset = 1800;
		offsetDirection = delta.normalized == Vector2.zero ? new Vector2(0, -1) : delta.normalized;
		// The speed is at least 2 units per frame. At 60 fps a delta of 10 gives 600 units/s
		// against a floor of 120.
		offsetVelocity = Mathf.Max(delta.magnitude/Time.deltaTime, 2/Time.deltaTime);
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		if (!HavePages())
			return;
		
		Vector2 localCursor;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
			return;
		
		// The start position plus the cursor's displacement in viewRect space, so the page keeps
		// its grab point instead of jumping to the cursor.
		Vector2 pointerDelta = localCursor - m_PointerStartLocalCursor;
		Vector2 position = m_ContentStartPosition + pointerDelta;

		SetContentAnchoredPosition(position);
		// Only the last event's delta is kept; OnEndDrag reads it as the release direction.
		delta =  eventData.delta;
	}

	protected virtual void SetContentAnchoredPosition(Vector2 position)
	{
		m_Content.anchoredPosition = position;
	}

	/// <summary>
	/// topPage is left unchanged.
	/// </summary>
	public void ClearPages()
	{
		pages.Clear();
	}
}
