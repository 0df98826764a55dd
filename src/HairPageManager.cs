/*
 * Runs one game page. At Init it sets up its view and UI controllers, and after loading it leads
 * the player through a level lock screen and a storyboard into the UI. It passes unlock events to
 * the UI controller and ends the level once all three steps are done.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class HairPageManager : GamePageManager
{
    public static HairPageManager Instance;
    public HairViewController viewController;

    public HairUIController uiController;

    [HideInInspector]
    public bool isComplete = false;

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

        // The UI coroutine starts only after the storyboard popup closes. That popup only appears
        // once the scene lock callback has fired.
        ModuleManager.Instance.EnterModule("libiistyle_core_hairsalon", false);

        ShowSceneLock("Level6", () =>
        {
            StoryBoardPopup.ShowStoyBoard("storyboard/6.png", "story/6", 4).onCloseEvent.AddListener(() =>
            {

                uiController.StartCoroutine(uiController.ShowUI());
            });
        });

    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    protected override void OnUnlockFull()
    {
        if (uiController.storeBtn != null)
        {
            uiController.storeBtn.gameObject.SetActive(false);
        }

    }

    protected override void OnUnlockNoAds()
    {
    }

    public void CheckCompleteAll()
    {
        // isComplete makes this run only once. The map level is raised to 7 only when it is lower,
        // and it is never lowered.
        if (!isComplete && STEP_1 && STEP_2 && STEP_3)
        {
            isComplete = true;

            if (UnlockManager.instance.GetUnlockMapLevel() < 7)
            {
                BasePageManager.sharedData["UnlockedMap"] = 7;
                UnlockManager.instance.SetMapLevel(7);
            }

            UnlockManager.instance.SaveLvCompleteCount();

            StartCoroutine(ShowLevelComplete());
        }
    }
    
    public IEnumerator ShowLevelComplete()
    {
        PlayLevelFinishParticle();
        BlockLayer.Show("BlockLayer2", true, false);
        // Input stays blocked for the 2 seconds of the finish particles, until the map page starts
        // loading.
        yield return new WaitForSeconds(2f);

        Loading.Create("MapPage");
    }
}
