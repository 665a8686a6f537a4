using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Bone2D;
using SoundTimeLinePlayer;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shared scene kit for the level tests: builds the objects a level scene holds, with the names the
// code looks up, and plays the player's part through the Driver. UI in px, world in units (1 = 100 px).
//   Transform Scene()                                      camera + "Canvas"; returns the canvas
//   void Level(string scene, Action<Transform> build)      registers a scene builder (gets the canvas)
//   GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
//   RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, bool image = true, float w = 100, float h = 100)
//   T UI<T>(Transform canvas, string[] barButtons, string[] iconGroups, int icons = 3)
//       inactive "UI" with all BaseGameUIController.Awake looks up (hand tips let taps through);
//       icons "<K>Icon<i>"; Page() wakes it
//   CollisionTriggerTool Tool(Transform parent, string name, float x = 800, float y = 0, params string[] anims)
//       "<X>Tool": UGUIDrag + CollisionTriggerTool + "Display"; anims → child "Armature"
//   Armature Armature(string name, Transform parent, float x = 0, float y = 0, params string[] anims)
//   Slot Slot(Armature a, string name, float x, float y, int displays = 1, int shown = 0)
//       displays "<slot>_<i>" with placeholder sprites; shown = -1 hides all
//   BoxCollider2D Target(string name, Transform parent, float x, float y, float size = 1)  trigger + inactive "Arrow"
//   Trashcan Trashcan(Transform parent, float x, float y)   target "TrashTarget" (no renderer), "Content"
//   CleanupGameGenerator Generate(Transform parent, params Armature[] armatures)
//       the editor's passes (armatures active; deactivate the view afterwards): drag colliders, dragers
//       ("_dragtarget"s), switch and rotate clicks, "_target"s (cleanser water), named as the generator names them
//   Spine.SkeletonData Skeleton(params string[] anims)    1 s animations
//   T Story<T>(Transform parent, Spine.SkeletonData data, params (string voice, string anim)[] lines)  inactive; child "Role"
//   TPage Page<TPage>(BaseGameUIController ui, BaseGameViewController view)  sets references, wakes UI and page
//   T Popup<T>(string name)       registered popup prefab "<name>" (800 x 600 px) with T; build its children under it
// Player:
//   Vector3 At(string name)       world position of the active object named so
//   bool Blocked                  a BlockLayer is up
//   void Tap(Vector3 at)
//   void Drag(Vector3 from, Vector3 to, int wiggles = 0)   press, 10 moves, wiggles of 5 px (repeat UI hovers), release
//   void Until(Func<bool> done, float max = 30)           runs frames; fails the test on time-out
//   void Shown(string name)       waits for the object named so, then until it is grown to full size and unblocked
//   void Decorate(string key)     three times: first-bar "<K>ClickItem", icon "<K>Icon<i>", close; then waits for NextBtn
public static class Kit
{
    public static Transform Scene()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>().orthographicSize = 3.84f;
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = new GameObject("Canvas") { tag = "Canvas" };
        canvas.transform.localScale = Vector3.one * 0.01f;
        return canvas.transform;
    }

    public static void Level(string scene, Action<Transform> build) => Driver.RegisterScene(scene, () => build(Scene()));

    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    public static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, bool image = true, float w = 100, float h = 100)
    {
        var r = Go(name, parent, x, y).AddComponent<RectTransform>();
        r.sizeDelta = new Vector2(w, h);
        if (image)
            r.gameObject.AddComponent<Image>();
        return r;
    }

    public static T UI<T>(Transform canvas, string[] barButtons, string[] iconGroups, int icons = 3) where T : BaseGameUIController
    {
        var ui = Rect("UI", canvas, 0, 0, false, 1024, 768);
        ui.gameObject.SetActive(false);
        foreach (var tip in new[] { "HandUITip", "HandClickTip" })
        {
            var t = Rect(tip, ui);
            t.GetComponent<Image>().raycastTarget = false;
            t.gameObject.SetActive(false);
        }
        var left = Rect("Left_Anchor", ui, -512, 0, false);
        var bar = Rect("FirstBar", left, -130, 0, false, 120, 600);
        var content = Rect("Content", bar, 0, 0, false, 120, 600);
        bar.gameObject.AddComponent<ScrollRect>().content = content;
        for (int i = 0; i < barButtons.Length; i++)
            Rect(barButtons[i], content, 0, 200 - 110 * i).gameObject.AddComponent<Button>();
        var second = Rect("SecondBar", left, -130, 0, false, 120, 600);
        var close = Rect("CloseBtn", second, 0, -320);
        close.gameObject.AddComponent<UITouchScale>();
        close.gameObject.SetActive(false);
        second.gameObject.AddComponent<SecondScrollView>().closeBtn = close;
        Rect("Content", Rect("Viewport", Rect("ScrollBar", second, 0, 0, false), 0, 0, false), 0, 0, false);
        second.gameObject.SetActive(false);
        var groups = Rect("SecondIcons", left, 0, 0, false);
        foreach (var name in iconGroups)
        {
            var group = Rect(name, groups, 0, 0, false, 100, 110 * icons);
            var toggles = group.gameObject.AddComponent<ToggleGroup>();
            group.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 10;
            for (int i = 0; i < icons; i++)
            {
                var icon = Rect(name.Substring(0, name.Length - 1) + i, group).gameObject;
                icon.AddComponent<Toggle>().group = toggles;
                icon.AddComponent<ToolIconButton>();
            }
        }
        Rect("NextBtn", ui, 430, -310).gameObject.AddComponent<UITouchScale>();
        var top = Rect("Top_Anchor", ui, 0, 384, false);
        Rect("HomeBtn", top, -440, 100);
        Rect("StoreBtn", top, -320, 100);
        Rect("MoreBtnInGame", top, 440, 100);
        var hand = Rect("ToolAppearHand", ui, 800, -200, false).gameObject.AddComponent<ToolAppearHand>();
        hand.appearPosition = new Vector2(300, -200);
        hand.content = Rect("Content", hand.transform, 0, 0, false);
        return ui.gameObject.AddComponent<T>();
    }

    public static CollisionTriggerTool Tool(Transform parent, string name, float x = 800, float y = 0, params string[] anims)
    {
        var tool = Rect(name, parent, x, y);
        Rect("Display", tool);
        tool.gameObject.AddComponent<UGUIDrag>();
        if (anims.Length > 0)
            Armature("Armature", tool, 0, 0, anims);
        return tool.gameObject.AddComponent<CollisionTriggerTool>();
    }

    public static Armature Armature(string name, Transform parent, float x = 0, float y = 0, params string[] anims)
    {
        var g = Go(name, parent, x, y);
        g.AddComponent<Animator>().runtimeAnimatorController = Driver.Controller(anims.Select(a => Driver.Clip(a, 1)).ToArray());
        return g.AddComponent<Armature>();
    }

    public static Slot Slot(Armature a, string name, float x, float y, int displays = 1, int shown = 0)
    {
        var go = Go(name, a.transform, x, y);
        for (int i = 0; i < displays; i++)
            Go(name + "_" + i, go.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(name + "_" + i);
        var slot = go.AddComponent<Slot>();
        slot.displayIndex = shown;
        return slot;
    }

    public static BoxCollider2D Target(string name, Transform parent, float x, float y, float size = 1)
    {
        var target = Go(name, parent, x, y).AddComponent<BoxCollider2D>();
        target.size = new Vector2(size, size);
        target.isTrigger = true;
        Go("Arrow", target.transform, 0, size, false);
        return target;
    }

    public static Trashcan Trashcan(Transform parent, float x, float y)
    {
        var can = Go("Trashcan", parent, x, y).AddComponent<Trashcan>();
        can.target = Target("TrashTarget", can.transform, 0, 0, 1.5f);
        can.content = Go("Content", can.transform).transform;
        return can;
    }

    public static CleanupGameGenerator Generate(Transform parent, params Armature[] armatures)
    {
        var gen = Go("Generator", parent).AddComponent<CleanupGameGenerator>();
        gen.targetArmatures = armatures;
        gen.arrowPrefab = Driver.Asset("Arrow").transform;
        gen.cleanserWaterPrefab = Driver.Asset("water").AddComponent<SpriteRenderer>();
        gen.cleanserWaterPrefab.sprite = Resources.Load<Sprite>("water");
        gen.remainCollider = gen.generateDragCollider = gen.generateDrager = gen.generateSwitchClick = gen.generateRotateClick = gen.generateTarget = true;
        // The editor's tick ([ExecuteInEditMode]) runs the ticked passes once.
        gen.SendMessage("Update", null, SendMessageOptions.DontRequireReceiver);
        // Art outlines have over 10 points, so the pass enabled them per remainCollider; a blank sprite's has 4.
        foreach (var drag in gen.allDrager)
            drag.GetComponent<Collider2D>().enabled = true;
        return gen;
    }

    public static Spine.SkeletonData Skeleton(params string[] anims) =>
        Spine.SkeletonData.Create(anims.Select(a => (a, 1f)), new (string, string[])[0]);

    public static T Story<T>(Transform parent, Spine.SkeletonData data, params (string voice, string anim)[] lines) where T : LevelStoryBase
    {
        var story = Go(typeof(T).Name, parent, 0, 0, false).AddComponent<T>();
        story.mainSkAnimation = Go("Role", story.transform).AddComponent<SkeletonAnimation>();
        story.mainSkAnimation.SetSkeletonData(data);
        story.SoundDatas = lines.Select(l => new TimeLineData { filePath = l.voice, animation = l.anim }).ToList();
        return story;
    }

    public static TPage Page<TPage>(BaseGameUIController ui, BaseGameViewController view) where TPage : GamePageManager
    {
        var page = Go("PageManager", null, 0, 0, false).AddComponent<TPage>();
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        ui.gameObject.SetActive(true);
        page.gameObject.SetActive(true);
        return page;
    }

    public static T Popup<T>(string name) where T : BasePopUp
    {
        var prefab = Driver.Asset(name);
        prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        Driver.RegisterResource(name, prefab);
        return prefab.AddComponent<T>();
    }

    public static Vector3 At(string name) => GameObject.Find(name).transform.position;

    public static bool Blocked => GameObject.Find("BlockLayer2");

    public static void Tap(Vector3 at) => Driver.Tap(at);

    public static void Drag(Vector3 from, Vector3 to, int wiggles = 0)
    {
        Driver.PointerTo(from);
        Driver.PointerDown();
        Driver.Step();
        for (int i = 1; i <= 10 + wiggles; i++)
        {
            Driver.PointerTo(i <= 10 ? Vector3.LerpUnclamped(from, to, i / 10f) : to + new Vector3(i % 2 == 0 ? 0.05f : -0.05f, 0, 0));
            Driver.Step();
        }
        Driver.PointerUp();
        Driver.Step();
    }

    public static void Until(Func<bool> done, float max = 30, [CallerArgumentExpression("done")] string what = null) =>
        Assert.True(Driver.RunUntil(done, max), "timed out: " + what);

    public static void Shown(string name)
    {
        Until(() => GameObject.Find(name));
        Driver.Run(0.5f);
        Until(() => GameObject.Find(name).transform.lossyScale.x > 0.0099f && !Blocked);
    }

    public static void Decorate(string key)
    {
        for (int i = 0; i < 3; i++)
        {
            Driver.Run(2f);
            Until(() => !Blocked && GameObject.Find(key + "ClickItem") && At(key + "ClickItem").x > -4.4f);
            Tap(At(key + "ClickItem"));
            Driver.Run(2f);
            Until(() => !Blocked);
            Tap(At(key + "Icon" + i));
            Driver.Run(1f);
            Tap(At("CloseBtn"));
        }
        Until(() => !Blocked && GameObject.Find("NextBtn"));
        Driver.Run(0.5f);
    }
}
