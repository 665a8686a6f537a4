// Stands in for UnityEngine.Object, Component, Behaviour and MonoBehaviour (lifetime, messages, coroutines, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        internal readonly int id = ++ids;
        internal bool dead, doomed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => o is not null && !o.dead;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return !Alive(b);
            if (b is null) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && dead);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj.doomed) return;
            obj.doomed = true;
            Driver.doomed.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject g) g.Kill(true);
            else if (obj is Component c) c.Remove();
            else obj.dead = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target is Component c ? c.gameObject : target as GameObject;
            // Here the whole root is kept across scene loads even when the target sits under a
            // parent. Unity only honours DontDestroyOnLoad for root objects and warns otherwise.
            if (g) g.transform.Root.gameObject.ddol = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in Driver.objects)
                if (!g.dead && g.activeInHierarchy)
                {
                    if (g is T t) r.Add(t);
                    foreach (var c in g.comps) if (c is T ct && !c.dead) r.Add(ct);
                }
            return r.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, true, position, rotation);

        static T Clone<T>(T original, Transform parent, bool world, Vector3? pos, Quaternion? rot) where T : Object
        {
            var src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src is null)
            {
                // An object that is neither a GameObject nor a component gets a shallow memberwise
                // copy. That copy shares list and array fields with the original and keeps its id,
                // so both give the same hash code. Unity deep-copies serialized data and gives the
                // copy its own instance ID.
                var o = (Object)original.MemberwiseClone();
                o.name = original.name + "(Clone)";
                return (T)o;
            }
            var map = new Dictionary<Object, Object>();
            var g = src.CloneTree(parent ? parent : null, map);
            foreach (var kv in map) if (kv.Key is Component s && !(s is Transform)) Cloner.CopyComponent(s, (Component)kv.Value, map);
            g.name = src.name + "(Clone)";
            var t = g.transform;
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (world)
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
                t.ls = Transform.Div(src.transform.lossyScale, parent ? parent.lossyScale : Vector3.one);
            }
            if (g.activeInHierarchy) g.SetLive(true);
            return (T)map[original];
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        internal virtual void Added() { }
        internal virtual void Tick(float dt) { }

        internal void Remove()
        {
            // Destroying a Transform silently does nothing here. Unity refuses with an error that
            // tells the caller to destroy the GameObject instead.
            if (this is Transform) return;
            if (this is MonoBehaviour m && m.awoken)
            {
                if (m.isActiveAndEnabled) m.Call("OnDisable");
                m.Call("OnDestroy");
                Driver.StopAll(m);
            }
            dead = true;
            go.comps.Remove(this);
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour m && m.awoken && go.activeInHierarchy) m.Call(value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        sealed class Msg { public MethodInfo m; public int n; }
        static readonly Dictionary<(Type, string), Msg> msgs = new();

        static Msg Find(Type type, string name)
        {
            if (msgs.TryGetValue((type, name), out var r)) return r;
            for (var t = type; r == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { r = new Msg { m = m, n = m.GetParameters().Length }; break; }
            return msgs[(type, name)] = r;
        }

        internal bool Call(string name, object arg = null)
        {
            var msg = Find(GetType(), name);
            if (msg == null) return false;
            try
            {
                var r = msg.m.Invoke(this, msg.n == 0 ? null : new[] { arg });
                if (r is IEnumerator e) StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal void Wake()
        {
            awoken = true;
            Call("Awake");
            if (on && !dead && go.activeInHierarchy) Call("OnEnable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Driver.routines.Add(c);
            c.Resume();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Driver.StopAll(this);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class WaitForSeconds
    {
        internal float s;
        public WaitForSeconds(float seconds) { s = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        internal bool done, endOfFrame;
        internal int frame;
        internal double until;
        internal Coroutine wait;

        internal Coroutine(MonoBehaviour o, IEnumerator e) { owner = o; stack.Push(e); }

        internal bool Ready => wait != null ? wait.done : frame < Time.frameCount && Time.clock >= until;

        internal void Resume()
        {
            endOfFrame = false; wait = null; until = 0;
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                frame = Time.frameCount;
                switch (e.Current)
                {
                    case IEnumerator n: stack.Push(n); continue;
                    case WaitForSeconds w: until = Time.clock + w.s; return;
                    case WaitForEndOfFrame: endOfFrame = true; return;
                    case Coroutine c: wait = c; return;
                    default: return;
                }
            }
            done = true;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new();
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly object Skip = new();

        static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (t.Assembly == stubs || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))))
                        l.Add(f);
            return fields[type] = l.ToArray();
        }

        internal static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour b) ((Behaviour)d).on = b.on;
            CopyFields(s, d, map, 0);
        }

        static void CopyFields(object s, object d, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(s.GetType()))
            {
                var v = Copy(f.GetValue(s), f.FieldType, map, depth, f.DeclaringType.Assembly == stubs);
                if (v != Skip) f.SetValue(d, v);
            }
        }

        static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth, bool stub)
        {
            // Events in the clone always start empty, so persistent listeners are dropped along
            // with runtime ones. Unity's Instantiate copies an event's persistent listeners and
            // drops only those added at runtime.
            if (typeof(UnityEventBase).IsAssignableFrom(type)) return Activator.CreateInstance(v?.GetType() ?? type);
            // A null field stays null in the clone. Unity's serializer turns a null serializable
            // class into a default instance and a null array or list into an empty one.
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsValueType || v is string) return v;
            if (v is Delegate || depth > 7) return Skip;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var x = Copy(a.GetValue(i), et, map, depth + 1, stub); if (x == Skip) return Skip; r.SetValue(x, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var x = Copy(e, et, map, depth + 1, stub); if (x == Skip) return Skip; r.Add(x); }
                return r;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != stubs && !(v is IEnumerable))
            {
                var r = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                ctor?.Invoke(r, null);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return stub ? v : Skip;
        }
    }
}
