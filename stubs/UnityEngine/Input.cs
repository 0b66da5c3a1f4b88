// Stand-in for the Unity engine's Input (not the engine): touches and keys queued by the host, delivered frame by frame; touch 0 also drives the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    /// <summary>
    /// Only five orientations are defined here, while Unity's DeviceOrientation also has FaceUp and
    /// FaceDown.
    /// </summary>
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }
    /// <summary>
    /// Only None and Escape are defined, with Unity's numbers; Unity's KeyCode has a member for
    /// every key.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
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
        // Per finger: where its touch began, and its last tap (a touch ended near where it began).
        static readonly Dictionary<int, Vector2> began = new Dictionary<int, Vector2>();
        static readonly Dictionary<int, (double time, Vector2 pos, int count)> lastTap = new Dictionary<int, (double, Vector2, int)>();
        static Vector3 mousePos;

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Always Portrait in this stub, whereas Unity reports the device's current orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;

        internal static void Queue(int finger, TouchPhase phase, Vector2 pos) => queue.Add(new Queued { finger = finger, phase = phase, pos = pos });
        internal static void QueueKey(KeyCode key) => queuedKeys.Add(key);
        internal static void ResetAll()
        {
            queue.Clear(); held.Clear(); current = new Touch[0]; queuedKeys.Clear(); keysDown.Clear(); began.Clear(); lastTap.Clear();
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
                t.phase = TouchPhase.Stationary;
                next[kv.Key] = t;
            }
            var taken = new HashSet<int>();
            for (int i = 0; i < queue.Count; i++)
            {
                var q = queue[i];
                if (taken.Contains(q.finger)) continue;
                taken.Add(q.finger);
                queue.RemoveAt(i--);
                // A touch beginning within 0.3 s and 20 pixels of the finger's last tap counts one tap more.
                int taps = next.TryGetValue(q.finger, out var was) ? was.tapCount : 1;
                if (q.phase == TouchPhase.Began)
                {
                    began[q.finger] = q.pos;
                    taps = lastTap.TryGetValue(q.finger, out var tap) && Engine.time - tap.time <= 0.3 && (q.pos - tap.pos).magnitude <= 20f ? tap.count + 1 : 1;
                }
                next[q.finger] = new Touch { fingerId = q.finger, position = q.pos, tapCount = taps, phase = q.phase };
                if (q.phase == TouchPhase.Ended && began.TryGetValue(q.finger, out var from) && (q.pos - from).magnitude <= 20f) lastTap[q.finger] = (Engine.time, q.pos, taps);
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
        /// <summary>
        /// Only button 0, driven by touch 0, is ever pressed here; Unity also reports the right and
        /// middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }
}
