/*
 * Checks a Slot under an Armature with two displays, shut and open. A switchclick child carries a
 * disabled polygon collider and a SpriteTouch that toggles displayIndex. Taps at the origin, seen
 * by an orthographic main camera, must still reach the touch. Each switch shows one display and
 * hides the other. The switchclick child and any child added later are never hidden, and index -1
 * leaves no current display.
 */
using Bone2D;
using UnityEngine;
using Xunit;

public class SlotDisplayTests
{
    [Fact]
    public void SwitchClickUnderItsSlotTogglesOnlyTheDisplays()
    {
        Driver.Reset();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>().orthographicSize = 3.84f;
        cam.transform.position = new Vector3(0, 0, -10);
        var closet = new GameObject("closet_1");
        closet.transform.SetParent(new GameObject("Room").AddComponent<Armature>().transform);
        var shut = new GameObject("shut");
        var open = new GameObject("open");
        shut.transform.SetParent(closet.transform);
        open.transform.SetParent(closet.transform);
        var slot = closet.AddComponent<Slot>();
        var click = new GameObject("closet_1_switchclick");
        click.transform.SetParent(slot.transform);
        // The collider is disabled, yet the tap at the origin is still expected to fire the
        // SpriteTouch.
        click.AddComponent<PolygonCollider2D>().enabled = false;
        var touch = click.AddComponent<SpriteTouch>();
        touch.onClick.AddListener(() => slot.displayIndex = slot.displayIndex == 0 ? 1 : 0);
        slot.displayIndex = 0;

        Driver.Tap(Vector3.zero);
        Assert.Same(open, slot.currentDisplay);
        Assert.False(shut.activeSelf);
        Driver.Tap(Vector3.zero);
        Assert.Same(shut, slot.currentDisplay);
        // The switchclick child is not a display, so switching leaves it active.
        Assert.True(click.activeSelf);
        // A child added after the slot woke (a display's flying copy) is not a display.
        var copy = Object.Instantiate(open.transform, slot.transform).gameObject;
        copy.SetActive(true);
        slot.displayIndex = 1;
        Assert.True(copy.activeSelf);
        // -1 selects no display: currentDisplay becomes null and no child is hidden.
        slot.displayIndex = -1;
        Assert.Null(slot.currentDisplay);
        Assert.True(click.activeSelf);
        Assert.True(copy.activeSelf);
    }
}
