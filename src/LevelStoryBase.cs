/*
 * StartStory resets both skip flags and calls ReadData, which subclasses override; nothing in this
 * class starts the StartDialogue coroutine. Skip ends only the current line, while SkipAll ends
 * the loop. OnStoryEnd is raised when the lines run out and also after SkipAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameUtils;
using SoundTimeLinePlayer;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays SoundDatas line by line: the voice through AudioManager and the animation on every
/// skeleton of the story that has it, each line lasting as long as the longer of the two.
/// </summary>
public class LevelStoryBase : MonoBehaviour
{
    public SkeletonAnimation mainSkAnimation;
    public List<SkeletonAnimation> _skAnimations = new List<SkeletonAnimation>();
    public List<TimeLineData> SoundDatas = new List<TimeLineData>();

    public event Action OnStoryEnd;
    public event Action<SkeletonAnimation, string> OnPlayAnimationCallBack;

    bool m_SkipLine;
    bool m_SkipAll;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    public virtual void StartStory()
    {
        m_SkipLine = false;
        m_SkipAll = false;
        ReadData();
    }

    protected virtual void ReadData()
    {
    }

    protected virtual void OnInteraction(SpriteTouch touch)
    {
    }

    protected virtual IEnumerator StartDialogue()
    {
        for (int i = 0; i < SoundDatas.Count && !m_SkipAll; i++)
        {
            var data = SoundDatas[i];
            // This flag is reset for each line, so a Skip during one line ends only that line.
            m_SkipLine = false;
            // An empty filePath plays no voice, and the line's length then comes from the
            // animation alone.
            var voice = string.IsNullOrEmpty(data.filePath) ? null : AudioManager.Instance.PlaySoundEffect(data.filePath);
            CheckRoleAnimation(data);
            // For example, a 2.4 s voice with a 3.0 s animation waits 3.0 s. With neither a voice
            // nor an animation the length is 0, and the line passes without yielding a frame.
            float length = Math.Max(voice ? voice.clip.length : 0f, AnimationLength(data.animation));
            for (float t = 0; t < length && !m_SkipLine && !m_SkipAll; t += Time.deltaTime)
            {
                yield return null;
            }
            // The voice is stopped only when the line was cut short; otherwise it has already
            // played to its end.
            if (voice && (m_SkipLine || m_SkipAll))
                voice.Stop();
        }
        OnStoryFinish();
    }

    protected virtual void CheckRoleAnimation(TimeLineData data)
    {
        foreach (var skeleton in Skeletons(data.animation))
        {
            skeleton.timeScale = 1;
            skeleton.PlayAnimation(data.animation);
            if (OnPlayAnimationCallBack != null)
                OnPlayAnimationCallBack(skeleton, data.animation);
        }
    }

    float AnimationLength(string animationName)
    {
        float length = 0;
        foreach (var skeleton in Skeletons(animationName))
            length = Math.Max(length, skeleton.GetAnimation(animationName).Duration);
        return length;
    }

    /// <summary>
    /// An empty name gives an empty list, so nothing plays and the length is 0. The main skeleton
    /// comes first. A skeleton that is also listed in _skAnimations appears twice and is played
    /// twice.
    /// </summary>
    List<SkeletonAnimation> Skeletons(string animationName)
    {
        var skeletons = new List<SkeletonAnimation>();
        if (string.IsNullOrEmpty(animationName))
            return skeletons;
        if (mainSkAnimation)
            skeletons.Add(mainSkAnimation);
        skeletons.AddRange(_skAnimations);
        return skeletons.FindAll(s => s.GetAnimation(animationName) != null);
    }

    public virtual void Skip()
    {
        // The wait loop in StartDialogue sees this flag on its next frame.
        m_SkipLine = true;
    }

    public virtual void SkipAll()
    {
        m_SkipAll = true;
    }

    protected virtual void OnStoryFinish()
    {
        if (OnStoryEnd != null)
            OnStoryEnd();
    }

    protected IEnumerator DelayCall(float delay, Action callBack)
    {
        return Util.DelayCall(delay, callBack);
    }
}
