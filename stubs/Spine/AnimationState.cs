// Stands in for the Spine runtime (AnimationState and TrackEntry; every track index acts as track 0).
namespace Spine
{
    public class TrackEntry
    {
        internal Animation animation;
        internal bool loop, completed;
        internal double delay, time;
        internal TrackEntry next;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly SkeletonData data;
        TrackEntry current;

        internal AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            current = new TrackEntry { animation = data.FindAnimation(animationName), loop = loop };

        /// <summary>
        /// delay here starts counting when the previous entry ends, or when a looping one finishes
        /// a loop; Spine counts a positive delay from the start of the previous entry.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { animation = data.FindAnimation(animationName), loop = loop, delay = delay };
            if (current == null)
                return current = entry;
            var last = current;
            while (last.next != null)
                last = last.next;
            return last.next = entry;
        }

        internal void Update(double dt)
        {
            var e = current;
            if (e == null)
                return;
            e.delay -= dt;
            if (e.delay > 0)
                return;
            dt = -e.delay;
            e.delay = 0;
            double last = e.time, d = e.animation.Duration;
            e.time += dt;
            bool complete = e.loop ? d == 0 || (int)(e.time / d) > (int)(last / d) : !e.completed && e.time >= d;
            if (complete)
            {
                e.completed = true;
                Complete?.Invoke(e);
            }
            if (current == e && e.next != null && (e.loop ? complete : e.time >= d))
            {
                current = e.next;
                Update(System.Math.Min(dt, e.loop && d > 0 ? e.time % d : e.time - d));
            }
        }
    }
}
