/*
 * Level5 opening story built on LevelStoryBase, with the same structure as the finishing story:
 * the base start, a 0.2 second DelayCall into StartAnimation, then ShowArmature launching the
 * dialogue coroutine. Every other override defers to the base.
 */
using UnityEngine;
using System.Collections;
using GameUtils;

using DG.Tweening;
using Spine.Unity;

namespace Level5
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
            // Destroying after the base finish means the base runs first; the GameObject is
            // removed at frame end, so a later StartStory cannot reuse it.
            Destroy(gameObject);
        }
    }
}
