// Stands in for the Spine runtime (skeleton data, skeleton, slots, skins, attachments).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;
        /// <summary>
        /// Items holds exactly Count elements here; Spine's ExposedList may have a larger Items
        /// array with unused entries past Count.
        /// </summary>
        public int Count => Items.Length;

        internal ExposedList(IEnumerable<T> items) { Items = items.ToArray(); }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SkeletonData
    {
        public ExposedList<Animation> animations;
        public Skin defaultSkin;
        internal ExposedList<SlotData> slots;

        // Not Spine API: the scene builder's way to make skeleton data. Slots are in slot-index order;
        // each slot's attachments form the default skin in that order, and the first is shown at setup.
        public static SkeletonData Create(IEnumerable<(string name, float duration)> animations, IEnumerable<(string slot, string[] attachments)> slots)
        {
            return new SkeletonData
            {
                animations = new ExposedList<Animation>(animations.Select(a => new Animation(a.name, a.duration))),
                slots = new ExposedList<SlotData>(slots.Select(s => new SlotData(s.slot))),
                defaultSkin = new Skin(slots.Select(s => s.attachments.Select(n => (Attachment)new RegionAttachment(n)).ToList())),
            };
        }

        /// <summary>
        /// An unknown name throws here; Spine's SkeletonData.FindAnimation returns null, and its
        /// AnimationState.SetAnimation is what throws.
        /// </summary>
        internal Animation FindAnimation(string animationName) =>
            animations.FirstOrDefault(a => a.name == animationName) ?? throw new ArgumentException("Animation not found: " + animationName, "animationName");
    }

    public class Animation
    {
        public string name;
        public float Duration { get; }

        internal Animation(string name, float duration) { this.name = name; Duration = duration; }
    }

    public class SlotData
    {
        public string name;

        internal SlotData(string name) { this.name = name; }
    }

    public class Skin
    {
        internal readonly List<List<Attachment>> attachments;

        internal Skin(IEnumerable<List<Attachment>> attachments) { this.attachments = attachments.ToList(); }

        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments) => attachments.AddRange(this.attachments[slotIndex]);

        internal Attachment GetAttachment(int slotIndex, string name) => attachments[slotIndex].FirstOrDefault(a => a.Name == name);
    }

    public abstract class Attachment
    {
        internal string Name { get; }

        protected Attachment(string name) { Name = name; }
    }

    internal class RegionAttachment : Attachment
    {
        internal RegionAttachment(string name) : base(name) { }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public SkeletonData Data => data;
        public ExposedList<SkeletonSlot> Slots { get; }

        internal Skeleton(SkeletonData data)
        {
            this.data = data;
            Slots = new ExposedList<SkeletonSlot>(data.slots.Items.Select((s, i) => new SkeletonSlot(s, data.defaultSkin.attachments[i].FirstOrDefault())));
        }

        /// <summary>
        /// Only the default skin is searched here; Spine first checks the skeleton's current skin
        /// and then the default one.
        /// </summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName) => data.defaultSkin.GetAttachment(slotIndex, attachmentName);
    }

    // Spine's Slot, renamed: the game means Bone2D.Slot by a bare `Slot`.
    public class SkeletonSlot
    {
        public SlotData data;
        public Attachment Attachment { get; set; }

        internal SkeletonSlot(SlotData data, Attachment setup) { this.data = data; Attachment = setup; }
    }
}
