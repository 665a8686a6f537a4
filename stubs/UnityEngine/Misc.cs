// Stands in for UnityEngine's static services: Time, Debug, Screen, Input, Camera, Resources, PlayerPrefs, Application.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double clock;
        public static float time => (float)clock;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
            Driver.Errors.Add(message?.ToString());
        }
        internal static void LogException(Exception e) => LogError(e);
    }

    public static class Screen
    {
        public static int width => Driver.ScreenWidth;
        public static int height => Driver.ScreenHeight;
    }

    public static class Input
    {
        internal static Vector3 pos;
        internal static bool held, down, up;
        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only the left button (0) is ever reported as pressed.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        internal override void Added() => Driver.cameras.Add(this);

        public static Camera main
        {
            get
            {
                foreach (var c in Driver.cameras) if (!c.dead && c.go.tag == "MainCamera" && c.isActiveAndEnabled) return c;
                return null;
            }
        }

        internal float Unit => 2 * orthographicSize / Driver.ScreenHeight;

        /// <summary>
        /// Treats every camera as orthographic and unrotated, ignoring its rotation and projection
        /// mode, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => ToWorld(position, transform.position, Unit);

        internal static Vector3 ToWorld(Vector3 s, Vector3 c, float unit) =>
            new Vector3(c.x + (s.x - Driver.ScreenWidth / 2f) * unit, c.y + (s.y - Driver.ScreenHeight / 2f) * unit, c.z + s.z);

        internal static Vector3 ToScreen(Vector3 w, Vector3 c, float unit) =>
            new Vector3((w.x - c.x) / unit + Driver.ScreenWidth / 2f, (w.y - c.y) / unit + Driver.ScreenHeight / 2f, w.z - c.z);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new(), blanks = new();

        /// <summary>
        /// Unity returns null for a path with no asset; this stub gives a cached blank AudioClip,
        /// Sprite or Texture2D for those types.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var a))
            {
                if (a is T t) return t;
                if (a is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
                return null;
            }
            if (blanks.TryGetValue(typeof(T).Name + ":" + path, out var b)) return (T)b;
            Object p = null;
            if (typeof(T) == typeof(AudioClip)) p = new AudioClip { length = 1 };
            else if (typeof(T) == typeof(Sprite)) p = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (typeof(T) == typeof(Texture2D)) p = new Texture2D(100, 100);
            if (p is null) return null;
            p.name = path;
            blanks[typeof(T).Name + ":" + path] = p;
            return (T)p;
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> prefs = new();
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        /// <summary>
        /// Prefs are kept in memory only; unlike Unity, Save writes nothing to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
    }
}
