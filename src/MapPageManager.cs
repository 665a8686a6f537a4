/*
 * Manages the map page. Init prepares the view and UI controllers, and once loading is removed the
 * view plays its intro and a rating popup may appear.
 */
using GameUtils;
using UnityEngine;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance = null;

    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;
    public static bool EnterFromHomePage;

    protected override void Awake()
    {
        // Only sets Instance; base.Awake is not called here.
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnLoadingRemoved()
    {
        viewController.ShowAnimation();

        var lvCompleteCount = UnlockManager.instance.GetLvCompleteCount();

        // Shows on every third completion while not yet rated: counts 3 and 6 qualify, 0 and 4 do
        // not.
        if (lvCompleteCount > 0 && lvCompleteCount % 3 == 0 && !UnlockManager.instance.GetRateused())
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }
    }
}
