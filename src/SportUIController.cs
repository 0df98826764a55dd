/*
 * Drives the sport level's on-screen controls. ShowUI slides the menu buttons in. ShowPageUI
 * chooses which control the current page and animation needs, a repositioned slider, the treadmill
 * display or a circular slider, and shows the progress bar; HidePageUI hides them all.
 * PressDiplayButton runs the treadmill panel: speedId indexes displayText, index 0 meaning
 * stopped, and changes are forwarded to the view controller through SportPageManager.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class SportUIController : MonoBehaviour
{
	[Header("Menu")]
	public RectTransform mapBtn;
	public RectTransform storeBtn;
	public RectTransform slider;
	public RectTransform display;
	public RectTransform circleSlider;

	public RectTransform progressBarBg;
	public Image progressBar;

	[Header("跑步机按钮")]
	public Button displayStart;
	public Button displayStop;
	public Button displaAdd;
	public Button displayDecrease;
	public Image displayShow;
	public Sprite[] displayText;

	/// <summary>
	/// Current treadmill speed index into displayText; 0 is the stopped display and 1 the first
	/// running speed.
	/// </summary>
	private int speedId;
	/// <summary>
	/// Tells whether StartNormalRunning has been called since the last stop, so it runs only on the
	/// first speed increase.
	/// </summary>
	private bool m_isRunning;

	public void Init ()
	{
	}

	private void SetToolIconsClickSound(RectTransform icons){
		if (icons) {
			// Includes inactive children, and the icons' own click sounds are replaced by the
			// manager's shared sound.
			UITouchScale[] scales = icons.GetComponentsInChildren<UITouchScale>(true);
			foreach (UITouchScale scale in scales) {
				scale.clickSound = null;
				scale.onTouchClick.AddListener(delegate {
					GamePageManager.gamePageInstance.PlayClickIconsSound();
				});
			}
		}
	}

	public void UnlockToolsAndDecoras ()
	{
	}

	private void UnlockToolIcons(Transform icons){
		if (icons) {
			// Unlocks every ToolIconButton below icons, inactive ones included.
			ToolIconButton[] tools = icons.GetComponentsInChildren<ToolIconButton>(true);
			
			foreach (ToolIconButton tool in tools) {
				tool.Unlock ();
			}
		}
	}

	public void UnlockLevels ()
	{
	}

	public IEnumerator ShowUI()
	{
		BlockLayer.Show("BlockLayer2", true);
		BlockLayer.Remove();
		yield return new WaitForSeconds(0.25f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f);
		// The store button slides in only when the full version is not unlocked; the map button
		// follows 0.1s later.
		if (! UnlockManager.instance.GetUnlockFullVersion()) {
			storeBtn.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
		}

		mapBtn.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.2f);
	}

	public void ShowPageUI(int pageID, int animationID = 1){
		// Progress is reset to empty on every page switch.
		ShowProgress (0f);
		if (pageID == 1) {
			// Page 1 and page 3's third animation share the same layout: slider on the bottom
			// anchor, 200 units up, rotated -90 degrees.
			slider.SetParent(transform.Find("Bottom_Anchor"));
			slider.gameObject.SetActive(true);
			slider.localPosition = new Vector3(0, 200f, 0);
			slider.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
			display.gameObject.SetActive(false);
			circleSlider.gameObject.SetActive(false);
			progressBarBg.gameObject.SetActive(true);
		} else if (pageID == 2) {
			// Page 2 puts the slider on the left anchor, 60 units in, unrotated.
			slider.SetParent(transform.Find("Left_Anchor"));
			slider.gameObject.SetActive(true);
			slider.localPosition = new Vector3(60f, 0, 0);
			slider.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			display.gameObject.SetActive(false);
			circleSlider.gameObject.SetActive(false);
			progressBarBg.gameObject.SetActive(true);
		} else if (pageID == 3) {
			if (animationID == 1) {
				slider.gameObject.SetActive(false);
				display.gameObject.SetActive(true);
				circleSlider.gameObject.SetActive(false);
				progressBarBg.gameObject.SetActive(true);
				display.Find("start/pos/Arrow").gameObject.SetActive(true);
			} else if (animationID == 2) {
				slider.gameObject.SetActive(false);
				display.gameObject.SetActive(false);
				circleSlider.gameObject.SetActive(true);
				progressBarBg.gameObject.SetActive(true);
			} else if (animationID == 3) {
				slider.SetParent(transform.Find("Bottom_Anchor"));
				slider.gameObject.SetActive(true);
				slider.localPosition = new Vector3(0, 200f, 0);
				slider.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
				display.gameObject.SetActive(false);
				circleSlider.gameObject.SetActive(false);
				progressBarBg.gameObject.SetActive(true);
			}
		}
	}

	public void HidePageUI(){
		slider.gameObject.SetActive(false);
		display.gameObject.SetActive(false);
		circleSlider.gameObject.SetActive(false);
		progressBarBg.gameObject.SetActive(false);
		ShowProgress (0f);
	}

	public void PressDiplayButton(RectTransform btn){
		// The four treadmill buttons are told apart by their GameObject names.
		if (string.Equals (btn.name, "start")) {
			displayStart.interactable = false;
			displayStop.interactable = true;
			displaAdd.interactable = true;
			displayDecrease.interactable = false;
			// Start jumps to speed 1 and leaves only stop and add enabled, so decrease is
			// unavailable at the lowest speed.
			speedId = 1;
			displayShow.sprite = displayText[speedId];
			SportPageManager.Instance.viewController.StartRun();
		} else if (string.Equals (btn.name, "stop")) {
			m_isRunning = false;
			displayStart.interactable = true;
			displayStop.interactable = false;
			displaAdd.interactable = false;
			displayDecrease.interactable = false;
			speedId = 0;
			displayShow.sprite = displayText[speedId];
			SportPageManager.Instance.viewController.StopRun();
		} else if (string.Equals (btn.name, "add")) {
			// With four display sprites, repeated adds go 1 to 2 to 3; on reaching 3, the last
			// index, add is disabled.
			speedId ++;
			if (speedId < displayText.Length) {
				displayShow.sprite = displayText[speedId];
			
				displayDecrease.interactable = true;
				SportPageManager.Instance.viewController.ChangeRunSpeed(speedId);
				
				if (!m_isRunning) {
					m_isRunning = true;
					SportPageManager.Instance.viewController.StartNormalRunning();
				}
				
				if (speedId == displayText.Length - 1) {
					displaAdd.interactable = false;
				}
			}
			
		} else if (string.Equals (btn.name, "decrease")) {
			speedId --;
			// Going down from 2 to 1 takes the second branch, which updates the sprite and
			// disables decrease but does not call ChangeRunSpeed.
			if (speedId < displayText.Length && speedId > 1) {
				displayShow.sprite = displayText[speedId];
				displaAdd.interactable = true;
				SportPageManager.Instance.viewController.ChangeRunSpeed(speedId);
			} else if (speedId == 1) {
				displayShow.sprite = displayText[speedId];	
				displayDecrease.interactable = false;
			}
		}
	}
	
	/// <summary>
	/// Gives the same panel reset as the stop button, but does not call the view controller's
	/// StopRun.
	/// </summary>
	public void RunDisplayStop(){
		m_isRunning = false;
		displayStart.interactable = true;
		displayStop.interactable = false;
		displaAdd.interactable = false;
		displayDecrease.interactable = false;
		speedId = 0;
		displayShow.sprite = displayText[speedId];
	}

	public void ShowProgress(float p){
		// Tweens the image fill to p over 0.2s; Unity clamps fill amount to the 0 to 1 range.
		progressBar.DOFillAmount (p, 0.2f);
	}
}
