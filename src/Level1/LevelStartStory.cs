/*
 * Runs the opening story of the level. StartStory defers StartAnimation by 0.2 seconds with the
 * base DelayCall, and that call goes through ShowArmature to start the dialogue coroutine. When
 * the story ends the object destroys itself. All other overrides just call the base
 * implementation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

namespace Level1
{
    public class LevelStartStory : LevelStoryBase
    {


        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();
            // The 0.2 second delay comes after base.StartStory, so base setup is in place when the
            // dialogue begins.
            StartCoroutine(DelayCall(0.2f, this.StartAnimation));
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

        void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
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
            // After the base class has handled the finish, the story object is removed from the
            // scene, so it cannot start again.
            GameObject.Destroy(this.gameObject);
        }
    }
}
