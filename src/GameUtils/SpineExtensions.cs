/*
 * Extension helpers on a Spine SkeletonAnimation. They start or queue animations on track 0, or
 * start one with a one-shot completion callback kept in completeEntryDic. They also find
 * animations by name or index, and set a slot's attachment either by index into the default skin
 * or by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace GameUtils
{
    public static class SpineExtensions
    {

        public static void PlayAnimation(this SkeletonAnimation anim, string animationName, bool loop = false)
        {
            // Replaces whatever is playing on track 0 at once.
            anim.state.SetAnimation(0, animationName, loop);
        }

        public static void CrossAnimation(this SkeletonAnimation anim, string animationName, bool loop = false, float delay = 0)
        {
            // Queues after the current entry on track 0; delay is passed straight to AddAnimation.
            anim.state.AddAnimation(0, animationName, loop, delay);
        }

        /// <summary>
        /// One pending completion callback per skeleton; a second call for the same skeleton
        /// unsubscribes the earlier handler, whose animation it cuts off, before storing its own.
        /// </summary>
        public static Dictionary<SkeletonAnimation, Spine.AnimationState.TrackEntryDelegate> completeEntryDic =
            new Dictionary<SkeletonAnimation, Spine.AnimationState.TrackEntryDelegate>();

        public static void PlayAnimation(this SkeletonAnimation anim, string animationName, Action callBackOnce)
        {
            // On the first Complete event on any track it unsubscribes itself, so the callback
            // runs only once and may start the next animation with a callback of its own.
            Spine.AnimationState.TrackEntryDelegate callback = (trackEntry) =>
            {
                // Reads the stored handler, which is this delegate while it is still registered.
                anim.state.Complete -= completeEntryDic[anim];
                completeEntryDic.Remove(anim);
                if (callBackOnce != null)
                {
                    callBackOnce();
                }
                Debug.Log("remove: " + animationName);
            };

            if (completeEntryDic.ContainsKey(anim))
                anim.state.Complete -= completeEntryDic[anim];
            anim.state.Complete += callback;
            completeEntryDic[anim] = callback;

            // Always plays non-looping on track 0.
            anim.state.SetAnimation(0, animationName, false);
        }

        public static Spine.Animation GetAnimation(this SkeletonAnimation anim, string animName)
        {
            var anims = anim.skeleton.Data.animations;
            // Linear scan by exact name; returns null when no animation matches.
            foreach (var item in anims)
            {
                if (item.name == animName)
                {
                    return item;
                }
            }
            return null;
        }

        public static string GetAnimationNameByIndex(this SkeletonAnimation anim, int animIndex)
        {
            // An index at or past the animation count gives an empty string.
            if (animIndex < anim.skeleton.Data.animations.Count)
            {
                var anims = anim.skeleton.Data.animations;
                return anims.Items[animIndex].name;
            }
            return string.Empty;
        }
        public static void ChangeSlotDisplay(this SkeletonAnimation anim, string slotName, int attachmentIndex)
        {
            if (slotName == null)
                throw new ArgumentNullException("slotName", "slotName cannot be null.");
            var attachments = new List<Spine.Attachment>();
            var slots = anim.skeleton.Slots;
            for (int i = 0, n = slots.Count; i < n; i++)
            {
                var slot = slots.Items[i];
                if (slot.data.name == slotName)
                {
                    // Attachments come from the default skin for this slot's index, and
                    // attachmentIndex counts into that list: with three attachments, 2 picks the
                    // third and 3 throws.
                    anim.skeleton.data.defaultSkin.FindAttachmentsForSlot(i, attachments);
                    // This check runs first, so even a negative index throws for a slot with no
                    // attachments in the default skin.
                    if (attachments.Count == 0)
                    {
                        throw new Exception("Attachment not found, attachmentIndex: " + attachmentIndex + ", for slot: " + slotName);
                    }
                    if (attachmentIndex < 0)
                    {
                        slot.Attachment = null;
                    }
                    else if (attachmentIndex < attachments.Count)
                    {
                        slot.Attachment = attachments[attachmentIndex];
                    }
                    else
                    {
                        throw new Exception("AttachmentIndex is out of range, attachmentIndex: " + attachmentIndex + ", for slot: " + slotName);
                    }
                    // Only the first slot with the name is changed; an unknown slot name returns
                    // silently.
                    return;
                }
            }
        }

        public static void ChangeSlotDisplay(this SkeletonAnimation anim, string slotName, string attachmentName)
        {
            if (slotName == null)
                throw new ArgumentNullException("slotName", "slotName cannot be null.");
            var slots = anim.skeleton.Slots;
            for (int i = 0, n = slots.Count; i < n; i++)
            {
                var slot = slots.Items[i];
                if (slot.data.name == slotName)
                {
                    Spine.Attachment attachment = null;
                    // A null attachment name clears the slot; a name the skeleton cannot find for
                    // this slot throws.
                    if (attachmentName != null)
                    {
                        attachment = anim.skeleton.GetAttachment(i, attachmentName);
                        if (attachment == null)
                            throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
                    }
                    slot.Attachment = attachment;
                    // An unknown slot name ends the method with no change.
                    return;
                }
            }
        }
    }
}
