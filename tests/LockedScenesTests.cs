using System.Collections.Generic;
using Spine;
using Spine.Unity;
using SoundTimeLinePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LockedScenesTests
{
    static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        rect.localPosition = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(100, 100);
        rect.gameObject.AddComponent<Image>();
        return rect;
    }

    static T Scene<T>() where T : BaseGameUIController
    {
        Driver.Reset();
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = 3.84f;
        cam.transform.position = new Vector3(0, 0, -10);
        var iap = Driver.Asset("IapPopUp").AddComponent<IapPopUp>();
        iap.btnBuy = Rect("Buy", iap.transform, -200).gameObject.AddComponent<Button>();
        iap.btnClose = Rect("Close", iap.transform, 200).gameObject.AddComponent<Button>();
        Driver.RegisterResource("IapPopUp", iap.gameObject);
        var canvas = new GameObject("Canvas");
        canvas.tag = "Canvas";
        canvas.SetActive(false);
        canvas.transform.localScale = Vector3.one * 0.01f;
        foreach (var n in new[] { "HandUITip", "HandClickTip", "StoreBtn", "HomeBtn", "MoreBtnInGame" })
            Rect(n, canvas.transform, 0, 420);
        var ui = canvas.AddComponent<T>();
        ui.firstBarButtons = new Button[0];
        return ui;
    }

    static Level5.LevelPageManager Level5Scene()
    {
        var ui = Scene<Level5.GameUIController>();
        var tool = Rect("BellTool", ui.transform, 300).gameObject;
        tool.AddComponent<UGUIDrag>();
        tool.AddComponent<UIToolCompleteCheck>().clickTool = true;
        var view = new GameObject("GameView");
        view.SetActive(false);
        var page = new GameObject("PageManager");
        page.SetActive(false);
        var manager = page.AddComponent<Level5.LevelPageManager>();
        manager.baseGameUIController = ui;
        manager.baseGameViewController = view.AddComponent<Level5.GameViewController>();
        ui.gameObject.SetActive(true);
        page.SetActive(true);
        return manager;
    }

    static Level6.FinishPageManager Level6Scene()
    {
        var ui = Scene<FinishUIController>();
        var summary = Rect("Summary", ui.transform).gameObject.AddComponent<SummaryDisplayUI>();
        summary.items = new[] { Rect("Item", summary.transform) };
        summary.itemTime = 3f;
        summary.btnSkip = Rect("Skip", summary.transform, 300, -300).gameObject.AddComponent<Button>();
        summary.gameObject.SetActive(false);
        var view = new GameObject("GameView").AddComponent<FinishGameViewController>();
        view.nextSummary = summary;
        var storyObject = new GameObject("Story");
        storyObject.SetActive(false);
        storyObject.transform.SetParent(view.transform);
        view.story = storyObject.AddComponent<Level6.LevelStartStory>();
        view.story.mainSkAnimation = storyObject.AddComponent<SkeletonAnimation>();
        view.story.mainSkAnimation.SetSkeletonData(SkeletonData.Create(new[] { ("115", 2f) }, new (string, string[])[0]));
        view.story.SoundDatas = new List<TimeLineData> { new TimeLineData { filePath = "Vo/finish", animation = "115" } };
        storyObject.SetActive(true);
        ui.gameObject.SetActive(true);
        return new GameObject("PageManager").AddComponent<Level6.FinishPageManager>();
    }

    static void OpenByTestPurchase()
    {
        Driver.Run(1f);
        Assert.NotNull(IapPopUp.Instance);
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

        Driver.Tap(new Vector3(3, 0, 0));
        Driver.Run(0.6f);
        Assert.False(UnlockManager.instance.GetLevelDone(5));
        Assert.True(Driver.RunUntil(() => Driver.LoadedScene == "MapPage", 1.5f));
        Assert.True(UnlockManager.instance.GetLevelDone(5));
        Assert.Equal(new[] { "SendMessage OnToolBellClick has no receiver!" }, Driver.Errors);
    }

    [Fact]
    public void Level6OpensByPurchasePlaysStoryAndSummaryThenReturnsToMap()
    {
        var page = Level6Scene();
        var view = page.gameViewController;
        Assert.Equal(0, view.story.mainSkAnimation.timeScale);
        OpenByTestPurchase();
        Driver.Run(0.5f);
        Assert.Equal(1, view.story.mainSkAnimation.timeScale);
        Assert.False(view.nextSummary.gameObject.activeSelf);
        Driver.Run(2f);
        Assert.True(view.nextSummary.gameObject.activeSelf);
        Driver.Run(2.5f);
        Assert.Equal(-70, page.uiController.btnHome.anchoredPosition.y, 3);

        Driver.Tap(new Vector3(3, -3, 0));
        Assert.NotNull(GameObject.Find("BlockLayer2"));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Driver.Run(0.9f);
        Assert.Null(Driver.LoadedScene);
        Assert.True(Driver.RunUntil(() => Driver.LoadedScene == "MapPage", 0.2f));
        Assert.Empty(Driver.Errors);
    }

    [Theory]
    [InlineData(5)]
    [InlineData(6)]
    public void WithoutAPurchaseTheSceneWaitsAtItsLock(int level)
    {
        GamePageManager page = level == 5 ? Level5Scene() : Level6Scene();
        Driver.Run(1f);
        Driver.Tap(new Vector3(-2, 0, 0));
        Messenger.Broadcast("event_unlock_content");
        Driver.Run(3f);
        Assert.NotNull(IapPopUp.Instance);
        BaseView view = level == 5 ? ((Level5.LevelPageManager)page).gameViewController : ((Level6.FinishPageManager)page).gameViewController;
        Assert.False(view.preLoaded);
        Assert.Empty(Driver.Errors);
    }
}
