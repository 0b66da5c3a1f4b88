/*
 * A puzzle piece that builds its own mesh from a tk2d sprite definition, passes touch events on to
 * an IMessager, and animates itself each frame. initializeElement has to run first, because it
 * creates the mesh, grid coordinates, mask offset, touch box, messager and the fade, slide and
 * offset actions that every later call relies on. The class has no Update, so updateAnimation must
 * be called each frame for anything to move. That method eases the transform toward rotationAngle
 * and positioned, or makes it follow relativeRotationElement. It switches the object between the
 * active and static view layers while rotating, runs the queued actions, and drives the joined and
 * highlight pulses, which both write the vertex colour's red channel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(GSTouchPerformer))]

public class PuzzleElement : MonoBehaviour, GSTouchPerformer.IHandler
{
	[System.NonSerialized]
	public int group_id = 0;

	[System.NonSerialized]
	public int inGroupedCount = 1;

	/// <summary>
	/// Target local position that updateAnimation eases toward. Offset and MoveIn also set it, and
	/// elementJoinDistance compares it between pieces.
	/// </summary>
	[System.NonSerialized]
	public Vector2						positioned = Vector2.zero;

	[System.NonSerialized]
	public Vector3						dragStartPosition;

	[System.NonSerialized]
	public bool							isActiveTouchMoving = false;

	/// <summary>
	/// Set by Highlight and cleared by UpdateHighLightAnimation once HighlightAnimDuration plus
	/// HighlightAnimDelay have passed.
	/// </summary>
	public bool animatingHighlight = false;
	private float _animatingHighlightTime = 0.0f;

	/// <summary>
	/// Pulse started by startAnimation(true). Its timer is independent of the move/rotate ease.
	/// </summary>
	private bool _animatingJoined = false;
	private float _animatingJoinedTime = 0.0f;

	public struct Flags
	{
		public bool skip;
	}

	/// <summary>
	/// UpdateToActiveLayer and SetStaticViewLayer switch gameObject.layer between these two values
	/// while a rotation animation runs.
	/// </summary>
	public static readonly int ActiveViewLayer = 10;
	public static readonly int StaticViewLayer = 9;

	/// <summary>
	/// Length in seconds of both the move/rotate ease and the joined colour pulse.
	/// </summary>
	private static readonly float _animationDuration = 0.25f;

	/// <summary>
	/// Pulses play only during the first HighlightAnimDuration seconds. The flag then stays set for
	/// HighlightAnimDelay more seconds with the red channel at 0, so Highlight cannot restart for 4
	/// s in total.
	/// </summary>
	public static readonly float HighlightAnimDelay = 3.0f;
	public static readonly float HighlightAnimDuration = 1.0f;
	public static readonly float HighlightCount = 2.0f;

	/// <summary>
	/// Numbering starts at 1, so default(Rotation) is not a member. rotationAngle returns 0 for it
	/// and rotateOffset returns the offset unchanged.
	/// </summary>
	public enum Rotation
	{
		Up = 1,
		Down,
		Left,
		Right,
	};

	[System.NonSerialized]
	public bool 						isAnimating = false;
	[System.NonSerialized]
	public bool isRotationAnimation = false;
	/// <summary>
	/// When this points to another element, updateAnimation copies that element's angle and places
	/// this one at their rotated mask-offset difference instead of easing on its own. It is reset
	/// to null when the animation ends.
	/// </summary>
	[System.NonSerialized]
	public PuzzleElement relativeRotationElement = null;

	private float						_animatedTime;

	public Rotation 					rotation = Rotation.Up;

	/// <summary>
	/// Both grid indices stay -1 until initializeElement stores them.
	/// </summary>
	[System.NonSerialized]
	private int							_xGrid = -1;
	[System.NonSerialized]
	private int							_yGrid = -1;

	/// <summary>
	/// Unrotated extent of the sprite vertices, with y multiplied by the scale passed to
	/// initializeElement.
	/// </summary>
	private Vector2						_size = Vector2.zero;

	/// <summary>
	/// Cleared by fadeOut. While it is false, touchBegan refuses new touches.
	/// </summary>
	private bool						_isVisible = true;
	[System.NonSerialized]
	private Vector2						_maskOffset = Vector2.zero;

	[System.NonSerialized]
	public Flags						flags = new Flags();

	private IMessager					_messager;

	private Mesh						_mesh;

	public MeshRenderer accentRenderer;
	[System.NonSerialized]
	public bool isBordered = false;
	[System.NonSerialized]
	public bool isBorderElement = false;
	/// <summary>
	/// False from touchBegan until the next touchMoved or touchEnded. LastMoveCoroutine reads it to
	/// decide whether to send a synthetic end.
	/// </summary>
	private bool eventAfterTouchBegin = true;

	private EvbeLio.FadeMesh _actionFadeOut;
	private EvbeLio.FadeMesh _actionFadeIn;
	private EvbeLio.MoveToBounds moveHorizontalIn;
	private EvbeLio.MoveToBounds moveHorizonalOut;
	private EvbeLio.Position offsetElement;

	public int ListId;
	public bool inList = false;

	public System.Action<PuzzleElement> moveToGbCallback;

	/// <summary>
	/// The mesh is created with HideAndDontSave, so Unity does not unload it with the object and it
	/// is destroyed here explicitly.
	/// </summary>
	void OnDestroy()
	{
		if (_mesh != null)
		{
			GSUtils.DestroyObject(_mesh);
		}
	}

	/// <summary>
	/// A hidden element returns false and takes no touch. Otherwise the messager's answer decides
	/// whether the touch is accepted.
	/// </summary>
	public bool touchBegan(GSTouchPerformer touchPerformer, GSTouch touch, System.Collections.ObjectModel.ReadOnlyCollection<GSTouchPerformer> casted)
	{
		if (!_isVisible)
			return false;

		eventAfterTouchBegin = false;
		return _messager.elementBegan(this, touch);
	}

	public void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
	{
		eventAfterTouchBegin = true;
		// The offset is measured from where the touch began, in world space, not as a per-frame
		// delta.
		_messager.elementMoved(this, touch.positionWorld() - touch.beganPositionWorld());
	}

	public void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
	{
		eventAfterTouchBegin = true;
		_messager.elementEnded(this, touch.positionWorld() - touch.beganPositionWorld());
	}

	/// <summary>
	/// Refuses duplication onto the same performer, and in Other mode onto a null target. Any other
	/// mode leaves canDuplicate as the caller set it.
	/// </summary>
	public void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate)
	{
		switch (mode)
		{
		case GSTouchPerformer.enTouchDuplicate.Same:
			{
				canDuplicate = false;
			}
			break;
		case GSTouchPerformer.enTouchDuplicate.Other:
			{
				if (to == null)
				{
					canDuplicate = false;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Returns how far elementTo is from where it should sit relative to element, so zero means
	/// aligned. Example with Up rotation: element offset (10,0), elementTo offset (0,0),
	/// element.positioned (0,0), elementTo.positioned (-10,0) gives (-10,0) + (10,0) = (0,0).
	/// strong uses the discrete rotation; otherwise the transform's current z angle is used.
	/// </summary>
	public static Vector2 elementJoinDistance(PuzzleElement element, PuzzleElement elementTo, bool strong = true)
	{
		// A rotation mismatch is only logged. The result still uses element's rotation.
		if (element.rotation != elementTo.rotation)
		{
			Debug.LogWarning(string.Format("elementJoinDistance {0}[{1}] >> {2}[{3}]", element.name, element.rotation, elementTo.name, elementTo.rotation));
		}
		
		Vector2 offset = Vector2.zero;
		if (strong)
		{
			offset = rotateOffset(element.maskOffset - elementTo.maskOffset, element.rotation);
		}
		else
		{
			offset = _rotateOffset(element.maskOffset - elementTo.maskOffset, element.transform.localEulerAngles.z);
		}

		return elementTo.positioned - element.positioned + offset;
	}

	/// <summary>
	/// Counter-clockwise rotation by an angle in degrees; the constant is pi/180. For example, 90
	/// degrees turns (1,0) into (0,1).
	/// </summary>
	private static Vector2 _rotateOffset(Vector2 offset, float angle)
	{
		const float _kRotationToRadians = 0.0174532925f;
		float sinV = Mathf.Sin(angle * _kRotationToRadians);
		float cosV = Mathf.Cos(angle * _kRotationToRadians);

		return new Vector2(cosV * offset.x - sinV * offset.y,
						   sinV * offset.x + cosV * offset.y);
	}

	/// <summary>
	/// Matches _rotateOffset at the angles from rotationAngle. Left (90) turns (x,y) into (-y,x),
	/// and Right (270) turns it into (y,-x).
	/// </summary>
	public static Vector2 rotateOffset(Vector2 offset, Rotation rotation)
	{
		switch (rotation)
		{
		case Rotation.Up:
			{
				return offset;
			}
		case Rotation.Down:
			{
				return new Vector2(-offset.x, -offset.y);
			}
		case Rotation.Left:
			{
				return new Vector2(-offset.y, offset.x);
			}
		case Rotation.Right:
			{
				return new Vector2(offset.y, -offset.x);
			}
		}

		return offset;
	}

	/// <summary>
	/// Axis-aligned minimum and maximum of the xy components. An empty list leaves both at zero.
	/// </summary>
	private static void _calculateBounds(Vector3[] list, out Vector2 minv, out Vector2 maxv)
	{
		minv = Vector2.zero;
		maxv = Vector2.zero;
		for (int i = 0; i < list.Length; i++)
		{
			Vector2 v = list[i];
			if (i == 0)
			{
				minv = v;
				maxv = v;
			}
			else
			{
				if (minv.x > v.x)
				{
					minv.x = v.x;
				}
				if (minv.y > v.y)
				{
					minv.y = v.y;
				}
				if (maxv.x < v.x)
				{
					maxv.x = v.x;
				}
				if (maxv.y < v.y)
				{
					maxv.y = v.y;
				}
			}
		}
	}

	/// <summary>
	/// Maps position linearly from the uncorrected min..max range onto l..r and t..b, scaled by
	/// kppm, then shifts it back by half of w and h. A position at the minimum maps to (l - w/2) *
	/// kppm on x.
	/// </summary>
	private static Vector2 _correctPosition(Vector2 position, ref Vector2 unc_minPositions, ref Vector2 unc_maxPositions, MaskCollectionCorrection.TCollectionElementCorrectionInfo correctionInfo)
	{
		float kppm = MaskCollectionCorrection.kppm;

		Vector2 pos = Vector2.zero;
		pos.x = (position.x - unc_minPositions.x) * (correctionInfo.r - correctionInfo.l) * kppm / (unc_maxPositions.x - unc_minPositions.x) + correctionInfo.l * kppm - correctionInfo.w * 0.5f * kppm;
		pos.y = (position.y - unc_minPositions.y) * (correctionInfo.b - correctionInfo.t) * kppm / (unc_maxPositions.y - unc_minPositions.y) + correctionInfo.t * kppm - correctionInfo.h * 0.5f * kppm;

		return pos;
	}

	public void initializeElement(int x, int y, int natlas, int capacity, tk2dSpriteCollectionData collectionData, float scale, IMessager messager, out Texture2D maskTexture, out Bounds bounds)
	{
		_xGrid = x;
		_yGrid = y;

		// Rectangle boards always read sprite atlas 1.
		if (GameboardSettings.Config.ActiveGameShape == GameboardSettings.GameShape.Rectangle)
		{
			natlas = 1;
		}

		_mesh = new Mesh();
		_mesh.hideFlags = HideFlags.HideAndDontSave;

		string meshName = string.Format("Puzzle_{0}x{1}", _xGrid, _yGrid);
		_mesh.name = meshName;
		gameObject.name = meshName;

		GetComponent<MeshFilter>().mesh = _mesh;

		// capacity sets the zero padding of the sprite name, so capacity 2 with natlas 7 gives
		// "_07". Any other capacity leaves the format null, and string.Format then throws
		// ArgumentNullException.
		string spriteNameFormat = null;
        {
			switch (capacity)
			{
				case 1:
					spriteNameFormat = "_{0:0}";
					break;
				case 2:
					spriteNameFormat = "_{0:00}";
					break;
				case 3:
					spriteNameFormat = "_{0:000}";
					break;
			}
		}

		tk2dSpriteDefinition sprite = collectionData.GetSpriteDefinition(string.Format(spriteNameFormat, natlas));
		// Index 1 is read as the untrimmed sprite size. Half of it offsets vertex positions so
		// that uv2 runs from 0 to 1 across that size.
		Vector2 size = sprite.untrimmedBoundsData[1];
		Vector2 collectionSize = new Vector2(size.x * 0.5f, size.y * 0.5f);

		Vector3[] vertices = new Vector3[sprite.positions.Length];
		Color[] vertexColor = new Color[sprite.positions.Length];
		Vector2[] distors = new Vector2[sprite.positions.Length];

		Vector2 minPositions = Vector2.zero;
		Vector2 maxPositions = Vector2.zero;
		// Same min/max scan as _calculateBounds, done inline over the sprite positions.
		for (int i = 0; i < sprite.positions.Length; i++)
		{
			Vector2 v = sprite.positions[i];
			if (i == 0)
			{
				minPositions = v;
				maxPositions = v;
			}
			else
			{
				if (minPositions.x > v.x)
				{
					minPositions.x = v.x;
				}
				if (minPositions.y > v.y)
				{
					minPositions.y = v.y;
				}
				if (maxPositions.x < v.x)
				{
					maxPositions.x = v.x;
				}
				if (maxPositions.y < v.y)
				{
					maxPositions.y = v.y;
				}
			}
		}

		bounds = new Bounds();
		bounds.min = minPositions;
		bounds.max = maxPositions;

		// Vertices are re-centred on the bounds centre, so the transform position is the piece's
		// centre.
		Vector2 positionOffset = Vector2.Lerp(minPositions, maxPositions, 0.5f);
		_maskOffset = positionOffset;

		// small ajustments for rectangle
		if (GameboardSettings.Config.ActiveGameShape == GameboardSettings.GameShape.Rectangle)
		{
			// On rectangle boards the mask offset moves one cell right per y index and one cell
			// down per x index. Cell size is LayerMaskDimension divided by floorsCount and
			// floorHeightCeiling.
			int floorHeightCeiling = 1;
			int floorsCount = 1;
			int nRowsAtGb = 1;
			GameboardSettings.GameSizeValues(GameboardSettings.Config.ActiveGameSize, ref floorHeightCeiling, ref floorsCount, ref nRowsAtGb);
			Vector2 rectPositionOffset = new Vector2(GbParams.LayerMaskDimension.x / floorsCount, GbParams.LayerMaskDimension.y / floorHeightCeiling);
			_maskOffset = new Vector2(_maskOffset.x + rectPositionOffset.x * y, _maskOffset.y - rectPositionOffset.y * x);
		}

		for (int v = 0; v < sprite.positions.Length; v++)
		{
			// Only y is multiplied by scale; x keeps sprite units.
			vertices[v] = new Vector2(sprite.positions[v].x - positionOffset.x, (sprite.positions[v].y - positionOffset.y) * scale);
			// Vertices start opaque black. The joined and highlight pulses later write only the
			// red channel.
			vertexColor[v] = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			// small ajustements for rectangle
			if (GameboardSettings.Config.ActiveGameShape == GameboardSettings.GameShape.Rectangle)
			{
				// For rectangle boards, each vertex is moved y cells right and x cells down before
				// normalising. Each cell is the bounds size less one unit.
				distors[v] = new Vector2(
										(collectionSize.x + (sprite.positions[v].x + bounds.size.x * y - y)) / size.x,
										(collectionSize.y + (sprite.positions[v].y - bounds.size.y * x + x)) / size.y);
			}
			else
			{
				// Example: with size.x 100, a vertex at x -50 gives (50 - 50) / 100 = 0, and one
				// at 50 gives 1.
				distors[v] = new Vector2((collectionSize.x + sprite.positions[v].x) / size.x, (collectionSize.y + sprite.positions[v].y) / size.y);
			}
		}

		_mesh.vertices = vertices;
		_mesh.uv = sprite.uvs;
		_mesh.uv2 = distors;
		_mesh.colors = vertexColor;
		_mesh.triangles = sprite.indices;
		// Applies the same y scaling as the vertices, so offsets and positions stay in one space.
		// With scale 0.5, an offset y of 20 becomes 10.
		_maskOffset = new Vector2(maskOffset.x, maskOffset.y * scale);

		_mesh.RecalculateBounds();
		_mesh.RecalculateNormals();

		maskTexture = sprite.material.mainTexture as Texture2D;

		GSTouchPerformer touch = GetComponent<GSTouchPerformer>();

		// The touch box and _size share the unscaled width and the scaled height.
		touch.boxSize = _size = new Vector2(maxPositions.x - minPositions.x, (maxPositions.y - minPositions.y) * scale);
		touch.handler = this;

		_messager = messager;

		// Both fades are created once with a 0.25 s duration. fadeIn and fadeOut only restart or
		// cancel them.
		_actionFadeOut = new EvbeLio.FadeMesh(0.25f, 0f, _mesh);
		_actionFadeIn = new EvbeLio.FadeMesh(0.25f, 1f, _mesh);

		moveHorizontalIn = new EvbeLio.MoveToBounds(GbParams.PuzzleFlushTime, GameboardAnchors.moveInBounds, transform);
		moveHorizonalOut = new EvbeLio.MoveToBounds(GbParams.PuzzleFlushTime, GameboardAnchors.moveOutBounds, transform);
		// The offset action starts idle. Offset fills in its duration and direction before reinit.
		offsetElement = new EvbeLio.Position(0, EvbeLio.DirectionMode.Absolute, 0, EvbeLio.DirectionMask.XYZ, true);
	}

	/// <summary>
	/// The joined pulse restarts on every call, but a running ease is not reset. It keeps its
	/// elapsed time and reads positioned and rotation again each frame, so a new target is still
	/// reached.
	/// </summary>
	public void startAnimation(bool animateJoined)
	{
		if (animateJoined)
		{
			_animatingJoined = true;
			_animatingJoinedTime = 0;
		}

		if (isAnimating)
			return;

		_animatedTime = 0f;
		isAnimating = true;
	}

	public void updateAnimation()
	{
		if (isAnimating)
		{
			// factor is the progress before this frame's delta. While animating it stays below 1,
			// so dividing by (1 - factor) is defined.
			float factor = _animatedTime / _animationDuration;
			_animatedTime += Time.deltaTime;
			float animationFactor = 0f;
			if (_animatedTime >= _animationDuration)
			{
				animationFactor = 1f;

				isAnimating = false;
			}
			else
			{
				animationFactor = _animatedTime / _animationDuration;
			}

			if (isRotationAnimation)
			{
				UpdateToActiveLayer();
			}
			if (relativeRotationElement == null || relativeRotationElement == this)
			{
				float fromAngle = transform.localEulerAngles.z;
				float toAngle = rotationAngle;
				// always short side
				if (GSUtils.normalizeAngle(toAngle - fromAngle, -180f, 180.0f) < 0f)
				{
					toAngle = GSUtils.normalizeAngle(toAngle, fromAngle - 180f, fromAngle);
				}
				else
				{
					toAngle = GSUtils.normalizeAngle(toAngle, fromAngle, fromAngle + 180f);
				}
				// Rescales what is left from the current angle so the remainder finishes on time
				// even if the target changed. Example: factor 0.4, animationFactor 0.6, from 40 to
				// 100 gives 100 - 60 / 0.6 * 0.4 = 60.
				transform.localEulerAngles = new Vector3(0, 0, toAngle - (toAngle - fromAngle) / (1f - factor) * (1f - animationFactor));

				Vector2 fromPosition = (Vector2)transform.localPosition;
				Vector2 toPosition = positioned;
				Vector2 position = toPosition - (toPosition - fromPosition) / (1f - factor) * (1f - animationFactor);
				transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
			}
			else
			{
				// A follower takes the leader's current angle and sits at the leader's position
				// plus the mask-offset difference, rotated by that angle.
				transform.localEulerAngles = relativeRotationElement.transform.localEulerAngles;

				Vector2 offset = _rotateOffset(maskOffset - relativeRotationElement.maskOffset, relativeRotationElement.transform.localEulerAngles.z);
				Vector2 position = (Vector2)relativeRotationElement.transform.localPosition + offset;
				transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
			}

			if (!isAnimating)
			{
				// At the end, the follower link is cleared. A rotation also returns to the static
				// layer and refreshes the background.
				relativeRotationElement = null;
				if (isRotationAnimation)
				{
					isRotationAnimation = false;
					SetStaticViewLayer();
					GameStaticCamera.Instance.UpdateBackground();
				}
			}
		}

		// The actions are created together with the mesh, so nothing runs before
		// initializeElement.
		if (_mesh != null)
		{
			_actionFadeOut.process(null, Time.deltaTime, false);
			_actionFadeIn.process(null, Time.deltaTime, false);

			moveHorizontalIn.process(null, Time.deltaTime, false);
			moveHorizonalOut.process(null, Time.deltaTime, false);
			offsetElement.process(gameObject, Time.deltaTime, false);

			if (_animatingJoined)
			{
				_animatingJoinedTime += Time.deltaTime;

				// A triangle pulse in which red rises to 0.3 at half the duration and falls back
				// to 0. At 0.125 s of 0.25 s, factor is 0.5 and red is 0.3.
				float factor = 0f;
				float duration = _animationDuration;
				if (_animatingJoinedTime >= duration)
				{
					_animatingJoined = false;
					factor = 1f;
				}
				else
				{
					factor = _animatingJoinedTime / duration;
				}
				// 0 : 1(white ~ gray)
				if (factor > 0.5f)
				{
					factor = 1f - factor;
				}
				float colorValue = factor * 2f * 0.3f;
				Color[] colors = _mesh.colors;
				for (int c = 0; c < colors.Length; c++)
				{
					colors[c].r = colorValue;
				}
				_mesh.colors = colors;
			}
		}

		// Runs after the joined pulse and overwrites the red channel whenever a highlight is
		// active.
		UpdateHighLightAnimation();
	}

	public void Highlight()
	{
		if (!animatingHighlight)
		{
			animatingHighlight = true;
			_animatingHighlightTime = 0f;
		}
	}

	public void UpdateHighLightAnimation()
	{
		if (!animatingHighlight)
		{
			return;
		}
		_animatingHighlightTime += Time.deltaTime;

		if (_animatingHighlightTime >= (HighlightAnimDuration + HighlightAnimDelay))
		{
			animatingHighlight = false;
			return;
		}

		float highLightFactor = 0f;
		// Within the first second, a triangle wave with a 0.5 s period gives two pulses;
		// afterwards the factor stays 0. At t = 0.6, cyclePart is 0.1, the factor 0.2 and red
		// 0.12.
		if (_animatingHighlightTime < HighlightAnimDuration)
		{
			float oneCyleTime = HighlightAnimDuration / HighlightCount;
			float cyclePart = _animatingHighlightTime % oneCyleTime;

			float interustionTime = HighlightAnimDuration / HighlightCount;

			float intersutionPart = cyclePart % interustionTime;
			highLightFactor = (intersutionPart % interustionTime) / interustionTime;
			highLightFactor = highLightFactor <= 0.5 ? (highLightFactor) : (1f - highLightFactor);
		}

		float colorValue = highLightFactor * 2f * 0.3f;
		Color[] colors = _mesh.colors;
		for (int c = 0; c < colors.Length; c++)
		{
			colors[c].r = colorValue;
		}
		_mesh.colors = colors;
	}

	/// <summary>
	/// Touches on this element are cancelled so no further element events follow once it is hidden.
	/// The opposite fade is cancelled so the two do not fight over alpha.
	/// </summary>
	public void fadeOut()
	{
		_isVisible = false;
		GSTouchManager.shared.cancelTouches(null, this);

		_actionFadeOut.reinit(null);
		_actionFadeIn.cancel();
	}

	public void fadeIn()
	{
		_isVisible = true;

		_actionFadeIn.reinit(null);
		_actionFadeOut.cancel();
	}

	/// <summary>
	/// Counter-clockwise z angle in degrees for each Rotation, the same angles rotateOffset
	/// assumes.
	/// </summary>
	public float rotationAngle
	{
		get
		{
			switch (rotation)
			{
				case Rotation.Up:
					{
						return 0f;
					}
				case Rotation.Down:
					{
						return 180f;
					}
				case Rotation.Left:
					{
						return 90f;
					}
				case Rotation.Right:
					{
						return 270f;
					}
				default:
					{
						return 0f;
					}
			}
		}
	}

	public bool isVisible
	{
		get
		{
			return _isVisible;
		}
	}

	public int xGrid
	{
		get
		{
			return _xGrid;
		}
	}

	public int yGrid
	{
		get
		{
			return _yGrid;
		}
	}

	public Vector2 maskOffset
	{
		get
		{
			return _maskOffset;
		}
	}

	public Vector2 size
	{
		get
		{
			return _size;
		}
	}

	/// <summary>
	/// Quarter turns swap width and height.
	/// </summary>
	public Vector2 rotatedSize
	{
		get
		{
			switch (rotation)
			{
				case Rotation.Up:
				case Rotation.Down:
					{
						return _size;
					}
				case Rotation.Left:
				case Rotation.Right:
					{
						return new Vector2(_size.y, _size.x);
					}
				default:
					{
						return _size;
					}
			}
		}
	}

	public bool IsOffsetActionRunning
	{
		get
		{
			return offsetElement.IsRunning;
		}
	}

	/// <summary>
	/// True while any fade or horizontal slide is still running.
	/// </summary>
	public bool AnyActionOnStaticCamRunning
	{
		get
		{
			return (_actionFadeIn.IsRunning || _actionFadeOut.IsRunning) ||
				(moveHorizontalIn.IsRunning || moveHorizonalOut.IsRunning);
		}
	}

	public void OffsetY(float val, float duration)
	{
		Offset(new Vector3(0f, val, 0f), duration);
	}

	public void Offset(Vector3 pos, float duration)
	{
		// Target is taken from the current position when idle, while a running action has its
		// duration and direction extended and its end becomes the new target.
		positioned = transform.localPosition + pos;
		if (IsOffsetActionRunning)
		{
			Debug.Log("extra moving added");
			offsetElement._duration += duration;
			offsetElement._direction += pos;
			positioned = offsetElement._direction;
		}
		else
		{
			Vector3 toPos = transform.localPosition;

			offsetElement._duration = duration;
			offsetElement._direction = toPos + pos;
			offsetElement.reinit(gameObject);
		}
	}

	/// <summary>
	/// positioned is set to the slide's end, so a later ease targets where the slide leaves the
	/// piece.
	/// </summary>
	public void MoveIn()
	{
		moveHorizontalIn.reinit(gameObject);
		positioned = moveHorizontalIn.EndPosition;
		moveHorizonalOut.cancel();
	}

	/// <summary>
	/// Touches are cancelled before sliding out. positioned is left unchanged.
	/// </summary>
	public void MoveOut()
	{
		GSTouchManager.shared.cancelTouches(null, this);
		moveHorizonalOut.reinit(gameObject);
		moveHorizontalIn.cancel();
	}

	public void SetOffCollider()
	{
	}

	public void SetOnCollider()
	{
	}

	public void SetActiveViewLayer()
	{
		gameObject.layer = ActiveViewLayer;
	}

	public void SetStaticViewLayer()
	{
		gameObject.layer = StaticViewLayer;
	}

	/// <summary>
	/// Skips the background refresh when the element is already on the active layer.
	/// </summary>
	private void UpdateToActiveLayer()
	{
		if (gameObject.layer == ActiveViewLayer)
			return;

		SetActiveViewLayer();
		GameStaticCamera.Instance.UpdateBackground();
	}

	public void StartLastMoveTimer()
	{
		StartCoroutine(LastMoveCoroutine());
	}

	/// <summary>
	/// Waits one frame. If no touchMoved or touchEnded has arrived since touchBegan, it sends
	/// elementEnded with a zero offset so the messager still sees an end.
	/// </summary>
	private IEnumerator LastMoveCoroutine()
	{
		yield return 0;
		if (!eventAfterTouchBegin)
		{
			eventAfterTouchBegin = true;
			_messager.elementEnded(this, Vector2.zero);
		}
	}

	/// <summary>
	/// elementBegan's result is returned from touchBegan and decides whether the touch is taken.
	/// The offsets passed to the other two calls run from the touch's start point.
	/// </summary>
	public interface IMessager
	{
		bool elementBegan(PuzzleElement element, GSTouch touch);
		void elementMoved(PuzzleElement element, Vector2 touchOffset);
		void elementEnded(PuzzleElement element, Vector2 touchOffset);
	}
}
