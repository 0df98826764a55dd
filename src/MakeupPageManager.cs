/*
 * Page manager for the makeup scene: it keeps a static Instance, initializes the UI and view
 * controllers and forwards unlock events to the UI. Once loading is removed, the source texture
 * loads at once, and the UI intro starts only after the first storyboard closes. When all five
 * step flags hold, the page completes once, raises the map unlock to at least 2, saves a
 * completion count and returns to the map.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MakeupPageManager : GamePageManager
{
    /// <summary>
    /// Set in Awake so popups such as the lipstick one can reach this page; the last manager to
    /// wake holds it.
    /// </summary>
    public static MakeupPageManager Instance;

    public MakeupUIController uiController;

    public MakeupViewController viewController;

    [HideInInspector]
    public bool isComplete;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        this.uiController.Init();
        this.viewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("libiistyle_core_makeup", false);
        StoryBoardPopup.ShowStoyBoard("storyboard/1.png", "story/1", 7).onCloseEvent.AddListener(() =>
        {
            this.uiController.StartCoroutine(this.uiController.ShowUI());
        });
        this.viewController.LoadSourceTexture();
    }

    protected override void OnUnlockContents()
    {
        this.uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
    }

    protected override void OnUnlockFull()
    {
        if(this.uiController.storeBtn != null)
        {
            this.uiController.storeBtn.gameObject.SetActive(false);
        }
    }

    protected override void OnUnlockNoAds()
    {
    }

    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        return false;
    }

    public void CheckCompleteAll()
    {
        // isComplete stops a second completion from saving the count again or restarting the exit.
        if(!this.isComplete && this.STEP_1 && this.STEP_2 && this.STEP_3 && this.STEP_4 && this.STEP_5)
        {
            this.isComplete = true;

            // The unlock level is only raised, never lowered, when it is below 2.
            if (UnlockManager.instance.GetUnlockMapLevel() < 2)
            {
                BasePageManager.sharedData["UnlockedMap"] = 2;
                UnlockManager.instance.SetMapLevel(2);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            this.StartCoroutine(this.ShowLevelComplete());
        }
    }

    public IEnumerator ShowLevelComplete()
    {
        this.PlayLevelFinishParticle();
        // Input stays blocked through the two-second particle show until the map page loads.
        BlockLayer.Show("BlockLayer2", true, false);
        yield return new WaitForSeconds(2);
        Loading.Create("MapPage");
    }
}
