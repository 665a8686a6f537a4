/*
 * Plays the hall level and its piano minigame. Hall builds the scene and stores the controller in
 * the static game field that PlayNote reads. It registers the piano repair popup, the tune chooser
 * and two congratulation popups. StartHall resets the Driver, loads Level3 and waits until the
 * lamp's rotate click exists, input is free and the start story is gone. The first fact runs every
 * task, through the gift box, the piano leg, the repair and a perfect tune, to the map; the second
 * skips straight to choosing a tune and checks how taps at three note distances are judged.
 */
using System;
using System.Linq;
using Bone2D;
using UnityEngine;
using Xunit;
using static Kit;

public class Level3Tests
{
    /// <summary>
    /// Static so PlayNote can reach the piano game; each Hall call reassigns it.
    /// </summary>
    static Level3.GameViewController game;

    static void Hall(Transform canvas)
    {
        var ui = UI<Level3.GameUIController>(canvas, new[] { "BgClickItem", "PianoClickItem" }, new[] { "BgIcons" });
        foreach (var name in new[] { "ShovelTool", "MopTool", "KettleTool", "HandkerchiefTool", "ScrubbrushTool" })
            Tool(ui.transform, name);
        Tool(ui.transform, "AxeTool", 800, 0, "2work", "1standby");
        Tool(ui.transform, "CleanerTool", 800, 0, "2work", "1standby");
        // The progress image ignores raycasts and is handed to the piano game as its progress bar.
        var progress = Rect("PianoProgress", ui.transform, 0, 330).GetComponent<UnityEngine.UI.Image>();
        progress.raycastTarget = false;

        var view = Go("GameView");
        var hall = Armature("Hall", view.transform);
        var bone = Go("lamp_bone", hall.transform, -2.5f, 2);
        bone.transform.localEulerAngles = new Vector3(0, 0, 20);
        Slot(hall, "lamp_rotate", -2.5f, 2).inheritSlot = Go("lamp_ik", bone.transform).transform;
        Slot(hall, "axe_ice_remove_1", -2.5f, -1, 3);
        Slot(hall, "water_remove_1", -1, -1);
        Slot(hall, "ground_dirty_remove_1", 0.5f, -1);
        Slot(hall, "flowers_swap_1", 2, -1);
        Slot(hall, "towel_dirty_remove_1", 3.5f, -1);
        Slot(hall, "brush_swap_1", -1, 0.8f);
        Slot(hall, "bg", 0, 0, 3);
        var generator = Generate(view.transform, hall);
        view.SetActive(false);

        game = view.AddComponent<Level3.GameViewController>();
        game.mainArmature = hall;
        game.container = view.transform;
        game.generator = generator;
        game.outLineMat = new Material();
        var skeleton = Skeleton("1start", "9end");
        game.startStory = Story<Level3.LevelStartStory>(view.transform, skeleton, ("Vo/30", "1start"));
        game.finishStory = Story<Level3.LevelFinishStory>(view.transform, skeleton, ("Vo/36", "9end"));
        game.finishStory.gameObject.SetActive(true);
        game.playPianoTouch = Go("PlayPiano", view.transform).AddComponent<SpriteTouch>();

        game.piano = Armature("Piano", view.transform, 1.5f, 2.2f);
        Slot(game.piano, "piano", 0, 0);
        var leg = Slot(game.piano, "piano_leg", 1.5f, 0);
        // The leg slot starts half transparent, and the first fact asserts it is white once the
        // part is placed.
        leg.color = new Color(1, 1, 1, 0.5f);
        Target("piano_leg_target", leg.transform, 0, 0, 0.8f);

        // The gift box starts at x 6.68; the test waits for it to come in below 0 and asserts it
        // stops at x -1.
        game.giftBox = Go("GiftBox", view.transform, 6.68f, -2.3f).transform;
        game.giftBox.gameObject.AddComponent<SpriteTouch>();
        game.giftBox.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.2f);
        Go("box_shadow", game.giftBox).AddComponent<SpriteRenderer>();
        // Display switches between the closed and open box, and the draggable parts sit under the
        // open one.
        var box = Go("Display", game.giftBox).AddComponent<DisplayGameObjects>().transform;
        Go("box_close", box).AddComponent<SpriteRenderer>();
        var open = Go("box_open", box).transform;
        Go("Box", open).AddComponent<SpriteRenderer>();
        game.pianoPartParent = Go("Parts", open, 0, 0.3f).transform;
        var part = Go("piano_leg", game.pianoPartParent);
        part.AddComponent<SpriteRenderer>();
        part.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        var body = part.AddComponent<Rigidbody2D>();
        // A kinematic body ignores its 0.1 gravity scale, so the part stays put until something
        // moves it.
        body.bodyType = RigidbodyType2D.Kinematic;
        body.gravityScale = 0.1f;
        part.AddComponent<SpriteDrag>();
        part.AddComponent<SpriteDragHoverListener>();

        var piano = Go("PianoGame", view.transform, 0, 0, false);
        var keys = Armature("Keys", piano.transform);
        // Seven keys at x -3 to 3, each with a collider, a SpriteTouch and a Display child.
        for (int i = 1; i <= 7; i++)
        {
            var key = Go("key_" + i, Slot(keys, "keyslot_" + i, i - 4, -1.6f).transform);
            key.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
            key.AddComponent<SpriteTouch>();
            Go("Display", key.transform).AddComponent<SpriteRenderer>();
        }
        game.pianoGame = piano.AddComponent<PlayPianoGame>();
        game.pianoGame.dropPrefab = Driver.Asset("Note").transform;
        game.pianoGame.dropPrefab.gameObject.AddComponent<SpriteRenderer>();
        game.pianoGame.playStatePrefab = Driver.Asset("PlayState").transform;
        game.pianoGame.playStatePrefab.gameObject.AddComponent<DisplayGameObjects>();
        // The prefab gets one child per PlayEffectState name, so the name of the shown child is
        // the judgement PlayNote returns.
        foreach (var state in Enum.GetNames(typeof(PlayPianoGame.PlayEffectState)))
            Go(state, game.pianoGame.playStatePrefab);
        game.pianoGame.playProgress = progress;
        Page<Level3.LevelPageManager>(ui, game);

        var fix = Popup<FixPianoPopupController>("FixPianoPopup");
        fix.mainArmature = Armature("PianoInside", fix.transform);
        fix.wrenchTool = Tool(fix.transform, "WrenchTool", -150, -250);
        fix.wrenchTool.colliders = new Collider2D[] { Target("screw_1_target", Slot(fix.mainArmature, "screw_1", -200, 0).transform, 0, 0, 100) };
        fix.stringTool = Tool(fix.transform, "StringTool", 150, -250);
        fix.stringTool.colliders = new Collider2D[] { Target("string_1_target", Slot(fix.mainArmature, "string_1", 200, 0).transform, 0, 0, 100) };
        var choose = Popup<ChooseMusicPopupController>("ChooseMusicPopup");
        choose.doneParticle = Go("Done", choose.transform).AddComponent<ParticleSystem>();
        choose.musicParent = Rect("Musics", choose.transform, 0, 0, false, 800);
        var musics = Enum.GetNames(typeof(PianoMusics.Music));
        // One touch-scaled rect per Music name, 200 units apart starting at -300; ChooseTune taps
        // it by that name.
        for (int i = 0; i < musics.Length; i++)
            Rect(musics[i], choose.musicParent, 200 * i - 300, 0).gameObject.AddComponent<UITouchScale>();
        foreach (var name in new[] { "CongratulationPopUp1", "CongratulationPopUp2" })
        {
            var popup = Popup<CongratulationPopUpController>(name);
            popup.btnYes = Rect("Again", popup.transform, -150, -100).gameObject.AddComponent<UnityEngine.UI.Button>();
            popup.btnNo = Rect("Finish", popup.transform, 150, -100).gameObject.AddComponent<UnityEngine.UI.Button>();
        }
    }

    static void StartHall()
    {
        Driver.Reset();
        Driver.Trace = Environment.GetEnvironmentVariable("TRACE") == "1";
        Level("Level3", Hall);
        Loading.Create("Level3", 0f);
        // Also waits for LevelStartStory to be gone, not just for input to be free.
        Until(() => GameObject.Find("lamp_rotate_rotateclick") && !Blocked && !GameObject.Find("LevelStartStory"));
    }

    /// <summary>
    /// The distance between a key's first two children; a key with fewer than two children gives
    /// float.MaxValue, which falls in no band.
    /// </summary>
    static float NoteDistance(Transform key) =>
        key.childCount > 1 ? Vector2.Distance(key.GetChild(0).position, key.GetChild(1).position) : float.MaxValue;

    static string PlayNote(float from, float to)
    {
        Transform key = null;
        // A null keys array is read as empty. Polls until some key's distance lies in [from, to),
        // and keeps that key for the tap.
        Until(() => (key = (game.pianoGame.keys ?? new SpriteTouch[0]).Select(k => k.transform).FirstOrDefault(k => NoteDistance(k) >= from && NoteDistance(k) < to)) != null);
        Driver.Tap(key.position);
        // Collects the PlayState objects and joins the name of each one's shown child, giving for
        // example Perfect.
        var shown = UnityEngine.Object.FindObjectsOfType<DisplayGameObjects>().Where(d => d.name.StartsWith("PlayState"));
        return string.Join(",", shown.Select(d => d.transform.GetChild(d.displayIndex).name));
    }

    static void ChooseTune(string tune)
    {
        Shown(tune);
        Tap(At(tune));
    }

    [Fact]
    public void HallPlaysFromLoadingToTheMapWithLevelThreeDone()
    {
        StartHall();
        // The box waits hidden, its parts wired, until the piano button or the next step shows it.
        game.giftBox.gameObject.SetActive(false);
        Tap(At("lamp_rotate_rotateclick"));
        // The axe and the shovel both work the ice target; the third value is the wiggle count
        // passed to Drag.
        foreach (var (tool, target, wiggles) in new[] { ("AxeTool", "axe_ice_remove_1_target", 2), ("ShovelTool", "axe_ice_remove_1_target", 30),
            ("MopTool", "water_remove_1_target", 40), ("CleanerTool", "ground_dirty_remove_1_target", 2), ("KettleTool", "flowers_swap_1_target", 40),
            ("HandkerchiefTool", "towel_dirty_remove_1_target", 40), ("ScrubbrushTool", "brush_swap_1_target", 30) })
        {
            Driver.Run(2f);
            Until(() => !Blocked && At(tool).x < 4);
            Drag(At(tool), At(target), wiggles);
        }
        // After the axe and shovel the ice slot shows display 1.
        Assert.Equal(1, GameObject.Find("axe_ice_remove_1").GetComponent<Slot>().displayIndex);

        Decorate("Bg");
        Assert.Equal(2, GameObject.Find("bg").GetComponent<Slot>().displayIndex);
        Tap(At("PianoClickItem"));
        Until(() => !Blocked && At("GiftBox").x < 0);
        Tap(At("NextBtn"));
        // Three taps on the gift box, each after it is back at x -1 (to three decimals) with input
        // free.
        for (int i = 0; i < 3; i++)
        {
            Until(() => !Blocked && At("GiftBox").x < 0);
            Assert.Equal(-1f, At("GiftBox").x, 3);
            Tap(At("GiftBox"));
        }
        var part = game.pianoPartParent.GetChild(0);
        // The part can be dragged only once its SpriteDrag has touch enabled.
        Until(() => part.GetComponent<SpriteDrag>().touchEnable && !Blocked);
        Drag(part.position, At("piano_leg_target"));

        Assert.Equal(Color.white, game.piano.GetSlot("piano_leg").color);
        Shown("WrenchTool");
        Drag(At("WrenchTool"), At("screw_1_target"));
        Shown("StringTool");
        Drag(At("StringTool"), At("string_1_target"));

        ChooseTune("LittleLamb");
        // Seven taps with notes closer than 0.15 are all judged Perfect; the score of 1 leads to
        // CongratulationPopUp1 and its Finish button.
        for (int i = 0; i < 7; i++)
            Assert.Equal("Perfect", PlayNote(0, 0.15f));
        Shown("Finish");
        Assert.NotNull(GameObject.Find("CongratulationPopUp1(Clone)"));
        Assert.Equal(1f, game.pianoGame.Score);
        Tap(At("Finish"));
        Until(() => Driver.LoadedScene == "MapPage");

        Assert.True(UnlockManager.instance.GetLevelDone(3));
        Assert.Equal(2, AdsManager.Instance.Shown);
        Assert.Empty(Driver.Errors);
    }

    [Fact]
    public void PianoJudgesPerfectGoodAndMissAndALowScoreGetsTheSecondCongratulation()
    {
        StartHall();
        // Calls the controller's OnFixPianoDone directly, skipping the box, the leg and the
        // repair.
        game.SendMessage("OnFixPianoDone", (object)null);
        ChooseTune("LittleLamb");
        // As asserted, a distance under 0.15 gives Perfect, 0.3 to 0.45 gives Good, and 0.6 to 1.5
        // gives Miss.
        Assert.Equal("Perfect", PlayNote(0, 0.15f));
        Assert.Equal("Good", PlayNote(0.3f, 0.45f));
        Assert.Equal("Miss", PlayNote(0.6f, 1.5f));
        Shown("Again");
        Assert.NotNull(GameObject.Find("CongratulationPopUp2(Clone)"));
        // After these three taps the score is 1/7, and the second congratulation popup shows
        // Again.
        Assert.Equal(1 / 7f, game.pianoGame.Score);

        Tap(At("Again"));
        // Choosing None after Again deactivates the piano game, and the level still ends on the
        // map with level three done.
        ChooseTune("None");
        Assert.False(game.pianoGame.gameObject.activeSelf);
        Until(() => Driver.LoadedScene == "MapPage");
        Assert.True(UnlockManager.instance.GetLevelDone(3));
        Assert.Empty(Driver.Errors);
    }
}
