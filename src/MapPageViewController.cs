/*
 * Runs the map page's intro and level selection. ShowAnimation either plays the intro coroutine,
 * which Skip can stop, or goes straight to AnimationFinish. AnimationFinish reveals the UI, wires
 * scene clicks and marks one new scene. A click zooms into that scene, and LoadNextLv loads its
 * level using the number kept in m_NextLv.
 */
using System;
using System.Collections;
using GameUtils;
using UnityEngine;

using DG.Tweening;
using Spine.Unity;

public class MapPageViewController : MonoBehaviour
{
    public Transform container;
    public SpriteRenderer maskWhite;
    public ParticleSystem clickParticle;

    [Space]
    public SkeletonAnimation mainSkeleton;

    public SpriteTouch[] sceneTouches;

    private Coroutine showAnimationCoroutine;
    /// <summary>
    /// Level number taken from the clicked scene's name; stays 1 until a click.
    /// </summary>
    int m_NextLv = 1;

    void Awake()
    {

    }

    public void Init()
    {
        // Without the intro the skeleton is held on the standby pose with timeScale 0 until
        // AnimationFinish restores it to 1.
        if (!MapPageManager.EnterFromHomePage)
        {
            mainSkeleton.PlayAnimation("5standby", false);
            mainSkeleton.timeScale = 0;
        }

        UpdateRoomDisplay();
    }

    public void ShowAnimation()
    {
        if (MapPageManager.EnterFromHomePage)
        {
            // Clearing the flag means the intro plays only for the entry that set it; the
            // coroutine is kept so Skip can stop it.
            MapPageManager.EnterFromHomePage = false;
            showAnimationCoroutine = StartCoroutine(ShowAnim());
        }
        else
        {
            AnimationFinish();
        }
    }

    public IEnumerator ShowAnim()
    {
        MapPageManager.Instance.uiController.ShowSkipBtn();

        mainSkeleton.PlayAnimation("1", false);
        AudioManager.Instance.PlaySoundEffect("walk", 1f, 0.5f);
        AudioManager.Instance.PlaySoundEffect("Vo/3", 1f, 2.9f);
        AudioManager.Instance.PlaySoundEffect("Vo/4", 1f, 9.5f);
        AudioManager.Instance.PlaySoundEffect("fly", 1f, 7.0f);
        yield return new WaitForSeconds(mainSkeleton.GetAnimation("1").Duration);

        mainSkeleton.PlayAnimation("2magic2", false);
        AudioManager.Instance.PlaySoundEffect("magmagic1", 1f, 0.5f);
        AudioManager.Instance.PlaySoundEffect("magmagic2", 1f, 2.5f);
        yield return new WaitForSeconds(mainSkeleton.GetAnimation("2magic2").Duration);

        mainSkeleton.PlayAnimation("3out", false);
        AudioManager.Instance.PlaySoundEffect("Vo/5", 1f);
        // Waits 5 seconds less than 3out's length, so 4speak starts before 3out ends; a 7 second
        // clip gives a 2 second wait.
        yield return new WaitForSeconds(mainSkeleton.GetAnimation("3out").Duration - 5.0f);

        mainSkeleton.PlayAnimation("4speak", false);
        AudioManager.Instance.PlaySoundEffect("Vo/6", 1f);
        AudioManager.Instance.PlaySoundEffect("Vo/7", 1f, 3.7f);
        AudioManager.Instance.PlaySoundEffect("walk", 1f, 5.0f);
        yield return new WaitForSeconds(mainSkeleton.GetAnimation("4speak").Duration);

        mainSkeleton.PlayAnimation("5standby", false);
        AnimationFinish();
    }

    void AnimationFinish()
    {
        StartCoroutine(MapPageManager.Instance.uiController.ShowUI());
        MapPageManager.Instance.uiController.HideSkipBtn();

        AudioManager.Instance.StopAll(false);

        mainSkeleton.timeScale = 1;

        foreach (var touch in sceneTouches)
        {
            // Each iteration gets its own touch variable in C# 5 and later, so every listener
            // passes its own scene.
            touch.onClick.AddListener(() =>
            {
                OnSceneClick(touch);
            });
        }
        // Marks only the first scene whose key is missing. With scenes A and B where only A's key
        // is set, B shows its chick and gets key 1, and the break stops the loop.
        for (int i = 0; i < sceneTouches.Length; i++)
        {
            var sceneTouch = sceneTouches[i];
            string key = sceneTouch.name + "scene_enterd";
            if (PlayerPrefs.GetInt(key, -1) == -1)
            {
                sceneTouch.transform.Find("chick").gameObject.SetActive(true);
                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.Save();
                break;
            }

        }

        container.DOScale(Vector3.one * 1.1f, 1f);
    }

    private void UpdateRoomDisplay()
    {
        string[] arr = { "bedroom_2", "bathroom_2", "hall_2", "kitchen_2" };
        // Levels 1 to 4 map to arr[0] to arr[3]: if level 2 is done, bathroom_2 gets -1, otherwise
        // 0.
        for (int i = 1; i < 5; i++)
        {
            if (UnlockManager.instance.GetLevelDone(i))
            {
                mainSkeleton.ChangeSlotDisplay(arr[i - 1], -1);
            }
            else
            {
                mainSkeleton.ChangeSlotDisplay(arr[i - 1], 0);
            }
        }
    }

    public void Skip()
    {
        // Works whether or not the intro coroutine is running; either way it ends on the standby
        // pose and AnimationFinish.
        if (showAnimationCoroutine != null)
        {
            StopCoroutine(showAnimationCoroutine);
        }
        showAnimationCoroutine = null;
        mainSkeleton.PlayAnimation("5standby", false);
        AnimationFinish();
    }

    void Update()
    {

    }

    IEnumerator DelayCallBack(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        if (callback != null)
        {
            callback();
        }
    }

    public void OnSceneClick(SpriteTouch btn)
    {
        btn.transform.Find("chick").gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);

        clickParticle.transform.position = btn.transform.position;
        clickParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/level_button", 1f);


        string levelText = btn.name.LatterPart("_");
        // int.Parse throws if the text LatterPart returns is not an integer.
        m_NextLv = int.Parse(levelText);

        // With the container at the origin and scale 1.1, a scene at (1, 2, 0) reaches about
        // (2.73, 5.45, 0) at scale 3, so the relative move of (-2.73, -5.45, 0) brings it back to
        // the centre.
        Vector3 targetDir = -btn.transform.position * 3.0f / 1.1f;
        container.DOMove(targetDir, 2.0f).SetRelative().SetDelay(0.2f);
        container.DOScale(Vector3.one * 3.0f, 2.0f).SetDelay(0.2f);
        BlockLayer.Show("BlockLayer2");

        // LoadNextLv runs at 1.5 seconds, before the 2.2 second zoom has finished, with input
        // blocked meanwhile.
        StartCoroutine(DelayCallBack(1.5f, () =>
         {
             LoadNextLv();

         }));
    }

    private void LoadNextLv()
    {
        // Numbers 1 to 4 pick Level1 to Level4; any other number loads Level1 while currentLv
        // still records that number.
        string sceneName = "Level1";
        if (m_NextLv == 1)
        {
            sceneName = "Level1";
        }
        else if (m_NextLv == 2)
        {
            sceneName = "Level2";
        }
        else if (m_NextLv == 3)
        {
            sceneName = "Level3";
        }
        else if (m_NextLv == 4)
        {
            sceneName = "Level4";
        }

        UnlockManager.currentLv = m_NextLv;
        var loading = Loading.Create(sceneName, 1f);
        loading.OnLoadStart += (Loading obj) =>
        {

            if (!PluginManager.Instance.IsAdRemovedByIAP && m_NextLv != 1)

                PluginManager.Instance.adsPlugin.ShowAd(2722);
        };
        BlockLayer.Remove();


    }

    void OnEnable()
    {
        //event_unlock_content
        Messenger.AddListener("event_unlock_content", UnlockToolsAndDecoras);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_content", UnlockToolsAndDecoras);
    }

    private void UnlockToolsAndDecoras()
    {

    }


}
