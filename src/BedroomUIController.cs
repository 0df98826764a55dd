/*
 * Animates the level's menus: the map and store buttons, a first toolbar, a second bar whose
 * content slot holds one icon bar at a time, and a looping hand hint. ShowUI starts the flow and
 * hands off to the view's garbage game. After that, ShowFirstBarUI slides the first bar in and
 * ShowSecondBar swaps it for a category bar. HideSecondBar swaps back and then fires
 * onHideSecondBarOver. Each transition shows BlockLayer2 first and removes it when its last tween
 * completes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BedroomUIController : MonoBehaviour
{
	[Header("Menu")]
	public RectTransform mapBtn;
	public RectTransform storeBtn;
	public RectTransform firstBar;
	public RectTransform secondBar;
	public RectTransform m_SecondContent;
	public RectTransform[] iconBars;
	public RectTransform[] benchOkArray;
	public RectTransform handTip;
	private Sequence m_HandTipQue;
	[HideInInspector]
	public UnityEngine.Events.UnityEvent onHideSecondBarOver;
	/// <summary>
	/// One flag per voice id from 1 to 8, stored at index id - 1.
	/// </summary>
	private bool[] m_playedArray = new bool[8];
	public void Init ()
	{
		for (int i = 0; i < iconBars.Length; i++) {
			SetToolIconsClickSound (iconBars[i]);
		}
	}


	/// <summary>
	/// Includes inactive children. Each call replaces each icon's own click sound with the shared
	/// icon sound and adds one more listener per icon.
	/// </summary>
	private void SetToolIconsClickSound (RectTransform icons)
	{
		if (icons) {
			var uis = icons.GetComponentsInChildren<UITouchScale> (true);
			foreach (var ui in uis) {
				ui.clickSound = null;
				ui.onTouchClick.AddListener (() => {
					GamePageManager.gamePageInstance.PlayClickIconsSound ();
				});
			}
		}
	}


	public void UnlockToolsAndDecoras ()
	{
		for (int i = 0; i < iconBars.Length; i++) {
			UnlockToolIcons (iconBars[i]);
		}
	}

	private void UnlockToolIcons (Transform icons)
	{
		if (icons) {
			ToolIconButton[] btns = icons.GetComponentsInChildren<ToolIconButton> (true);
			foreach (var btn in btns) {
				btn.Unlock (false);
			}
		}
	}

	public void UnlockLevels ()
	{
	}

	private void ClearSecondBarContent ()
	{
		// Only the first child is moved out: it is reparented to this transform, parked at (2000,
		// 2000) and hidden.
		if (m_SecondContent.childCount > 0) {
			var child = m_SecondContent.GetChild (0) as RectTransform;
			child.SetParent (this.transform);
			child.anchoredPosition = new Vector2 (2000, 2000);
			child.gameObject.SetActive (false);
		}
	}
	private void ResetBarToggle (RectTransform barIcon)
	{
		var toggles = barIcon.GetComponentsInChildren<Toggle> ();
		foreach (var t in toggles) {
			t.isOn = false;
		}
	}

	public IEnumerator ShowUI()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		if (UnlockManager.instance.GetUnlockFullVersion () == false) {
			this.storeBtn.DOAnchorPosY (-60F, 0.2f).SetEase (Ease.OutBack);
		}
		this.mapBtn.DOAnchorPosY (-60F, 0.2f).SetEase (Ease.OutBack).SetDelay (0.1f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1.0f, 0.2f);
		yield return new WaitForSeconds (0.5f);
		// Half a second after the buttons start moving, the garbage game starts on the view
		// controller's coroutine.
		BedroomPageManager.Instance.viewController.StartCoroutine(BedroomPageManager.Instance.viewController.StartGarbageGame());
	}
	public IEnumerator ShowFirstBarUI ()
	{
		BlockLayer.Show ("BlockLayer2", true);
		firstBar.gameObject.SetActive (true);
		// Each child is first pushed 200 to the left. After the bar lands at x 80, the loop below
		// slides each child back 200 to its starting spot, one every 0.1 s with a click.
		for (int i = 0; i < firstBar.childCount; i++) {
			var child = firstBar.GetChild (i) as RectTransform;
			var v = child.anchoredPosition;
			v.x -= 200;
			child.anchoredPosition = v;
		}
		yield return new WaitForSeconds (0.4f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		yield return firstBar.DOAnchorPosX (80F, 0.4f).SetEase (Ease.OutBack).WaitForCompletion();
		yield return new WaitForSeconds (0.05f);
		for (int i = 0; i < firstBar.childCount; i++) {
			var child = firstBar.GetChild (i) as RectTransform;
			child.DOAnchorPosX (child.anchoredPosition.x + 200, 0.25f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.1f);
			AudioManager.Instance.PlaySoundEffect ("UI/button_common");
		}
		BlockLayer.Remove ();
    }

	public void ShowSecondBar (RectTransform bar)
	{
		BlockLayer.Show ("BlockLayer2", true);
		// The slot is cleared only when it holds a different bar, so reshowing the current bar
		// leaves it in place.
		if(m_SecondContent.childCount !=0 && bar != m_SecondContent.GetChild(0) as RectTransform ){
			ClearSecondBarContent();
		}

		//第一撤退 Back
		firstBar.DOKill ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing",1,0.4f);
		// Timeline: the first bar leaves from 0.4 to 0.8 s. The second bar enters from 1.0 to 1.4
		// s and removes the block layer. The chosen bar then slides down into place from 1.4 to
		// 2.15 s.
		firstBar.DOAnchorPosX (-95F, 0.4f).SetDelay(0.4f).SetEase (Ease.InBack).OnComplete (() => {
			firstBar.gameObject.SetActive (false);
		});

		//显示第二栏 Show
		secondBar.gameObject.SetActive (true);
		bar.gameObject.SetActive(true);
		bar.SetParent(m_SecondContent);
		bar.localScale = Vector3.one;
		// The bar starts half its height above rest and tweens to 0, so a height of 400 starts at
		// y 200. The slot is sized to the bar's height.
		bar.anchoredPosition = new Vector2(0,bar.sizeDelta.y * 0.5f);
		m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x,bar.sizeDelta.y);
		m_SecondContent.anchoredPosition =Vector2.zero;
		secondBar.DOKill ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing",1,1);
		secondBar.DOAnchorPosX (80F, 0.4f).SetDelay(1).SetEase (Ease.OutBack).OnComplete (() => {
			BlockLayer.Remove();
		});
		bar.DOKill ();
		bar.DOAnchorPosY (0, 0.75f). SetDelay(1.4f).SetEase (Ease.InOutSine);
	}
	public void HideSecondBar ()
	{
		BlockLayer.Show ("BlockLayer2", true);
		secondBar.DOKill ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing",1,0.4f);
		secondBar.DOAnchorPosX (-95F, 0.4f).SetDelay(0.4f).SetEase (Ease.InBack).OnComplete (() => {
			secondBar.gameObject.SetActive (false);
		});
		firstBar.gameObject.SetActive (true);
		firstBar.DOKill ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing",1,0.9f);
		// The first bar returns from 0.9 to 1.3 s, after the second bar has left between 0.4 and
		// 0.8 s.
		firstBar.DOAnchorPosX (80F, 0.4f).SetDelay(0.9f).SetEase (Ease.OutBack).OnComplete (() => {
			BlockLayer.Remove();
			onHideSecondBarOver.Invoke();
			onHideSecondBarOver.RemoveAllListeners();
		});
	}

	public void HideHandTip()
	{
		m_HandTipQue.Kill (false);
		handTip.gameObject.SetActive (false);
	}

	public void ShowHandTip(Vector3 startPos,Vector3 endPos,float during,int loops = -1)
	{
		m_HandTipQue.Kill (false);
		handTip.gameObject.SetActive (true);
		handTip.GetComponentInChildren<Image> ().color = Color.white;
		handTip.position = startPos;
		handTip.transform.SetAsLastSibling ();
		m_HandTipQue = DOTween.Sequence ();
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade(1,0.2f));
		m_HandTipQue.Append (handTip.transform.DOMove (endPos,during).SetEase(Ease.OutSine));
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade(0,0.2f));
		m_HandTipQue.AppendInterval (0.2f);
		// Each loop fades in for 0.2 s, moves for during, fades out for 0.2 s and waits 0.2 s. The
		// default of -1 loops without end.
		m_HandTipQue.SetLoops (loops);
		m_HandTipQue.Play ();
	}

	public void ShowFloweIcons()
	{
		if (iconBars [1] != null) {
			ShowSecondBar (iconBars [1]);
		}
	}
	public void PlayToolVoice(int voiceId)
	{
		// Only ids 1 to 8 pass. For example, id 3 sets flag 2 and plays lv4/3, and a repeat call
		// does nothing. Id 5 also queues lv4/4 to play 2.5 s later.
		if (voiceId <= 0 || voiceId > m_playedArray.Length)
			return;
		if (!m_playedArray [voiceId - 1]) {
			m_playedArray [voiceId - 1] = true;
			AudioManager.Instance.PlaySoundEffect (string.Format("lv4/{0}",voiceId));
			if (voiceId == 5) {
				StartCoroutine (PlayOneSpecialVoice ());
			}
		}
	}

	IEnumerator PlayOneSpecialVoice()
	{
		yield return new WaitForSeconds (2.5F);
		AudioManager.Instance.PlaySoundEffect ("lv4/4");
	}

	public void ShowBenchBtnOK(int idx)
	{
		// idx is 1-based and valid from 1 to benchOkArray.Length. A badge already at half scale or
		// more isn't scaled again.
		if (idx > benchOkArray.Length || idx<=0)
			return;
		var rect = benchOkArray [idx - 1];
		if (rect) {
			if (rect.transform.localScale.x < 0.5f)
				rect.DOScale(1,0.2f);
		}
	}
}
