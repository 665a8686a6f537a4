/*
 * Level5 game view: it has no opening story, offers zooms on the container and background, and
 * ends the game shortly after all tools are done. ShowStory calls its callback at once, so
 * LevelPageManager reveals the UI right after preloading.
 */
using System;
using GameUtils;
using UnityEngine;

using DG.Tweening;
using Spine.Unity;
using System.Collections;

namespace Level5
{
    public class GameViewController : BaseGameViewController
    {
        private void Start()
        {

        }


        public void ShowStory(Action callBack)
        {
            callBack();
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }


        /// <summary>
        /// A quick 0.4 second zoom to scale 1.5, moving to (-0.31, 2.64); it has no completion
        /// callback.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }


        /// <summary>
        /// Over 2 seconds the container scales to 1.3 and moves to (0.2, -0.5), while the
        /// background scales to 1.2 and moves to (0.2, 0.5). The optional callback fires when the
        /// container's move completes.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float during = 2;
            Ease ease = Ease.OutQuad;
            container.DOScale(1.3f, during).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), during, false).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            this.bg.DOScale(1.2f, during).SetEase(ease);
            this.bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), during).SetEase(ease);
        }


        /// <summary>
        /// Returns container and background to scale 1 at the local origin over 1.2 seconds,
        /// undoing either zoom-in.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float during = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1, during).SetEase(ease);
            container.DOLocalMove(Vector3.zero, during, false).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            this.bg.DOScale(1, during).SetEase(ease);
            this.bg.DOLocalMove(Vector3.zero, during).SetEase(ease);

        }




        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());

        }


        IEnumerator StartFinishStory()
        {
            yield return new WaitForSeconds(0.7f);
            OnGameDone();
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }
}
