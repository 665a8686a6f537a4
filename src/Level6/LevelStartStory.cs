/*
 * Level6's opening story. It freezes its skeleton on a starting animation in Awake, then follows
 * the usual LevelStoryBase flow: a 0.2 second delay, StartAnimation, ShowArmature and the dialogue
 * coroutine. It destroys its object once the story finishes.
 */
using UnityEngine;
using System.Collections;
using GameUtils;

using DG.Tweening;
using Spine.Unity;

namespace Level6
{
    public class LevelStartStory : LevelStoryBase
    {
        protected override void Awake()
        {
            base.Awake();
            // Sets the animation named 115 on track 0 without looping, and the zero timeScale
            // keeps the skeleton on that pose until timeScale is raised again.
            this.mainSkAnimation.state.SetAnimation(0, "115", false);
            this.mainSkAnimation.timeScale = 0;
        }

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
            // Runs after the base finish so its handling completes before the object is removed.
            Destroy(gameObject);
        }
    }
}
