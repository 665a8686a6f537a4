/*
 * Plays the whole bedroom level end to end through the Kit helpers. Bedroom is the scene builder
 * handed to Level. It lays out the UI tools, a Room armature of named slots that the generator
 * turns into the throw, drag, rotate and swap targets used later, and the game view with its
 * stories and trashcan. It also registers a FixPillowPopup prefab as a resource. The test then
 * loads Level1 and works through each task in turn, waiting with Until between steps, and finishes
 * on the map with level one marked done.
 */
using UnityEngine;
using Xunit;
using static Kit;

public class Level1Tests
{
    static void Bedroom(Transform canvas)
    {
        var ui = UI<Level1.GameUIController>(canvas, new[] { "BedClickItem", "ClosetClickItem" }, new[] { "BedIcons", "ClosetIcons" });
        // SpongeTool is listed twice, and the last assert expects exactly one logged error, about
        // that duplicate key.
        foreach (var name in new[] { "SpongeTool", "HairdryerTool", "CleanserTool", "HandkerchiefTool", "FeatherTool", "Brush1Tool", "Brush2Tool", "SpongeTool" })
            Tool(ui.transform, name);
        Tool(ui.transform, "CleanerTool", 800, 0, "1standby", "2work");

        var view = Go("GameView");
        var room = Armature("Room", view.transform);
        Slot(room, "waste_throw_1", -3, -2);
        Slot(room, "cup_drag_1", -1.5f, -2);
        // The target slots for the cup, book and bolster start fully transparent.
        Slot(room, "cup_1", -3, 2).color = Color.clear;
        Slot(room, "book_drag_1", 0, -2);
        Slot(room, "book_1", 3.5f, -1).color = Color.clear;
        Slot(room, "closet_1", 3.5f, 1, 2);
        Slot(room, "closet_1close", 3.5f, 2.5f, 2);
        Slot(room, "bolsterbad_drag", 1.5f, -2);
        Slot(room, "bolsterbad", -1.5f, 2).color = Color.clear;
        Slot(room, "bolster_1", -1.5f, 2, 1, -1);
        // The lamp slot copies the bone's 20-degree tilt and follows the lamp_ik child through
        // inheritSlot; the rotate tap must bring it back to 0.
        var bone = Go("lamp_bone", room.transform, 0, 2);
        bone.transform.localEulerAngles = new Vector3(0, 0, 20);
        var lamp = Slot(room, "lamp_rotate_1", 0, 2);
        lamp.transform.localEulerAngles = bone.transform.localEulerAngles;
        lamp.inheritSlot = Go("lamp_ik", bone.transform).transform;
        Slot(room, "bed_1", 1.5f, 2, 3);
        Slot(room, "ice_swap_1", -3, 0);
        Slot(room, "dust_swap_1", -1.5f, 0);
        Slot(room, "landdust_swap_1", 0, 0);
        Slot(room, "spiderweb_remove_1", 1.5f, 0);
        var generator = Generate(view.transform, room);
        // The view stays inactive until the controller's fields are set, so its Awake sees them.
        view.SetActive(false);

        var game = view.AddComponent<Level1.GameViewController>();
        game.mainArmature = room;
        game.container = view.transform;
        game.generator = generator;
        game.trashcan = Trashcan(view.transform, 8, -3);
        game.trashcan.displayText = Go("Count", game.trashcan.transform).AddComponent<UnityEngine.UI.Text>();
        game.trashcan.displayText.raycastTarget = false;
        game.outLineMat = new Material();
        var skeleton = Skeleton("1start", "9end");
        game.startStory = Story<Level1.LevelStartStory>(view.transform, skeleton, ("Vo/1", "1start"));
        game.finishStory = Story<Level1.LevelFinishStory>(view.transform, skeleton, ("Vo/18", "9end"));
        game.finishStory.gameObject.SetActive(true);
        Page<Level1.LevelPageManager>(ui, game);

        var prefab = Driver.Asset("FixPillowPopup");
        prefab.AddComponent<RectTransform>();
        var popup = prefab.AddComponent<FixPillowPopupController>();
        popup.mainArmature = Armature("Pillow", popup.transform);
        Slot(popup.mainArmature, "bad", 0, 100);
        popup.needleTool = Tool(popup.transform, "NeedleTool", -150, -200);
        // Each wire target is a child of its wire slot, and the needle accepts only these two
        // colliders.
        popup.needleTool.colliders = new Collider2D[] {
            Target("wire_1_target", Slot(popup.mainArmature, "wire_1", -100, 100, 0).transform, 0, 0, 100),
            Target("wire_2_target", Slot(popup.mainArmature, "wire_2", 0, 100, 0).transform, 0, 0, 100) };
        var diamond = Target("diamond_target", Slot(popup.mainArmature, "diamond", 100, 100, 0).transform, 0, 0, 100);
        // With raycastTarget off, the star image takes no pointer hits over the diamond target.
        Rect("Star", diamond.transform).GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        popup.diamondTool = Tool(popup.transform, "DiamondTool", 150, -200);
        popup.diamondTool.colliders = new Collider2D[] { diamond };
        Driver.RegisterResource("FixPillowPopup", popup.gameObject);
    }

    [Fact]
    public void BedroomPlaysFromLoadingToTheMapWithLevelOneDone()
    {
        Driver.Reset();
        // Setting TRACE to 1 in the environment turns on Driver tracing for this run.
        Driver.Trace = System.Environment.GetEnvironmentVariable("TRACE") == "1";
        Level("Level1", Bedroom);
        Loading.Create("Level1", 0f);
        // Waits until the trashcan exists and has moved in to x 3.01 or less.
        Until(() => GameObject.Find("Trashcan") && At("Trashcan").x < 3.01f);
        var count = GameObject.Find("Count").GetComponent<UnityEngine.UI.Text>();
        // There is one item to throw: the count reads 1 in white, and after the throw it reads 0
        // in clear.
        Assert.Equal(("1", Color.white), (count.text, count.color));

        Drag(At("waste_throw_1_throw"), At("TrashTarget"));
        // The book is dropped while the closet is shut and stays in the scene, so the closet has
        // to be switched before the second try.
        Drag(At("book_drag_1_drag"), At("book_1_dragtarget"));
        Driver.Run(0.5f);
        Assert.Equal(("0", Color.clear), (count.text, count.color));
        Assert.NotNull(GameObject.Find("book_drag_1_drag"));
        Assert.NotNull(GameObject.Find("Trashcan").GetComponentInChildren<Rigidbody2D>());
        Tap(At("closet_1_switchclick"));
        Drag(At("book_drag_1_drag"), At("book_1_dragtarget"));
        // Switches the closet back before the cup and bolster are dragged.
        Tap(At("closet_1_switchclick"));
        Drag(At("cup_drag_1_drag"), At("cup_1_dragtarget"));
        Drag(At("bolsterbad_drag_drag"), At("bolsterbad_dragtarget"));

        // Waits until the popup's needle has a world x scale above 0.0099 and input is free before
        // dragging.
        Until(() => GameObject.Find("NeedleTool") && GameObject.Find("NeedleTool").transform.lossyScale.x > 0.0099f && !Blocked);
        foreach (var wire in new[] { "wire_1_target", "wire_2_target" })
        {
            Drag(At("NeedleTool"), At(wire), 2);
            Driver.Run(2f);
        }
        Until(() => !Blocked);
        Drag(At("DiamondTool"), At("diamond_target"), 2);
        Until(() => !GameObject.Find("FixPillowPopup(Clone)"));
        Tap(At("lamp_rotate_1_rotateclick"));
        Driver.Run(1f);
        var tilt = GameObject.Find("lamp_rotate_1").transform.localEulerAngles.z;
        // Euler angles wrap around, so a level lamp reads close to either 0 or 360.
        Assert.True(tilt < 0.01f || tilt > 359.99f, "lamp still tilted " + tilt);

        // Before each drag the tool must be back left of x 4 with input free; the third value is
        // the wiggle count passed to Drag. The cleanser and the handkerchief share the target
        // built from dust_swap_1.
        foreach (var (tool, target, wiggles) in new[] { ("HairdryerTool", "ice_swap_1_target", 40), ("CleanserTool", "cleanser_dust_swap_1_target", 2),
            ("HandkerchiefTool", "cleanser_dust_swap_1_target", 30), ("CleanerTool", "landdust_swap_1_target", 2), ("FeatherTool", "spiderweb_remove_1_target", 55) })
        {
            Driver.Run(2f);
            Until(() => !Blocked && At(tool).x < 4);
            Drag(At(tool), At(target), wiggles);
        }

        // Decorates the closet twice through its click item and first icon, tapping the closet
        // switch after the first pass; afterwards closet_1 shows display 1.
        for (int i = 0; i < 2; i++)
        {
            Driver.Run(2f);
            Until(() => !Blocked && GameObject.Find("ClosetClickItem") && At("ClosetClickItem").x > -4.4f);
            Tap(At("ClosetClickItem"));
            Driver.Run(2f);
            Until(() => !Blocked);
            Tap(At("ClosetIcon0"));
            Driver.Run(1f);
            Tap(At("CloseBtn"));
            Driver.Run(2f);
            if (i == 0)
                Tap(At("closet_1_switchclick"));
        }
        Assert.Equal(1, GameObject.Find("closet_1").GetComponent<Bone2D.Slot>().displayIndex);
        Decorate("Bed");
        Assert.Equal(2, GameObject.Find("bed_1").GetComponent<Bone2D.Slot>().displayIndex);
        Tap(At("NextBtn"));
        Until(() => Driver.LoadedScene == "MapPage");

        Assert.True(UnlockManager.instance.GetLevelDone(1));
        Assert.Equal(1, AdsManager.Instance.Shown);
        // One ad is shown along the way, and the only logged error is the duplicate SpongeTool
        // key.
        Assert.Equal(new[] { "already contains key: SpongeTool" }, Driver.Errors);
    }
}
