/*
 * Drives the level 3 spa page. On loading removal it enters the module and shows the scene lock,
 * then a storyboard whose close starts the story. The story ends by calling StartGame, which fades
 * to black, removes the story and reveals the play view and UI. CheckCompleteAll runs once all
 * five step flags are set. It raises the map unlock to 4, saves, and loads MapPage after two
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpaPageManager : GamePageManager
{
    public static SpaPageManager Instance;

    public SpaViewController viewController;
    public SpaStoryController storyController;
    public SpaUIController uiController;

    [HideInInspector]
    public bool isComplete = false;
    void Awake()
    {
        // Set in Awake. SpaStoryController and MaskPopup reach this page through it.
        Instance = this;
    }

    protected override void Init()
    {
        storyController.Init();
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("libiistyle_core_spa", false);
        ShowSceneLock("Level3", () =>
        {
            StoryBoardPopup.ShowStoyBoard("storyboard/3.png", "story/3", 3f).onCloseEvent.AddListener(() =>
            {
                storyController.StartStory();
            });
        });
    }

    public IEnumerator StartGame()
    {
        // The fade takes 1 s to black and 1 s back. The story is removed and the view shown while
        // the screen is black.
        var block = BlockLayer.Show("BlockLayer2", false);
        Image blackImg = block.GetComponent<Image>();
        yield return blackImg.DOFade(1, 1).WaitForCompletion();
        if (storyController != null)
            Destroy(storyController.gameObject);
        viewController.gameObject.SetActive(true);
        yield return blackImg.DOFade(0, 1).WaitForCompletion();
        Destroy(block.gameObject);
        uiController.StartCoroutine(uiController.ShowUI());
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
            uiController.storeBtn.gameObject.SetActive(false);
    }

    protected override void OnUnlockNoAds()
    {
    }

    /**
     * 检查过关
     */
    public void CheckCompleteAll()
    {
        // isComplete makes the completion work run only once, even if the check is called again.
        if (!isComplete && STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            isComplete = true;
            // 解锁下一关
            if (UnlockManager.instance.GetUnlockMapLevel() < 4)
            {
                sharedData["UnlockedMap"] = 4;
                UnlockManager.instance.SetMapLevel(4);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            StartCoroutine(ShowLevelComplete());
        }
    }

    public bool CheckLevelComplete()
    {
        return isComplete;
    }

    public IEnumerator ShowLevelComplete()
    {
        PlayLevelFinishParticle();
        BlockLayer.Show("BlockLayer2");
        // Keeps input blocked for two seconds of finish particles before loading MapPage.
        yield return new WaitForSeconds(2);
        Loading.Create("MapPage");
    }

}
