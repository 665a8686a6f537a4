/*
 * Checks the purchase lock on minimal Level5 and Level6 scenes. Each scene builder resets the
 * Driver, registers an IapPopUp prefab with Buy and Close buttons, and builds a UI with no bar
 * buttons and no icon groups. OpenByTestPurchase unlocks a scene through the plugin's test
 * purchase and the unlock event. The theory shows that tapping Buy and sending the same event
 * without that purchase leaves the popup up.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LockedScenesTests
{
    static T UI<T>() where T : BaseGameUIController
    {
        // The reset comes first, so the popup prefab and the scene are registered on fresh Driver
        // state.
        Driver.Reset();
        var iap = Driver.Asset("IapPopUp").AddComponent<IapPopUp>();
        iap.btnBuy = Kit.Rect("Buy", iap.transform, -200).gameObject.AddComponent<Button>();
        iap.btnClose = Kit.Rect("Close", iap.transform, 200).gameObject.AddComponent<Button>();
        Driver.RegisterResource("IapPopUp", iap.gameObject);
        return Kit.UI<T>(Kit.Scene(), new string[0], new string[0]);
    }

    static Level5.LevelPageManager Level5Scene()
    {
        var ui = UI<Level5.GameUIController>();
        Kit.Rect("BellTool", ui.transform, 300).gameObject.AddComponent<UGUIDrag>().gameObject
            .AddComponent<UIToolCompleteCheck>().clickTool = true;
        // The view starts inactive; after the unlock the test expects it active.
        return Kit.Page<Level5.LevelPageManager>(ui, Kit.Go("GameView", null, 0, 0, false).AddComponent<Level5.GameViewController>());
    }

    static Level6.FinishPageManager Level6Scene()
    {
        var ui = UI<FinishUIController>();
        // Renames the canvas to "Screen" and the UI object to "Canvas".
        ui.transform.parent.name = "Screen";
        ui.name = "Canvas";
        var view = Kit.Go("GameView").AddComponent<FinishGameViewController>();
        view.nextSummary = Kit.Rect("Summary", ui.transform).gameObject.AddComponent<SummaryDisplayUI>();
        view.nextSummary.items = new[] { Kit.Rect("Item", view.nextSummary.transform) };
        view.nextSummary.btnSkip = Kit.Rect("Skip", view.nextSummary.transform, 300, -300).gameObject.AddComponent<Button>();
        view.nextSummary.itemTime = 3f;
        view.nextSummary.gameObject.SetActive(false);
        view.story = Kit.Story<Level6.LevelStartStory>(view.transform, Kit.Skeleton("115"), ("Vo/finish", "115"));
        view.story.gameObject.SetActive(true);
        // No view is passed here; the test reads the view back through page.gameViewController.
        return Kit.Page<Level6.FinishPageManager>(ui, null);
    }

    static void OpenByTestPurchase()
    {
        Driver.Run(1f);
        Assert.NotNull(IapPopUp.Instance);
        // Without this flag, the unlock event is expected to leave the scene locked, as the theory
        // checks.
        PluginManager.Instance.SetPurchasedForTest(false, true);
        Messenger.Broadcast("event_unlock_content");
    }

    [Fact]
    public void Level5OpensByPurchaseAndIsDoneWhenItsCheckToolIsTapped()
    {
        var page = Level5Scene();
        OpenByTestPurchase();
        Assert.True(page.gameViewController.gameObject.activeSelf);
        Driver.Run(1.5f);
        Assert.Null(IapPopUp.Instance);
        Assert.Equal(-70, page.uiController.btnHome.anchoredPosition.y, 3);

        Kit.Tap(Kit.At("BellTool"));
        Driver.Run(0.6f);
        Assert.False(UnlockManager.instance.GetLevelDone(5));
        // The level stays undone 0.6 s after the tap and must be done once the map loads, within
        // 1.5 s more.
        Kit.Until(() => Driver.LoadedScene == "MapPage", 1.5f);
        Assert.True(UnlockManager.instance.GetLevelDone(5));
        Assert.Equal(new[] { "SendMessage OnToolBellClick has no receiver!" }, Driver.Errors);
    }

    [Fact]
    public void Level6OpensByPurchasePlaysStoryAndSummaryThenReturnsToMap()
    {
        var page = Level6Scene();
        var view = page.gameViewController;
        // The story is frozen at time scale 0 until the unlock.
        Assert.Equal(0, view.story.mainSkAnimation.timeScale);
        OpenByTestPurchase();
        Driver.Run(0.5f);
        Assert.Equal(1, view.story.mainSkAnimation.timeScale);
        Assert.False(view.nextSummary.gameObject.activeSelf);
        Kit.Until(() => view.nextSummary.gameObject.activeSelf, 1f);
        Driver.Run(2.5f);
        Assert.Equal(-70, page.uiController.btnHome.anchoredPosition.y, 3);

        Kit.Tap(Kit.At("Skip"));
        // The skip tap raises the block layer at once and counts one completed level. The map then
        // loads between 0.9 and 1.1 s later.
        Assert.True(Kit.Blocked);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Driver.Run(0.9f);
        Assert.Null(Driver.LoadedScene);
        Kit.Until(() => Driver.LoadedScene == "MapPage", 0.2f);
        Assert.Empty(Driver.Errors);
    }

    [Theory]
    [InlineData(5)]
    [InlineData(6)]
    public void WithoutAPurchaseTheSceneWaitsAtItsLock(int level)
    {
        BaseView view = level == 5 ? Level5Scene().gameViewController : Level6Scene().gameViewController;
        Driver.Run(1f);
        Kit.Tap(Kit.At("Buy"));
        Messenger.Broadcast("event_unlock_content");
        Driver.Run(3f);
        Assert.NotNull(IapPopUp.Instance);
        // The view was never preloaded, so the scene stayed behind its lock.
        Assert.False(view.preLoaded);
        Assert.Empty(Driver.Errors);
    }
}
