/*
 * Animates the makeup page's tool menus: a first bar of categories and a second bar that hosts one
 * icon strip at a time. ShowUI plays the intro, sliding the first bar in and then each of its
 * children. ShowSecondBar and HideSecondBar swap the two bars with delayed tweens and block input
 * through BlockLayer until the incoming bar settles. The controller also wires click sounds and
 * unlocks into every strip in iconBars, and it plays each numbered tool voice once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class MakeupUIController : MonoBehaviour
{

    #region Menu

    [Header("Menu")]
    public RectTransform mapBtn;
    public RectTransform storeBtn;
    public RectTransform firstBar;
    public RectTransform secondBar;
    public RectTransform m_SecondContent;
    public RectTransform[] iconBars;
    /// <summary>
    /// Indexed 1-based by ShowBenchBtnOK.
    /// </summary>
    public RectTransform[] benchOkArray;

    [HideInInspector]
    public UnityEvent onHideSecondBarOver;

    /// <summary>
    /// One flag per tool voice, 1 to 5. Flags are only ever set here, so each voice plays at most
    /// once for this controller's life.
    /// </summary>
    private bool[] m_playedArray = new bool[5];
    #endregion

    public void Init()
    {
        foreach (RectTransform bar in this.iconBars)
        {
            this.SetToolIconsClickSound(bar);
        }
    }

    private void SetToolIconsClickSound(RectTransform icons)
    {
        if (icons)
        {
            var allBtns = icons.GetComponentsInChildren<UITouchScale>(true);
            foreach (var b in allBtns)
            {
                // The button's own click sound is dropped in favor of the page's shared
                // click-icons sound.
                b.clickSound = null;
                b.onTouchClick.AddListener(() =>
                    {
                        GamePageManager.gamePageInstance.PlayClickIconsSound();
                    });
            }
        }
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (RectTransform bar in this.iconBars)
        {
            this.UnlockToolIcons(bar);
        }
    }

    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            var allBtns = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var b in allBtns)
            {
                b.Unlock();
            }
        }
    }

    public void UnlockLevels()
    {

    }

    public IEnumerator ShowUI()
    {
        BlockLayer.Show("BlockLayer2", true, false);
        this.firstBar.gameObject.SetActive(true);
        // Each child is shifted 200 left and later tweened back by 200, so it ends where it
        // started; children return one every 0.1 s after the bar lands at x 80.
        for (int i = 0; i < this.firstBar.childCount; i++)
        {
            var child = this.firstBar.GetChild(i) as RectTransform;
            var pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        yield return this.firstBar.DOAnchorPosX(80, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < this.firstBar.childCount; i++)
        {
            var child = this.firstBar.GetChild(i) as RectTransform;
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
        }
        // Input is unblocked before the top buttons drop. The store button drops only when the
        // full version isn't unlocked.
        BlockLayer.Remove(0);
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        if(!UnlockManager.instance.GetUnlockFullVersion())
        {
            this.storeBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        }
        this.mapBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2", true, false);

        // The strip is swapped only when a different one is requested; asking for the shown strip
        // reuses it but still replays the bar swap.
        if (this.m_SecondContent.childCount == 0 || bar != this.m_SecondContent.GetChild(0) as RectTransform)
        {
            this.ClearSecondBarContent();
        }
        this.firstBar.DOKill();
        
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // Timeline: the first bar leaves from 0.4 to 0.8 s, and the second bar enters from 1.0 to
        // 1.4 s, then lifts the block. From 1.4 s the strip slides from half its height down to 0
        // over 0.75 s; the sound delays match these tweens.
        this.firstBar.DOAnchorPosX(-95, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => { this.firstBar.gameObject.SetActive(false); });
        this.secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(this.m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        this.m_SecondContent.sizeDelta = new Vector2(this.m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        this.m_SecondContent.anchoredPosition = Vector2.zero;
        this.secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        this.secondBar.DOAnchorPosX(80, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove(0);
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2", true, false);
        this.secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        this.secondBar.DOAnchorPosX(-95, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => { this.secondBar.gameObject.SetActive(false); });
        this.firstBar.gameObject.SetActive(true);
        this.firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        // onHideSecondBarOver fires once the first bar is back and then loses all listeners, so a
        // caller must add its listener before each hide.
        this.firstBar.DOAnchorPosX(80, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove(0);
            this.onHideSecondBarOver.Invoke();
            this.onHideSecondBarOver.RemoveAllListeners();
        });
    }

    /// <summary>
    /// Parks the shown strip under this controller at 2000,2000 and deactivates it so a later
    /// ShowSecondBar can reparent it.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (this.m_SecondContent.childCount > 0)
        {
            var child = this.m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(this.transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    private void ResetBarToggle(RectTransform barIcon)
    {
        // Without includeInactive, toggles on inactive objects keep their state.
        var toggles = barIcon.GetComponentsInChildren<Toggle>();
        foreach(var t in toggles)
        {
            t.isOn = false;
        }
    }

    public void PlayToolVoice(int voiceId)
    {
        // voiceId is 1-based: 3 plays lv1/3 and sets flag 2. Ids outside 1 to 5, or already
        // played, are ignored.
        if(voiceId>0 && voiceId <= this.m_playedArray.Length && this.m_playedArray[voiceId - 1] == false)
        {
            this.m_playedArray[voiceId - 1] = true;
            AudioManager.Instance.PlaySoundEffect(string.Format("lv1/{0}", voiceId), 1, 0);
        }
    }

    public void ShowBenchBtnOK(int idx)
    {
        // idx is 1-based. The button grows only while under half scale, so repeated calls don't
        // restart its tween.
        if (idx <= this.benchOkArray.Length && idx > 0)
        {
            var btn = this.benchOkArray[idx - 1];
            if (btn)
            {
                if(btn.transform.localScale.x < 0.5f)
                {
                    btn.DOScale(1, 0.2f);
                }
            }
        }
    }
}
