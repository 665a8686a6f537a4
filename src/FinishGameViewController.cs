/*
 * Plays the finishing page's closing story and then a summary, and hands completion to
 * FinishPageManager. After ShowStory's 0.1 second delay the story starts. When it ends, the
 * caller's callback runs and the summary appears. Finishing or skipping the summary both lead to
 * OnGameDone, which asks FinishPageManager to save progress and return to the map.
 */
using System;
using GameUtils;
using UnityEngine;

using DG.Tweening;
using Spine.Unity;
using Level6;

public class FinishGameViewController : BaseView
{
    [Space]
    public LevelStartStory story;
    public SummaryDisplayUI nextSummary;

    void Start()
    {

    }

    public void ShowStory(Action callBack)
    {
        // callBack (the caller's UI reveal) runs when the story ends, as in Levels 1-4.
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                callBack();
                ShowNextSummary();
            };
        }));
    }

    void ShowNextSummary()
    {
        // Finishing and skipping end the game the same way.
        nextSummary.OnFinished += () =>
        {
            OnGameDone();
        };
        nextSummary.OnSkiped += () =>
        {
            OnGameDone();
        };
        nextSummary.gameObject.SetActive(true);
        nextSummary.Show();
    }
    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    private void ShowMagicParticle()
    {
        var temp = Resources.Load<Transform>("MagicParticle");
        var magicParticles = Instantiate(temp);
        magicParticles.gameObject.SetActive(true);
    }

    public void OnGameDone()
    {


        Level6.FinishPageManager.Instance.SetLevelComplete();
    }


}
