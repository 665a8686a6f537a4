// Stands in for UnityEngine.Transform and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal readonly List<Transform> kids = new();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal Transform() { }

        List<Transform> Siblings => p is null ? Driver.roots : p.kids;
        internal Transform Root { get { var t = this; while (t.p is not null) t = t.p; return t; } }
        internal void Attach(Transform parent) { p = parent; Siblings.Add(this); }
        internal void Detach() => Siblings.Remove(this);

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
        internal Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);

        internal Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return p is null ? v : p.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p is not null) v = p.InverseTransformPoint(v);
            v = Quaternion.Inverse(lr) * (v - lp);
            return Div(v, ls);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Transform parent { get => p; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.dead) parent = null;
            if (parent == p && parent is not null) return;
            for (var t = parent; t is not null; t = t.p) if (t == this) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            var wr = rotation;
            Detach();
            Attach(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = Div(ws, parent is null ? Vector3.one : parent.lossyScale);
            }
            if (was != go.activeInHierarchy) go.SetLive(!was);
        }

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetAsLastSibling()
        {
            var s = Siblings;
            s.Remove(this);
            s.Add(this);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform f = null;
                foreach (var k in t.kids) if (k.name == part) { f = k; break; }
                if (f is null) return null;
                t = f;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Here anchoredPosition is just the local x and y, with no anchors or pivot involved. In
        /// Unity it is measured from the anchor reference point and equals localPosition only when
        /// that point coincides with the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }

        internal bool Contains(Vector3 world)
        {
            var s = lossyScale;
            if (s.x == 0 || s.y == 0) return false;
            var l = InverseTransformPoint(world);
            return System.Math.Abs(l.x) <= sizeDelta.x / 2 && System.Math.Abs(l.y) <= sizeDelta.y / 2;
        }
    }
}
