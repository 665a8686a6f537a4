/*
 * Wraps an Animator so it can play one state from its start and run a callback once that state's
 * normalized time reaches 1. It also finds the slots that belong to this armature.
 */
using System;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        Animator m_Animator;
        Action m_Complete;

        public Animator animator
        {
            get
            {
                if (!m_Animator)
                    m_Animator = GetComponent<Animator>();
                return m_Animator;
            }
        }

        public Slot[] slots
        {
            // Only slots whose nearest Armature ancestor is this one are kept, so nested
            // armatures' slots are left out.
            get { return Array.FindAll(GetComponentsInChildren<Slot>(true), s => s.armature == this); }
        }

        /// <summary>
        /// Returns null when no slot has that name, so ChangeSlotDisplayIndex needs an existing
        /// slot.
        /// </summary>
        public Slot GetSlot(string slotName)
        {
            return Array.Find(slots, s => s.name == slotName);
        }

        public void ChangeSlotDisplayIndex(string slotName, int index)
        {
            GetSlot(slotName).displayIndex = index;
        }

        public void PlayAnimation(string animationName, Action complete = null)
        {
            animator.speed = 1;
            animator.Play(animationName, 0, 0f);
            m_Complete = complete;
        }

        void Update()
        {
            if (m_Complete != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                // The callback is cleared before it runs, so it can start another animation with
                // its own callback.
                Action complete = m_Complete;
                m_Complete = null;
                complete();
            }
        }
    }
}
