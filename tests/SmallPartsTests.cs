/*
 * Small component tests, each on its own Driver.Reset world. Prefab-based parts are built from
 * bare GameObjects, registered as resources, then shown, and their timing is checked in simulated
 * seconds. The other tests cover Spine animation callbacks, nested Director pause and resume
 * through Messenger, Scheduler repeat counts and pausing, and TriggerTarget forwarding a 2D
 * trigger.
 */
using System.Collections.Generic;
using GameUtils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallPartsTests
{
    /// <summary>
    /// Makes a 100 by 100 rect. Under the 0.01-scaled canvas it is one world unit wide, which is
    /// what the tap positions rely on.
    /// </summary>
    static T Ui<T>(string name, Transform parent, Vector3 localPos) where T : Component
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        rect.localPosition = localPos;
        rect.sizeDelta = new Vector2(100, 100);
        return rect.gameObject.AddComponent<T>();
    }

    static void Setup()
    {
        Driver.Reset();
        new GameObject("Canvas") { tag = "Canvas" }.transform.localScale = Vector3.one * 0.01f;
    }

    [Fact]
    public void LoadingMaskFadesInFillsShrinksAndGoes()
    {
        Setup();
        var prefab = Driver.Asset("LoadingMask");
        var mask = prefab.AddComponent<LoadingMask>();
        mask.maskImage = Ui<Image>("Mask", prefab.transform, Vector3.zero);
        mask.maskImage.color = Color.clear;
        mask.displayImage = Ui<Image>("Display", prefab.transform, Vector3.zero);
        mask.displayImage.fillAmount = 0;
        Driver.RegisterResource("LoadingMask", prefab);
        var log = new List<string>();

        // Both callbacks log Time.time, so the gap between show and hide can be measured.
        var shown = LoadingMask.Show(() => log.Add("show " + Time.time), () => log.Add("hide " + Time.time));
        Assert.True(Driver.RunUntil(() => log.Count == 1, 1f));
        Assert.Equal(1f, shown.maskImage.color.a, 2);
        Assert.True(Driver.RunUntil(() => log.Count == 2, 3f));
        Assert.Equal(1f, shown.displayImage.fillAmount, 2);
        Assert.Equal(Vector3.zero, shown.displayImage.transform.localScale);
        // Reads the times back from the log. For example "show 1" and "hide 3.5" differ by 2.5,
        // which is inside the range.
        Assert.InRange(float.Parse(log[1].Split(' ')[1]) - float.Parse(log[0].Split(' ')[1]), 2.4f, 2.6f);
        Driver.Run(0.2f);
        // A destroyed UnityEngine.Object compares equal to null with ==, which Assert.Null would
        // not detect.
        Assert.True(shown == null);
        Assert.Empty(Driver.Errors);
    }

    [Fact]
    public void EndPopupTypesEachLineWithItsVoiceThenTheNextButtonFinishes()
    {
        Setup();
        var host = new GameObject("PageManager");
        // The host is built while inactive, so Awake waits until the controller fields are set.
        // Disabling the page keeps its Start and Update from running, and the controllers object
        // stays inactive.
        host.SetActive(false);
        var page = host.AddComponent<Level1.LevelPageManager>();
        var controllers = new GameObject("Controllers");
        controllers.SetActive(false);
        page.baseGameUIController = controllers.AddComponent<Level1.GameUIController>();
        page.baseGameViewController = controllers.AddComponent<Level1.GameViewController>();
        page.enabled = false;
        host.SetActive(true);

        var prefab = Driver.Asset("EndPopup");
        var popup = prefab.AddComponent<EndPopup>();
        popup.bgImage = Ui<Image>("Bg", prefab.transform, Vector3.zero);
        popup.bgImage.color = Color.clear;
        popup.mainArmature = Ui<Bone2D.Armature>("Armature", prefab.transform, Vector3.zero);
        popup.mainArmature.gameObject.AddComponent<Animator>().runtimeAnimatorController = Driver.Controller(Driver.Clip("idle", 1f), Driver.Clip("2work", 1f));
        popup.textGroup = new List<Text> { Ui<Text>("T1", prefab.transform, new Vector3(0, 100, 0)), Ui<Text>("T2", prefab.transform, new Vector3(0, 200, 0)) };
        popup.textStringGroup = new List<string> { "Well done", "See you" };
        popup.soundsGroup = new List<AudioClip> { Resources.Load<AudioClip>("Vo/a"), Resources.Load<AudioClip>("Vo/b") };
        popup.nextButton = Ui<Image>("Next", prefab.transform, new Vector3(0, -200, 0)).gameObject.AddComponent<UITouchScale>();
        Driver.RegisterResource("EndPopup", prefab);

        var shown = EndPopup.Show();
        int finished = 0;
        shown.OnFinished += () => finished++;
        var texts = shown.GetComponentsInChildren<Text>();
        Driver.Run(1.2f);
        // After 1.2 s the background has reached half alpha, but typing has not begun.
        Assert.Equal(0.5f, shown.bgImage.color.a, 2);
        Assert.Equal("", texts[0].text);
        Driver.Run(0.5f);
        // The voice plays through AudioManager's source, not a source on the popup, starting with
        // the first clip.
        Assert.True(shown.GetComponent<AudioSource>() == null);
        Assert.True(AudioManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Vo/a", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        // The second line finishes typing within 3 s, and the first line keeps its full text.
        Assert.True(Driver.RunUntil(() => texts[1].text == "See you", 3f));
        Assert.Equal("Well done", texts[0].text);
        Driver.Run(0.4f);
        Assert.InRange(shown.nextButton.transform.localScale.x, 1f, 1.2f);
        Assert.NotNull(GameObject.Find("QuanpingsmallParticle"));

        // A world y of -2 is the next button's local y of -200 at the canvas's 0.01 scale.
        Driver.Tap(new Vector3(0, -2, 0));
        Driver.Run(0.6f);
        Assert.Equal(1, finished);
        // One tap finishes the popup once and shrinks the next button to zero.
        Assert.Equal(Vector3.zero, shown.nextButton.transform.localScale);
        Assert.Empty(Driver.Errors);
    }

    [Fact]
    public void SkeletonCallbackRunsOnceForTheAnimationThatEndsAndMayChainTheNext()
    {
        Driver.Reset();
        var role = new GameObject("Role").AddComponent<Spine.Unity.SkeletonAnimation>();
        role.SetSkeletonData(Kit.Skeleton("1", "2", "3"));
        var heard = new List<string>();
        // This callback never runs, because "2" replaces "1" after 0.5 s, before "1" ends.
        role.PlayAnimation("1", () => heard.Add("1"));
        Driver.Run(0.5f);
        role.PlayAnimation("2", () => { heard.Add("2"); role.PlayAnimation("3", () => heard.Add("3")); });
        Driver.Run(2.5f);
        // This overload takes no callback, and the earlier callbacks must not run again.
        role.PlayAnimation("1", false);
        Driver.Run(1.5f);
        Assert.Equal(new[] { "2", "3" }, heard);
        Assert.Empty(Driver.Errors);
    }

    class TestDirector : Director
    {
        public List<string> heard = new List<string>();
        public override void OnDirectorPause() { heard.Add("pause"); }
        public override void OnDirectorResume() { heard.Add("resume"); }
    }

    [Fact]
    public void DirectorHearsOnlyTheOuterPauseAndResumeWhileEnabled()
    {
        Driver.Reset();
        var director = new GameObject("Director").AddComponent<TestDirector>();
        Messenger.Broadcast(Director.EVENT_PAUSE);
        Messenger.Broadcast(Director.EVENT_PAUSE);
        Messenger.Broadcast(Director.EVENT_RESUME);
        // Pauses nest: only the first pause and the matching final resume reach the hooks.
        Assert.Equal(new[] { "pause" }, director.heard);
        Messenger.Broadcast(Director.EVENT_RESUME);
        Assert.Equal(new[] { "pause", "resume" }, director.heard);

        // Once disabled, the director hears neither event.
        director.enabled = false;
        Messenger.Broadcast(Director.EVENT_PAUSE);
        Messenger.Broadcast(Director.EVENT_RESUME);
        Assert.Equal(2, director.heard.Count);
    }

    [Fact]
    public void SchedulerRunsEveryFrameEveryIntervalOrSoManyTimesAndPauses()
    {
        Driver.Reset();
        int frames = 0, ticks = 0, times = 0, replaced = 0;
        Scheduler.Instance.Schedule("frame", () => frames++);
        Scheduler.Instance.Schedule("tick", 0.5f, () => ticks++);
        Scheduler.Instance.Schedule("times", 0.25f, 3, () => replaced++);
        // The same key replaces the earlier entry, so replaced stays 0.
        Scheduler.Instance.Schedule("times", 0.25f, 3, () => times++);
        Assert.NotNull(GameObject.Find("[Scheduler]"));
        // Eight 0.25 s steps give 8 frames, 4 ticks every 0.5 s, and 3 runs for the limited entry,
        // which then stops.
        for (int i = 0; i < 8; i++) Driver.Step(0.25f);
        Assert.Equal((8, 4, 3, 0), (frames, ticks, times, replaced));

        Scheduler.Instance.Pause();
        // While paused, a further simulated second adds nothing.
        Driver.Run(1f, 0.25f);
        Assert.Equal((8, 4), (frames, ticks));
        Scheduler.Instance.Resume();
        Driver.Run(1f, 0.25f);
        // After resuming, one second adds 4 frames and 2 ticks, while the exhausted entry stays at
        // 3.
        Assert.Equal((12, 6, 3), (frames, ticks, times));
        Scheduler.Instance.Schedule("times", 0.25f, 1, () => times++);
        Driver.Run(1f, 0.25f);
        Assert.Equal(4, times);
    }

    [Fact]
    public void TriggerTargetForwardsABodyEnteringItsTrigger()
    {
        Driver.Reset();
        var target = new GameObject("Target");
        // Two default one-unit boxes whose centres start 2 apart touch only after the item falls
        // one unit.
        target.AddComponent<BoxCollider2D>().isTrigger = true;
        var hits = new List<Collider2D>();
        target.AddComponent<TriggerTarget>().OnTriggerEnter += hits.Add;
        var item = new GameObject("Item");
        item.transform.position = new Vector3(0, 2, 0);
        var itemCollider = item.AddComponent<BoxCollider2D>();
        item.AddComponent<Rigidbody2D>();
        Driver.Run(0.3f);
        // After 0.3 s the item has not fallen far enough, and after a further second it has
        // entered exactly once.
        Assert.Empty(hits);
        Driver.Run(1f);
        Assert.Equal(new[] { itemCollider }, hits);
    }
}
