/*
 * Plays the bathroom level from loading to the map. Bathroom builds the scene: UI tools plus an
 * inactive bath bar carrying the shower and bubble tools, and a Room armature under a Container.
 * It adds four SpriteTouch points that start the toilet, washbasin, bathtub and wall tasks,
 * close-up armatures for those areas and the bath, and a JigsawWallPopup prefab. The helpers
 * Offered, Use, HoldOn and Press wrap the waits a step needs before it drags or taps. The test
 * runs the tasks in a fixed order and checks slot display indices along the way.
 */
using UnityEngine;
using Xunit;
using static Kit;

public class Level2Tests
{
    /// <summary>
    /// A Kit Target with a SpriteTouch added, so Press can check its touchEnable and tap it.
    /// </summary>
    static SpriteTouch Touch(string name, Transform parent, float x, float y) =>
        Target(name, parent, x, y).gameObject.AddComponent<SpriteTouch>();

    static ParticleSystem Particle(string name, Transform parent) => Go(name, parent).AddComponent<ParticleSystem>();

    static void Bathroom(Transform canvas)
    {
        var ui = UI<Level2.GameUIController>(canvas, new[] { "LandClickItem" }, new[] { "LandIcons" });
        foreach (var name in new[] { "ShovelTool", "BroomTool", "MopTool", "BrushTool", "Cleanser1Tool", "Sponge1Tool", "Brush1Tool",
            "Cleanser2Tool", "Brush2Tool", "Sponge2Tool", "Handkerchief2Tool", "Cleanser3Tool", "Brush3Tool", "Handkerchief3Tool" })
            Tool(ui.transform, name);
        // The bath bar starts inactive at y -480 and carries the shower and bubble tools; the
        // bubble tool is inactive too.
        ui.bathUI = Rect("BathUI", ui.transform, 0, -480, false);
        var shower = Tool(ui.bathUI, "ShowerTool", 300, -200);
        shower.dragingParticle = Particle("Drops", shower.transform);
        var bubble = Tool(ui.bathUI, "BubbleTool", 100, -200);
        bubble.hoverParticle = Particle("Foam", bubble.transform);
        bubble.gameObject.SetActive(false);

        var view = Go("GameView");
        var container = Go("Container", view.transform).transform;
        var room = Armature("Room", container);
        Slot(room, "waste_throw_1", -4, -3);
        Slot(room, "cup_drag_1", -2.5f, -3);
        Slot(room, "cup_1", -1, -3).color = Color.clear;
        var bone = Go("towel_bone", room.transform, 1, -3);
        bone.transform.localEulerAngles = new Vector3(0, 0, 30);
        // The towel slot inherits from a child of a bone tilted 30 degrees, and tapping its rotate
        // click is one of the tasks.
        Slot(room, "towel_rotate_1", 1, -3).inheritSlot = Go("towel_ik", bone.transform).transform;
        Slot(room, "snow_remov_1", -4, 0);
        Slot(room, "dust_swap_1", -2, 0);
        Slot(room, "water_remov_1", 0, 0);
        Slot(room, "fissure_remov_1", 2, 0);
        Slot(room, "fissure_remove_1", 4, 0);
        Slot(room, "closestooldust_swap", -1, 3);
        Slot(room, "washbasindust_swap", 1, 3);
        Slot(room, "bathtubdust_swap", 3, 3);
        Slot(room, "land_1", 3, -3, 3);
        var generator = Generate(view.transform, room);
        // The view stays inactive until the controller is wired, so its Awake sees the fields.
        view.SetActive(false);

        var game = view.AddComponent<Level2.GameViewController>();
        game.container = container;
        game.mainArmature = room;
        game.generator = generator;
        game.trashcan = Trashcan(view.transform, 9, -1.5f);
        game.outLineMat = new Material();
        // Unlike the bedroom, this controller also takes a view switch parent and a scroll rect.
        game.viewSwitchParent = Go("ViewSwitch", view.transform);
        game.mainScrollRect = Go("Scroll", view.transform).AddComponent<UnityEngine.UI.ScrollRect>();
        var skeleton = Skeleton("1start", "9end");
        game.startStory = Story<Level2.LevelStartStory>(view.transform, skeleton, ("Vo/1", "1start"));
        game.finishStory = Story<Level2.LevelFinishStory>(view.transform, skeleton, ("Vo/28", "9end"));
        game.finishStory.gameObject.SetActive(true);
        // The four touches sit in a row at y 1.8 inside Container, and each is pressed with Press
        // before its group of tasks.
        game.fixWallTouch = Touch("wall_click", container, -3, 1.8f);
        game.cleanToiletTouch = Touch("toilet_click", container, -1, 1.8f);
        game.cleanWashbasinTouch = Touch("washbasin_click", container, 1, 1.8f);
        game.cleanBathtubTouch = Touch("bathtub_click", container, 3, 1.8f);

        game.cleanToiletView = Go("ToiletView", view.transform);
        var toilet = Armature("Toilet", game.cleanToiletView.transform, 20, 0, "2water1", "3bubble2", "4water3");
        // The toilet dust target carries a water child with its own SpriteRenderer.
        Go("water", Target("toilet_dust_1", Slot(toilet, "toilet_dust", -2, 0).transform, 0, 0).transform).AddComponent<SpriteRenderer>();
        Target("addle_target", Slot(toilet, "addle", 0, 0).transform, 0, 0);
        Touch("toilet_button", Slot(toilet, "button", 2, 2).transform, 0, 0);

        game.cleanWashbasinView = Go("WashbasinView", view.transform);
        var basin = Armature("Washbasin", game.cleanWashbasinView.transform, 20, 0, "2bubble", "3water");
        Target("in_washbasin_dust_1", Slot(basin, "basin_in", -2, 0).transform, 0, 0);
        Target("out_washbasin_dust_1", Slot(basin, "basin_out", 0, 0).transform, 0, 0);
        Target("mirror_washbasin_dust_5_target", Slot(basin, "mirror", 2, 0).transform, 0, 0);
        Slot(basin, "water", 0, -2);
        Touch("washbasin_button", Slot(basin, "button", 2, 2).transform, 0, 0);

        game.cleanBathtubView = Go("BathtubView", view.transform);
        var tub = Armature("Bathtub", game.cleanBathtubView.transform, 20, 0, "2bubble", "3water");
        Target("in_bath_dust_1", Slot(tub, "tub_in", -2, 0).transform, 0, 0);
        Target("out_bath_dust_1", Slot(tub, "tub_out", 0, 0).transform, 0, 0);
        Touch("bug_1", Slot(tub, "bug", 2, 0).transform, 0, 0);
        Slot(tub, "dust_4", 0, -2);
        Slot(tub, "bathtub", -2, -2);
        Touch("bathtub_button", Slot(tub, "button", 2, 2).transform, 0, 0);

        game.bathView = Go("BathView", view.transform);
        var bath = Armature("Bath", game.bathView.transform, 20, 0, "1standby", "2shower1", "3bubble2");
        Target("shower_target", Slot(bath, "shower", -2, 1).transform, 0, 0);
        Target("bubble_target", Slot(bath, "bubble", 0, 1).transform, 0, 0);
        Particle("bath_done_particle", game.bathView.transform);
        Page<Level2.LevelPageManager>(ui, game);

        var prefab = Driver.Asset("JigsawWallPopup");
        prefab.AddComponent<RectTransform>();
        var jigsaw = prefab.AddComponent<JigsawSecondPopController>();
        // The jigsaw has one piece, and its only accepted collider is piece_place, 200 units to
        // its right.
        jigsaw.pieces = new[] { Tool(prefab.transform, "PieceTool", -200, 0) };
        jigsaw.pieces[0].colliders = new Collider2D[] { Target("piece_place", prefab.transform, 200, 0, 100) };
        Driver.RegisterResource("JigsawWallPopup", prefab);
    }

    /// <summary>
    /// A tool counts as offered once it exists, sits left of x 4 and input is free.
    /// </summary>
    static void Offered(string tool) => Until(() => !Blocked && GameObject.Find(tool) && At(tool).x < 4);

    static void Use(string tool, int wiggles, params string[] targets)
    {
        // One drag per target, each after waiting for the tool to be offered again, with 0.3 s
        // after each drag.
        foreach (var target in targets)
        {
            Offered(tool);
            Drag(At(tool), At(target), wiggles);
            Driver.Run(0.3f);
        }
    }

    // Held on about 2.5 s past the end of its work, as children do: once let go, the tool must still leave the screen.
    static void HoldOn(string tool, int wiggles, string target)
    {
        // The 75 extra wiggles are the extra hold. One second after release the tool must be
        // beyond x ±5.62.
        Use(tool, wiggles + 75, target);
        Driver.Run(1f);
        Assert.True(Mathf.Abs(At(tool).x) > 5.62f, tool + " is back on screen at " + At(tool));
    }

    static void Press(string touch)
    {
        // Waits for touchEnable, then half a second more before tapping.
        Until(() => !Blocked && GameObject.Find(touch) && GameObject.Find(touch).GetComponent<SpriteTouch>().touchEnable);
        Driver.Run(0.5f);
        Tap(At(touch));
    }

    [Fact]
    public void BathroomPlaysFromLoadingToTheMapWithLevelTwoDone()
    {
        Driver.Reset();
        Driver.Trace = System.Environment.GetEnvironmentVariable("TRACE") == "1";
        Level("Level2", Bathroom);
        Loading.Create("Level2", 0f);
        // The trashcan must be at x 4.01 or less, with input free, before the first drag.
        Until(() => GameObject.Find("Trashcan") && At("Trashcan").x < 4.01f && !Blocked);

        Drag(At("waste_throw_1_throw"), At("TrashTarget"));
        Drag(At("cup_drag_1_drag"), At("cup_1_dragtarget"));
        Tap(At("towel_rotate_1_rotateclick"));
        // The shovel is held on; the later tools are let go as soon as their drag ends.
        HoldOn("ShovelTool", 26, "snow_remov_1_target");
        Use("BroomTool", 35, "cleanser_dust_swap_1_target");
        Use("MopTool", 35, "water_remov_1_target");
        Use("BrushTool", 35, "fissure_remov_1_target");

        // The wall touch leads to the jigsaw popup, and once it has closed fissure_remove_1 shows
        // no display (-1).
        Press("wall_click");
        Until(() => !Blocked && GameObject.Find("PieceTool"));
        Drag(At("PieceTool"), At("piece_place"));
        Until(() => !GameObject.Find("JigsawWallPopup(Clone)") && !Blocked);
        Assert.Equal(-1, GameObject.Find("fissure_remove_1").GetComponent<Bone2D.Slot>().displayIndex);

        Press("toilet_click");
        // The cleanser is given 0 wiggles but goes through HoldOn, so it is dragged with 75.
        HoldOn("Cleanser1Tool", 0, "toilet_dust_1");
        Use("Sponge1Tool", 52, "toilet_dust_1");
        // The toilet button is pressed twice: after the sponge and again after the brush.
        Press("toilet_button");
        Use("Brush1Tool", 35, "addle_target");
        Press("toilet_button");

        Press("washbasin_click");
        // One cleanser works all three washbasin targets, with Use waiting before each one.
        Use("Cleanser2Tool", 0, "in_washbasin_dust_1", "out_washbasin_dust_1", "mirror_washbasin_dust_5_target");
        Use("Brush2Tool", 102, "in_washbasin_dust_1");
        Use("Sponge2Tool", 35, "out_washbasin_dust_1");
        Use("Handkerchief2Tool", 52, "mirror_washbasin_dust_5_target");
        Press("washbasin_button");

        Press("bathtub_click");
        Use("Cleanser3Tool", 0, "in_bath_dust_1", "out_bath_dust_1");
        // The bug touch is pressed between the cleanser and the handkerchief.
        Press("bug_1");
        Use("Handkerchief3Tool", 35, "in_bath_dust_1");
        Use("Brush3Tool", 35, "out_bath_dust_1");
        Press("bathtub_button");

        // Waits until the shower tool has risen to y -2.01 or above.
        Until(() => !Blocked && At("ShowerTool").y > -2.01f);
        Drag(At("ShowerTool"), At("shower_target"));
        // The bubble tool must settle at x 1, within 0.01, before its drag.
        Until(() => !Blocked && GameObject.Find("BubbleTool") && Mathf.Abs(At("BubbleTool").x - 1) < 0.01f);
        Drag(At("BubbleTool"), At("bubble_target"));

        Decorate("Land");
        Assert.Equal(2, GameObject.Find("land_1").GetComponent<Bone2D.Slot>().displayIndex);
        Tap(At("NextBtn"));
        Until(() => Driver.LoadedScene == "MapPage");

        Assert.True(UnlockManager.instance.GetLevelDone(2));
        // Two ads have been shown by the end of level two.
        Assert.Equal(2, AdsManager.Instance.Shown);
        Assert.Empty(Driver.Errors);
    }
}
