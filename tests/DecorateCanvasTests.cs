/*
 * Builds a decorate scene by hand (a camera, a canvas scaled to 0.01, bars of UI buttons, a
 * confirm popup prefab and a DecorateCanvasModule wired to a BaseDecorateItem) and drives it with
 * world-space taps and drags. Build resets the Driver first and ends with one Step, so each fact
 * starts from a fresh scene. The static fields keep the module, item and colour slot for the
 * asserts. Each bar button calls a module handler directly with its own GameObject, so a tap at a
 * bar point amounts to a call of ChangePenColor, ChangeBgColor, ChangePattern, AddSticker or
 * ClearAll.
 */
using System;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecorateCanvasTests
{
    /// <summary>
    /// Overwritten by every Build; the assembly-wide switch-off of test parallelization keeps two
    /// facts from building into these fields at once.
    /// </summary>
    static DecorateCanvasModule deco;
    static BaseDecorateItem item;
    static Slot colorSlot;

    static Vector3 V(float x, float y) => new Vector3(x, y, 0);

    static T Add<T>(string name, Transform parent, Vector3 pos) where T : Component
    {
        var go = new GameObject(name);
        // A GameObject always has a Transform and cannot take a second one, so asking for
        // Transform returns the existing one; RectTransform goes through AddComponent and replaces
        // it.
        var c = typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
        c.transform.SetParent(parent);
        c.transform.localScale = Vector3.one;
        c.transform.localPosition = pos;
        return c;
    }

    static Button Btn(string name, Transform parent, Vector3 pos)
    {
        var rect = Add<RectTransform>(name, parent, pos);
        rect.sizeDelta = new Vector2(70, 70);
        rect.gameObject.AddComponent<Image>();
        return rect.gameObject.AddComponent<Button>();
    }

    static void Bar(Transform canvas, string name, float x, int count, Action<GameObject> onClick)
    {
        var bar = Add<RectTransform>(name, canvas, V(x, -330));
        for (int i = 0; i < count; i++)
        {
            // Buttons sit 80 canvas units apart, which is 0.8 world units under the canvas's 0.01
            // scale. For example, sticker button 1 is at 220 + 80 = 300, which is world x 3.0.
            var b = Btn(name + i, bar, V(80 * i, 0));
            // b is declared inside the loop, so each listener captures its own button.
            b.onClick.AddListener(() => onClick(b.gameObject));
            if (name == "Stickers")
                Add<Image>("Icon", b.transform, Vector3.zero).sprite = Resources.Load<Sprite>("Stickers/s" + i);
        }
    }

    // Bars at y -3.3: pens x -4.8.., colours -2.2.., patterns 0.4.., stickers 2.2.., clear 4.5; paint area x -3..3, y -1..3.
    static void Build()
    {
        Driver.Reset();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>().orthographicSize = 3.84f;
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = new GameObject("Canvas") { tag = "Canvas" };
        canvas.transform.localScale = Vector3.one * 0.01f;
        new GameObject("PageManager").AddComponent<GamePageManager>();

        var prefab = Driver.Asset("ConfirmPopUp");
        var confirm = prefab.AddComponent<ConfirmPopUpController>();
        confirm.txtInfo = Add<Text>("Info", prefab.transform, V(0, 100));
        confirm.btnYes = Btn("Yes", prefab.transform, V(-150, -200));
        confirm.btnNo = Btn("No", prefab.transform, V(150, -200));
        Driver.RegisterResource("ConfirmPopUp", prefab);

        var root = new GameObject("Deco");
        // Components added while the root is inactive get no Awake or OnEnable until the root is
        // activated below, so every field is assigned before the module and item start.
        root.SetActive(false);
        item = root.AddComponent<BaseDecorateItem>();
        item.mainPaint = root.AddComponent<RenderTexturePainter>();
        item.baseDisplay = Add<SpriteRenderer>("Base", root.transform, Vector3.zero);
        var color = Add<Transform>("color", root.transform, Vector3.zero);
        for (int i = 0; i < 3; i++)
            Add<SpriteRenderer>("color" + i, color, Vector3.zero);
        item.colorSlot = colorSlot = color.gameObject.AddComponent<Slot>();
        colorSlot.displayIndex = 0;
        item.pattern = Add<SpriteRenderer>("Pattern", root.transform, Vector3.zero);
        item.stickerContainer = Add<Transform>("Stickers", root.transform, Vector3.zero);
        var area = Add<BoxCollider2D>("PaintArea", root.transform, V(0, 1));
        area.size = new Vector2(6, 4);
        // The area is on the built-in Water layer, and decoLayerMask selects only that layer.
        area.gameObject.layer = LayerMask.NameToLayer("Water");
        item.paintArea = area;
        deco = root.AddComponent<DecorateCanvasModule>();
        deco.decoLayerMask = LayerMask.GetMask("Water");
        deco.baseDecorateItem = item;
        deco.defaultBgColorIndex = 0;
        deco.patternPath = "Pattern/p";
        root.SetActive(true);

        Bar(canvas.transform, "Pens", -480, 3, deco.ChangePenColor);
        Bar(canvas.transform, "Colours", -220, 3, deco.ChangeBgColor);
        Bar(canvas.transform, "Patterns", 40, 2, deco.ChangePattern);
        Bar(canvas.transform, "Stickers", 220, 2, deco.AddSticker);
        Btn("Clear", canvas.transform, V(450, -330)).onClick.AddListener(deco.ClearAll);
        // One frame, so the activated components finish their start-up before any tap.
        Driver.Step();
    }

    /// <summary>
    /// Turns a bar's world x and a button index into a tap point: x plus 0.8 per index, at the
    /// bars' y of -3.3.
    /// </summary>
    static void TapBar(float x, int index) => Driver.Tap(V(x + 0.8f * index, -3.3f));

    static void Answer(bool yes)
    {
        // Opens the confirm popup through the Clear button at world x 4.5, then taps -1.5 for Yes
        // or 1.5 for No, which are the prefab's -150 and 150 offsets scaled by 0.01, with half a
        // second after each tap.
        Driver.Tap(V(4.5f, -3.3f));
        Driver.Run(0.5f);
        Driver.Tap(V(yes ? -1.5f : 1.5f, -2));
        Driver.Run(0.5f);
    }

    [Fact]
    public void StickerStaysOnThePaintAreaAndShrinksAwayOffIt()
    {
        Build();
        // Adds both stickers and then lets time pass so they exist before the drags.
        TapBar(2.2f, 0);
        TapBar(2.2f, 1);
        Driver.Run(0.4f);
        var kept = item.stickerContainer.GetChild(0);

        // Both drags start at the paint area's centre (0, 1). The first ends inside the area; the
        // second ends at x 4.5, past the area's right edge at 3.
        Driver.Drag(V(0, 1), V(-2, 2));
        Driver.Drag(V(0, 1), V(4.5f, 1));
        // Straight after the drags both stickers still exist; the one dropped off the area is gone
        // only after a further second.
        Assert.Equal(2, item.stickerContainer.childCount);
        Driver.Run(1f);

        Assert.Equal(1, item.stickerContainer.childCount);
        Assert.Same(kept, item.stickerContainer.GetChild(0));
        Assert.Equal(new Vector2(-2.25f, 2.25f), (Vector2)kept.position);
        Assert.Equal("Water", kept.GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.Empty(Driver.Errors);
    }

    [Fact]
    public void ClearAllAfterAPatternResetsOnlyOnYes()
    {
        Build();
        // Turns painting on so the drag below marks the texture.
        deco.allowPaint = true;
        // Picks pen 2, colour 1, pattern 1 and sticker 0 before the drag paints a line along y 2.
        TapBar(-4.8f, 2);
        TapBar(-2.2f, 1);
        TapBar(0.4f, 1);
        TapBar(2.2f, 0);
        Driver.Drag(V(-2, 2), V(2, 2));
        Driver.Run(0.5f);
        var pattern = item.pattern;
        // Pattern button 1 gives the sprite named p2, and at the end button 0 gives p1, so the
        // asserted name is patternPath followed by the index plus one.
        Assert.Equal("Pattern/p2.png", pattern.sprite.name);

        // Answering No must leave the pattern, the sticker, the painted pixel and the colour slot
        // as they were.
        Answer(false);
        Assert.Equal("Pattern/p2.png", pattern.sprite.name);
        Assert.Equal(1, item.stickerContainer.childCount);
        Assert.Equal((Color)new Color32(148, 0, 215, 255), item.mainPaint.texture.GetPixel(512, 584));
        Assert.Equal(1, colorSlot.displayIndex);

        // Answering Yes clears the pattern sprite, the stickers and the paint, sets the pen colour
        // to the asserted value and puts the colour slot back at defaultBgColorIndex 0.
        Answer(true);
        Assert.Null(pattern.sprite);
        Assert.Equal(0, item.stickerContainer.childCount);
        Assert.Equal(new Color(), item.mainPaint.texture.GetPixel(512, 584));
        Assert.Equal((Color)new Color32(255, 61, 0, 255), item.mainPaint.penColor);
        Assert.Equal(0, colorSlot.displayIndex);

        // Checks that a pattern can still be chosen after the reset.
        TapBar(0.4f, 0);
        Driver.Step();
        Assert.Equal("Pattern/p1.png", item.pattern.sprite.name);
        Assert.Empty(Driver.Errors);
    }
}
