// Stand-in for the Unity engine's Object (not the engine): identity, null-on-destroy, Destroy, Instantiate (deep copy), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        static readonly List<WeakReference<Object>> all = new List<WeakReference<Object>>();
        internal bool destroyed;
        internal bool destroyPending;
        int id;
        string objName = "";

        public Object()
        {
            id = nextId++;
            lock (all) { if (all.Count > 4096 && all.Count % 4096 == 0) all.RemoveAll(w => !w.TryGetTarget(out _)); all.Add(new WeakReference<Object>(this)); }
        }

        internal void NewIdentity()
        {
            id = nextId++; destroyed = false; destroyPending = false;
            lock (all) all.Add(new WeakReference<Object>(this));
        }

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        internal static IEnumerable<Object> AllLive()
        {
            List<Object> res = new List<Object>();
            lock (all) foreach (var w in all) if (w.TryGetTarget(out var o) && !o.destroyed) res.Add(o);
            return res;
        }

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- finding ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (var c in Engine.ActiveComponents(type)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>(Engine.ActiveComponents(type));
            Array arr = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        // ---- instantiation ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);
    }

    // Copies a GameObject tree (components and their serialized fields), remapping references inside the tree.
    static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Objects outside a GameObject tree are copied with MemberwiseClone, so a
                // reference field such as a Material's property table stays shared by the original
                // and the copy. Unity's Instantiate gives an independent copy instead.
                Object copy = (Object)CopyPlain(original);
                copy.NewIdentity();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Engine.WithoutLifecycle(() => BuildTree(srcGo, map, pairs));
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.SetParentRaw(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            Engine.ActivateTree(root);
            return map[original];
        }

        static GameObject BuildTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.activeSelfRaw = src.activeSelf;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (Object.IsNull(c)) continue;
                Component nc = c is Transform ? (c.GetType() == go.transform.GetType() ? go.transform : go.AddComponentRaw(c.GetType())) : go.AddComponentRaw(c.GetType());
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.transform.ChildList())
            {
                GameObject cg = BuildTree(child.gameObject, map, pairs);
                cg.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabledRaw;
            if (src is Transform st) st.CopyLocalTo((Transform)dst);
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f))
                    {
                        object nv = CopyValue(f.GetValue(src), map, 0, f.DeclaringType.Assembly == stubs);
                        if (nv != Skip) f.SetValue(dst, nv);
                    }
        }

        // Unity copies serialized fields; the stand-ins' own state (in this assembly) is copied whole, except [NonSerialized] fields.
        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.DeclaringType.Assembly == stubs) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static readonly object Skip = new object();

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool own)
        {
            // A null field stays null in the copy, while Unity's serializer gives a null array,
            // list or [Serializable] class field a new empty instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8 || v is Delegate) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = a.GetValue(i), ne = CopyValue(e, map, depth + 1, own); na.SetValue(ne == Skip ? e : ne, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { object ne = CopyValue(e, map, depth + 1, own); nl.Add(ne == Skip ? e : ne); }
                return nl;
            }
            if (v is IDictionary || v is ICollection) return own ? Activator.CreateInstance(t, v) : Skip;
            // A struct from outside this assembly that lacks [Serializable] is kept as is here.
            // Unity does not serialize such a struct, so its clone would get the field's initial
            // value.
            if (t.IsValueType && t.Assembly != stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            if (!t.IsValueType && t.Assembly != stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return own ? v : Skip;
            object copy = CopyPlain(v);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (bt.Assembly == stubs || !f.IsDefined(typeof(NonSerializedAttribute), false)))
                    {
                        object nv = CopyValue(f.GetValue(v), map, depth + 1, own);
                        if (nv != Skip) f.SetValue(copy, nv);
                    }
            return copy;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CopyPlain(object v) => memberwise.Invoke(v, null);
    }
}
