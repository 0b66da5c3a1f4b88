// Stand-in for the Unity engine's UnityEngine.EventSystems (not the engine): UIBehaviour, EventSystem with touch dispatch of pointer down/up and drag (no clicks), pointer event data and handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the engine messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>The scene's event system; current is the first enabled one.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[0] : null;

        public int pixelDragThreshold { get; set; } = 10;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!enabledSystems.Contains(this)) enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            pointers.Clear();
            base.OnDisable();
        }

        // One pressed finger: its event data, the objects that took the press and the drag, and whether it is dragging.
        class Pointer { public PointerEventData data; public GameObject press, drag; public bool dragging; }
        readonly Dictionary<int, Pointer> pointers = new Dictionary<int, Pointer>();

        // Each frame the current event system turns the touches into pointer down, begin drag, drag, end drag and up.
        void Update()
        {
            if (current != this) return;
            foreach (var touch in Input.touches)
            {
                pointers.TryGetValue(touch.fingerId, out var p);
                if (touch.phase == TouchPhase.Began)
                {
                    GameObject hit = HitTest(touch.position);
                    var data = new PointerEventData(this) { pointerId = touch.fingerId, position = touch.position, pressPosition = touch.position };
                    pointers[touch.fingerId] = p = new Pointer { data = data, press = Handler<IPointerDownHandler>(hit), drag = Handler<IDragHandler>(hit) };
                    Send<IPointerDownHandler>(p.press, h => h.OnPointerDown(data));
                }
                else if (p == null) continue;
                else if (touch.phase == TouchPhase.Moved)
                {
                    p.data.delta = touch.position - p.data.position;
                    p.data.position = touch.position;
                    if (p.drag == null || p.data.delta == Vector2.zero) continue;
                    if (!p.dragging && (p.data.position - p.data.pressPosition).magnitude >= pixelDragThreshold)
                    {
                        p.dragging = true;
                        Send<IBeginDragHandler>(p.drag, h => h.OnBeginDrag(p.data));
                    }
                    if (p.dragging) Send<IDragHandler>(p.drag, h => h.OnDrag(p.data));
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    p.data.delta = touch.position - p.data.position;
                    p.data.position = touch.position;
                    if (p.dragging) Send<IEndDragHandler>(p.drag, h => h.OnEndDrag(p.data));
                    Send<IPointerUpHandler>(p.press, h => h.OnPointerUp(p.data));
                    pointers.Remove(touch.fingerId);
                }
            }
        }

        // The topmost active rect containing the screen point: the last one in hierarchy draw order.
        static GameObject HitTest(Vector2 point)
        {
            GameObject hit = null;
            void Visit(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                if (t is RectTransform r && RectTransformUtility.ScreenPointToLocalPointInRectangle(r, point, null, out Vector2 local) && r.rect.Contains(local)) hit = t.gameObject;
                foreach (var child in t.ChildList()) Visit(child);
            }
            foreach (var root in Engine.Roots()) Visit(root.transform);
            return hit;
        }

        // The hit object or its nearest parent with an active handler of the kind.
        static GameObject Handler<T>(GameObject hit)
        {
            for (Transform t = hit?.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var found = new List<T>();
            foreach (var c in go.Live(typeof(T))) if (!(c is Behaviour b) || b.isActiveAndEnabled) found.Add((T)(object)c);
            return found;
        }

        static void Send<T>(GameObject target, Action<T> send)
        {
            if (target != null && target.activeInHierarchy) foreach (var h in Handlers<T>(target)) send(h);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>One pointer's event; the event system fills the fields, one instance per finger from press to release.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
