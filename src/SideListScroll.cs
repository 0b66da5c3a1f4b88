/*
 * Runs a vertically scrolling side list of puzzle pieces. Pieces are parented to a child "mover"
 * transform and stacked downward from its origin. Dragging moves the mover along y, and on release
 * a short eased glide follows the recent finger speed, clamped to the content extent. Pieces enter
 * in delayed batches through a coroutine, or one at a time at a drop slot with later pieces
 * shifting down, and leave with the rest shifting up. _activeSize (item sizes plus spacing) drives
 * clamping and offsets. A border filter parks non-border pieces in a buffer, and turning it off
 * reloads every piece through Shuffle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(GSTouchPerformer))]
[AddComponentMenu("[GS]/[GS] SideListScroll")]
public class SideListScroll : MonoBehaviour, GSTouchPerformer.IHandler
{
    /// <summary>
    /// Viewport measured once in Start: x is the anchor width and y the anchor height. Its y acts
    /// as the visible height in clamping, offsets and the batch slide-in.
    /// </summary>
    Vector3 sizeCollider;
    /// <summary>
    /// World position where pieces hidden by the border filter are parked.
    /// </summary>
    private readonly Vector3 SlBufferPos = new Vector3(2400, 0, 0);
    /// <summary>
    /// Set while a PuzzleToList coroutine is pending and cleared at its end.
    /// </summary>
    private bool isMovingToList;


    public float Width
    {
        get
        {
            // Read live from the anchors, unlike sizeCollider, which is fixed at Start.
            return (anchorBR.position.x - anchorTL.position.x);
        }
    }

    public bool IsMovingToList
    {
        get
        {
            return isMovingToList;
        }
    }

    /// <summary>
    /// Only scrollTo reads this, to pick its target formula. Dragging and reposition always move
    /// the mover along y.
    /// </summary>
    public enum enDirection {
        FloatX,
        FloatY,
        StrongX,
        StrongY
    }

    public class Item
    {
        public bool isSpace = false;
        public float size;
        public PuzzleElement gobj;
    }

    public interface IHandler
    {
        void scrollCtrlScrolling(SideListScroll ctrl, Item item);
    }

    /// <summary>
    /// Both callbacks are invoked without null checks (in RemoveWithShift, PuzzleToList and
    /// OnlyBorders), so they must be assigned before those paths run.
    /// </summary>
    public System.Action<bool> SetOnlyBorderBtnState;
    public System.Action SaveElements;

    public Transform anchorTL;
    public Transform anchorBR;

    /// <summary>
    /// Added after every item, the last one included, so _activeSize carries one trailing spacing.
    /// </summary>
    public int spacing;
	[SerializeField]public float moveSpeed = 1;
    [SerializeField] public float moveSensivity = 1;
    [SerializeField] public enDirection direction;
	[SerializeField] public bool cutChildButtons = true;

	[NonSerialized] public GSInstantiatePool poolItems = new GSInstantiatePool();

	List<Item> _items = new List<Item>();
	public ReadOnlyCollection<Item> items {
		get { return _items.AsReadOnly(); }
	}

	/// <summary>
	/// Total stacked height: each item's size plus one spacing. It is kept in step by add, remove,
	/// filter and refreshItems.
	/// </summary>
	float _activeSize;
	public float activeSize {
		get { return _activeSize; }
	}

	Vector2 _moverStartPosition = Vector2.zero;
	Transform _mover;
	Transform _buffer;

	/// <summary>
	/// The single reusable tween for the mover. Every direct move stops it first so the two never
	/// fight over the position.
	/// </summary>
	EvbeLio.Position _action = new EvbeLio.Position(0, EvbeLio.DirectionMode.Absolute, 0, EvbeLio.DirectionMask.XYZ, true);

	/// <summary>
	/// Finger y and time samples for the release glide. touchMoved shifts older samples left and
	/// grows the window to at most three.
	/// </summary>
	float[] _inertionPoints = new float[4];
	float[] _inertionTimes = new float[4];
	uint _inertionCount = 0;

	[NonSerialized]public IHandler handler;
    /// <summary>
    /// Set by RemoveItem so that RemoveWithShift knows how far and from which index to shift.
    /// </summary>
    float lastItemDeletedSize;
    /// <summary>
    /// Pieces moved out of the list by OnlyBorders, waiting to be reloaded.
    /// </summary>
    List<PuzzleElement> bufferPuzzleItems = new List<PuzzleElement>();
    int lastDeletedIndex = -1;
    /// <summary>
    /// In-list piece under the finger at touch start. It is handed the touch if the drag leaves the
    /// list to the left.
    /// </summary>
    PuzzleElement touchedPuzzleElement;

    void Awake ()
	{
		// Every item is parented here, so moving this one transform scrolls them all together.
		GameObject obj = new GameObject("GSScrollCtrl.mover");
		_mover = obj.transform;
		_mover.parent = this.transform;
		_mover.localPosition = GbParams.SideListMoverLocalDepth;

		_action.addModifier(EvbeLio.Modifiers.expout);
		// Each tween step is forwarded to the handler through actionUpdated.
		_action.delegateActionUpdated = actionUpdated;

		GameObject obj2 = new GameObject("buffer");
		obj2.transform.parent = this.transform;
		_buffer = obj2.transform;
	}

	void Start()
	{
		GSTouchPerformer performer = this.GetComponent<GSTouchPerformer>();
		performer.handler = this;

        // Anchors are read in Start rather than Awake, so their positions at Start fix the
        // viewport.
        sizeCollider = new Vector3(anchorBR.position.x - anchorTL.position.x, anchorTL.position.y - anchorBR.position.y, 1);
    }

    private bool _isTouched = false;
    public bool isTouched
    {
        get
        {
            return _isTouched;
        }
    }

    /// <summary>
    /// Refuses a second touch while one is active, and any touch while more than one finger is
    /// down. Otherwise it stops the glide, records the start position and the first sample, and
    /// remembers the first cast puzzle piece that is in the list and not mid offset-animation.
    /// </summary>
    public virtual bool touchBegan(GSTouchPerformer touchPerformer_, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted)
    {
         Debug.Log("sl touch begin");
        if (_isTouched)
        {
            Debug.Log("is touched");
            return false;
        }
        if (GSTouchManager.shared.touchesCount > 1)
        {
            Debug.Log("double touch ");

            return false;
        }
        _isTouched = true;

        EvbeLioHelper.StopAction(_mover.gameObject, _action);
        _moverStartPosition = _mover.localPosition;

        _inertionTimes[0] = Time.time;
        _inertionPoints[0] = touch.positionWorld(null).y;
        _inertionCount = 1;
        for (int i = 0; i < casted.Count; i++)
        {
            if (casted[i].name.Contains(GbParams.PuzzleNamePrefix))
            {
                PuzzleElement puzzle = casted[i].GetComponent<PuzzleElement>();
                if (puzzle.inList && !puzzle.IsOffsetActionRunning)
                {
                    touchedPuzzleElement = puzzle;
                    return true;
                }
            }
        }
        touchedPuzzleElement = null;
        return true;
    }

    public virtual void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
    {
        // Crossing the list's left edge with a piece under the finger turns the gesture into
        // dragging that piece out.
        if (touch.positionWorld(null).x < anchorTL.position.x)
        {
            if (touchedPuzzleElement != null)
            {
                if(touch != null && touch.tapCount > 1) 
                {
                    touch.ResetTouchCount();                
                }

                // Ownership of the touch passes to the piece's own performer.
                GSTouchManager.shared.reassign(touch, this, touchedPuzzleElement.GetComponent<GSTouchPerformer>());

                // The piece jumps to where the touch began before its board callback runs.
                touchedPuzzleElement.transform.position = touch.beganPositionWorld(null);
                touchedPuzzleElement.moveToGbCallback(touchedPuzzleElement);
            }
        } else
        {
            Vector3 localPosition = _mover.localPosition;
            // Mover y equals the start y plus the finger's y displacement since touch began. Only
            // y changes.
            localPosition.y = (_moverStartPosition + (Vector2)touch.positionWorld(null) - (Vector2)touch.beganPositionWorld(null)).y;
            _mover.localPosition = localPosition;
            if (handler != null) handler.scrollCtrlScrolling(this, null);

            // Shift happens before growth, so the window keeps the newest samples. For example, on
            // the second move the touch-start sample is overwritten.
            for (uint i = 0; i < _inertionCount - 1; i++)
            {
                _inertionPoints[i] = _inertionPoints[i + 1];
                _inertionTimes[i] = _inertionTimes[i + 1];
            }
            if ((_inertionCount + 1) < _inertionPoints.Length)
            {
                _inertionCount++;
            }
            _inertionTimes[_inertionCount - 1] = Time.time;
            _inertionPoints[_inertionCount - 1] = touch.positionWorld(null).y;

            // Once the list scrolls, other performers joined to this touch are cancelled, so the
            // drag does not also act on them.
            foreach (GSTouchPerformer.Join join in touch.joins)
            {
                if (!ReferenceEquals(join.performer.handler, this))
                {
                    GSTouchManager.shared.cancelTouches(touch, join.performer.handler);
                }
            }
        }
    }
	
	public virtual void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
	{
        Debug.Log("sl touch end");
        _isTouched = false;

        // Sums the y steps ending at samples younger than 0.2 s. For example, recent samples at
        // 1.0, 1.3 and 1.8 give delta 0.8, and with moveSensivity 2 the glide target is 1.6
        // further.
        float delta = 0;
		for (uint i = 1; i < _inertionCount; i++)
		{
            
			if (Time.time - _inertionTimes[i] > 0.2f)
			{
				continue;
			}
            delta += (_inertionPoints[i] - _inertionPoints[i - 1]);
		}
		_inertionCount = 0;

        // Relative and animated. reposition clamps the target and derives the duration.
        reposition(delta * moveSensivity, true, true);
	}

	public virtual void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate)
	{
		// This list never lets its touches be duplicated to other performers.
		canDuplicate = false;
	}

	
	/// <summary>
	/// Appends at the bottom, centred at -(activeSize + size/2). With spacing 1, a size 2 item sits
	/// at -1 and makes activeSize 3, and a following size 4 item sits at -5. The new index is
	/// returned.
	/// </summary>
	public int addItem(PuzzleElement gobj, float size)
	{		
		Item item = new Item();
		item.isSpace = false;
		item.size = size;
		item.gobj = gobj;
		_items.Add(item);

        // The first item resets the scroll so the list starts at its top.
        if (_items.Count == 1)
		{
			scrollToOffset(0);
		}
		
		// A null gobj still reserves its size and spacing.
		if (gobj != null)
		{
			gobj.gameObject.SetActive(true);
			gobj.transform.parent = _mover;
			
			Vector3 v = new Vector3(0, -_activeSize - size * 0.5f, 0);
			gobj.transform.localPosition = v;

			gobj.positioned = v;
		}
		
		_activeSize += size + spacing;

		if (handler != null) handler.scrollCtrlScrolling(this, item);

        return _items.Count - 1;
	}

    /// <summary>
    /// Pieces are sent out first, then appended after GbParams.PuzzleFlushTime by the coroutine.
    /// </summary>
    public void AddGroupItem(List<PuzzleElement> puzzleElements)
    {
        foreach (var item in puzzleElements)
        {
            item.MoveOut();
        }

        isMovingToList = true;
        StartCoroutine(PuzzleToList(puzzleElements, true, false));
    }

    /// <summary>
    /// With refresh it waits one frame, otherwise the flush time. When animated, _activeSize is
    /// raised by the viewport height so new pieces are laid out that far below their slots, then
    /// OffsetY slides them up by the same amount and the raise is undone.
    /// </summary>
    private IEnumerator PuzzleToList(List<PuzzleElement> _elements, bool animated, bool refresh = false)
    {
         if(refresh)
           yield return 0;
         else
             yield return new WaitForSeconds(GbParams.PuzzleFlushTime);

        if (animated)
            _activeSize += sizeCollider.y;

        var index = _items.Count;
        
        foreach (var puzzle in _elements)
        {
            float size;
            // Up and Down use the piece's height; Left and Right use its width, both scaled by
            // SideListScaleFactor.
            switch (puzzle.rotation)
            {
                case PuzzleElement.Rotation.Up:
                case PuzzleElement.Rotation.Down:
                    size = puzzle.size.y * GbParams.SideListScaleFactor;
                    break;
                case PuzzleElement.Rotation.Left:
                case PuzzleElement.Rotation.Right:
                    size = puzzle.size.x * GbParams.SideListScaleFactor;
                    break;
                default:
                    size = puzzle.size.y * GbParams.SideListScaleFactor;
                    break;
            }
            // ListId is the 1-based slot.
            var itemId = addItem(puzzle, size) + 1;
            puzzle.ListId = itemId;
            puzzle.transform.localScale = new Vector3(GbParams.SideListScaleFactor, GbParams.SideListScaleFactor, GbParams.SideListScaleFactor);

            puzzle.inList = true;
            puzzle.SetActiveViewLayer();
        }

        // Starts at the count before this batch, so only the new pieces slide.
        for (int i = index; i < _items.Count; i++)
        {
            _items[i].gobj.OffsetY(sizeCollider.y, GbParams.SideListOffsetTime);
        }

        if(animated)
            _activeSize -= sizeCollider.y;

        if(refresh)
            scrollToLowerBound();

        // Empties the list that was passed in. On the OnlyBorders path that list is
        // bufferPuzzleItems itself.
        _elements.Clear();
        isMovingToList = false;
        SaveElements();
    }

    public int AddItemAtPosition(PuzzleElement gobj, float size)
    {
        // Reparenting first makes localPosition mover-relative, which FindPositionIndex compares
        // against positioned values.
        gobj.transform.parent = _mover;

        int positionIndex = FindPositionIndex(gobj);

        Item item = new Item();
        item.isSpace = false;
        item.size = size;
        item.gobj = gobj;

        if (positionIndex == _items.Count)
        {
            _items.Add(item);
        }
        else
        {
            _items.Insert(positionIndex, item);
        }

        // Depth is forced to 0 both now and in the target.
        float depth = 0;

        Vector3 localPosition = gobj.transform.localPosition;
        localPosition.z = depth;
        gobj.transform.localPosition = localPosition;

        Vector3 v;
        if(positionIndex == 0)
        {
            v = new Vector3(0, -size * 0.5f, depth);
            if (_items.Count == 1)
            {
                scrollToOffset(0);
            }
        } else
        {
            // The slot sits just under the previous neighbour: prev.y - prev.size/2 - size/2 -
            // spacing. For example, a neighbour at -1 of size 2, a new size 4 and spacing 1 give
            // -5.
            v = new Vector3(0, _items[positionIndex-1].gobj.positioned.y- items[positionIndex - 1].size * 0.5f - size*0.5f - spacing, depth);
        }

        // Animates from the current drop position to the slot by their difference.
        _items[positionIndex].gobj.Offset(v - localPosition, GbParams.SideListOffsetTime);
        
        _activeSize += size + spacing;

        if (handler != null) handler.scrollCtrlScrolling(this, item);

        // Later pieces move down by the new height plus spacing, and their ListId rises by one.
        for (int i = positionIndex + 1; i < _items.Count; i++)
        {
            _items[i].gobj.ListId++;
            _items[i].gobj.OffsetY(-size - spacing, GbParams.SideListOffsetTime);
        }

        return positionIndex;
    }

    /// <summary>
    /// Above the top anchor gives 0 and below the bottom anchor gives Count. Otherwise the scan
    /// walks the items while distances to the drop y fall, and returns i at the first rise. With
    /// items at -1, -5 and -9 and a drop at -4, distances 3, 1, 5 return 2. If distances fall to
    /// the end, it returns Count.
    /// </summary>
    private int FindPositionIndex(PuzzleElement gobj)
    {
        Vector3 v = gobj.transform.position;
        Vector3 localV = gobj.transform.localPosition;

        if (_items.Count > 0)
        {
            if (v.y > anchorTL.position.y)
            {
                return 0;
            }
            if (v.y < anchorBR.position.y)
            {
                return _items.Count;
            }

            int positionIndex = 0;
            float absSubtractionMin = float.PositiveInfinity;
            float minDeltaDistance = float.PositiveInfinity;
            for (int i=0; i<_items.Count; i++)
            {
                float absSubtraction = Mathf.Abs(localV.y - _items[i].gobj.positioned.y);
                if(minDeltaDistance > absSubtraction)
                {
                    minDeltaDistance = absSubtraction;
                } else
                {
                    if (absSubtractionMin < absSubtraction)
                    {
                        positionIndex = i;
                        return positionIndex;
                    }
                }
                absSubtractionMin = absSubtraction;
            }

            if(minDeltaDistance == absSubtractionMin)
            {
                positionIndex = _items.Count;
            }
            return positionIndex;
        }

        // An empty list always inserts at 0.
        return 0;
    }

    /// <summary>
    /// Removes only the first reference match and subtracts its size plus spacing. Other items are
    /// not moved here.
    /// </summary>
    public bool RemoveItem(PuzzleElement gobj)
    {
        lastDeletedIndex = -1;
        for(int i=0; i< _items.Count; i++)
        {
            if (ReferenceEquals(gobj, _items[i].gobj))
            {
                lastItemDeletedSize = _items[i].size;
                _activeSize -= lastItemDeletedSize + spacing;
                lastDeletedIndex = i;
                break;
            }
        }
        if(lastDeletedIndex != -1)
        {
            _items.RemoveAt(lastDeletedIndex);
            return true;
        }
        return false;
    }

    public bool RemoveWithShift(PuzzleElement gobj)
    {
        if(RemoveItem(gobj))
        {
            // Every later piece slides up by the removed height plus spacing, and its ListId drops
            // by one.
            for (int i = lastDeletedIndex; i < _items.Count; i++)
            {
                _items[i].gobj.ListId--;
                _items[i].gobj.OffsetY(lastItemDeletedSize + spacing, GbParams.SideListOffsetTime);
            }

            // An emptied list turns the border filter off, which reloads any buffered pieces.
            if(_items.Count == 0)
            {
                OnlyBorders(false, true);
                SetOnlyBorderBtnState(false);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Clamps mover y between half the viewport (top of content at the top edge) and activeSize
    /// minus half the viewport. With viewport 10 and activeSize 30 the range is [5,25]. With
    /// activeSize 6 the Max pins it at 5. Duration is distance / moveSpeed.
    /// </summary>
    void reposition(float dmove, bool isRelative, bool animated)
	{
		if (_mover == null) return;
		
		Vector3 pos = _mover.localPosition;
        float duration = 0;

        float left = sizeCollider.y * 0.5f;
        float right = Mathf.Max(sizeCollider.y * 0.5f, _activeSize - sizeCollider.y * 0.5f);
        pos.y = Mathf.Clamp((isRelative ? pos.y + dmove : dmove), left, right);
        duration = Mathf.Abs(pos.y - _mover.localPosition.y) / moveSpeed;

		EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
		if (animated)
		{
			_action.reinit(this.gameObject);
			_action._duration = duration;
			_action._direction = pos;
			// A tween runs only when the target differs from the current position.
			if (pos.x != _mover.localPosition.x || pos.y != _mover.localPosition.y)
			{
				EvbeLioHelper.RunAction(_mover.gameObject, _action);
			}
		}
		else
		{
			_mover.localPosition = pos;
			if (handler != null) handler.scrollCtrlScrolling(this, null);
		}
	}
	
	public void actionUpdated(EvbeLio.Action action)
	{  
		// Tweens other than this list's own are ignored.
		if (ReferenceEquals(action, _action) && handler != null) handler.scrollCtrlScrolling(this, null);
	}

	public void clear()
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			if (_items[i].gobj != null)
			{
				// Pooled pieces are flagged free before the pool updates.
				_items[i].gobj.GetComponent<GSInstantiatePoolItem>().poolUsed = false;
			}
		}
		_items.Clear();
		poolItems.updatePool();
		
		// With no items left this just resets _activeSize to 0.
		refreshItems();

		if (_mover != null) EvbeLioHelper.StopAction(_mover.gameObject, _action);
	}

	/// <summary>
	/// Re-lays out all items from the top without animation, renumbers ListId from 1, and rebuilds
	/// _activeSize. Every item needs a non-null gobj.
	/// </summary>
	public void refreshItems()
	{
		_activeSize = 0;
        
        for (int i = 0; i < _items.Count; ++i)
		{
            _items[i].gobj.ListId = i + 1;

            Vector3 v = new Vector3(0, -_activeSize - _items[i].size * 0.5f, 0);
            _items[i].gobj.transform.localPosition = v;
            _items[i].gobj.positioned = v;

            _activeSize += _items[i].size + spacing;
		}
    }

	public void scrollTo(Item item, bool animated)
	{
		if (_mover != null) EvbeLioHelper.StopAction(_mover.gameObject, _action);
		if (item == null) return;

		float size = 0;
		// Adds the sizes, not spacing, of items before the target. A target missing from the list
		// sums every item.
		foreach (Item it in _items)
		{
			if (ReferenceEquals(it, item))
			{
				break;
			}
			size += it.size;
		}

        switch (direction)
        {
            case enDirection.FloatX:
                reposition(-size - sizeCollider.x * 0.5f, false, animated);
                break;
            case enDirection.FloatY:
                reposition(size + sizeCollider.y * 0.5f, false, animated);
                break;
            case enDirection.StrongX:
                reposition(-size - item.size * 0.5f, false, animated);
                break;
            case enDirection.StrongY:
                reposition(size + item.size * 0.5f, false, animated);
                break;
        }
    }

    public void scrollToOffset(float offset)
    {
        EvbeLioHelper.StopAction(_mover.gameObject, _action);

        Vector3 v = _mover.localPosition;
        // Offset 0 puts the top at the top edge, and 1 puts the content end at the bottom. With
        // viewport 10, activeSize 30 and offset 0.5, y is 15. Not clamped.
        v.y = offset * (_activeSize - sizeCollider.y) + (sizeCollider.y * 0.5f);
        _mover.localPosition = v;

        if (handler != null) handler.scrollCtrlScrolling(this, null);
    }

    public void scrollToLowerBound()
    {
        EvbeLioHelper.StopAction(_mover.gameObject, _action);

        Vector3 v = _mover.position;
        // Jumps the mover, in world space, twice the width below the bottom anchor, so the list
        // then slides in from below.
        v.y = anchorBR.position.y - this.Width * 2;

        _mover.position = v;

        if (handler != null)
            handler.scrollCtrlScrolling(this, null);
        
        
        Vector3 pos = _mover.localPosition;

        // Animates to local y of half the viewport, the top of the list, over SideListOffsetTime.
        Vector3 target = new Vector3(pos.x, sizeCollider.y / 2, pos.z);

        EvbeLioHelper.StopAction(_mover.gameObject, _action);

        _action.reinit(this.gameObject);
        _action._duration = GbParams.SideListOffsetTime;
        _action._direction = target;

        if (target.x != _mover.localPosition.x || target.y != _mover.localPosition.y)
        {
            EvbeLioHelper.RunAction(_mover.gameObject, _action);
        }
    }

    public float offset
    {
        get
        {
            if (_mover == null)
            {
                return 0;
            }

            Vector2 size = sizeCollider;
            // Inverse of scrollToOffset. It returns 0 when content height is within 0.001 of the
            // viewport, avoiding a division by zero.
            return (Math.Abs(_activeSize - size.y) < 0.001f) ? 0 : (_mover.localPosition.y - size.y * 0.5f) / (_activeSize - size.y);
        }
    }

    public bool OnlyBorders(bool onlyBrders, bool animated)
    {
        if (onlyBrders)
        {
            List<int> borderPuzzles = new List<int>();

            // Indices are gathered in descending order so each RemoveAt leaves the remaining
            // indices valid.
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                if (!_items[i].gobj.isBorderElement)
                {
                    borderPuzzles.Add(i);
                }
            }

            // No change, and false, when every item is non-border or none is.
            if (borderPuzzles.Count == _items.Count || borderPuzzles.Count == 0)
            {
                return false;
            }
            else
            {
                for (var i = 0; i < borderPuzzles.Count; i++)
                {
                    bufferPuzzleItems.Add(_items[borderPuzzles[i]].gobj);
                    // Parked pieces get ListId 6666 and are moved to SlBufferPos.
                    _items[borderPuzzles[i]].gobj.ListId = 6666;
                    _activeSize -= _items[borderPuzzles[i]].size + spacing;
                    _items[borderPuzzles[i]].gobj.transform.position = SlBufferPos;
                    _items.RemoveAt(borderPuzzles[i]);
                }

                refreshItems();
                if (animated)
                    scrollToLowerBound();
                SaveElements();
                return true;
            }
        }
        else
        {
            // Turning the filter off empties the whole list into the buffer, including pieces
            // parked earlier.
            var count = _items.Count;
            for (var i = count - 1; i >= 0; i--)
            {
                bufferPuzzleItems.Add(_items[i].gobj);
                _items[i].gobj.ListId = 6666;
                _activeSize -= _items[i].size + spacing;
                _items[i].gobj.transform.position = SlBufferPos;

                _items.RemoveAt(i);
            }

            // After Shuffle, the buffer is reloaded through the one-frame, refresh path of
            // PuzzleToList, which ends by scrolling to the lower bound.
            bufferPuzzleItems.Shuffle();

            if(bufferPuzzleItems.Count > 0)
            {
                isMovingToList = true;
                StartCoroutine(PuzzleToList(bufferPuzzleItems, animated, true));
                return true;
            }
        }
        return false;
    }
}
