/*
 * Plays the level's closing story. StartStory waits 0.2 seconds through the base DelayCall
 * coroutine, then StartAnimation and ShowArmature start the base StartDialogue coroutine. Every
 * other override only forwards to LevelStoryBase. When the base reports the story finished, the
 * object destroys itself, so each instance plays its story once.
 */
using UnityEngine;
using System.Collections;
using GameUtils;

namespace Level3
{
    public class LevelFinishStory : LevelStoryBase
    {
        #region Public Mehtods
        protected override void Start ()
        {
            base.Start();
        }

        public override void StartStory ()
        {
            base.StartStory();
            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData ()
        {
            base.ReadData ();
        }

        protected override void OnInteraction (SpriteTouch touch)
        {
            base.OnInteraction (touch);
        }
        #endregion

        #region Intro

        void StartAnimation ()
        {
            ShowArmature();
        }

        void ShowArmature ()
        {
            StartCoroutine(StartDialogue());

        }

        #endregion

        #region Dialogue
        protected override IEnumerator StartDialogue ()
        {
            return base.StartDialogue ();
        }

        protected override void CheckRoleAnimation (SoundTimeLinePlayer.TimeLineData data)
        {
            base.CheckRoleAnimation (data);
        }
        #endregion
        public override void Skip ()
        {
            base.Skip ();
        }

        public override void SkipAll ()
        {
            base.SkipAll ();
        }

        protected override void OnStoryFinish ()
        {
            base.OnStoryFinish ();
            // Destroy comes after the base finish handling, so that handling still runs on a live
            // object; Unity removes the object at the end of the frame.
            Destroy (gameObject);
        }
    }
}
