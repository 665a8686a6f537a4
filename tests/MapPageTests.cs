/*
 * Tests of the map page, run through the Driver harness. Enter clears EnterFromHomePage, builds
 * the map scene and lets it settle for 1.5 s; both tests start from there. The first test taps one
 * room and checks three things: the level loads after a delay, currentLv changes, and an ad shows
 * only in one row. The second test counts completions before entering and checks whether the
 * rating popup appears.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapPageTests
{
    static SpriteTouch[] Enter()
    {
        // The flag is static and other tests may leave it set, so it is cleared before every
        // build.
        MapPageManager.EnterFromHomePage = false;
        var rooms = MapScene.Build();
        Driver.Run(1.5f);
        return rooms;
    }

    [Theory]
    [InlineData(1, false, false)]
    [InlineData(3, false, true)]
    [InlineData(4, true, false)]
    public void TappingARoomLoadsItsLevel(int room, bool adRemoved, bool ad)
    {
        Driver.Reset();
        // Starting at 0 makes the later check that currentLv equals room prove the tap set it.
        UnlockManager.currentLv = 0;
        PluginManager.Instance.SetPurchasedForTest(adRemoved, false);
        var rooms = Enter();

        Driver.Tap(rooms[room - 1].transform.position);
        Driver.Run(1.3f);
        // The load happens after 1.3 s but no later than 1.8 s after the tap; this null check
        // fixes the lower bound.
        Assert.Null(Driver.LoadedScene);
        Assert.True(Driver.RunUntil(() => Driver.LoadedScene != null, 0.5f));
        Assert.Equal("Level" + room, Driver.LoadedScene);
        Assert.Equal(room, UnlockManager.currentLv);
        // Only row 3 shows 2722 once. Room 1 shows nothing, and room 4 with ads removed shows
        // nothing either.
        Assert.Equal(ad ? new[] { 2722 } : new int[0], PluginManager.Instance.adsPlugin.Shown);
        Assert.Empty(Driver.Errors);
    }

    [Theory]
    [InlineData(0, false, false)]
    [InlineData(3, false, true)]
    [InlineData(3, true, false)]
    public void RatingIsAskedAtEveryThirdCompletionUntilGiven(int completed, bool rated, bool asked)
    {
        Driver.Reset();
        var prefab = Driver.Asset("RateUsPopUp");
        var popup = prefab.AddComponent<RateUsPopUp>();
        Button Btn(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefab.transform);
            return go.AddComponent<Button>();
        }
        popup.btnRate = Btn("Rate");
        popup.btnClose = Btn("Close");
        Driver.RegisterResource("RateUsPopUp", prefab);
        // Each call counts one completion. Rows: 0 gives no popup, 3 gives one popup, and 3
        // already rated gives none.
        for (int i = 0; i < completed; i++)
            UnlockManager.instance.SaveLvCompleteCount();
        if (rated)
            UnlockManager.instance.SetRateused();

        Enter();
        Assert.Equal(asked ? 1 : 0, Object.FindObjectsOfType<RateUsPopUp>().Length);
        Assert.Empty(Driver.Errors);
    }
}
