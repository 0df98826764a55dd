/*
 * Drives the room screen's side menus with DOTween animations. ShowUI slides in the first bar and
 * its first five children, then drops the map button and, unless the full version is unlocked, the
 * store button, and starts the model animations. ShowSecondBar swaps the first bar for the second
 * bar and moves the chosen icon bar into m_SecondContent, and HideSecondBar slides them back the
 * other way. Each of these sequences shows BlockLayer2 at the start and calls BlockLayer.Remove
 * when its last key tween ends, so input is blocked while they run. Other methods wire click
 * sounds and unlocks on the icon bars and play each numbered voice at most once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections.Generic;

public class RoomUIController : MonoBehaviour
{
    [Header("Menu")]
    public RectTransform mapBtn;
    public RectTransform storeBtn;
    public RectTransform firstBar;
    public RectTransform secondBar;
    public RectTransform m_SecondContent;
    public RectTransform[] iconBars;

    public RectTransform[] benchOkArray;

    /// <summary>
    /// Holds the played flags for voice ids 1 to 7, at index voiceId - 1.
    /// </summary>
    bool[] m_playedArray = new bool[7];

    [HideInInspector]
    public UnityEvent onHideSecondBarOver;

    public void Init()
    {
        foreach (var icon in iconBars)
        {
            SetToolIconsClickSound(icon);
        }
    }
    /// <summary>
    /// Clears each UITouchScale's own click sound and uses the shared page sound instead, inactive
    /// children included; each call adds one more listener.
    /// </summary>
    void SetToolIconsClickSound(RectTransform icons)
    {
        if (icons) {
            foreach (var toolIcon in icons.GetComponentsInChildren<UITouchScale>(true))
            {
                toolIcon.clickSound = null;
                toolIcon.onTouchClick.AddListener(delegate () {
                    GamePageManager.gamePageInstance.PlayClickIconsSound();
                });
            }
        }
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (var icon in iconBars)
        {
            UnlockToolIcons(icon);
        }
    }
    void UnlockToolIcons(Transform icons)
    {
        if (icons) {
            foreach (var toolIcon in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                toolIcon.Unlock(false);
            }
        }
    }
    public void UnlockLevels()
    {
    }

    /// <summary>
    /// Moves only the first child out, parking it under this object at 2000,2000 and deactivating
    /// it so it can be shown again later.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }
    void ResetBarToggle(RectTransform barIcon)
    {
        // Without the includeInactive flag, toggles on inactive objects are skipped.
        var toggles = barIcon.GetComponentsInChildren<Toggle>();
        foreach (var t in toggles)
        {
            t.isOn = false;
        }
    }

    public IEnumerator ShowUI()
    {
        BlockLayer.Show( BlockLayer.Name.BlockLayer2);
        firstBar.gameObject.SetActive(true);
        for(int i = 0; i < 5; i++){
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            Vector2 vChild = child.anchoredPosition;
            vChild.x -= 200;
            child.anchoredPosition = vChild;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        yield return firstBar.DOAnchorPosX(80, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < 5; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }
        BlockLayer.Remove();

        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        if (!UnlockManager.instance.GetUnlockFullVersion())
            storeBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        mapBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing",0.6f, 0.2f);
        RoomPageManager.Instance.viewController.StartModelsAnimation();
    }
    /// <summary>
    /// The first bar leaves after 0.4s and the second bar arrives after 1s. The icon bar then drops
    /// into place after 1.4s, and input is blocked until the second bar lands.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show( BlockLayer.Name.BlockLayer2);

        // If the same bar is already the content, it is left in place rather than parked.
        if (m_SecondContent.childCount > 0 && bar != m_SecondContent.GetChild(0) as RectTransform)
        { //clear second content
            ClearSecondBarContent();
        }

        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // 80 - 175 = -95 puts the bar off to the left; it is deactivated once it gets there.
        firstBar.DOAnchorPosX(80 - 175, 0.4f).SetDelay( 0.4f).SetEase(Ease.InBack).OnComplete(delegate () {
            firstBar.gameObject.SetActive(false);
        });

        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f); 
        // Makes the content exactly as tall as the bar so the bar fills it.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        secondBar.DOAnchorPosX(80, 0.4f).SetDelay(1).SetEase(Ease.OutBack).OnComplete(delegate () {
            BlockLayer.Remove();
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }
    public void HideSecondBar()
    {
        BlockLayer.Show(BlockLayer.Name.BlockLayer2);
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        secondBar.DOAnchorPosX(80 - 175, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate () {
            secondBar.gameObject.SetActive(false);
        });
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        // The first bar returns after a 0.9s delay, once the second bar has mostly left.
        firstBar.DOAnchorPosX(80, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(delegate () {
            BlockLayer.Remove();
            onHideSecondBarOver.Invoke();
            onHideSecondBarOver.RemoveAllListeners();
        });
    }

    public void ShowFloweIcons()
    {
        // Index 1 must exist in iconBars; the check only guards a null entry.
        if(iconBars[1] != null)
        {
            ShowSecondBar(iconBars[1]);
        }
    }

    public void PlayToolVoice(int voiceId)
    {
        // voiceId is 1-based. For example, 3 plays "lv2/3" only the first time, while 0 or 8 are
        // ignored.
        if (voiceId > 0 && voiceId <= m_playedArray.Length && !m_playedArray[voiceId - 1])
        {
            m_playedArray[voiceId - 1] = true;
            AudioManager.Instance.PlaySoundEffect(string.Format("lv2/{0}", voiceId), 1, 0);
        }
    }

    public void ShowBenchBtnOK(int idx)
    {
        // idx is 1-based. A marker with scale below 0.5 grows to 1 over 0.2s, and one already
        // shown is left alone.
        if (idx <= benchOkArray.Length && idx > 0)
        {
            var rect = benchOkArray[idx - 1];
            if (rect) {
                if (rect.transform.localScale.x < 0.5f) {
                    rect.DOScale(1, 0.2f);
                }
            }
        }
    }
}
