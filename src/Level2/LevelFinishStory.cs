/*
 * Plays the level-2 closing story. StartStory waits 0.2s, then StartAnimation and ShowArmature
 * lead to the base dialogue coroutine. Most overrides only call the base. An empty animation
 * callback is attached at Start. Unlike the opening story, this object is not destroyed when the
 * story finishes.
 */
using UnityEngine;
using System.Collections;
using SoundTimeLinePlayer;

namespace Level2
{
    public class LevelFinishStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();

            // The handler does nothing; it only gives OnPlayAnimationCallBack a subscriber.
            OnPlayAnimationCallBack += (arg1, animName) => { };
        }

        public override void StartStory()
        {
            base.StartStory();

            // The 0.2s delay runs after the base StartStory has done its own setup.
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

        void ShowArmature()
        {
			StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
        	return base.StartDialogue ();
        }

        protected override void CheckRoleAnimation(TimeLineData data)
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
