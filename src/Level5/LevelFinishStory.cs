/*
 * Plays the Level5 finishing story through LevelStoryBase and then destroys its own object.
 * StartStory starts the base story and schedules StartAnimation after 0.2 seconds, which reaches
 * StartDialogue through ShowArmature. All other overrides just call the base.
 */
using UnityEngine;
using System.Collections;
using GameUtils;

using DG.Tweening;
using Spine.Unity;

namespace Level5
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

        void ShowArmature()
        {
            StartCoroutine(StartDialogue());

        }

        protected override IEnumerator StartDialogue()
        {

            // Not an iterator itself, so it hands back the base coroutine unchanged.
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
            // The object goes only after base.OnStoryFinish has run its finishing work.
            Destroy(gameObject);
        }
    }
}
