/*
 * Scrolls a row or column of child objects by moving one generated child transform, the mover,
 * that all items hang under. Moves come from touch drags on the required GSTouchPerformer or from
 * scroll calls. Items are laid end to end along one axis as they are added, and running totals of
 * their sizes are kept. Positions are converted to and from a normalized offset, clamped, and
 * passed through optional handler hooks. Drags move the mover directly, while touch end turns
 * recent samples into a flick that runs as an eased action. Moves are reported through
 * _onScrolling, which reparents items into or out of view and notifies the handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

[AddComponentMenu("[GS]/GS Scroll Control")]
[RequireComponent(typeof(GSTouchPerformer))]
public class GSScrollCtrl : MonoBehaviour, GSTouchPerformer.IHandler
{
    /// <summary>
    /// Callbacks set through the handler property; the limit hooks may rewrite the ref value and
    /// return true to have it applied.
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Item is the single item being laid out or refreshed, or null after a full pass over all
        /// items; ended is true for programmatic moves and completed animations, false during
        /// drags.
        /// </summary>
        void scrollCtrlScrolling(GSScrollCtrl ctrl, Item item, bool user, bool ended);
        /// <summary>
        /// Returning false refuses the touch before any scroll state changes.
        /// </summary>
        bool scrollCtrlTouchBegan(GSScrollCtrl ctrl, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted);
        /// <summary>
        /// Consulted only when scrollCtrlLimitPosition returned false; isend is false while
        /// dragging and true for final or programmatic positions.
        /// </summary>
        bool scrollCtrlLimitOffset(GSScrollCtrl ctrl, ref float offset, bool isend);
        bool scrollCtrlLimitPosition(GSScrollCtrl ctrl, ref float position, bool isend);
    }
    
    /// <summary>
    /// One entry along the scroll axis; an entry without a GameObject is a space that takes room
    /// but is never selected or activated.
    /// </summary>
    public class Item
    {
        [System.NonSerialized] public bool isSpace;
        [System.NonSerialized] public float size;
        [System.NonSerialized] public GameObject gobj;
        /// <summary>
        /// Position of the item's center inside the mover: positive along X, negative along Y,
        /// since items are stacked rightward or downward.
        /// </summary>
        [System.NonSerialized] public float offsetFromMover;
        /// <summary>
        /// Local z taken from the object when it was laid out, restored whenever the object is
        /// re-placed.
        /// </summary>
        [System.NonSerialized] public float z;
        /// <summary>
        /// Sequence number from the control's counter, starting at 2 for the first item added.
        /// </summary>
        [System.NonSerialized] public int _order;
        /// <summary>
        /// Whether the object currently hangs under the mover rather than under _transformInactive.
        /// </summary>
        [System.NonSerialized] public bool _autoActive;
        /// <summary>
        /// Set for objects taken from _poolItems; clear() returns only these to the pool.
        /// </summary>
        [System.NonSerialized] public bool _isPooled;
    };
    
    /// <summary>
    /// Float modes stop anywhere within the clamped range; Strong modes snap the mover so the
    /// nearest non-space item is centered.
    /// </summary>
    public enum enDirection
    {
        FloatX, FloatY, StrongX, StrongY
    }
    
    [SerializeField] public enDirection direction;
    [SerializeField] public bool cutChildButtons = true;
    [SerializeField] public bool autoActivateItems = true;
    /// <summary>
    /// Multiplier on half the box size that defines the activation window; values above 1 keep
    /// items just outside the box active.
    /// </summary>
    [SerializeField] public float autoActivateSize = 1.0F;
    /// <summary>
    /// When set, a touch is accepted only if some other performer under this transform was also
    /// hit.
    /// </summary>
    [SerializeField] public bool beganOnlyWithOthers;
    /// <summary>
    /// Generated child that every item is parented to; scrolling moves only this transform.
    /// </summary>
    Transform _mover;
    /// <summary>
    /// Parent that items outside the activation window are moved to.
    /// </summary>
    [SerializeField] public Transform _transformInactive;
    /// <summary>
    /// User flag captured when an animation starts and forwarded by the action's update callback.
    /// </summary>
    bool _actionUser;
    GSTouchPerformer _touchPerformer;
    /// <summary>
    /// Mover position at touch began; drags are applied as start plus the touch's total travel.
    /// </summary>
    Vector2 _moverStartPosition = Vector2.zero;
    /// <summary>
    /// Number of valid samples in the inertia buffers, at most three because it only grows while
    /// one less than the array length.
    /// </summary>
    uint _inertionCount;
    float[] _inertionPoints = new float[4];
    float[] _inertionTimes = new float[4];
    /// <summary>
    /// Half the size of the first and last item; the Strong offset range runs between their
    /// centers.
    /// </summary>
    float _sizeFirst2, _sizeLast2;
    int _order = 1;
    /// <summary>
    /// Eased move animation reused for every animated scroll; it is reinitialized with a new target
    /// and duration each time.
    /// </summary>
    EvbeLio.Position _action = new EvbeLio.Position(0, EvbeLio.DirectionMode.Absolute, 0.0F, EvbeLio.DirectionMask.XYZ, true);
    [SerializeField] GSInstantiatePool _poolItems;
    List<Item> _items = new List<Item>();
    /// <summary>
    /// Sum of all item sizes; also the start position for the next added item.
    /// </summary>
    float _activeSize;
    Item _strongSelectedItem;
    /// <summary>
    /// Animation duration is distance divided by this value.
    /// </summary>
    [SerializeField] public float moveSpeed = 1.0F;
    /// <summary>
    /// Multiplier applied to the flick distance gathered at touch end.
    /// </summary>
    [SerializeField] public float moveSensivity = 1.0F;
    /// <summary>
    /// First and last items in list order found inside the activation window on the latest pass.
    /// </summary>
    Item _scrollingFirstActive, _scrollingLastActive;
    /// <summary>
    /// Stored as a MonoBehaviour so Unity can serialize it; the handler property casts it to
    /// IHandler.
    /// </summary>
    [SerializeField] MonoBehaviour _handler;
    bool _isTouched;
    
    public GSInstantiatePool poolItems { get { return _poolItems; } set { _poolItems = value; } }
    /// <summary>
    /// Read-only wrapper over the live list, so later additions show through it.
    /// </summary>
    public ReadOnlyCollection<Item> items { get { return _items.AsReadOnly(); } }
    public float activeSize { get { return _activeSize; } }
    public Item strongSelectedItem { get { return _strongSelectedItem; } }
    public Item scrollingFirstActive { get { return _scrollingFirstActive; } }
    public Item scrollingLastActive { get { return _scrollingLastActive; } }
    public Vector2 size { get { return _touchPerformer.boxSize; } }
    /// <summary>
    /// Assigning an IHandler that is not a MonoBehaviour stores null.
    /// </summary>
    public IHandler handler { get { return _handler as IHandler; } set { _handler = value as MonoBehaviour; } }
    public bool isTouched { get { return _isTouched; } }

    /// <summary>
    /// Converts a mover position to a 0..1 style offset; Float modes map the span between the start
    /// edge and end edge of the content, Strong modes map the span between the first and last item
    /// centers, and a zero-length span gives 0.
    /// </summary>
    float _offsetForPosition(Vector2 position)
    {
        Vector2 size = this.size;
        
        switch(direction)
        {
            // Example with box width 10 and activeSize 30: position.x -5 gives 0 and -25 gives 1.
            case enDirection.FloatX : return _activeSize == size.x ? 0.0F : (-position.x - size.x * 0.5F) / (_activeSize - size.x);
            case enDirection.FloatY	: return _activeSize == size.y ? 0.0F : ( position.y - size.y * 0.5F) / (_activeSize - size.y);
            case enDirection.StrongX: {
                // Example with sizes 4, 6, 2: activeSize 12, halves 2 and 1, span 9; position.x -2
                // centers the first item and gives 0, -11 centers the last and gives 1.
                float v = _activeSize - _sizeFirst2 - _sizeLast2;
                return v == 0.0F ? 0.0F : -(position.x + _sizeFirst2) / v;
            }
            case enDirection.StrongY: {
                float v = _activeSize - _sizeFirst2 - _sizeLast2;
                return v == 0.0F ? 0.0F : (position.y - _sizeFirst2) / v;
            }
        }
        
        return 0.0F;
    }
    
    public float offset
    {
        get { return _mover == null ? 0.0F : _offsetForPosition(_mover.localPosition); }
    }
    
    /// <summary>
    /// Inverse of _offsetForPosition, keeping the mover's other coordinates; the result is not
    /// clamped here.
    /// </summary>
    Vector2 _positionForOffset(float offset)
    {
        Vector3 pos = _mover.localPosition;
        Vector2 size = this.size;
        
        switch(direction)
        {
            case enDirection.FloatX		: pos.x = -offset * (_activeSize - size.x) - size.x * 0.5F; break;
            case enDirection.FloatY		: pos.y = offset * (_activeSize - size.y) + size.y * 0.5F; break;
            case enDirection.StrongX	: pos.x = -(offset * (_activeSize - _sizeFirst2 - _sizeLast2) + _sizeFirst2); break;
            case enDirection.StrongY	: pos.y = offset * (_activeSize - _sizeFirst2 - _sizeLast2) + _sizeFirst2; break;
        }
        
        return pos;
    }
    
    /// <summary>
    /// Puts the first item's leading edge at the box edge without animation; in Strong modes
    /// _reposition then snaps to the nearest item instead.
    /// </summary>
    public void scrollToFloatFirstItem()
    {
        float dmove = 0.0F;
        Vector2 size = this.size;
        
        switch(direction)
        {
            case enDirection.FloatX:
            case enDirection.StrongX: dmove = -size.x * 0.5F; break;
            case enDirection.FloatY:
            case enDirection.StrongY: dmove = size.y * 0.5F; break;
        }
        
        _reposition(dmove, false, false, false);
    }
    
    public void scrollToPosition(float position, bool animated)
    {
        _reposition(position, false, animated, false);
    }
    
    /// <summary>
    /// Jumps without animation; only the handler hooks limit the result, not the min/max clamp used
    /// by _reposition.
    /// </summary>
    public void scrollToOffset(float offset)
    {
        if (_mover == null)
            return;
        
        EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
        var pos = _limitPosition(_positionForOffset(offset), true);
        _mover.localPosition = pos;
        
        switch(direction)
        {
            case enDirection.StrongX: _strongSelectedItem = _nearestStrongItem(pos.x); break;
            case enDirection.StrongY: _strongSelectedItem = _nearestStrongItem(pos.y); break;
        }
        
        // Null item asks for a full visibility pass because any number of items may have entered
        // or left the window.
        _onScrolling(null, false, true);
    }
    
    public Item firstItem
    {
        get { return _items.Count > 0 ? _items[0] : null; }
    }
    
    public Item lastItem
    {
        get { return _items.Count > 0 ? _items[_items.Count - 1] : null; }
    }
    
    /// <summary>
    /// Builds the mover before any item can be added, since addItem parents objects under it.
    /// </summary>
    void Awake()
    {
        _touchPerformer = GetComponent<GSTouchPerformer>();
        
        var gomover = new GameObject();
        gomover.name = "GSScrollCtrl.mover";
        _mover = gomover.transform;
        _mover.parent = transform;
        _mover.localPosition = Vector3.zero;
        
        _action.addModifier(EvbeLio.Modifiers.expout);
        // Forwards each animation step to the visibility pass, marking it ended once the action
        // completes.
        _action.delegateActionUpdated = delegate(EvbeLio.Action action)
        {
            if (action == _action)
                _onScrolling(null, _actionUser, _action.completed);
        };
    }
    
    void Start()
    {
        _touchPerformer.handler = this;
    }
    
    // GSTouchPerformer.IHandler
    public virtual bool touchBegan(GSTouchPerformer touchPerformer_, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted)
    {
        if (_isTouched)
            return false;
        
        // A touch that already contains a performer outside this hierarchy belongs to that
        // control, so it is left alone.
        foreach(var p in casted)
        {
            var omb = p.handler as MonoBehaviour;
            if (omb == null)
                continue;
            
            if (omb.transform.IsChildOf(transform))
                continue;
            
            if (touch.containsPerformer(omb.transform))
                return false;
        }
        if (handler != null && !handler.scrollCtrlTouchBegan(this, touch, casted))
            return false;
        
        if (beganOnlyWithOthers)
        {
            bool valid = false;
            
            // IsChildOf is true for the transform itself, hence the explicit skip of this object.
            foreach(var p in casted)
            {
                if (p.gameObject == gameObject)
                    continue;

                if (p.transform.IsChildOf(transform))
                {
                    valid = true;
                    break;
                }
            }
            
            if (!valid)
                return false;
        }
        
        _isTouched = true;
        
        // A drag cancels any running animation and starts from wherever the mover currently is.
        EvbeLioHelper.StopAction(_mover.gameObject, _action);
        _moverStartPosition = _mover.localPosition;
        
        _inertionTimes[0] = Time.time;
        switch(direction)
        {
            case enDirection.FloatX	: _inertionPoints[0] = touch.positionWorld().x; break;
            case enDirection.FloatY	: _inertionPoints[0] = touch.positionWorld().y; break;
            case enDirection.StrongX: _inertionPoints[0] = touch.positionWorld().x; break;
            case enDirection.StrongY: _inertionPoints[0] = touch.positionWorld().y; break;
        }
        _inertionCount = 1;
        
        return true;
    }
    
    // GSTouchPerformer.IHandler
    public virtual void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
    {
        var pos = _mover.localPosition;
        var npos = (Vector3)_moverStartPosition + touch.positionWorld() - touch.beganPositionWorld();
        
        switch(direction)
        {
            case enDirection.FloatX		: pos.x = npos.x; break;
            case enDirection.FloatY		: pos.y = npos.y; break;
            case enDirection.StrongX	: pos.x = npos.x; break;
            case enDirection.StrongY	: pos.y = npos.y; break;
        }
        
        // isend false lets the handler apply softer limits while dragging.
        _mover.localPosition = _limitPosition(pos, false);

        _onScrolling(null, true, false);
        
        // inertion
        if (_inertionCount != 0)
        {
            // Shifts samples one slot toward the front so the newest goes at the end; with a full
            // buffer the oldest is dropped.
            for (uint i = 0; i < _inertionCount - 1; ++i)
            {
                _inertionPoints[i] = _inertionPoints[i + 1];
                _inertionTimes[i] = _inertionTimes[i + 1];
            }
        }
        if (_inertionCount + 1 < _inertionPoints.Length)
            ++_inertionCount;

        _inertionTimes[_inertionCount - 1] = Time.time;
        switch(direction)
        {
            case enDirection.FloatX	: _inertionPoints[_inertionCount - 1] = touch.positionWorld().x; break;
            case enDirection.FloatY	: _inertionPoints[_inertionCount - 1] = touch.positionWorld().y; break;
            case enDirection.StrongX: _inertionPoints[_inertionCount - 1] = touch.positionWorld().x; break;
            case enDirection.StrongY: _inertionPoints[_inertionCount - 1] = touch.positionWorld().y; break;
        }
        
        // cancel others touches
        foreach(var join in touch.joins)
        {
            if (join.performer.handler != this)
                GSTouchManager.shared.cancelTouches(touch, join.performer.handler);
        }
    }
    
    // GSTouchPerformer.IHandler
    public virtual void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
    {
        _isTouched = false;
        
        float dmove = 0.0F;
        
        // Example: samples at x 0, 2 and 5 all within 0.2 seconds give dmove 5; older samples add
        // nothing, so a held finger gives 0.
        for (uint i = 1; i < _inertionCount; ++i)
        {
            if (Time.time - _inertionTimes[i] > 0.2F)
                continue;
            
            dmove += _inertionPoints[i] - _inertionPoints[i - 1];
        }
        _inertionCount = 0;
        
        // Even a zero flick runs _reposition, which clamps the position and in Strong modes snaps
        // to an item.
        _reposition(dmove * moveSensivity, true, true, true);
    }
    
    // GSTouchPerformer.IHandler
    public virtual void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate)
    {
        if (to != null && to.handler != null)
        {
            if (!GSButton.isButtonClass(to.handler) || !(to.handler as MonoBehaviour).transform.IsChildOf(transform))
                canDuplicate = false;
        }
    }
    
    /// <summary>
    /// Places an item at the current end of the content, so it must run before _activeSize grows by
    /// the item's size.
    /// </summary>
    void _positionItem(Item item)
    {
        if (item.gobj != null)
        {
            item.z = item.gobj.transform.localPosition.z;
            item.gobj.transform.parent = _mover;
            switch(direction)
            {
                // Example: with activeSize 10 and item size 4, the center lands at 12 along X or
                // -12 along Y.
                case enDirection.FloatX		: item.gobj.transform.localPosition = new Vector3(item.offsetFromMover = _activeSize + item.size * 0.5F, 0.0F, item.z); break;
                case enDirection.FloatY		: item.gobj.transform.localPosition = new Vector3(0.0F, item.offsetFromMover = -_activeSize - item.size * 0.5F, item.z); break;
                case enDirection.StrongX	: item.gobj.transform.localPosition = new Vector3(item.offsetFromMover = _activeSize + item.size * 0.5F, 0.0F, item.z); break;
                case enDirection.StrongY	: item.gobj.transform.localPosition = new Vector3(0.0F, item.offsetFromMover = -_activeSize - item.size * 0.5F, item.z); break;
            }
        }
        else
        {
            switch(direction)
            {
                case enDirection.FloatX		: item.offsetFromMover = _activeSize + item.size * 0.5F; break;
                case enDirection.FloatY		: item.offsetFromMover = -_activeSize - item.size * 0.5F; break;
                case enDirection.StrongX	: item.offsetFromMover = _activeSize + item.size * 0.5F; break;
                case enDirection.StrongY	: item.offsetFromMover = -_activeSize - item.size * 0.5F; break;
            }
        }
    }
    
    /// <summary>
    /// Takes an object from _poolItems, which must be set, and marks the item so clear() returns
    /// it.
    /// </summary>
    public Item addInstantiateItem(float size)
    {
        var go = _poolItems.instantiatePool();
        go.transform.parent = _mover;
        go.transform.localPosition = Vector3.zero;
        
        Item item = addItem(go, size);
        item._isPooled = true;
        
        return item;
    }
    
    public Item addItem(GameObject gobj, float size)
    {
        Item item = new Item();
        // Pre-increment, so the first item gets order 2.
        item._order = _order += 1;
        item.isSpace = gobj == null;
        item.size = size;
        item.gobj = gobj;
        _items.Add(item);
        _positionItem(item);
        _activeSize += size;
        // The first half-size is re-read on every add so it is correct after the first item; the
        // last half-size is always the newest item's.
        _sizeFirst2 = _items[0].size * 0.5F;
        _sizeLast2 = size * 0.5F;
        
        _onScrolling(item, false, true);
        
        return item;
    }
    
    /// <summary>
    /// Returns the non-space item whose center is closest to the box origin for the given mover
    /// position, keeping the earlier item on ties, or null when every item is a space.
    /// </summary>
    Item _nearestStrongItem(float position)
    {
        Item item = null;
        float delta = 0.0F;
        
        foreach(var it in _items)
        {
            if (it.isSpace)
                continue;
            
            // offsetFromMover and position have opposite signs along the axis, so their sum is the
            // item center's distance from the origin.
            float moveDelta = Mathf.Abs(it.offsetFromMover + position);
            
            if (item == null)
            {
                item = it;
                delta = moveDelta;
            }
            else if (delta > moveDelta)
            {
                item = it;
                delta = moveDelta;
            }
        }
        
        return item;
    }
    
    /// <summary>
    /// Computes a target mover position from an absolute or relative move, clamps or snaps it,
    /// passes it through the limit hooks, then either animates to it or jumps.
    /// </summary>
    void _reposition(float dmove, bool isRelative, bool animated, bool user)
    {
        if (_mover == null)
            return;
        
        Vector3 pos = _mover.localPosition;
        float time = 0.0F;
        Vector2 size = this.size;
        
        switch(direction)
        {
            case enDirection.FloatX	:
                // Example with box width 10 and activeSize 30: range -25..-5; with activeSize 4
                // both bounds are -5, so short content stays pinned to the start.
                float
                    minposx = Mathf.Min(-size.x * 0.5F, size.x * 0.5F - _activeSize),
                    maxposx = -size.x * 0.5F;
                
                pos.x = Mathf.Clamp(isRelative ? pos.x + dmove : dmove, minposx, maxposx);
                pos = _limitPosition(pos, true);
                time = Mathf.Abs(pos.x - _mover.localPosition.x) / moveSpeed;
                break;
                
            case enDirection.StrongX :
                var item = _nearestStrongItem(isRelative ? pos.x + dmove : dmove);
                if (item != null)
                {
                    float npos = 0.0F;
                    // The target is minus the chosen item's center; for sizes 4, 6, 2 the middle
                    // item gives -(4 + 3) = -7.
                    foreach(var it in items)
                    {
                        if (it == item)
                        {
                            npos -= it.size * 0.5F;
                            break;
                        }
                        
                        npos -= it.size;
                    }
                    
                    pos.x = npos;
                    pos = _limitPosition(pos, true);
                    time = Mathf.Abs(pos.x - _mover.localPosition.x) / moveSpeed;
                }
                
                // Recomputed from the final position because the hooks may have moved it away from
                // the snapped item.
                _strongSelectedItem = _nearestStrongItem(pos.x);
                break;
                
            case enDirection.FloatY	:
                float
                    minposy = size.y * 0.5F,
                    maxposy = Mathf.Max(size.y * 0.5F, _activeSize - size.y * 0.5F);
                
                pos.y = Mathf.Clamp(isRelative ? pos.y + dmove : dmove, minposy, maxposy);
                pos = _limitPosition(pos, true);
                time = Mathf.Abs(pos.y - _mover.localPosition.y) / moveSpeed;
                break;
                
            case enDirection.StrongY :
                var item2 = _nearestStrongItem(isRelative ? pos.y + dmove : dmove);
                if (item2 != null)
                {
                    float npos = 0.0F;
                    foreach(var it in items)
                    {
                        if (it == item2)
                        {
                            npos += it.size * 0.5F;
                            break;
                        }
                        
                        npos += it.size;
                    }
                    
                    pos.y = npos;
                    pos = _limitPosition(pos, true);
                    time = Mathf.Abs(pos.y - _mover.localPosition.y) / moveSpeed;
                }
                
                _strongSelectedItem = _nearestStrongItem(pos.y);
                break;
        }
        
        EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
        if (animated)
        {
            _action.reinit(gameObject);
            _action._duration = time;
            _action._direction = pos;
            _actionUser = user;
            
            // No action runs when the target equals the current position, so no update callback
            // fires either.
            if (pos.x != _mover.localPosition.x || pos.y != _mover.localPosition.y)
                EvbeLioHelper.RunAction(_mover.gameObject, _action);
        }
        else
        {
            _mover.localPosition = pos;
            _onScrolling(null, user, true);
        }
    }
    
    /// <summary>
    /// Relative results divide by half the box size along the axis; in the Float modes this
    /// measures the item's leading edge, and in the Strong modes the item's center.
    /// </summary>
    public float itemOffset(Item item, bool relative=true)
    {
        if (item == null || _mover == null)
            return 0.0F;
        
        Vector2 size = this.size;
        
        if (relative)
        {
            switch(direction)
            {
                // Example with box width 10, mover -5, item center 2 and size 4: leading edge -5
                // gives -1.
                case enDirection.FloatX		: return ((_mover.localPosition.x + item.offsetFromMover - item.size * 0.5F)) / (size.x * 0.5F);
                case enDirection.FloatY		: return -((_mover.localPosition.y + item.offsetFromMover + item.size * 0.5F)) / (size.y * 0.5F);
                case enDirection.StrongX	: return ((_mover.localPosition.x + item.offsetFromMover)) / (size.x * 0.5F);
                case enDirection.StrongY	: return -((_mover.localPosition.y + item.offsetFromMover)) / (size.y * 0.5F);
            }
        }
        else
        {
            switch(direction)
            {
                case enDirection.FloatX		: return (_mover.localPosition.x + item.offsetFromMover - item.size * 0.5F) - size.x * 0.5F;
                case enDirection.FloatY		: return -(_mover.localPosition.y + item.offsetFromMover + item.size * 0.5F) + size.y * 0.5F;
                case enDirection.StrongX	: return  (_mover.localPosition.x + item.offsetFromMover) - item.size * 0.5F;
                case enDirection.StrongY	: return -(_mover.localPosition.y + item.offsetFromMover) - item.size * 0.5F;
            }
        }
        
        return 0.0F;
    }
    
    /// <summary>
    /// Pooled objects are returned before the list is emptied; refreshItems then resets sizes and
    /// the active range.
    /// </summary>
    public void clear()
    {
        _strongSelectedItem = null;
        
        foreach(var it in _items)
        {
            if (it._isPooled)
                _poolItems.unUseItem(it.gobj.GetComponent<GSInstantiatePoolItem>());
        }
        _items.Clear();
        
        if (_poolItems != null)
            _poolItems.updatePool();
        
        refreshItems();
        
        if (_mover != null)
            EvbeLioHelper.StopAction(_mover.gameObject, _action);
    }
    
    /// <summary>
    /// Re-lays all items from zero, rebuilding totals and the active range one item at a time
    /// through _onScrolling.
    /// </summary>
    public void refreshItems()
    {
        // List.Remove drops only the first null entry it finds.
        _items.Remove(null);
        _activeSize = 0.0F;
        _sizeFirst2 = 0.0F;
        _sizeLast2 = 0.0F;
        _scrollingFirstActive = null;
        _scrollingLastActive = null;
        
        foreach(var item in _items)
        {
            _positionItem(item);
            _activeSize += item.size;
            _sizeLast2 = item.size * 0.5F;
            
            _onScrolling(item, false, true);
        }
        
        if (_items.Count != 0)
            _sizeFirst2 = _items[0].size * 0.5F;
    }
    
    /// <summary>
    /// Moves so the item's leading edge (Float) or center (Strong) sits at the box edge or origin,
    /// subject to _reposition's clamp.
    /// </summary>
    public void scrollTo(Item item, bool animated)
    {
        if (_mover != null)
            EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
        if (item == null)
            return;
        
        float offset = 0.0F;
        // Sums the sizes of the items before the target; an item not in the list yields the total
        // of all sizes.
        foreach(var it in _items)
        {
            if (it == item)
                break;
            
            offset += it.size;
        }
        
        var size = this.size;
        
        switch(direction)
        {
            case enDirection.FloatX	: _reposition(-offset - size.x * 0.5F, false, animated, false); break;
            case enDirection.FloatY	: _reposition( offset + size.y * 0.5F, false, animated, false); break;
            case enDirection.StrongX: _reposition(-offset - item.size * 0.5F, false, animated, false); break;
            case enDirection.StrongY: _reposition( offset + item.size * 0.5F, false, animated, false); break;
        }
    }
    
    /// <summary>
    /// An index past the end leaves item_ at the last item and offset at the full total; an empty
    /// list returns.
    /// </summary>
    public void scrollToIndex(int index, bool animated)
    {
        if (_mover != null)
            EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
        if (index < 0)
            return;
        
        float offset = 0.0F;
        Item item_ = null;
        foreach(var it in _items)
        {
            item_ = it;
            
            if (index == 0)
                break;
            
            --index;
            offset += it.size;
        }
        
        if (item_ == null)
            return;
        
        var size = this.size;
        
        switch(direction)
        {
            case enDirection.FloatX	: _reposition(-offset - size.x * 0.5F, false, animated, false); break;
            case enDirection.FloatY	: _reposition( offset + size.y * 0.5F, false, animated, false); break;
            case enDirection.StrongX: _reposition(-offset - item_.size * 0.5F, false, animated, false); break;
            case enDirection.StrongY: _reposition( offset + item_.size * 0.5F, false, animated, false); break;
        }
    }
    
    /// <summary>
    /// Picks the non-space item whose itemOffset is closest to the given value, keeping the earlier
    /// item on ties; null when none qualify.
    /// </summary>
    public Item itemNearOffset(float offset, bool relative=true)
    {
        Item nitem = null;
        
        float nearDelta = 0.0F;
        foreach(var item in _items)
        {
            float delta = Mathf.Abs(offset - itemOffset(item, relative));
            
            if (item.isSpace)
                continue;
            
            if (nitem == null || delta < nearDelta)
            {
                nitem = item;
                nearDelta = delta;
            }
        }
        
        return nitem;
    }

    /// <summary>
    /// When the content fits the box it is centered and touch input is switched off; otherwise
    /// input is switched back on and nothing moves.
    /// </summary>
    public bool centerAndFitInSize()
    {
        if (_mover == null)
            return false;
        
        EvbeLioHelper.StopAction(_mover.gameObject, _action);
        
        Vector2 size = this.size;
        bool fitDirection = false;
        Vector3 pos = _mover.localPosition;
        
        switch(direction)
        {
            // Example: activeSize 6 in a box 10 wide sets mover x to -3, so items spanning 0..6
            // sit at -3..3.
            case enDirection.FloatX		: fitDirection = _activeSize <= size.x; pos.x = 	-_activeSize * 0.5F; break;
            case enDirection.FloatY		: fitDirection = _activeSize <= size.y; pos.y = 	_activeSize * 0.5F; break;
            case enDirection.StrongX	: fitDirection = _activeSize <= size.x; pos.x = 	-_activeSize * 0.5F; break;
            case enDirection.StrongY	: fitDirection = _activeSize <= size.y; pos.y = 	_activeSize * 0.5F; break;
        }
        
        if (fitDirection)
        {
            _strongSelectedItem = null;
            _mover.localPosition = pos;
            GetComponent<GSTouchPerformer>().isActive = false;
            return true;
        }
        
        GetComponent<GSTouchPerformer>().isActive = true;
        return false;
    }
    
    /// <summary>
    /// Lets the handler override a position; the position hook wins, and the offset hook sees the
    /// offset of the incoming position. Without a handler the position is returned unchanged.
    /// </summary>
    Vector2 _limitPosition(Vector2 position, bool isend)
    {
        float offset = _offsetForPosition(position);
        
        if (handler != null)
        {
            switch(direction)
            {
                case enDirection.FloatX		: {
                    float value = position.x;

                    if (handler.scrollCtrlLimitPosition(this, ref value, isend))
                        position.x = value;
                    else if (handler.scrollCtrlLimitOffset(this, ref offset, isend))
                        position = _positionForOffset(offset);

                    break;
                }
                case enDirection.FloatY		: {
                    float value = position.y;

                    if (handler.scrollCtrlLimitPosition(this, ref value, isend))
                        position.y = value;
                    else if (handler.scrollCtrlLimitOffset(this, ref offset, isend))
                        position = _positionForOffset(offset);

                    break;
                }
                case enDirection.StrongX	: {
                    float value = position.x;

                    if (handler.scrollCtrlLimitPosition(this, ref value, isend))
                        position.x = value;
                    else if (handler.scrollCtrlLimitOffset(this, ref offset, isend))
                        position = _positionForOffset(offset);

                    break;
                }
                case enDirection.StrongY	: {
                    float value = position.y;

                    if (handler.scrollCtrlLimitPosition(this, ref value, isend))
                        position.y = value;
                    else if (handler.scrollCtrlLimitOffset(this, ref offset, isend))
                        position = _positionForOffset(offset);

                    break;
                }
            }
        }
        
        // The Vector2 result drops z, so callers writing it to the mover set z to 0, the value
        // given in Awake.
        return position;
    }
    
    /// <summary>
    /// Tests whether the item's span along the axis overlaps the window of half the box size times
    /// autoActivateSize around the origin.
    /// </summary>
    public bool isItemInAutoActivateBounds(Item item)
    {
        var size = this.size;
        float dimension = 0.0F;
        float mpos = 0.0F;
        
        switch(direction)
        {
            case enDirection.FloatX:
            case enDirection.StrongX: {
                dimension = size.x;
                mpos = _mover.localPosition.x;
                break;
            }
            case enDirection.FloatY:
            case enDirection.StrongY: {
                dimension = size.y;
                mpos = _mover.localPosition.y;
                break;
            }
        }
        
        // Example with box width 10 and autoActivateSize 1: the window is -5..5, and an item
        // spanning 4..8 is still active.
        if (mpos + item.offsetFromMover + item.size * 0.5F < -dimension * 0.5F * autoActivateSize
            || mpos + item.offsetFromMover - item.size * 0.5F > dimension * 0.5F * autoActivateSize)
            return false;
        
        return true;
    }
    
    /// <summary>
    /// Reparents an item into or out of view; without strong it acts only when the in-window state
    /// changed, so repeated passes cost nothing for unchanged items. Callers ensure the item has a
    /// GameObject.
    /// </summary>
    void _autoActivateItem(Item item, bool strong)
    {
        var active = isItemInAutoActivateBounds(item);
        
        if (strong || item._autoActive != active)
        {
            if (!active)
            {
                item.gobj.transform.parent = _transformInactive;
            }
            else
            {
                item.gobj.transform.parent = _mover;
                
                switch(direction)
                {
                    // The position is rewritten because reparenting keeps world position and the
                    // object may have moved under the inactive parent.
                    case enDirection.FloatX		: item.gobj.transform.localPosition = new Vector3(item.offsetFromMover,0.0F, item.z); break;
                    case enDirection.FloatY		: item.gobj.transform.localPosition = new Vector3(0.0F, item.offsetFromMover, item.z); break;
                    case enDirection.StrongX	: item.gobj.transform.localPosition = new Vector3(item.offsetFromMover, 0.0F, item.z); break;
                    case enDirection.StrongY	: item.gobj.transform.localPosition = new Vector3(0.0F, item.offsetFromMover, item.z); break;
                }
            }
            
            item._autoActive = active;
        }
    }
    
    /// <summary>
    /// With an item, only that item is force-updated and the active range is extended, which relies
    /// on callers visiting items in list order; without one, all items are rechecked and the range
    /// is rebuilt.
    /// </summary>
    void _onScrolling(Item item, bool user, bool ended)
    {
        if (autoActivateItems)
        {
            if (item != null)
            {
                if (item.gobj != null)
                {
                    _autoActivateItem(item, true);
                    
                    if (item._autoActive)
                    {
                        if (_scrollingFirstActive == null)
                            _scrollingFirstActive = item;
                        
                        _scrollingLastActive = item;
                    }
                }
            }
            else
            {
                _scrollingFirstActive = null;
                _scrollingLastActive = null;
                foreach(var it in _items)
                {
                    if (it.gobj != null)
                    {
                        _autoActivateItem(it, false);

                        if (it._autoActive)
                        {
                            if (_scrollingFirstActive == null)
                                _scrollingFirstActive = it;
                            
                            _scrollingLastActive = it;
                        }
                    }
                }
            }
        }
        
        // The handler hears about every call, including when auto-activation is off.
        if (handler != null)
            handler.scrollCtrlScrolling(this, item, user, ended);
    }
}
