// Stand-in for the Unity engine's Input (not the engine): touches and keys queued by the host, delivered frame by frame; touch 0 also drives the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        struct Queued { public int finger; public TouchPhase phase; public Vector2 pos; }
        static readonly List<Queued> queue = new List<Queued>();
        static readonly Dictionary<int, Touch> held = new Dictionary<int, Touch>();
        static Touch[] current = new Touch[0];
        static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown, mouseHeld, mouseUp;
        static Vector3 mousePos;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static bool anyKeyDown => keysDown.Count > 0 || mouseDown;
        public static bool anyKey => keysDown.Count > 0 || mouseHeld;

        internal static void Queue(int finger, TouchPhase phase, Vector2 pos) => queue.Add(new Queued { finger = finger, phase = phase, pos = pos });
        internal static void QueueKey(KeyCode key) => queuedKeys.Add(key);
        internal static void ResetAll()
        {
            queue.Clear(); held.Clear(); current = new Touch[0]; queuedKeys.Clear(); keysDown.Clear();
            mouseDown = mouseHeld = mouseUp = false; mousePos = Vector3.zero;
        }

        // Each frame every finger takes its next queued phase; a finger still down with nothing queued is Stationary.
        internal static void BeginFrame()
        {
            keysDown.Clear();
            foreach (var k in queuedKeys) keysDown.Add(k);
            queuedKeys.Clear();

            var next = new Dictionary<int, Touch>();
            foreach (var kv in held)
            {
                var t = kv.Value;
                t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
                next[kv.Key] = t;
            }
            var taken = new HashSet<int>();
            for (int i = 0; i < queue.Count; i++)
            {
                var q = queue[i];
                if (taken.Contains(q.finger)) continue;
                taken.Add(q.finger);
                queue.RemoveAt(i--);
                Vector2 prev = held.TryGetValue(q.finger, out var h) ? h.position : q.pos;
                next[q.finger] = new Touch { fingerId = q.finger, position = q.pos, rawPosition = q.pos, deltaPosition = q.pos - prev, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = q.phase };
            }
            current = next.Values.OrderBy(t => t.fingerId).ToArray();
            held.Clear();
            foreach (var t in current) if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) held[t.fingerId] = t;

            mouseDown = mouseUp = false;
            if (current.Length > 0)
            {
                var t = current[0];
                mousePos = new Vector3(t.position.x, t.position.y, 0f);
                mouseDown = t.phase == TouchPhase.Began;
                mouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                mouseHeld = !mouseUp;
            }
            else mouseHeld = false;
        }

        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Vector3 mousePosition => mousePos;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetButtonDown(string name) => false;
        public static float GetAxis(string name) => 0f;
    }
}
