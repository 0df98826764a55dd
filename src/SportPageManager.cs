/*
 * Controls the sport level on top of GamePageManager and exposes itself through the static
 * Instance set in Awake. Init wires the UI and view controllers and routes selection clicks to
 * OnSelectAnimation. That method splits the 1-based choice into a page and animation, hides the
 * selection page and switches the view. BackToSelect reverses this by recording the finished
 * animation and playing milestone sounds. When all nine are done it unlocks the next map level and
 * returns to the map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SportPageManager : GamePageManager
{
	public static SportPageManager Instance;
	public SportUIController uiController;
	public SportViewController viewController;
	public SelectPage selectPage;
	public TipBoard tipBoard;
	void Awake ()
	{
		Instance = this;
	}

	protected override void Init ()
	{
		uiController.Init ();
		viewController.Init ();

		selectPage.onClickAction += OnSelectAnimation;
	}

	private void OnSelectAnimation(int idx){
		selectPage.gameObject.SetActive (false);
		
		// Choice 5 gives page 2, animation 2; choice 7 gives page 3, animation 1.
		int pageId = (idx - 1) / 3 + 1;
		int animationId = (idx - 1) % 3 + 1;
		InitTip (pageId);
		viewController.SwitchPage (pageId, animationId);
		
	}

	protected override void OnLoadingRemoved() {
		ModuleManager.Instance.EnterModule ("libiistyle_core_makeup");
		// The scene lock comes first, then the storyboard, and the menu UI slides in only after
		// the storyboard closes.
		ShowSceneLock("Level5", () => {
			StoryBoardPopup.ShowStoyBoard("storyboard/5.png","story/5").onCloseEvent.AddListener(()=>{
				uiController.StartCoroutine(uiController.ShowUI());
			});
		});
	}
	
	protected override void OnUnlockContents ()
	{
		uiController.UnlockToolsAndDecoras();
	}
	protected override void OnUnlockLevels ()
	{
	}
	protected override void OnUnlockFull ()
	{
		if (uiController.storeBtn != null) {
			uiController.storeBtn.gameObject.SetActive(false);
		}
	}
	protected override void OnUnlockNoAds ()
	{
	}

	public void CompleteAll(){
		// Only raises the unlocked map level, never lowers it.
		if (UnlockManager.instance.GetUnlockMapLevel () < 6) {
			BasePageManager.sharedData ["UnlockedMap"] = 6;
			UnlockManager.instance.SetMapLevel (6);
		}
		UnlockManager.instance.SaveLvCompleteCount();
		
		PlayLevelFinishParticle ();
		// Blocks input during the 4s celebration before the map scene loads.
		BlockLayer.Show("BlockLayer2", true);
		Sequence sequence = DOTween.Sequence ();
		sequence.AppendInterval (4f).AppendCallback (delegate() {
			Loading.Create("MapPage", 0f);
		});
		
	}
	
    public void BackToSelect(int pageId, int animationId){
		selectPage.gameObject.SetActive (true);
		selectPage.CompleteAnimation(pageId, animationId);
		int complete = selectPage.GetCompleteAnimationCount();
		// Milestones fire at five completions and at all nine.
		if (complete == 5) {
			AudioManager.Instance.PlaySoundEffect("lv5/6", 1f);
		} else if (complete == 9) {
			AudioManager.Instance.PlaySoundEffect("lv5/8", 1f);

			CompleteAll ();
		}
	}
	
	public void InitTip(int pageId){
		tipBoard.ShowPageBg (pageId);
		bool[] pageComplete = selectPage.GetPageCompleteState (pageId);
		for (int i = 0; i < pageComplete.Length; ++i) {
			if (pageComplete[i]) {
				// Tip slots are numbered from 1, matching the 0-based flag index plus one.
				tipBoard.ShowOK (i + 1, false);
			} else {
				tipBoard.HideOK(i + 1);
			}
		}
	}
}
