// Not Unity API: the host that a Unity player would be. Runs frames, feeds the pointer, holds prefabs, resources and scene builders.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which steps physics in fixed increments before Update, each frame here
    /// simulates 2D physics once with the frame's own dt. That happens after Update, after the
    /// first coroutine pass and after the ticking components. End-of-frame coroutines then run
    /// before queued destroys are carried out.
    /// </summary>
    public static class Driver
    {
        internal const int ScreenWidth = 1024, ScreenHeight = 768;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Transform> roots = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Coroutine> routines = new();
        internal static readonly List<Object> doomed = new();
        internal static readonly List<Camera> cameras = new();
        internal static readonly List<Collider2D> colliders = new();
        internal static readonly List<Rigidbody2D> bodies = new();
        internal static readonly List<Component> ticking = new();
        internal static readonly List<VerticalLayoutGroup> layouts = new();
        internal static string pendingScene;
        internal static Action<float> TweenUpdate;
        internal static Action OnReset;
        static readonly Dictionary<string, Action> scenes = new();
        static readonly List<Action> pointer = new();
        static GameObject assets;

        public static bool Trace { get; set; }
        public static List<string> Errors { get; } = new();
        public static string LoadedScene { get; private set; }

        internal static GameObject Assets
        {
            get
            {
                if (assets is null || assets.dead) { assets = new GameObject("Assets"); assets.self = false; }
                return assets;
            }
        }

        public static void Print(string line) { if (Trace) Console.WriteLine(line); }

        public static void Reset()
        {
            foreach (var r in roots.ToArray()) if (!r.dead) r.go.Kill(false);
            foreach (var g in objects) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
            foreach (var l in new System.Collections.IList[] { objects, roots, behaviours, routines, doomed, cameras, colliders, bodies, ticking, layouts, pointer }) l.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            Resources.blanks.Clear();
            PlayerPrefs.prefs.Clear();
            assets = null;
            pendingScene = LoadedScene = null;
            Time.clock = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.pos = Vector3.zero;
            Input.held = Input.down = Input.up = false;
            Random.rng = new System.Random(1);
            AudioListener.volume = 1;
            EventSystem.Reset();
            Physics2D.Reset();
            OnReset?.Invoke();
            PluginManager.Instance.Reset();
            AdsManager.Instance.Shown = 0;
            Trace = false;
            Errors.Clear();
        }

        public static void Step(float dt = 1 / 30f)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.clock += dt;
            foreach (var l in layouts.ToArray()) if (!l.dead && l.isActiveAndEnabled) l.Layout();
            Input.down = Input.up = false;
            foreach (var a in pointer.ToArray()) a();
            pointer.Clear();
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.awoken && !b.dead && b.isActiveAndEnabled) { b.started = true; b.Call("Start"); }
            }
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                var b = behaviours[i];
                if (b.started && !b.dead && b.isActiveAndEnabled) b.Call("Update");
            }
            Resume(false);
            foreach (var c in ticking.ToArray()) if (!c.dead) c.Tick(dt);
            TweenUpdate?.Invoke(dt);
            Physics2D.Simulate(dt);
            Resume(true);
            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
            if (pendingScene != null) LoadScene();
            Compact();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
                if (!c.done && !c.owner.dead && c.endOfFrame == endOfFrame && (endOfFrame || c.Ready)) c.Resume();
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.dead);
            behaviours.RemoveAll(o => o.dead);
            routines.RemoveAll(c => c.done || c.owner.dead);
            cameras.RemoveAll(o => o.dead);
            colliders.RemoveAll(o => o.dead);
            bodies.RemoveAll(o => o.dead);
            ticking.RemoveAll(o => o.dead);
            layouts.RemoveAll(o => o.dead);
        }

        internal static void StopAll(MonoBehaviour m)
        {
            foreach (var c in routines) if (c.owner == m) c.done = true;
        }

        static void LoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var r in roots.ToArray()) if (!r.dead && !r.go.ddol && r.go != assets) r.go.Kill(true);
            Print("[scene] load " + name);
            LoadedScene = name;
            if (scenes.TryGetValue(name, out var build)) build();
        }

        public static void Run(float seconds, float dt = 1 / 30f) => RunUntil(() => false, seconds, dt);

        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 1 / 30f)
        {
            for (int i = 0, n = (int)Math.Ceiling(maxSeconds / dt - 1e-3); i < n; i++)
            {
                if (done()) return true;
                Step(dt);
            }
            return done();
        }

        // Without a main camera the pointer maps as through the one the scene builders make.
        static (Vector3 at, float unit) View()
        {
            var cam = Camera.main;
            return cam ? (cam.transform.position, cam.Unit) : (new Vector3(0, 0, -10), 0.01f);
        }

        internal static Vector3 ToWorld(Vector3 screen) { var (at, unit) = View(); return Camera.ToWorld(screen, at, unit); }

        static Vector3 ToScreen(Vector3 world) { var (at, unit) = View(); return Camera.ToScreen(world, at, unit); }

        public static void PointerTo(Vector3 world) => pointer.Add(() =>
        {
            Input.pos = ToScreen(world);
            if (Input.held) EventSystem.Move();
        });

        public static void PointerDown() => pointer.Add(() =>
        {
            if (Input.held) return;
            Input.held = Input.down = true;
            EventSystem.Down();
        });

        public static void PointerUp() => pointer.Add(() =>
        {
            if (!Input.held) return;
            Input.held = false;
            Input.up = true;
            EventSystem.Up();
        });

        public static void Tap(Vector3 world)
        {
            PointerTo(world);
            PointerDown();
            Step();
            PointerUp();
            Step();
        }

        public static void Drag(Vector3 fromWorld, Vector3 toWorld, int steps = 10)
        {
            PointerTo(fromWorld);
            PointerDown();
            Step();
            for (int i = 1; i <= steps; i++)
            {
                PointerTo(Vector3.LerpUnclamped(fromWorld, toWorld, (float)i / steps));
                Step();
            }
            PointerUp();
            Step();
        }

        public static GameObject Asset(string name) => new GameObject(name, Assets.transform, false);

        public static void RegisterResource(string path, Object asset) => Resources.assets[path] = asset;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };

        public static RuntimeAnimatorController Controller(params AnimationClip[] clips) => new RuntimeAnimatorController { animationClips = clips };
    }
}
