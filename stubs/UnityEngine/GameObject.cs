// Stands in for UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        Transform tr;
        internal bool self = true, ddol;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null, false) { }

        internal GameObject(string name, Transform parent, bool rect)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Driver.objects.Add(this);
            tr.Attach(parent);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Unity only accepts layers 0 to 31; this setter stores any int.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => self;
        internal bool activeInHierarchy => self && (tr.p is null || tr.p.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) SetLive(!was);
        }

        internal void SetLive(bool on)
        {
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour m && !m.dead)
                {
                    if (on) { if (!m.awoken) m.Wake(); else if (m.on && activeInHierarchy) m.Call("OnEnable"); }
                    else { if (m.awoken && m.on) m.Call("OnDisable"); Driver.StopAll(m); }
                }
            foreach (var k in tr.kids.ToArray()) if (k.go.self && !k.dead) k.go.SetLive(on);
        }

        internal void EnsureRect()
        {
            if (tr is RectTransform) return;
            var r = new RectTransform { go = this, lp = tr.lp, lr = tr.lr, ls = tr.ls, p = tr.p };
            var sibs = tr.p is null ? Driver.roots : tr.p.kids;
            sibs[sibs.IndexOf(tr)] = r;
            r.kids.AddRange(tr.kids);
            foreach (var k in r.kids) k.p = r;
            tr.dead = true;
            comps[0] = tr = r;
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(UIBehaviour).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(RectTransform)) EnsureRect();
            if (tr is T same) return same;
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.go = this;
            comps.Add(c);
            c.Added();
            if (c is MonoBehaviour m)
            {
                Driver.behaviours.Add(m);
                if (activeInHierarchy) m.Wake();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var t = GetComponent<T>();
            if (t != null) return t;
            foreach (var k in tr.kids)
            {
                t = k.go.GetComponentInChildren<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = tr; t is not null; t = t.p)
                if (t.go.activeInHierarchy)
                {
                    var c = t.go.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }

        void Collect<T>(List<T> r, bool all)
        {
            if (!all && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) r.Add(t);
            foreach (var k in tr.kids) k.go.Collect(r, all);
        }

        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour m && !m.dead) any |= m.Call(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void Message(string methodName, object value)
        {
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.dead) m.Call(methodName, value);
        }

        /// <summary>
        /// Unity treats a slash in the name as a hierarchy path; this stub only matches the whole
        /// name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in Driver.objects) if (!g.dead && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Driver.objects) if (!g.dead && g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(name, parent, tr is RectTransform) { self = self, layer = layer, tag = tag };
            map[this] = g;
            map[tr] = g.tr;
            g.tr.lp = tr.lp; g.tr.lr = tr.lr; g.tr.ls = tr.ls;
            if (tr is RectTransform rt) ((RectTransform)g.tr).sizeDelta = rt.sizeDelta;
            foreach (var c in comps)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.comps.Add(n);
                    map[c] = n;
                    if (n is MonoBehaviour m) Driver.behaviours.Add(m);
                }
            foreach (var k in tr.kids) k.go.CloneTree(g.tr, map);
            foreach (var c in g.comps) if (!(c is Transform)) c.Added();
            return g;
        }

        internal void Kill(bool detach)
        {
            if (dead) return;
            if (activeInHierarchy) SetLive(false);
            Doom();
            if (detach) tr.Detach();
        }

        void Doom()
        {
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour m && m.awoken && !m.dead) m.Call("OnDestroy");
            foreach (var k in tr.kids.ToArray()) k.go.Doom();
            foreach (var c in comps) c.dead = true;
            dead = true;
        }
    }
}
