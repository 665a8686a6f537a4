// Stands in for DOTween: the tween types and their timing.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here; DOTween has many more, such as InQuad and the elastic and
    /// bounce eases.
    /// </summary>
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, OutQuart, InBack, OutBack }

    /// <summary>
    /// DOTween also has LoopType.Incremental, which is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Fast is the only rotate mode here; DOTween also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed, offset;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, complete, killed;
        internal TweenCallback onStart, onComplete;

        internal float Span => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal virtual bool TargetGone => target is UnityEngine.Object o && o == null;

        internal void GoTo(float time, bool toEnd = false)
        {
            elapsed = time;
            if (time < delay && !toEnd) return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float t = time - delay;
            bool done = toEnd || loops >= 0 && t >= duration * loops;
            int loop = done ? Math.Max(loops, 1) - 1 : duration > 0 ? (int)(t / duration) : 0;
            float lt = done ? duration : t - loop * duration;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - lt : lt, loop);
            if (!done) return;
            complete = true;
            onComplete?.Invoke();
        }

        internal void Rewind()
        {
            if (started) Apply(0, 0);
            elapsed = 0;
            complete = false;
        }

        internal virtual void Startup() { }

        internal abstract void Apply(float loopTime, int loop);
    }

    public class Tweener : Tween
    {
        readonly Func<Tween, Action<float>> setup;
        Action<float> set;

        internal Tweener(object target, float duration, Func<Tween, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            TweenManager.Add(this);
        }

        internal override void Startup() => set = setup(this);

        internal override void Apply(float loopTime, int loop) =>
            set(duration > 0 ? EaseManager.Evaluate(ease, loopTime / duration) : 1);
    }

    public class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        int loop;

        internal Sequence() => TweenManager.Add(this);

        internal override bool TargetGone => children.Exists(c => c.TargetGone);

        internal override void Apply(float loopTime, int loop)
        {
            if (loop != this.loop)
            {
                this.loop = loop;
                for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
            }
            foreach (var c in children)
                if (!c.complete && loopTime >= c.offset) c.GoTo(loopTime - c.offset);
        }
    }
}
