// Stands in for DOTween: the DOTween entry points and the chained settings.
using DG.Tweening.Core;
using DG.Tweening.Plugins;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenPlugins.Float(null, getter, setter, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object targetOrId, bool complete = false) => TweenManager.Kill(targetOrId, complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>
        /// An appended tween with endless loops makes the sequence endless here, because its Span
        /// is infinite; DOTween does not apply endless loops to a tween nested in a Sequence.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            TweenManager.Remove(t);
            t.offset = s.duration;
            s.duration += t.Span;
            s.children.Add(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }

        public static T Play<T>(this T t) where T : Tween => t;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            TweenManager.Remove(t);
            t.killed = true;
            if (t is Sequence s) s.children.ForEach(c => c.killed = true);
            // An endless loop completes too: the callers' OnComplete restores what the loop pulsed.
            if (complete && !t.complete) t.GoTo(t.elapsed, true);
        }
    }
}
