/*
 * Coordinates the map page: it exposes itself through a static Instance and initializes its view
 * and UI controllers. When the loading screen is removed, it enters the map module, may show a
 * rating prompt, and starts both controllers.
 */
using UnityEngine;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance;
    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;
    private void Awake()
    {
        Instance = this;
    }
    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        bool isAnim = true;
        // Arriving from home consumes the flag and skips the entry animation; otherwise a black
        // layer is shown and the module enters animated.
        if (HomePageManager.m_isEnteredHome)
        {
            HomePageManager.m_isEnteredHome = false;
            isAnim = false;
        }
        else
        {
            ShowBlackLayer(true);
        }
        ModuleManager.Instance.EnterModule("libiistyle_map", isAnim);

        int comCount = UnlockManager.instance.GetLvCompleteCount();
        // Prompts at 4, 8, 12 completed levels and so on, never at 0, and not once rating is
        // recorded as used.
        if (comCount > 0 && comCount % 4 == 0 && !UnlockManager.instance.GetRateused())
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }
        StartGameView();
    }

    public void StartGameView()
    {
        uiController.StartCoroutine(uiController.ShowUI());
        viewController.StartGame();
    }

    protected override void OnUnlockFull()
    {
        uiController.HideShopBtn();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
        viewController.UnlockLevels();
    }
}
