/*
 * Runs the bedroom level and exposes itself as a static Instance in Awake. Init sets up the UI and
 * view controllers. When loading ends, it enters a module and shows a scene lock, then a
 * storyboard whose close starts the UI sequence. CheckCompleteAll ends the level once all four
 * inherited step flags are set.
 */
using UnityEngine;
using System.Collections;

public class BedroomPageManager : GamePageManager {
	public static BedroomPageManager Instance;
	public BedroomUIController uiController;
	public BedroomViewController viewController;
	[HideInInspector]
	public bool isComplete;
	private void Awake()
	{
		Instance = this;
	}
	protected override void Init ()
	{
		uiController.Init ();
		viewController.Init ();
	}
	protected override void OnLoadingRemoved ()
	{
		ModuleManager.Instance.EnterModule ("libiistyle_core_makeup", false);
		ShowSceneLock ("Level4", () => {
		StoryBoardPopup.ShowStoyBoard("storyboard/4.png", "story/4", 4.0f).onCloseEvent.AddListener(() => {
			uiController.StartCoroutine(uiController.ShowUI());
			});
		});

	}
	protected override void  OnUnlockContents ()
	{
		uiController.UnlockToolsAndDecoras ();
	}
	protected override void OnUnlockLevels ()
	{
	}
	protected override void OnUnlockFull ()
	{
		if (uiController.storeBtn != null) {
			uiController.storeBtn.gameObject.SetActive (false);
		}
	}
	protected override void OnUnlockNoAds ()
	{
	}
	public void CheckCompleteAll()
	{
		// isComplete makes this run once, even though every step's listener calls it. The map
		// unlock level is raised to 5 but never lowered.
		if (!isComplete && STEP_1 && STEP_2 && STEP_3 && STEP_4) {
			isComplete = true;
			if (UnlockManager.instance.GetUnlockMapLevel () < 5) {
				BasePageManager.sharedData ["UnlockedMap"] = 5;
				UnlockManager.instance.SetMapLevel (5);
			}
			UnlockManager.instance.SaveLvCompleteCount ();
			StartCoroutine (ShowLevelComplete ());
		}
	}
	public IEnumerator ShowLevelComplete()
	{
		PlayLevelFinishParticle ();
		BlockLayer.Show ("BlockLayer2", true);
		// The finish particles get two seconds, with BlockLayer2 shown, before the map page loads.
		yield return new WaitForSeconds (2);
		Loading.Create ("MapPage", 0);
	}
}
