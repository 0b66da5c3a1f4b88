// Stand-in for the Unity engine's Transform and RectTransform (not the engine): hierarchy, local/world maths, UI rect layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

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
        public void DetachChildren() { foreach (var c in ChildList()) c.SetParent(null, true); }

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
        public Transform FindChild(string n) => Find(n);

        public int GetSiblingIndex() => parentRaw != null ? parentRaw.children.IndexOf(this) : Engine.RootIndex(go);
        public void SetSiblingIndex(int index)
        {
            if (parentRaw == null) { Engine.SetRootIndex(go, index); return; }
            var l = parentRaw.children; l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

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
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => FromParent(parentRaw != null ? parentRaw.InverseTransformPoint(p) : p);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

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
        public Vector3 lossyScale => parentRaw != null ? Vector3.Scale(parentRaw.lossyScale, localScl) : localScl;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : TransformDirection(t);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPos = Vector2.zero, size = new Vector2(100f, 100f), pivotV = new Vector2(0.5f, 0.5f);
        float localZ;

        public Vector2 anchorMin { get => anchorMinV; set => anchorMinV = value; }
        public Vector2 anchorMax { get => anchorMaxV; set => anchorMaxV = value; }
        public Vector2 anchoredPosition { get => anchoredPos; set => anchoredPos = value; }
        public Vector3 anchoredPosition3D { get => new Vector3(anchoredPos.x, anchoredPos.y, localZ); set { anchoredPos = new Vector2(value.x, value.y); localZ = value.z; } }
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
        bool IsScreenCanvas() { if (parentRaw is RectTransform) return false; var c = go.GetComponent<Canvas>(); return c != null && c.renderMode != RenderMode.WorldSpace; }

        Vector2 Size()
        {
            if (IsScreenCanvas()) { var c = go.GetComponent<Canvas>(); float s = c.scaleFactor <= 0 ? 1 : c.scaleFactor; return new Vector2(Screen.width / s, Screen.height / s); }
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

        public void SetSizeWithCurrentAnchors(Axis axis, float s)
        {
            Rect p = ParentRect();
            int i = (int)axis;
            size[i] = s - (i == 0 ? p.width : p.height) * (anchorMaxV[i] - anchorMinV[i]);
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float s)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float a = end ? 1f : 0f;
            anchorMinV[axis] = a; anchorMaxV[axis] = a;
            size[axis] = s;
            anchoredPos[axis] = end ? -inset - s * (1f - pivotV[axis]) : inset + s * pivotV[axis];
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0); corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0); corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
