// Stands in for UnityEngine.Transform, RectTransform and RectTransformUtility: the object hierarchy (parent,
// children, sibling order) with real local and world position, rotation and scale, and the UI rectangle maths.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale for each transform and derives world values by
    /// composing TRS matrices and rotations up the parent chain; reparenting moves a transform
    /// between its parent's child list and the engine's root list, and RectTransform measures its
    /// rectangle from its parent's.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.localToWorldMatrix.MultiplyPoint(lp); }
            set { lp = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        internal Vector3 LossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.LossyScale, ls); } }

        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(lp, lr, ls);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Transform parent { get { return parentT; } set { SetParent(value); } }

        internal Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The child at that name or slash-separated path, or null.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() { return Siblings().IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings();
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        List<Transform> Siblings() { return parentT != null ? parentT.children : Engine.RootTransforms(go); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (var t = p; t != null; t = t.parentT)
                if (t == this) { Debug.LogError("Cannot make " + name + " a child of itself"); return; }
            Vector3 wp = position, ws = LossyScale;
            Quaternion wr = rotation;
            var oldScene = root.go.scene;
            if (parentT != null) parentT.children.Remove(this); else Engine.RemoveRoot(go);
            parentT = p;
            if (p != null) p.children.Add(this); else Engine.AddRoot(go, oldScene);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.LossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Refresh(go);
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        // What Instantiate copies of a transform: its local values (children are copied as objects).
        internal virtual void CopyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }

        // A UI component needs a RectTransform: the object's Transform is swapped for one in place.
        internal void BecomeRect()
        {
            var r = new RectTransform();
            r.go = go;
            r.CopyLocal(this);
            r.parentT = parentT;
            foreach (var c in children) { c.parentT = r; r.children.Add(c); }
            children.Clear();
            var s = Siblings();
            int i = s.IndexOf(this);
            if (i >= 0) s[i] = r;
            go.components[0] = r;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), size = new Vector2(100, 100);
        Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return min; } set { min = value; } }
        public Vector2 anchorMax { get { return max; } set { max = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        Rect ParentRect { get { return parentT is RectTransform pr ? pr.rect : new Rect(0, 0, 0, 0); } }

        // The point in the parent's rectangle that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(min.x, max.x, pivot.x),
                                   pr.y + pr.height * Mathf.Lerp(min.y, max.y, pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { var a = value + AnchorReference; localPosition = new Vector3(a.x, a.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (max.x - min.x) + size.x, h = pr.height * (max.y - min.y) + size.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            var pr = ParentRect;
            if (axis == Axis.Horizontal) size.x = value - pr.width * (max.x - min.x);
            else size.y = value - pr.height * (max.y - min.y);
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (from is RectTransform r) { min = r.min; max = r.max; size = r.size; pivot = r.pivot; }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point on the rectangle's plane, in the rectangle's local space (overlay canvas when cam is null).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always returns true and casts no ray: the screen point, or its point at depth zero
            // through the camera, goes straight through the inverse matrix, while Unity intersects
            // a ray from that point with the rectangle's plane and returns false when the ray
            // misses it.
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = rect.worldToLocalMatrix.MultiplyPoint(world);
            return true;
        }
    }
}
