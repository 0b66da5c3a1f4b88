// Stand-in for the Unity engine's player loop (not the engine): object registry, lifecycle messages, frames, coroutines, destroy, scene loads; EngineHost is the host's handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void Start(string firstScene)
        {
            if (!Engine.scenes.ContainsKey(firstScene)) throw new InvalidOperationException("Scene '" + firstScene + "' is not registered");
            Engine.LoadSceneNow(firstScene);
        }
        /// <summary>
        /// Each frame here advances time by exactly the delta the host passes, which is one
        /// thirtieth of a second by default, rather than by measured real time as in Unity.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 30f) => Engine.Frame(deltaTime);
        public static void RegisterClip(string clipName, float length, params AnimationEvent[] events) => Engine.clips[clipName] = new AnimationClip { name = clipName, length = length, events = events ?? new AnimationEvent[0] };
        public static void AddResourceProvider(Func<string, Type, Object> provider) => Engine.providers.Add(provider);
        public static void QueueTouch(int fingerId, TouchPhase phase, Vector2 screenPosition) => Input.Queue(fingerId, phase, screenPosition);
        public static void QueueKey(KeyCode key) => Input.QueueKey(key);
        public static void Reset() => Engine.Reset();

        static string persistentPath;
        public static string PersistentDataPath
        {
            get
            {
                string p = persistentPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = System.IO.Path.Combine(AppContext.BaseDirectory, "persistent");
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
            set { persistentPath = value; PlayerPrefs.Unload(); }
        }
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static IEnumerable<GameObject> RootObjects => Engine.Roots();

        // Beyond the contract: what the host and tests may read.
        public static bool QuitRequested { get; internal set; }
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string ActiveSceneName => Engine.activeScene;
    }

    internal static class Engine
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        internal static readonly List<Func<string, Type, Object>> providers = new List<Func<string, Type, Object>>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
        internal static GameObject constructingOwner;
        static int suppress;
        internal static string activeScene = "";
        static string pendingScene;
        static AsyncOperation pendingOp;

        internal static int frameCount;
        internal static double time;
        internal static float deltaTime;

        // ---- registry ----
        internal static void Register(GameObject go) => objects.Add(go);
        internal static List<GameObject> AllObjects() => objects.Where(o => !o.destroyed).ToList();
        internal static List<GameObject> Roots() => objects.Where(o => !o.destroyed && o.transform.parent == null).ToList();
        internal static IEnumerable<Component> ActiveComponents(Type t)
        {
            foreach (var go in AllObjects())
                if (go.activeInHierarchy) foreach (var c in go.Live(t)) yield return c;
        }
        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = Roots();
            objects.Remove(go);
            roots.Remove(go);
            if (index >= roots.Count) objects.Add(go);
            else objects.Insert(objects.IndexOf(roots[Math.Max(0, index)]), go);
        }

        internal static Component CreateComponent(GameObject go, Type t)
        {
            if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t))
                throw new ArgumentException("AddComponent: " + t + " is not a concrete Component type");
            var prev = constructingOwner;
            constructingOwner = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructingOwner = prev; }
            c.go = go;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        internal static T WithoutLifecycle<T>(Func<T> f)
        {
            suppress++;
            try { return f(); } finally { suppress--; }
        }

        // ---- lifecycle ----
        internal static void AwakeAndEnable(Component c)
        {
            if (suppress > 0 || c.destroyed) return;
            if (!(c is MonoBehaviour mb)) { c.awoken = true; return; }
            if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
            if (mb.enabledRaw && !mb.live && !mb.destroyed && mb.go.activeInHierarchy) { mb.live = true; Message(mb, "OnEnable"); }
        }
        internal static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.live) { mb.live = false; Message(mb, "OnDisable"); }
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive) ActivateTree(go); else DeactivateTree(go, true);
        }
        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) AwakeAndEnable(c);
            foreach (var ch in go.transform.ChildList()) ActivateTree(ch.gameObject);
        }
        static void DeactivateTree(GameObject go, bool top)
        {
            if (!top && !go.activeSelf) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb, x => true); }
            foreach (var ch in go.transform.ChildList()) DeactivateTree(ch.gameObject, false);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t > 0f) { delayedDestroy.Add(new KeyValuePair<Object, double>(o, time + t)); return; }
            if (o.destroyPending) return;
            o.destroyPending = true;
            pendingDestroy.Add(o);
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) DeactivateTree(g, true);
                DestroyTree(g);
                g.transform.parentRaw?.children.Remove(g.transform);
                g.transform.parentRaw = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) Message(mb, "OnDestroy");
                    StopCoroutines(mb, x => true);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                if (c is MonoBehaviour m2) behaviours.Remove(m2);
            }
            else o.destroyed = true;
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
                    StopCoroutines(mb, x => true);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            foreach (var ch in g.transform.ChildList()) DestroyTree(ch.gameObject);
            g.destroyed = true;
            objects.Remove(g);
        }
        static void RunDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (delayedDestroy[i].Value <= time + 1e-5) { var o = delayedDestroy[i].Key; delayedDestroy.RemoveAt(i); ScheduleDestroy(o, 0f); }
            for (int pass = 0; pass < 10 && pendingDestroy.Count > 0; pass++)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var ms)) return ms;
            var found = new List<MethodInfo>();
            for (Type bt = t; bt != null && bt != typeof(Component); bt = bt.BaseType)
                foreach (var m in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                        && !found.Any(f => f.GetParameters().Length == m.GetParameters().Length && (f.GetParameters().Length == 0 || f.GetParameters()[0].ParameterType == m.GetParameters()[0].ParameterType)))
                        found.Add(m);
            return methodCache[(t, name)] = found.ToArray();
        }
        internal static MethodInfo FindMethod(Type t, string name, object arg)
        {
            var ms = Methods(t, name);
            if (arg is AnimationEvent) return ms.FirstOrDefault(m => m.GetParameters().Length == 1) ?? ms.FirstOrDefault();
            if (arg != null)
                return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Convertible(arg, m.GetParameters()[0].ParameterType)) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            return ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
        }
        static bool Convertible(object arg, Type p) => p.IsInstanceOfType(arg) || (arg is IConvertible && (p.IsPrimitive || p == typeof(string) || p.IsEnum));
        static object ConvertArg(object arg, Type p)
        {
            if (arg is AnimationEvent ae && p != typeof(AnimationEvent))
            {
                if (p == typeof(string)) return ae.stringParameter;
                if (p == typeof(float)) return ae.floatParameter;
                if (p == typeof(int)) return ae.intParameter;
                if (p.IsEnum) return Enum.ToObject(p, ae.intParameter);
                return null;
            }
            if (arg == null) return p.IsValueType ? Activator.CreateInstance(p) : null;
            if (p.IsInstanceOfType(arg)) return arg;
            if (p.IsEnum) return Enum.ToObject(p, arg);
            return Convert.ChangeType(arg, p, System.Globalization.CultureInfo.InvariantCulture);
        }
        internal static object Invoke(Component target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { ConvertArg(arg, ps[0].ParameterType) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        /// Calls the named message on one behaviour (coroutine methods are started); false when it has no such method.
        internal static bool SendTo(MonoBehaviour mb, string name, object arg)
        {
            if (mb.destroyed) return false;
            var m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            object r = Invoke(mb, m, arg);
            if (r is IEnumerator e && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) StartCoroutine(mb, e);
            return true;
        }
        static void Message(MonoBehaviour mb, string name)
        {
            var ms = Methods(mb.GetType(), name);
            foreach (var m in ms)
                if (m.GetParameters().Length == 0)
                {
                    // Any zero-parameter lifecycle message that returns an IEnumerator is started
                    // as a coroutine here. An Update or LateUpdate written that way therefore
                    // starts a new coroutine every frame, whereas Unity reports an error for those
                    // two messages.
                    object r = Invoke(mb, m, null);
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                    return;
                }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) return null;
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = e };
            co.stack.Push(e);
            coroutines.Add(co);
            Step(co, false);
            return co;
        }
        static void Step(Coroutine co, bool endOfFrame)
        {
            while (!co.done)
            {
                if (Object.IsNull(co.owner)) { co.done = true; break; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
                if (co.done) break;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        foreach (var waiter in coroutines.ToArray()) if (!waiter.done && waiter.wait == co) Step(waiter, endOfFrame);
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (cur is Coroutine finished && finished.done) continue;
                co.wait = cur;
                co.yieldFrame = frameCount;
                co.yieldedAtEndOfFrame = endOfFrame;
                if (cur is WaitForSeconds w) co.resumeAt = (float)(time + w.seconds);
                return;
            }
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame && (!co.yieldedAtEndOfFrame || frameCount > co.yieldFrame);
            if (endOfFrame || frameCount <= co.yieldFrame) return false;
            if (w is WaitForSeconds) return time + 1e-5 >= co.resumeAt;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation a) return a.isDone;
            return true;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame)) Step(co, endOfFrame);
            coroutines.RemoveAll(c => c.done);
        }
        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (co.owner == (object)mb && !co.done && which(co)) co.done = true;
        }

        // ---- frame ----
        internal static void Frame(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
            Input.BeginFrame();
            for (int pass = 0; pass < 10; pass++)
            {
                var toStart = behaviours.Where(b => b.live && !b.started && !b.destroyed).ToList();
                if (toStart.Count == 0) break;
                foreach (var mb in toStart) if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Message(mb, "Start"); }
            }
            // Only Start, Update and LateUpdate are driven by this frame loop. FixedUpdate is
            // never called by this stub, unlike Unity, which calls it on a fixed time step.
            foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Message(mb, "Update");
            RunCoroutines(false);
            foreach (Animation a in ActiveComponents(typeof(Animation)).ToList()) a.Advance(deltaTime);
            foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Message(mb, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            if (pendingScene != null)
            {
                string s = pendingScene; var op = pendingOp;
                pendingScene = null; pendingOp = null;
                LoadSceneNow(s);
                if (op != null) op.isDone = true;
            }
        }

        // ---- scenes ----
        internal static AsyncOperation QueueScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return new AsyncOperation();
            }
            pendingScene = name;
            return pendingOp = new AsyncOperation();
        }
        internal static void LoadSceneNow(string name)
        {
            foreach (var root in Roots()) if (!root.dontDestroyOnLoad) DestroyNow(root);
            activeScene = name;
            scenes[name]();
        }

        internal static void Reset()
        {
            foreach (var root in Roots()) DestroyNow(root);
            objects.Clear(); behaviours.Clear(); coroutines.Clear();
            pendingDestroy.Clear(); delayedDestroy.Clear();
            scenes.Clear(); clips.Clear(); providers.Clear();
            activeScene = ""; pendingScene = null; pendingOp = null;
            frameCount = 0; time = 0; deltaTime = 0;
            Input.ResetAll();
            PlayerPrefs.Unload();
            EngineHost.QuitRequested = false;
            EngineHost.Exceptions.Clear();
        }
    }
}
