/*
 * Runs the hair stage's menus and tool panels with DOTween slides. ShowUI drops in the top buttons
 * and shows the tray. Each step then calls the next: ShowTray, then ShowShower, ShowHairDrier and
 * HideHairDrier, which finally starts ShowFirstBar. The first and second bars swap places, and
 * m_SecondContent holds the current second-bar content as child 0. Listeners on
 * onHideSecondBarOver run once, when the next HideSecondBar finishes. Most transitions show a
 * block layer first and remove it in the last tween's callback.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HairUIController : MonoBehaviour
{
	/// <summary>
	/// One flag per voice clip 1..6, at index voiceId-1, so each clip plays at most once.
	/// </summary>
	private bool[] m_playedArray = new bool[6];

	[Header("Menu")]
	public RectTransform mapBtn;
	public RectTransform storeBtn;
	public RectTransform firstBar;
	public RectTransform secondBar;
	public RectTransform m_SecondContent;
	public RectTransform[] iconBars;
	public RectTransform[] benchOkArray;
	public RectTransform handTip;

	public RectTransform tray;
	public RectTransform shower;

	public RectTransform hairDrier;
	[HideInInspector]
	public UnityEvent onHideSecondBarOver;

	//Repeat Play Hand Tip
	private Sequence m_HandTipQue;

	/// <summary>
	/// Each call adds another listener to every icon, so calling Init twice plays the icon sound
	/// twice per click.
	/// </summary>
	public void Init()
	{
		secondBar.gameObject.SetActive(false);
		foreach (var icons in iconBars)
		{
			SetToolIconsClickSound(icons);
		}
	}

	public void UnlockToolsAndDecoras()
    {
        foreach (var icons in iconBars)
        {
			UnlockToolIcons(icons);
        }
    }

	void UnlockToolIcons(Transform icons)
	{
		if (icons)
		{
			var buttons = icons.GetComponentsInChildren<ToolIconButton>(true);
			foreach (var btn in buttons)
			{
				btn.Unlock(false);
			}
		}
	}

	public void UnlockLevels()
    {
		// Only tools whose shop type is Full_Level are unlocked; other tools stay as they are.
		var tools = firstBar.GetComponentsInChildren<BaseTool>(true);

        foreach (var tool in tools)
        {
			if(tool.iapShopType== IapPopUp.IapShopType.Full_Level)
            {
				tool.Unlock();
			}
		}
    }

    void SetToolIconsClickSound(RectTransform icons)
    {
        if (icons)
        {
            var btns = icons.GetComponentsInChildren<UITouchScale>(true);
            foreach (var btn in btns)
            {
				// Clearing the button's own sound leaves the shared icon sound as the only one
				// played.
				btn.clickSound = null;
				btn.onTouchClick.AddListener(() =>
				{
					GamePageManager.gamePageInstance.PlayClickIconsSound();
				});
            }
        }
    }

    /// <summary>
    /// The store button drops in only when the full version is not unlocked. The map button follows
    /// 0.1s later, and the tray appears after 0.25s.
    /// </summary>
    public IEnumerator ShowUI()
	{
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
			storeBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
		}
		mapBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
		yield return new WaitForSeconds(0.25f);

		ShowTray();
	}

	public IEnumerator ShowFirstBar()
	{
        BlockLayer.Show("BlockLayer2");
		firstBar.gameObject.SetActive(true);
		// Moves each child 200 left first. The staggered +200 slides below then return it to where
		// it started, so a child at x=50 goes to -150 and back to 50.
		for (int i = 0; i < firstBar.childCount; i++)
        {
			var vTrans = firstBar.GetChild(i) as RectTransform;
			var targetPos = vTrans.anchoredPosition;
			targetPos.x -= 200;
			vTrans.anchoredPosition = targetPos;
		}
		yield return new WaitForSeconds(0.4f);

		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		// WaitForCompletion holds the coroutine until the bar reaches x=80 before the children
		// move.
		yield return firstBar.DOAnchorPosX(80, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
		yield return new WaitForSeconds(0.05f);

		for (int i = 0; i < firstBar.childCount; i++)
		{
			RectTransform child = firstBar.GetChild(i) as RectTransform;
			child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.1f);
			AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
		}

		// Removed once the last child's tween has started, not when it has finished.
		BlockLayer.Remove();
	}

	/// <summary>
	/// Timeline: the first bar slides out from 0.4s to 0.8s, and the second bar slides in from
	/// 1.0s, with the block removed at 1.4s. The content then scrolls down from half its height to
	/// y=0 over 0.75s.
	/// </summary>
	public void ShowSecondBar(RectTransform bar)
	{
        BlockLayer.Show("BlockLayer2");

		//如果之前的bar是其他的，那么清空掉
		if (m_SecondContent.childCount != 0)
		{
			var lastContent = m_SecondContent.GetChild(0) as RectTransform;
			// Showing the same bar again leaves it in place instead of caching it.
			if (bar != lastContent)
			{
				ClearSecondBarContent();
			}
		}

		// Killing earlier tweens keeps an unfinished slide from an earlier call from finishing
		// later and overriding this position or deactivating the bar.
		firstBar.DOKill();

		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
		firstBar.DOAnchorPosX(-95, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
			firstBar.gameObject.SetActive(false);
		});

		secondBar.gameObject.SetActive(true);
		bar.gameObject.SetActive(true);
		bar.SetParent(m_SecondContent);
		bar.localScale = Vector3.one;
		bar.anchoredPosition = new Vector2(0f, bar.sizeDelta.y * 0.5f);
		m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
		m_SecondContent.anchoredPosition = Vector2.zero;

		secondBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
		secondBar.DOAnchorPosX(80, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(()=>
        {
			BlockLayer.Remove();
		});

		bar.DOKill();
		bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
	}

	/// <summary>
	/// An index outside iconBars is ignored.
	/// </summary>
	public void ShowSecondBarByIdx(int idx)
	{
		if (idx >= 0 && idx < iconBars.Length)
		{
			ShowSecondBar(iconBars[idx]);
		}
	}

	/// <summary>
	/// Reverse of ShowSecondBar. The listeners are invoked and then all removed, so each one added
	/// runs once.
	/// </summary>
	public void HideSecondBar()
	{
        BlockLayer.Show("BlockLayer2");
		secondBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
		secondBar.DOAnchorPosX(-95, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(()=>
		{
			secondBar.gameObject.SetActive(false);
		});

		firstBar.gameObject.SetActive(true);
		firstBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
		firstBar.DOAnchorPosX(80, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			BlockLayer.Remove();
			onHideSecondBarOver.Invoke();
			onHideSecondBarOver.RemoveAllListeners();
		});
	}

	void ClearSecondBarContent()
	{
		if (m_SecondContent.childCount > 0)
		{
			var firstTf = m_SecondContent.GetChild(0);
			// The content is parked under this controller, off-screen and inactive, so
			// ShowSecondBar can reparent it later.
			firstTf.SetParent(transform);//Cache Node
			var firstRectTf = firstTf as RectTransform;
			firstRectTf.anchoredPosition = new Vector2(2000f, 2000f);
			firstRectTf.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Killing the previous sequence keeps a single loop running. Each cycle fades in (0.2s), moves
	/// for `during`, fades out (0.2s) and pauses 0.2s; loops of -1 repeat without end in DOTween.
	/// </summary>
	public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loops = -1)
	{
		m_HandTipQue.Kill();

		handTip.gameObject.SetActive(true);
		handTip.GetComponentInChildren<Image>().color = Color.white;
		handTip.position = startPos;
		handTip.transform.SetAsLastSibling();

		m_HandTipQue = DOTween.Sequence();
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f,0.2f));
		m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
		m_HandTipQue.AppendInterval(0.2f);
		m_HandTipQue.SetLoops(loops, LoopType.Restart);

		m_HandTipQue.Play();
	}

	public void ShowTray()
	{
		tray.gameObject.SetActive(true);
		tray.DOAnchorPosX(-137, 0.5f).SetEase(Ease.OutBack);
		AudioManager.Instance.PlaySoundEffect("lv6/1",1,0f);
	}

	/// <summary>
	/// The tray slides off to x=227, and only then does the shower slide in to x=-137.
	/// </summary>
	public void ShowShower()
	{
        BlockLayer.Show("BlockLayer2");
		tray.DOAnchorPosX(227f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
		{
			tray.gameObject.SetActive(false);
			shower.gameObject.SetActive(true);
			shower.DOAnchorPosX(-137f, 0.5f).SetEase(Ease.OutBack);
			BlockLayer.Remove();
		});
	}

	public void ShowHairDrier()
	{
        BlockLayer.Show("BlockLayer2");
		shower.DOAnchorPosX(164f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
		{
			shower.gameObject.SetActive(false);
			hairDrier.gameObject.SetActive(true);
			hairDrier.DOAnchorPosX(130, 0.5f).SetEase(Ease.OutBack);
			BlockLayer.Remove();
		});
	}

	/// <summary>
	/// After the drier leaves, the first bar is revealed and the model is moved right.
	/// </summary>
	public void HideHairDrier()
	{
        BlockLayer.Show("BlockLayer2");
		hairDrier.DOAnchorPosX(412f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
		{
			hairDrier.gameObject.SetActive(false);
			BlockLayer.Remove();
			StartCoroutine(ShowFirstBar());
			HairPageManager.Instance.viewController.MoveModelToRight();
		});
	}

	public void PlayToolVoice(int voiceId)
	{
		// Valid ids are 1..6, so voiceId 3 uses flag index 2 and plays "lv6/3" only the first
		// time; 0 or 7 is ignored.
		if (voiceId > 0 && voiceId <= m_playedArray.Length)
		{
			if (!m_playedArray[voiceId - 1])
			{
				m_playedArray[voiceId - 1] = true;
				AudioManager.Instance.PlaySoundEffect($"lv6/{voiceId}",1,0f);
			}
		}
	}

	public void ShowBenchBtnOK(int idx)
	{
		// idx is 1-based. The scale check skips a button that is already shown, so it is not
		// tweened again.
		if (idx <= benchOkArray.Length && idx > 0)
		{
			var btn = benchOkArray[idx - 1];
			if (btn)
			{
				if (btn.transform.localScale.x < 0.5f)
				{
					btn.DOScale(1f, 0.2f);
				}
			}
		}
	}
}
