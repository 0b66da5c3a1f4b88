// Stand-in for the Unity engine's Transform and RectTransform (not the engine): hierarchy, local/world maths, UI rect layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();
        protected Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal List<Transform> ChildList() => new List<Transform>(children);

        internal void MoveHierarchyTo(Transform nt)
        {
            Vector3 lp = localPosition;
            if (parentRaw != null) { int i = parentRaw.children.IndexOf(this); parentRaw.children[i] = nt; nt.parentRaw = parentRaw; parentRaw = null; }
            foreach (var c in children) { c.parentRaw = nt; nt.children.Add(c); }
            children.Clear();
            nt.localPosition = lp; nt.localRot = localRot; nt.localScl = localScl;
        }
        internal virtual void CopyLocalTo(Transform t) { t.localPosition = localPosition; t.localRot = localRot; t.localScl = localScl; }

        // ---- hierarchy ----
        public Transform parent { get => parentRaw; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentRaw != null) t = t.parentRaw; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => ChildList().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentRaw) if (t == p) return true; return false; }

        internal void SetParentRaw(Transform p)
        {
            parentRaw?.children.Remove(this);
            parentRaw = p;
            p?.children.Add(this);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRaw || destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: cannot parent an object to its own child"); return; }
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentRaw == null) { Engine.SetRootIndex(go, index); return; }
            var l = parentRaw.children; l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }

        // ---- local values ----
        public virtual Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        // ---- world values ----
        Vector3 ToParent(Vector3 p) => localPosition + localRot * Vector3.Scale(localScl, p);
        Vector3 FromParent(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRot) * (p - localPosition);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        public Vector3 TransformPoint(Vector3 p) { var v = ToParent(p); return parentRaw != null ? parentRaw.TransformPoint(v) : v; }
        public Vector3 InverseTransformPoint(Vector3 p) => FromParent(parentRaw != null ? parentRaw.InverseTransformPoint(p) : p);

        public Vector3 position
        {
            get => parentRaw != null ? parentRaw.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentRaw != null ? parentRaw.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentRaw != null ? parentRaw.rotation * localRot : localRot;
            set => localRot = parentRaw != null ? Quaternion.Inverse(parentRaw.rotation) * value : value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales axis by axis and so ignores any parent rotation, which Unity's
        /// lossyScale, taken from the world matrix, does account for.
        /// </summary>
        public Vector3 lossyScale => parentRaw != null ? Vector3.Scale(parentRaw.lossyScale, localScl) : localScl;

        // Rotations are applied in local space (Space.Self), as the engine does by default.
        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);
    }

    public class RectTransform : Transform
    {
        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPos = Vector2.zero, size = new Vector2(100f, 100f), pivotV = new Vector2(0.5f, 0.5f);
        float localZ;

        public Vector2 anchorMin { get => anchorMinV; set => anchorMinV = value; }
        public Vector2 anchorMax { get => anchorMaxV; set => anchorMaxV = value; }
        public Vector2 anchoredPosition { get => anchoredPos; set => anchoredPos = value; }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => pivotV; set => pivotV = value; }
        public Vector2 offsetMin
        {
            get => anchoredPos - Vector2.Scale(size, pivotV);
            set { Vector2 d = value - offsetMin; size -= d; anchoredPos += Vector2.Scale(d, Vector2.one - pivotV); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPos + Vector2.Scale(size, Vector2.one - pivotV);
            set { Vector2 d = value - offsetMax; size += d; anchoredPos += Vector2.Scale(d, pivotV); }
        }

        internal override void CopyLocalTo(Transform t)
        {
            base.CopyLocalTo(t);
            if (t is RectTransform r) { r.anchorMinV = anchorMinV; r.anchorMaxV = anchorMaxV; r.anchoredPos = anchoredPos; r.size = size; r.pivotV = pivotV; r.localZ = localZ; }
        }

        // Size of the parent's rect; a root (canvas) takes the screen.
        Rect ParentRect()
        {
            if (parentRaw is RectTransform pr) return pr.rect;
            return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        }
        bool IsScreenCanvas() => !(parentRaw is RectTransform) && go.GetComponent<Canvas>() != null;

        Vector2 Size()
        {
            if (IsScreenCanvas()) return new Vector2(Screen.width, Screen.height);
            Rect p = ParentRect();
            return new Vector2(p.width * (anchorMaxV.x - anchorMinV.x) + size.x, p.height * (anchorMaxV.y - anchorMinV.y) + size.y);
        }
        public Rect rect { get { Vector2 s = Size(); return new Rect(-pivotV.x * s.x, -pivotV.y * s.y, s.x, s.y); } }

        Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            Vector2 a = anchorMinV + Vector2.Scale(anchorMaxV - anchorMinV, pivotV);
            return new Vector2(p.xMin + p.width * a.x, p.yMin + p.height * a.y);
        }
        public override Vector3 localPosition
        {
            get { if (IsScreenCanvas()) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); Vector2 r = AnchorReference() + anchoredPos; return new Vector3(r.x, r.y, localZ); }
            set { if (IsScreenCanvas()) { localPos = value; return; } anchoredPos = new Vector2(value.x, value.y) - AnchorReference(); localZ = value.z; }
        }
    }
}
