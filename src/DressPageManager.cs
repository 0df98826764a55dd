/*
 * The page runs in a fixed order. Init prepares the story controller, and OnLoadingRemoved passes
 * the level lock before showing the storyboard, whose close reveals the dress bar and menu.
 * OnClickDressDone hands the model to the story, and CompleteStory records progress once and
 * returns to the map. The static Instance lets other scripts reach this page.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Level 7: the girl is dressed up (ModelController), then the party story plays
/// (PartyStoryController); its end completes the game's last level.
/// </summary>
public class DressPageManager : GamePageManager
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened page is the one reached.
    /// </summary>
    public static DressPageManager Instance;

    public ModelController modelController;
    public PartyStoryController storyController;

    [Header("Menu")]
    public RectTransform mapBtn;
    public RectTransform storeBtn;
    public RectTransform dressBar;

    [HideInInspector]
    public bool isComplete;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        storyController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("libiistyle_core_dressup", false);
        // The storyboard opens only once ShowSceneLock finds the level playable, which may be
        // after a purchase in the shop.
        ShowSceneLock("Level7", () =>
        {
            StoryBoardPopup.ShowStoyBoard("storyboard/7.png", "story/7", 4f).onCloseEvent.AddListener(ShowUI);
        });
    }

    private void ShowUI()
    {
        dressBar.gameObject.SetActive(true);
        modelController.PlayDressupAnimation();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        // The store button drops in only when the full version is not owned; the map button
        // follows 0.1 s later either way.
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            storeBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        }
        mapBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    /// <summary>The dressing is done: the dressed girl goes to the party.</summary>
    public void OnClickDressDone()
    {
        dressBar.gameObject.SetActive(false);
        storyController.gameObject.SetActive(true);
        // The story gets the model's own transform, so the girl it shows is the one just dressed.
        storyController.SetGirl(modelController.transform);
        storyController.StartStory();
    }

    public void CompleteStory()
    {
        // Several story-end calls record completion and start the return to the map only once.
        if (isComplete)
        {
            return;
        }
        isComplete = true;
        // The last level lifts the map past its seventh marker, and never lowers it.
        if (UnlockManager.instance.GetUnlockMapLevel() < 8)
        {
            sharedData["UnlockedMap"] = 8;
            UnlockManager.instance.SetMapLevel(8);
        }
        // Saved on every first completion, whether or not the map level changed.
        UnlockManager.instance.SaveLvCompleteCount();
        StartCoroutine(ShowLevelComplete());
    }

    private IEnumerator ShowLevelComplete()
    {
        PlayLevelFinishParticle();
        // Blocks input for the two seconds before Loading takes over; bringToFront false leaves an
        // already shown shared layer where it is.
        BlockLayer.Show("BlockLayer2", true, false);
        yield return new WaitForSeconds(2f);
        Loading.Create("MapPage");
    }

    protected override void OnUnlockContents()
    {
        // Inactive icons are included, so hidden tools in the dress bar unlock too.
        foreach (ToolIconButton icon in dressBar.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock(false);
        }
    }

    protected override void OnUnlockFull()
    {
        if (storeBtn != null)
        {
            storeBtn.gameObject.SetActive(false);
        }
    }
}
