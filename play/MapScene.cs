/*
 * Builds the map page's scene in code: a camera, a canvas tagged "Canvas", a MapPageManager with
 * its view and UI controllers, four tappable rooms and a top button bar. The page object stays
 * inactive while every inspector reference is filled in, and is switched on only at the end. Build
 * returns the rooms in their creation order, so callers can pick one by index.
 */
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

// The map page's scene as Unity would load it: the objects and inspector references the map classes use.
public static class MapScene
{
    /// <summary>
    /// Evaluates to 14 seconds; Program runs the scene for this plus one second before it taps a
    /// room.
    /// </summary>
    public const float IntroSeconds = 3f + 3f + 7f - 5f + 6f;

    public static SpriteTouch[] Build()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>().orthographicSize = 3.84f;
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = new GameObject("Canvas") { tag = "Canvas" };
        canvas.transform.localScale = Vector3.one * 0.01f;

        var page = new GameObject("MapPageManager");
        // Unity runs Awake on components of an inactive object only when it is activated, so the
        // manager and controllers wake after all their fields below are set.
        page.SetActive(false);
        var manager = page.AddComponent<MapPageManager>();
        var view = manager.viewController = Child("MapView", page.transform, Vector3.zero).AddComponent<MapPageViewController>();
        view.container = Child("Container", view.transform, Vector3.zero).transform;
        view.maskWhite = Child("MaskWhite", view.transform, Vector3.zero).AddComponent<SpriteRenderer>();
        view.clickParticle = Child("ClickParticle", view.transform, Vector3.zero).AddComponent<ParticleSystem>();
        view.mainSkeleton = Child("MainSkeleton", view.container, Vector3.zero).AddComponent<SkeletonAnimation>();
        view.mainSkeleton.SetSkeletonData(SkeletonData.Create(
            new[] { ("1", 3f), ("2magic2", 3f), ("3out", 7f), ("4speak", 6f), ("5standby", 2f) },
            new[] { "bedroom_2", "bathroom_2", "hall_2", "kitchen_2" }.Select(s => (s, new[] { s + "_dirty", s + "_clean" }))));
        // One spot per room name below, matched by index, so both arrays must stay the same
        // length.
        var spots = new[] { new Vector3(-2.5f, 1.2f, 0), new Vector3(2.5f, 1.2f, 0), new Vector3(-2.5f, -1.8f, 0), new Vector3(2.5f, -1.8f, 0) };
        view.sceneTouches = new[] { "bedroom_1", "bathroom_2", "hall_3", "kitchen_4" }.Select((name, i) =>
        {
            var room = Child(name, view.container, spots[i]);
            room.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1.5f);
            // Each room gets a hidden "chick" child.
            Child("chick", room.transform, Vector3.zero).SetActive(false);
            return room.AddComponent<SpriteTouch>();
        }).ToArray();

        // Rect resets local scale after parenting, so UI objects keep unit scale even though the
        // canvas is scaled to 0.01.
        var ui = manager.uiController = Rect("MapUI", canvas.transform, 0, 0, false).gameObject.AddComponent<MapUIController>();
        var top = Rect("Top", ui.transform, 0, 384, false);
        ui.btnHome = Button("BtnHome", top, -450, 100);
        ui.btnSound = Rect("BtnSound", top, -340, 100, true).gameObject.AddComponent<Toggle>();
        ui.btnMoregame = Button("BtnMoregame", top, 340, -60);
        ui.btnStore = Button("BtnStore", top, 450, 100);
        ui.btnSkip = Button("BtnSkip", top, 0, 100);
        // The skip button calls the view's Skip and starts hidden.
        ui.btnSkip.GetComponent<Button>().onClick.AddListener(view.Skip);
        ui.btnSkip.gameObject.SetActive(false);

        page.SetActive(true);
        return view.sceneTouches;
    }

    /// <summary>
    /// Parents first, then sets the local position, so the given position is relative to the
    /// parent.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 localPos)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = localPos;
        return go;
    }

    /// <summary>
    /// SetParent keeps world transforms by default, so scale and position are reset afterwards in
    /// local space; graphic adds an Image so the rect can draw and take clicks.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float x, float y, bool graphic)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        rect.localPosition = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(100, 100);
        if (graphic)
            rect.gameObject.AddComponent<Image>();
        return rect;
    }

    /// <summary>
    /// A button is a graphic rect with a Button added.
    /// </summary>
    static RectTransform Button(string name, Transform parent, float x, float y)
    {
        var rect = Rect(name, parent, x, y, true);
        rect.gameObject.AddComponent<Button>();
        return rect;
    }
}
