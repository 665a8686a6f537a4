// Stands in for DOTween: how each kind of value is tweened (floats, vectors, text, shakes).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal static class TweenPlugins
    {
        internal static Tweener Float(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
            new Tweener(target, duration, t =>
            {
                float s = get(), e = t.relative ? s + end : end;
                return f => set(s + (e - s) * f);
            });

        internal static Tweener Vector(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool angles = false) =>
            new Tweener(target, duration, t =>
            {
                Vector3 s = get(), e = t.relative ? s + end : angles ? s + new Vector3(Turn(end.x - s.x), Turn(end.y - s.y), Turn(end.z - s.z)) : end;
                return f => set(Vector3.LerpUnclamped(s, e, f));
            });

        internal static Tweener Text(UnityEngine.UI.Text target, string end, float duration) =>
            new Tweener(target, duration, t => f => target.text = end.Substring(0, (int)MathF.Round(end.Length * f)));

        internal static Tweener Shake(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, ShakeOptions options) =>
            new Tweener(target, duration, t =>
            {
                Vector3 s = get();
                Vector3[] points = options.Points(duration);
                return f => set(s + LinearDecoder.GetPoint(points, f));
            }).SetEase(Ease.Linear);

        static float Turn(float degrees) => ((degrees % 360 + 540) % 360) - 180;
    }
}

namespace DG.Tweening.Plugins.Options
{
    internal struct ShakeOptions
    {
        internal Vector3 strength;
        internal int vibrato;
        internal bool fadeOut;

        internal Vector3[] Points(float duration)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float k = fadeOut ? 1 - (float)i / n : 1;
                points[i] = new Vector3(strength.x * k * UnityEngine.Random.Range(-1f, 1f),
                    strength.y * k * UnityEngine.Random.Range(-1f, 1f), strength.z * k * UnityEngine.Random.Range(-1f, 1f));
            }
            return points;
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    internal static class LinearDecoder
    {
        internal static Vector3 GetPoint(Vector3[] points, float f)
        {
            float p = f * (points.Length - 1);
            int i = Math.Min((int)p, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], p - i);
        }
    }
}
