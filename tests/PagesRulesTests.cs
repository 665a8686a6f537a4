/*
 * Checks that BlockLayer counts its showings. A button sits at the origin under a canvas, and taps
 * there reach it only while no block layer is left.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PagesRulesTests
{
    static GameObject canvas;

    static RectTransform Rect(string name, Transform parent, Vector3 localPos)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        rect.localPosition = localPos;
        rect.sizeDelta = new Vector2(100, 100);
        rect.gameObject.AddComponent<Image>();
        return rect;
    }

    static Button ButtonAt(string name, Transform parent, Vector3 localPos)
    {
        return Rect(name, parent, localPos).gameObject.AddComponent<Button>();
    }

    static void Setup()
    {
        Driver.Reset();
        canvas = new GameObject("Canvas");
        canvas.tag = "Canvas";
        // At 0.01 scale a 100-unit rect is one world unit wide, so a tap at world zero lands on
        // the button.
        canvas.transform.localScale = Vector3.one * 0.01f;
    }

    [Fact]
    public void BlockLayerCountsShowsAndIgnoresASurplusRemove()
    {
        Setup();
        int clicks = 0;
        ButtonAt("Btn", canvas.transform, Vector3.zero).onClick.AddListener(() => clicks++);

        // Two Shows need two Removes, so after one Remove the tap is still blocked.
        BlockLayer.Show("BlockLayer2");
        BlockLayer.Show("BlockLayer2");
        BlockLayer.Remove();
        Driver.Tap(Vector3.zero);
        Assert.Equal(0, clicks);

        // Remove(0f) brings the count to zero. The extra Remove that follows is ignored, so the
        // later Show still blocks instead of being cancelled by a negative count.
        BlockLayer.Remove(0f);
        BlockLayer.Remove();
        Driver.Tap(Vector3.zero);
        Assert.Equal(1, clicks);

        BlockLayer.Show("BlockLayer2");
        Driver.Tap(Vector3.zero);
        Assert.Equal(1, clicks);
    }
}
