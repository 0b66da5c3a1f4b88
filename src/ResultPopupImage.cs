/*
 * Base class for the picture tiles on the result popup. A tile moves between an expanded state,
 * which fills the full preview rectangle at scale 1, and a collapsed copy at baseScale, shifted
 * left or right. ResetState must run first because it stores both target positions. Expand and
 * Collapse each start a combined move-and-scale animation and a separate delayed callback. The
 * buttons stay disabled until that callback runs.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public abstract class ResultPopupImage : MonoBehaviour {
	public GameObject footer;
	[SerializeField]
	protected RawImage image;
	[SerializeField]
	private Direction direction;
	/// <summary>
	/// Scale of the collapsed tile relative to the full preview size.
	/// </summary>
	[SerializeField]
	public float baseScale;
	[SerializeField]
	private float scaleDuration;
	[SerializeField]
	protected Text lblCaption;
	[SerializeField]
	protected Texture[] imageTextures;
	public Button btnPicture;
	public Button btnFooter;
	private Vector2 expandedSize;
	private Vector3 expandedPosition;
	[NonSerialized]
    public Vector3 collapsedPosition;

	/// <summary>
	/// Invoked when the expand animation ends, before control returns to the owner.
	/// </summary>
	public Action Expanded;
	public Action Collapsed;

	public abstract void Init(Vector3 initialPosition, Vector2 fullSize, Texture texture);
	public abstract void Show();

	public ResultPopupImage() {
		baseScale = Mathf.Clamp(baseScale, 0.2f, 0.45f);
	}

	/// <summary>
	/// Places the tile at the expanded rectangle with the footer hidden. Any later Collapse
	/// animates from here.
	/// </summary>
	public void ResetState(Vector3 position, Vector2 size, Texture texture) {
		footer.SetActive(false);
		expandedPosition = position;
		expandedSize = size;
		image.texture = texture;
		// For direction right (1), an expanded position of (0,0), size (1000,1000) and baseScale
		// 0.4, the collapsed position is (250,-200). That is a quarter width to the side, lowered
		// by half the collapsed height.
		collapsedPosition = new Vector3(expandedPosition.x + (int)direction * 0.25f * expandedSize.x, expandedPosition.y - baseScale / 2 * expandedSize.y, expandedPosition.z);
		transform.GetComponent<RectTransform>().anchoredPosition = expandedPosition;
		transform.GetComponent<RectTransform>().sizeDelta = expandedSize;
	}

	public void Expand() {
		footer.SetActive(false);

		btnPicture.enabled = false;
		btnFooter.enabled = false;

		// The move and the scale run side by side for scaleDuration.
		EvbeLioHelper.RunAction(gameObject, new EvbeLio.Spawn(new EvbeLio.Action[] {
			new EvbeLio.Position(scaleDuration, EvbeLio.DirectionMode.Absolute, expandedPosition, true),
			new EvbeLio.Scale(scaleDuration, EvbeLio.DirectionMode.Absolute, new Vector3(1.0f, 1.0f))
		}));
		// A delay equal to the animation length, so the callback fires when the tile has arrived.
		// Only the picture button is re-enabled, so the footer button stays disabled while the
		// tile is expanded.
		EvbeLioHelper.RunAction(gameObject, new EvbeLio.Sequence(new EvbeLio.Action[] {
			new EvbeLio.Delay(scaleDuration),
			new EvbeLio.Delegate(0, (action, target) => {
				btnPicture.enabled = true;
				if (Expanded != null) {
					Expanded();
				}
			}, null)
		}));
	}

	public void Collapse() {
		btnPicture.enabled = false;
		btnFooter.enabled = false;

		EvbeLioHelper.RunAction(gameObject, new EvbeLio.Spawn(new EvbeLio.Action[] {
			new EvbeLio.Position(scaleDuration, EvbeLio.DirectionMode.Absolute, collapsedPosition, true),
			new EvbeLio.Scale(scaleDuration, EvbeLio.DirectionMode.Absolute, new Vector3(baseScale, baseScale))
		}));
		EvbeLioHelper.RunAction(gameObject, new EvbeLio.Sequence(new EvbeLio.Action[] {
			new EvbeLio.Delay(scaleDuration),
			new EvbeLio.Delegate(0, (action, target) => {
				// Collapsed runs before the buttons are re-enabled, so a handler can rewire them
				// before any click is accepted.
				if (Collapsed != null) {
					Collapsed();
				}
				btnFooter.enabled = true;
				btnPicture.enabled = true;
			}, null)
		}));
	}

	private enum Direction {
		/// <summary>
		/// The values serve as the sign of the horizontal offset in ResetState.
		/// </summary>
		left = -1,
		right = 1
	}
}
