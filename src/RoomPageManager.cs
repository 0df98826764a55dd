/*
 * Manages the room level scene and exposes itself through the static Instance so popups can reach
 * its viewController. Init forwards to the UI and view controllers. After loading, it enters a
 * module, shows a scene lock, then a storyboard whose close starts the UI. CheckCompleteAll acts
 * once, when all five STEP flags are set: it raises the unlocked map level to at least 3, saves
 * the completion count and starts the ending.
 */
using Torbedex.Util;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class RoomPageManager : GamePageManager
{
    public static RoomPageManager Instance;
    public RoomUIController uiController;
    public RoomViewController viewController;

    [HideInInspector]
    public bool isComplete = false;

    private void Awake()
    {
        // Whichever manager ran Awake last is the one Instance refers to.
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("dormetro_core_makeup", false);
        ShowSceneLock("Level2", () =>
        {
            //拆分剧情
            StoryBoardPopup.ShowStoyBoard("storyboard/2.png", "story/2", 3f).onCloseEvent.
             AddListener(() =>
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
    }

    protected override void OnUnlockFull()
    {
        if (uiController.storeBtn != null)
            uiController.storeBtn.gameObject.SetActive(false);
    }

    protected override void OnUnlockNoAds()
    {
    }

    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        // Returns false no matter what showChangeAnim is.
        return false;
    }

    public void CheckCompleteAll()
    {
        // isComplete makes the completion steps run at most once.
        if (!isComplete)
        {
            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
            {
                isComplete = true;
                // Only ever raises the map level; a saved level of 3 or more is left unchanged.
                if (UnlockManager.instance.GetUnlockMapLevel() < 3)
                {
                    sharedData["UnlockedMap"] = 3;
                    UnlockManager.instance.SetMapLevel(3);
                }
                UnlockManager.instance.SaveLvCompleteCount();
                viewController.StartCoroutine(viewController.SwitchToEnding());
            }
        }
    }

    public IEnumerator ShowLevelComplete()
    {
        PlayLevelFinishParticle();
        BlockLayer.Show("BlockLayer2");
        // Input stays blocked during the 2 s finish particle before MapPage loads.
        yield return new WaitForSeconds(2);
        Loading.Create("MapPage");
    }
}
