// Stand-in for the game engine's API: Transform (hierarchy, local/world position, rotation, scale)
// and RectTransform (layout values kept as plain data, pivot fixed at the centre).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _lp, _ls = Vector3.one;
        private Quaternion _lr = Quaternion.identity;

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTr == null ? _lp : parentTr.TransformPoint(_lp);
            set => _lp = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTr == null ? _lr : parentTr.rotation * _lr;
            set => _lr = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr == null ? _ls : Vector3.Scale(parentTr.lossyScale, _ls);
        public Vector3 forward => rotation * Vector3.forward;

        internal Vector3 TransformPoint(Vector3 p)
        {
            var r = _lr * Vector3.Scale(_ls, p) + _lp;
            return parentTr == null ? r : parentTr.TransformPoint(r);
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(_lr) * ((parentTr == null ? w : parentTr.InverseTransformPoint(w)) - _lp);
            return Div(l, _ls);
        }

        // Component by component, 0 where the divisor is 0 (a scale of 0).
        internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = _lr * Quaternion.AngleAxis(angle, axis);
            var n = System.MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            _lr = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Transform parent => parentTr;
        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (var p = parent; p != null; p = p.parentTr)
                if (p == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            var wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            var wr = rotation;
            parentTr?.children.Remove(this);
            parentTr = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                _ls = Div(ws, ps);
            }
            Engine.HierarchyChanged(go, wasActive);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (var i = 0; i < children.Count; i++) yield return children[i];
        }

        internal virtual void CopyFrom(Transform t)
        {
            _lp = t._lp; _lr = t._lr; _ls = t._ls;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100);
        internal Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2Scale(sizeDelta, pivot);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2Scale(d, new Vector2(1, 1) - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2Scale(sizeDelta, new Vector2(1, 1) - pivot);
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2Scale(d, pivot);
            }
        }

        private static Vector2 Vector2Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; pivot = r.pivot; }
        }
    }
}
