/*
 * Tracks completion of nine animations laid out as three pages of three, stored flat at index
 * (page - 1) * 3 + (animation - 1). CompleteAnimation records one animation and pops its check
 * icon. OnSelect turns a clicked button's name into a 1-based number and passes it to
 * onClickAction. The remaining methods count completed animations or return one page's three
 * flags.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SelectPage : MonoBehaviour
{
	public RectTransform[]  okIcons;
	public Action<int> onClickAction;
	
	private bool[] completeArray = new bool[9];
	
	void Start () {
	}
	
	public void CompleteAnimation(int pageId, int animationId){
		// Page 2, animation 3 gives (2 - 1) * 3 + 2 = 5.
		int pageIndex = (pageId - 1) * 3 + (animationId - 1);
		if (pageIndex >= 0 && pageIndex < okIcons.Length) {
			if (okIcons[pageIndex] != null) {
				AudioManager.Instance.PlaySoundEffect("UI/checkmark", 1f);
			
				okIcons[pageIndex].DOScale(1f, 0.2f);
			}
		
			completeArray[pageIndex] = true;
		}

		// The flag is recorded even when okIcons has fewer than nine entries.
		if (pageIndex >= 0 && pageIndex < completeArray.Length) {
			completeArray[pageIndex] = true;
		}
	}
	
	public void OnSelect(GameObject go){
		// Reads the number after the last underscore, so "Item_7" yields 7; a name without an
		// underscore is parsed whole.
		string suffix = go.name.Substring(go.name.LastIndexOf("_") + 1);
		if (onClickAction != null) {
			onClickAction(int.Parse (suffix));
		}
	}

	public bool CheckCompleteAllAnimation(){
		bool isCompleteAll = true;
		for (int i = 0; i < completeArray.Length; ++i) {
			if (!completeArray[i]) {
				isCompleteAll = false;
				break;
			}
		}
		return isCompleteAll;
	}
	
	public int GetCompleteAnimationCount(){
		int completeCount = 0;
		for (int i = 0; i < completeArray.Length; ++i) {
			if (completeArray[i]) {
				++completeCount;
			}
		}
		return completeCount;
	}
	
	public bool[] GetPageCompleteState(int pageId){
		bool[] pageComplete = new bool[3];
		
		// Page 3 reads flags 6 to 8; a page outside 1 to 3 returns all false.
		int beginIndex = (pageId - 1) * 3;
		for (int i = 0; i < 3; ++i) {
			if (beginIndex >= 0 && beginIndex < completeArray.Length) {
				pageComplete[i] = completeArray[beginIndex];
				++beginIndex;
			}
		}
		
		return pageComplete;
	}
}
