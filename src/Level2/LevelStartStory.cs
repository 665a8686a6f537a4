/*
 * Plays the level-2 opening story. StartStory waits 0.2s, then StartAnimation and ShowArmature
 * lead into the base dialogue coroutine. Nearly every other override just calls the base. When the
 * story finishes, the whole GameObject is destroyed, so this story runs only once per scene load.
 */
using UnityEngine;
using System.Collections;
using SoundTimeLinePlayer;

namespace Level2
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

            // Destroyed after the base finish logic, so any base completion handling still runs
            // first.
            Destroy(gameObject);
        }
    }
}
