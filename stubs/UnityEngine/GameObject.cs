// Stand-in for the Unity engine's GameObject, Component and Behaviour (not the engine): components, activation, messages, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool dontDestroyOnLoad;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            AddComponentRaw(typeof(Transform));
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string becomes the tag here, and null or empty gives Untagged. Unity
        /// instead throws for a tag that is not defined.
        /// </summary>
        public string tag { get => tagValue; set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => !destroyed && activeSelfRaw && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfRaw == value) return;
            bool was = activeInHierarchy;
            activeSelfRaw = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        // ---- components ----
        internal Component AddComponentRaw(Type t)
        {
            Component c = Engine.CreateComponent(this, t);
            if (c is Transform nt)
            {
                Transform old = transform;
                transform = nt;
                if (old != null) { old.MoveHierarchyTo(nt); components[components.IndexOf(old)] = nt; old.destroyed = true; }
                else components.Insert(0, nt);
            }
            else components.Add(c);
            return c;
        }

        public Component AddComponent(Type t)
        {
            if (destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(t) && transform.GetType() == t) return transform;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = AddComponentRaw(t);
            if (activeInHierarchy) Engine.AwakeAndEnable(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal IEnumerable<Component> Live(Type t)
        {
            foreach (var c in components.ToArray())
                if (!c.destroyed && (t == null || t.IsInstanceOfType(c))) yield return c;
        }

        public Component GetComponent(Type type) { foreach (var c in Live(type)) return c; return null; }
        public T GetComponent<T>() { var c = GetComponent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
        public Component[] GetComponents(Type type) => new List<Component>(Live(type)).ToArray();
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in Live(typeof(T))) r.Add((T)(object)c); return r.ToArray(); }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            into.AddRange(Live(type));
            if (firstOnly && into.Count > 0) return;
            foreach (var ch in transform.ChildList())
            {
                ch.gameObject.CollectInChildren(type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>(); CollectInChildren(type, includeInactive, l, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>(); CollectInChildren(type, includeInactive, l, false); return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.Live(type)) return c;
            return null;
        }
        public T GetComponentInParent<T>() { var c = GetComponentInParent(typeof(T)); return c == null ? default(T) : (T)(object)c; }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            // Every live MonoBehaviour gets the message here even when the object is inactive,
            // unlike Unity, which sends no messages to inactive objects.
            foreach (var c in Live(typeof(MonoBehaviour))) any |= Engine.SendTo((MonoBehaviour)c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string p = name.TrimStart('/');
                int slash = p.IndexOf('/');
                string first = slash < 0 ? p : p.Substring(0, slash);
                foreach (var r in Engine.Roots())
                    if (r.name == first && r.activeInHierarchy)
                    {
                        if (slash < 0) return r;
                        var t = r.transform.Find(p.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Engine.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started;

        public Component() { go = Engine.constructingOwner; }

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => go.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInParent(Type t) => go.GetComponentInParent(t);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        public bool enabled
        {
            get => enabledRaw;
            set
            {
                if (enabledRaw == value || destroyed) return;
                enabledRaw = value;
                if (go != null && go.activeInHierarchy) { if (value) Engine.AwakeAndEnable(this); else Engine.Disable(this); }
            }
        }
        public bool isActiveAndEnabled => enabledRaw && go != null && go.activeInHierarchy;
    }
}
