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
        canvas.transform.localScale = Vector3.one * 0.01f;
    }

    [Fact]
    public void BlockLayerCountsShowsAndIgnoresASurplusRemove()
    {
        Setup();
        int clicks = 0;
        ButtonAt("Btn", canvas.transform, Vector3.zero).onClick.AddListener(() => clicks++);

        BlockLayer.Show("BlockLayer2");
        BlockLayer.Show("BlockLayer2");
        BlockLayer.Remove();
        Driver.Tap(Vector3.zero);
        Assert.Equal(0, clicks);

        BlockLayer.Remove(0f);
        BlockLayer.Remove();
        Driver.Tap(Vector3.zero);
        Assert.Equal(1, clicks);

        BlockLayer.Show("BlockLayer2");
        Driver.Tap(Vector3.zero);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void SceneLockHoldsUntilThePurchasePluginSaysBought()
    {
        Setup();
        var prefab = Driver.Asset("IapPopUp");
        var iap = prefab.AddComponent<IapPopUp>();
        iap.btnBuy = ButtonAt("Buy", prefab.transform, new Vector3(-200, 0, 0));
        iap.btnClose = ButtonAt("Close", prefab.transform, new Vector3(200, 0, 0));
        Driver.RegisterResource("IapPopUp", prefab);

        canvas.SetActive(false);
        Rect("HandUITip", canvas.transform, Vector3.zero);
        Rect("HandClickTip", canvas.transform, Vector3.zero);
        var ui = canvas.AddComponent<Level5.GameUIController>();
        ui.firstBarButtons = new Button[0];
        var view = new GameObject("GameView");
        view.SetActive(false);
        var page = new GameObject("PageManager");
        page.SetActive(false);
        var manager = page.AddComponent<Level5.LevelPageManager>();
        manager.baseGameUIController = ui;
        manager.baseGameViewController = view.AddComponent<Level5.GameViewController>();
        canvas.SetActive(true);
        page.SetActive(true);

        Driver.Run(1f);
        Assert.NotNull(IapPopUp.Instance);
        Driver.Tap(new Vector3(-2, 0, 0));
        Messenger.Broadcast("event_unlock_content");
        Driver.Run(1f);
        Assert.NotNull(IapPopUp.Instance);
        Assert.False(view.activeSelf);

        PluginManager.Instance.SetPurchasedForTest(false, true);
        Messenger.Broadcast("event_unlock_content");
        Assert.True(view.activeSelf);
        Driver.Run(1f);
        Assert.Null(IapPopUp.Instance);
    }
}
