/*
 * Builds the Level4 kitchen scene out of Kit parts and then plays the whole level through the
 * Driver, from loading to the map. Kitchen is registered as the scene builder and runs when
 * Loading.Create starts the level. It wires the Kitchen, Fridge and Sink armatures, the
 * generator's dragers and targets, two stories and the plumbing popup into one GameViewController.
 * The test then clears the kitchen, cleans the fridge and the sink, decorates with pen, sticker
 * and diamond, and checks that level 4 is marked done.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Kit;

public class Level4Tests
{
    static void Kitchen(Transform canvas)
    {
        // Kit.UI names the icons by dropping the last letter of each group and adding an index, so
        // "StickerIcons" yields "StickerIcon0" to "StickerIcon2".
        var ui = UI<Level4.GameUIController>(canvas, new[] { "PenClickItem", "StickerClickItem", "DiamondClickItem" }, new[] { "PenIcons", "StickerIcons", "DiamondIcons" });
        // Only the Sticker and Diamond icons get an "Icon" child with a sprite loaded by the
        // icon's own name; the pen icons get none.
        foreach (var group in new[] { "StickerIcons", "DiamondIcons" })
            foreach (Transform icon in ui.transform.Find("Left_Anchor/SecondIcons/" + group))
                Rect("Icon", icon).GetComponent<Image>().sprite = Resources.Load<Sprite>(icon.name);
        // The tools start at Kit's default x of 800 px, which is 8 units under the 0.01-scaled
        // canvas; the test waits for the handkerchief to come in under 4.
        foreach (var name in new[] { "HandkerchiefTool", "Cleanser2Tool", "Sponge2Tool" })
            Tool(ui.transform, name);

        var view = Go("GameView");
        var container = Go("Container", view.transform).transform;
        var kitchen = Armature("Kitchen", container);
        // Generate later derives the names the test drags and taps from these slot names, such as
        // "can_throw_1_throw", "cup_1_dragtarget" and "chair_rotate_1_rotateclick".
        Slot(kitchen, "can_throw_1", -3, -2);
        Slot(kitchen, "cup_drag_1", -1.5f, -2);
        Slot(kitchen, "cup_1", -3, 2).color = Color.clear;
        var bone = Go("chair_bone", kitchen.transform, 1.5f, -2);
        bone.transform.localEulerAngles = new Vector3(0, 0, 20);
        // The rotate slot follows "chair_ik", a child of a bone at the same spot that is turned 20
        // degrees.
        Slot(kitchen, "chair_rotate_1", 1.5f, -2).inheritSlot = Go("chair_ik", bone.transform).transform;
        Slot(kitchen, "dirty_swap_1", 0, 0);
        Slot(kitchen, "water_1", 3, 0);
        Slot(kitchen, "water_2_click", 3, 0);
        Go("water_particle", kitchen.transform).AddComponent<ParticleSystem>();
        var fridgeTouch = Target("FridgeTouch", kitchen.transform, -1.5f, 2).gameObject.AddComponent<SpriteTouch>();
        var sinkTouch = Target("SinkTouch", kitchen.transform, 1.5f, 2).gameObject.AddComponent<SpriteTouch>();

        var fridgeView = Go("FridgeView", container);
        // The fridge and sink armatures sit at 20 units to the side, outside the 3.84-unit
        // half-height orthographic view of the kitchen.
        var fridge = Armature("Fridge", fridgeView.transform, 20, 0);
        Slot(fridge, "refrigerator", -2, 0, 2);
        Slot(fridge, "apple_throw_1", 0, 1.5f).color = Color.clear;
        var fruitSlot = Slot(fridge, "fruit_1", 0, -1.5f);
        fruitSlot.color = Color.clear;
        // The fruit's drop target sits at the origin of the hidden fruit_1 slot, and the test
        // drags the loose fruit there.
        Target("fruit_1_target", fruitSlot.transform, 0, 0);
        Go("Sparkle", fridgeView.transform).AddComponent<ParticleSystem>();
        var fruits = Go("Fruits", fridgeView.transform).transform;
        // The fruit starts at x 10.68; the test waits until it is under 3.01 before dragging it.
        var fruit = Go("fruit_1", fruits, 10.68f, -1.5f);
        fruit.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("fruit_1");
        fruit.AddComponent<BoxCollider2D>();
        fruit.AddComponent<SpriteDrag>().releaseAutoBack = true;
        fruit.AddComponent<SpriteDragHoverListener>();
        var deco = Go("Deco", fridge.transform, 2, 0);
        var item = deco.AddComponent<BaseDecorateItem>();
        item.mainPaint = deco.AddComponent<RenderTexturePainter>();
        item.stickerContainer = Go("Stickers", deco.transform).transform;
        // The door area is 2 units square, and the test's pen stroke runs from 0.5 above its
        // centre to 0.5 below.
        item.paintArea = Target("DoorArea", deco.transform, 0, 0, 2);

        var sinkView = Go("SinkView", container);
        var sink = Armature("Sink", sinkView.transform, 20, -10);
        Slot(sink, "water_1", 0, 0);
        Slot(sink, "water_2", 0, 0);
        Go("water_particle", sink.transform).AddComponent<ParticleSystem>();
        Go("done_particle", sink.transform).AddComponent<ParticleSystem>();

        // Generate needs the armatures active while its passes run, so the view is deactivated
        // only afterwards.
        var generator = Generate(view.transform, kitchen, fridge, sink);
        foreach (var drag in generator.allDrager)
            Go("1public", drag.transform).AddComponent<ParticleSystem>();
        foreach (var target in generator.allTarget)
            target.enabled = true;
        // With the view inactive, the GameViewController added next gets no Awake until something
        // activates the view.
        view.SetActive(false);

        var game = view.AddComponent<Level4.GameViewController>();
        game.mainArmature = kitchen;
        game.container = container;
        game.generator = generator;
        game.trashcan = Trashcan(view.transform, 9, -2);
        game.outLineMat = new Material();
        game.cleanRefrigeratorTouch = fridgeTouch;
        game.cleanWashingPoolTouch = sinkTouch;
        game.cleanRefrigeratorView = fridgeView;
        game.cleanWashingPoolView = sinkView;
        game.refrigerator = fridge;
        game.washingPool = sink;
        game.refrigeratorFruitParent = fruits;
        game.decoRefrigerator = deco.AddComponent<DecorateCanvasModule>();
        game.decoRefrigerator.baseDecorateItem = item;
        game.decoRefrigerator.decoLayerMask = 1;
        var skeleton = Skeleton("1start", "9end");
        game.startStory = Story<Level4.LevelStartStory>(view.transform, skeleton, ("Vo/35", "1start"));
        game.finishStory = Story<Level4.LevelFinishStory>(view.transform, skeleton, ("Vo/42", "9end"));
        // Only the finish story is switched on here; Kit.Story leaves the start story inactive.
        game.finishStory.gameObject.SetActive(true);
        // Page switches the UI and the page manager on, and that starts the level.
        Page<Level4.LevelPageManager>(ui, game);

        var prefab = Driver.Asset("JigsawPlumbPopup");
        prefab.AddComponent<RectTransform>();
        var popup = prefab.AddComponent<JigsawSecondPopController>();
        var pipe = Tool(popup.transform, "PipeTool", -200, 0);
        // The pipe's only placement collider is a 100-unit square 400 px to its right, in the
        // popup's canvas units.
        pipe.colliders = new Collider2D[] { Target("pipe_place", popup.transform, 200, 0, 100) };
        popup.pieces = new[] { pipe };
        Driver.RegisterResource("JigsawPlumbPopup", prefab);
    }

    [Fact]
    public void KitchenPlaysFromLoadingToTheMapWithLevelFourDone()
    {
        Driver.Reset();
        Driver.Trace = System.Environment.GetEnvironmentVariable("TRACE") == "1";
        Level("Level4", Kitchen);
        Loading.Create("Level4", 0f);
        // GameObject.Find sees only active objects, so this waits for the trashcan to exist and to
        // have moved in from x 9 to under 4.01.
        Until(() => GameObject.Find("Trashcan") && At("Trashcan").x < 4.01f);

        Drag(At("can_throw_1_throw"), At("TrashTarget"));
        Drag(At("cup_drag_1_drag"), At("cup_1_dragtarget"));
        Tap(At("chair_rotate_1_rotateclick"));
        Tap(At("FridgeTouch"));
        Tap(At("refrigerator_switchclick"));
        Drag(At("apple_throw_1_throw"), At("TrashTarget"));
        // The first child of Fruits is the fruit_1 object built in Kitchen.
        var fruit = GameObject.Find("Fruits").transform.GetChild(0);
        Until(() => fruit.position.x < 3.01f);
        Drag(fruit.position, At("fruit_1_target"));
        Until(() => !GameObject.Find("FridgeView"));

        Tap(At("SinkTouch"));
        // The canvas is scaled by 0.01, so a pipe at full size has a lossy scale of about 0.01;
        // 0.0099 accepts it once it has grown.
        Until(() => GameObject.Find("PipeTool") && GameObject.Find("PipeTool").transform.lossyScale.x > 0.0099f && !Blocked);
        Drag(At("PipeTool"), At("pipe_place"), 2);
        Until(() => !Blocked && At("HandkerchiefTool").x < 4);
        // The 40 wiggles repeat small moves at the target so the handkerchief keeps hovering it.
        Drag(At("HandkerchiefTool"), At("dirty_swap_1_target"), 40);

        foreach (var name in new[] { "Pen", "Sticker", "Diamond" })
        {
            Driver.Run(2f);
            Until(() => !Blocked && At(name + "ClickItem").x > -4.4f);
            Tap(At(name + "ClickItem"));
            Driver.Run(2f);
            Until(() => !Blocked);
            // Each round picks icon 1, the middle of the three, unlike Kit.Decorate, which runs
            // three rounds per key.
            Tap(At(name + "Icon1"));
            if (name == "Pen")
            {
                Drag(At("DoorArea") + new Vector3(0, 0.5f, 0), At("DoorArea") - new Vector3(0, 0.5f, 0));
                // The stroke must leave this exact colour at this texel of the door painter's
                // texture.
                Assert.Equal(new Color32(77, 255, 0, 255), GameObject.Find("Deco").GetComponent<RenderTexturePainter>().texture.GetPixel(712, 384));
            }
            Driver.Run(1f);
            Tap(At("CloseBtn"));
        }
        // Only the Sticker and Diamond icons were given sprites, and the three rounds are expected
        // to leave exactly two children under Stickers.
        Assert.Equal(2, GameObject.Find("Stickers").transform.childCount);
        Until(() => !Blocked && GameObject.Find("NextBtn"));
        Driver.Run(0.5f);
        Tap(At("NextBtn"));
        Driver.Run(1.8f);
        Assert.False(GameObject.Find("FirstBar"));
        Until(() => Driver.LoadedScene == "MapPage");

        Assert.True(UnlockManager.instance.GetLevelDone(4));
        // Exactly one ad must have been shown over the whole run, and no error may have been
        // logged.
        Assert.Equal(1, AdsManager.Instance.Shown);
        Assert.Empty(Driver.Errors);
    }
}
