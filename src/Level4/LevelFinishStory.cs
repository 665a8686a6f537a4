/*
 * Runs the Level4 finishing story on top of LevelStoryBase. StartStory runs the base setup, then
 * after a 0.2 second DelayCall goes through StartAnimation and ShowArmature to start the dialogue
 * coroutine. Every other override only forwards to the base. Unlike LevelStartStory, finishing the
 * story leaves this object in place.
 */
using UnityEngine;
using System.Collections;
using GameUtils;

using DG.Tweening;
using Spine.Unity;

namespace Level4
{
    public class LevelFinishStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();
            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData()
        {

            base.ReadData();
        }


        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);
        }

        void StartAnimation()
        {

            ShowArmature();
        }

        /// <summary>
        /// This only starts the dialogue coroutine.
        /// </summary>
        void ShowArmature()
        {
            StartCoroutine(StartDialogue());

        }

        protected override IEnumerator StartDialogue()
        {

            // Returning the base enumerator instead of yielding makes this method a plain call, so
            // the coroutine behaves exactly as the base one.
            return base.StartDialogue();

        }

        protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
        {
            base.CheckRoleAnimation(data);
        }

        public override void Skip()
        {
            base.Skip();
        }


        public override void SkipAll()
        {
            base.SkipAll();
        }


        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();
        }
    }
}
