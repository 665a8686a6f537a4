// Stands in for DOTween: the tween manager on the engine's frames, the eases and the getter/setter delegates.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Driver.TweenUpdate += Update;
            Driver.OnReset += () =>
            {
                tweens.ForEach(t => t.killed = true);
                tweens.Clear();
            };
        }

        internal static void Add(Tween t) => tweens.Add(t);

        internal static void Remove(Tween t) => tweens.Remove(t);

        /// <summary>
        /// Only the target is compared here; DOTween's Kill also kills tweens whose id equals the
        /// argument.
        /// </summary>
        internal static int Kill(object target, bool complete)
        {
            var hits = tweens.FindAll(t => t.target == target);
            hits.ForEach(t => t.Kill(complete));
            return hits.Count;
        }

        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                try
                {
                    if (t.TargetGone) t.Kill();
                    else t.GoTo(t.elapsed + dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
                if (t.complete) t.Kill();
            }
        }
    }

    internal static class EaseManager
    {
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
                case Ease.OutQuart: return 1 - (t - 1) * (t - 1) * (t - 1) * (t - 1);
                case Ease.InBack: return t * t * ((Back + 1) * t - Back);
                case Ease.OutBack: t -= 1; return t * t * ((Back + 1) * t + Back) + 1;
                default: return t * (2 - t);
            }
        }
    }
}
