/*
 * Drives the spa page's menu panels with DOTween: a first bar of tool icons, a second bar that
 * hosts one content panel at a time, the map and store buttons, a shower panel, a progress bar and
 * per-step OK marks. Most show and hide methods kill any tween still running on their target,
 * slide the panel along X, and keep BlockLayer shown until the slide ends. ShowSecondBar and
 * HideSecondBar swap the two bars with delays, so one bar leaves before the other arrives.
 * HideSecondBar then fires a one-shot event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using solremex;

public class SpaUIController : MonoBehaviour
{

    // Reference
    [Header("Menu")]
    public RectTransform mapBtn;
    public RectTransform storeBtn;
    public RectTransform firstBar, secondBar;
    public RectTransform m_SecondContent;
    public RectTransform progressBarBg;
    public Image progressBar;
    public RectTransform[] iconBars;
    public RectTransform[] benchOkArray;
    public RectTransform shower;

    /// <summary>
    /// One flag per tool voice, indexed by voiceId - 1, so PlayToolVoice plays each of voices 1 to
    /// 6 at most once for the life of this component.
    /// </summary>
    private bool[] m_playedArray = new bool[6];

    /// <summary>
    /// Listeners are called once, when HideSecondBar finishes, and are then all removed, so a
    /// caller must add its listener again before each hide.
    /// </summary>
    [HideInInspector]
    public UnityEvent onHideSecondBarOver;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Each call adds another click listener to every icon, so calling Init more than once
        // makes each click play the shared sound that many times.
        foreach (var iconBar in iconBars)
        {
            SetToolIconsClickSound(iconBar);
        }
    }

    /// <summary>
    /// 设置Icon声音
    /// </summary>
    /// <param name="icons"></param>
    private void SetToolIconsClickSound(RectTransform icons)
    {
        if (icons)
        {
            // Passing true also reaches icons under inactive objects, so icons in bars hidden
            // right now are wired too.
            UITouchScale[] toolIcons = icons.GetComponentsInChildren<UITouchScale>(true);
            foreach (var toolIcon in toolIcons)
            {
                // The icon's own clickSound is cleared and its click is routed to the page's
                // shared icon sound instead.
                toolIcon.clickSound = null;
                toolIcon.onTouchClick.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.PlayClickIconsSound();
                });
            }
        }
    }

    /// <summary>
    /// 解锁道具图标Icon
    /// </summary>
    public void UnlockToolsAndDecoras()
    {
        foreach (var iconBar in iconBars)
        {
            UnlockToolIcons(iconBar);
        }
    }

    /// <summary>
    /// 解锁物品
    /// </summary>
    /// <param name="icons"></param>
    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            // Inactive children are included, so tool icons in hidden bars are unlocked as well.
            ToolIconButton[] toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var toolIcon in toolIcons)
            {
                toolIcon.Unlock(false);
            }
        }
    }

    /// <summary>
    /// 解锁关卡
    /// </summary>
    public void UnlockLevels()
    {
    }

    /// <summary>
    /// Moves the panel now hosted in the second bar back under this controller, parks it far off
    /// screen at (2000, 2000) and deactivates it, so that ShowSecondBar can host another panel;
    /// only child 0 is handled because the host keeps one panel at a time.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000f, 2000f);
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 重置Toggle
    /// </summary>
    /// <param name="barIcon"></param>
    private void ResetBarToggle(RectTransform barIcon)
    {
        // Without the includeInactive argument, only toggles on active objects are reset.
        var toggles = barIcon.GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in toggles)
        {
            toggle.isOn = false;
        }
    }

    #region Show & Hide Menu
    public IEnumerator ShowUI()
    {
        BlockLayer.Show("BlockLayer2", true, false);
        firstBar.gameObject.SetActive(true);
        // Pushes the first five icons 200 units left so they can slide back one by one after the
        // bar itself arrives; firstBar needs at least five children.
        for (int i = 0; i < 5; i++)
        {
            RectTransform tr = firstBar.GetChild(i) as RectTransform;
            Vector2 vec = tr.anchoredPosition;
            vec.x -= 200f;
            tr.anchoredPosition = vec;
        }
        yield return new WaitForSeconds(0.4F);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        // WaitForCompletion holds the coroutine until the bar reaches x = 80.
        yield return firstBar.DOAnchorPosX(80f, 0.4F).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05F);
        for (int i = 0; i < 5; i++)
        {
            RectTransform tr = firstBar.GetChild(i) as RectTransform;
            // Each icon returns to its original x, 200 units right of where the first loop left
            // it, with a 0.1 s stagger between icons.
            tr.DOAnchorPosX(tr.anchoredPosition.x + 200f, 0.25F).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1F);
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f);
        }
        // BlockLayer is removed here, before the map and store buttons drop in.
        BlockLayer.Remove();
        yield return new WaitForSeconds(0.25F);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        // The store button drops in only while the full version is still locked.
        if(UnlockManager.instance.GetUnlockFullVersion() == false)
        {
            storeBtn.DOAnchorPosY(-60f, 0.2F).SetEase(Ease.OutBack);
        }
        mapBtn.DOAnchorPosY(-60f, 0.2F).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
    }

    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show();
        // A different panel that is already hosted is parked first; the same panel stays in place
        // and is simply reset below.
        if (m_SecondContent.childCount != 0 && bar != (m_SecondContent.GetChild(0) as RectTransform))
        {
            ClearSecondBarContent();
        }
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
        // Timing: the first bar leaves from 0.4 s to 0.8 s, the second bar arrives from 1.0 s to
        // 1.4 s, and the panel drops into place from 1.4 s to 2.15 s. The sound delays of 0.4 and
        // 1.0 match the two slides.
        firstBar.DOAnchorPosX(-95f, 0.4F).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate
        {
            firstBar.gameObject.SetActive(false);
        });
        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // The panel starts half its own height above its rest position, and the tween below brings
        // it down to y = 0; the host's height is set to the panel's height.
        bar.anchoredPosition = new Vector2(0f, bar.sizeDelta.y * 0.5f);
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
        secondBar.DOAnchorPosX(80f, 0.4F).SetEase(Ease.OutBack).SetDelay(1f).OnComplete(delegate
        {
            // BlockLayer is removed when the second bar arrives, while the panel is still dropping
            // in.
            BlockLayer.Remove();
        });
        bar.DOKill(false);
        bar.DOAnchorPosY(0f, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar()
    {
        BlockLayer.Show();
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
        // The second bar leaves from 0.4 s to 0.8 s, then the first bar returns from 0.9 s to 1.3
        // s.
        secondBar.DOAnchorPosX(-95f, 0.4F).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate
        {
            secondBar.gameObject.SetActive(false);
        });
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
        firstBar.DOAnchorPosX(80f, 0.4F).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            BlockLayer.Remove();
            // The event fires only after the first bar is back, and its listeners are cleared
            // right after.
            onHideSecondBarOver.Invoke();
            onHideSecondBarOver.RemoveAllListeners();
        });
    }

    public void HideFirstBar()
    {
        BlockLayer.Show();
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        firstBar.DOAnchorPosX(-95f, 0.4F).SetEase(Ease.InBack).OnComplete(delegate
        {
            firstBar.gameObject.SetActive(false);
            BlockLayer.Remove();
        });
    }

    public void ShowFirstBar()
    {
        BlockLayer.Show();
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);

        firstBar.DOAnchorPosX(80f, 0.4F).SetEase(Ease.OutBack).OnComplete(delegate
        {
            BlockLayer.Remove();
        });
    }

    public void ShowShower()
    {
        BlockLayer.Show();
        shower.gameObject.SetActive(true);
        shower.DOAnchorPosX(-137f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate { BlockLayer.Remove(); });
    }

    public void HideShower()
    {
        BlockLayer.Show();
        // Slides out to x = 164 and deactivates only when the slide ends; ShowShower brings it in
        // to x = -137.
        shower.DOAnchorPosX(164f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
        {
            shower.gameObject.SetActive(false);
            BlockLayer.Remove();
        });
    }

    public void PlayToolVoice(int voiceId)
    {
        // Example: voiceId 3 checks slot 2 and plays lv3/3 the first time; later calls with 3, and
        // ids outside 1 to 6, do nothing.
        if(voiceId > 0 && voiceId <= m_playedArray.Length)
        {
            if(!m_playedArray[voiceId - 1])
            {
                m_playedArray[voiceId - 1] = true;
                AudioManager.Instance.PlaySoundEffect(string.Format("lv3/{0}", voiceId), 1f, 0f);
            }
        }
    }

    public void ShowBenchBtnOK(int idx)
    {
        // idx is 1-based, so ShowBenchBtnOK(2) scales benchOkArray[1].
        if(idx <= benchOkArray.Length && idx > 0)
        {
            RectTransform okBtn = benchOkArray[idx - 1];
            if (okBtn)
            {
                // Only a mark still below half size is scaled up, so repeated calls don't restart
                // its tween.
                if (okBtn.transform.localScale.x < 0.5f)
                {
                    okBtn.DOScale(1f, 0.2f);
                }
            }
        }
    }

    public void ShowProgressBar(bool visible)
    {
        progressBarBg.gameObject.SetActive(visible);
    }

    public void ShowProgress(float p)
    {
        // p is a fraction from 0 to 1; Image clamps fillAmount to that range.
        progressBar.fillAmount = p;
    }
    #endregion
}
