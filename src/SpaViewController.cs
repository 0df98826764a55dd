/*
 * Handles the five spa steps as callbacks from drag tools: tears, combing hair, red eyes, acne
 * spots through a popup, and a face mask that the shower washes off. Each step keeps its own
 * progress counters on this view and sets the matching STEP flag on the game page when it is
 * finished. Steps 1, 2, 3 and 5 then subscribe a handler to the tool's OnTweenOverAction. That
 * handler unsubscribes itself, shows the step's bench OK mark and calls CheckCompleteAll, so the
 * step is reported only after its tool has returned. Step 4 reports as soon as its last spot is
 * cleared.
 */
using UnityEngine;
using DG.Tweening;
using solremex;

public class SpaViewController : BaseView
{
    public Animator blinkAnimator;
    /// <summary>
    /// Counts tear spots that have finished fading; step 1 completes on the second.
    /// </summary>
    int clearTearCount = 0;

    [Header("头发部分")]
    public Transform[] hairs;
    /// <summary>
    /// Combing ticks within the current hair stage, reset to 0 every 100 ticks.
    /// </summary>
    int m_hoverHairTick = 0;
    /// <summary>
    /// Index into hairs of the hair now shown; it advances by one every 100 ticks.
    /// </summary>
    int m_hairShowIndex = 0;

    /// <summary>
    /// Red-eye spots cleared so far; step 3 completes at two.
    /// </summary>
    int clearedRedEyeCount = 0;

    [Header("挤痘痘")]
    public CollisionTriggerTool anceTool;
    public Transform anceContainer;

    public RectTransform maskEmpty, maskFull;
    public RenderTexturePainter maskPainter;
    public ScribbleTool maskTool;

    public void Init()
    {

    }

    /// <summary>
    /// 闭眼
    /// </summary>
    public void StopBlinkEyes()
    {
        blinkAnimator.enabled = false;
        // With the animator off, child 0 stays shown and children 1 and 2 stay hidden until
        // StartBlinkEyes turns the animator back on.
        blinkAnimator.transform.GetChild(0).gameObject.SetActive(true);
        blinkAnimator.transform.GetChild(1).gameObject.SetActive(false);
        blinkAnimator.transform.GetChild(2).gameObject.SetActive(false);
    }

    /// <summary>
    /// 开启眨眼
    /// </summary>
    public void StartBlinkEyes()
    {
        blinkAnimator.enabled = true;
    }

    /// <summary>
    /// Step 1
    /// 滴眼药水
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverTears(CollisionTriggerTool tool)
    {
        Transform col = tool.currentCollider.transform;
        // Removing the collider component stops the same spot from firing again while it fades out
        // over 2 s.
        GameObject.Destroy(tool.currentCollider);
        col.GetComponent<SpriteRenderer>().DOFade(0, 2f).OnComplete(delegate ()
        {
            col.gameObject.SetActive(false);
            clearTearCount++;
            // Only the second finished spot ends the step, and only if STEP_1 is not already set.
            if (clearTearCount == 2 && !GamePageManager.gamePageInstance.STEP_1)
            {
                GamePageManager.gamePageInstance.STEP_1 = true;
                GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(col.parent.position);
                tool.drager.OnTweenOverAction += OnTearToolBack;
            }
        });
    }

    /// <summary>
    /// Runs when the tool finishes its return tween and unsubscribes itself first, so later returns
    /// do nothing.
    /// </summary>
    private void OnTearToolBack(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnTearToolBack;
        if (GamePageManager.gamePageInstance.STEP_1)
        {
            SpaPageManager.Instance.uiController.ShowBenchBtnOK(1);
            SpaPageManager.Instance.CheckCompleteAll();
        }
    }

    /// <summary>
    /// Step 2
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverHair(CollisionTriggerTool tool)
    {
        m_hoverHairTick++;
        // Progress spans two 100-tick stages. At index 0 and tick 50 it is 50 / 200 = 0.25; at
        // index 1 and tick 100 it is 200 / 200 = 1.
        SpaPageManager.Instance.uiController.ShowProgress((m_hoverHairTick + m_hairShowIndex * 100) / 200f);
        if (m_hoverHairTick == 100)
        {
            m_hairShowIndex++;
            m_hoverHairTick = 0;
            // Advances only while a next hair exists. Reaching the last index also sets STEP_2 and
            // removes the comb's collider and dragging tip.
            if (m_hairShowIndex <= hairs.Length - 1)
            {
                if (m_hairShowIndex == hairs.Length - 1 && !GamePageManager.gamePageInstance.STEP_2)
                {
                    GamePageManager.gamePageInstance.STEP_2 = true;
                    Destroy(tool.currentCollider);
                    Destroy(tool.draggingTip);
                }
                // File names are 1-based, so index 1 loads zl_hair2.png into hairs[1]. The
                // callback reads m_hairShowIndex when the load finishes, shows that hair with a
                // particle at its sibling named pos, and destroys the previous hair.
                StartCoroutine(LoadSpriteAndReplace(string.Format("spa/hair/zl_hair{0}.png", m_hairShowIndex + 1), hairs[m_hairShowIndex].GetComponent<SpriteRenderer>(), (obj) =>
                {
                    hairs[m_hairShowIndex].gameObject.SetActive(true);
                    GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairs[m_hairShowIndex].parent.Find("pos").position);
                    Destroy(hairs[m_hairShowIndex - 1].gameObject);

                    if (GamePageManager.gamePageInstance.STEP_2)
                    {
                        // Removing before adding keeps a single subscription if this callback runs
                        // more than once.
                        tool.drager.OnTweenOverAction -= OnCombToolBack;
                        tool.drager.OnTweenOverAction += OnCombToolBack;
                        tool.startDragVoicePath = null;
                    }
                }));
            }
        }
    }

    public void OnCombToolStart()
    {
        // The progress bar appears only while step 2 is unfinished.
        if (!GamePageManager.gamePageInstance.STEP_2)
        {
            SpaPageManager.Instance.uiController.ShowProgressBar(true);
        }
    }

    private void OnCombToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnCombToolBack;
        SpaPageManager.Instance.uiController.ShowBenchBtnOK(2);
        SpaPageManager.Instance.CheckCompleteAll();
    }

    /// <summary>
    /// Step 3
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverRedEye(CollisionTriggerTool tool)
    {
        Transform col = tool.currentCollider.transform;
        GameObject.Destroy(tool.currentCollider);
        for (int i = 0; i < tool.draggingTips.Length; i++)
        {
            if (tool.draggingTips[i] != null)
            {
                tool.draggingTips[i].gameObject.SetActive(false);
            }
        }
        if (col.Find("Arrow") != null)
        {
            Destroy(col.Find("Arrow").gameObject);
        }
        // Dragging stays off and BlockLayer stays shown until the last callback of the sequence
        // below.
        tool.SetDragEnable(false);
        Transform water = col.Find("shuidi");
        BlockLayer.Show();
        RectTransform dragTarget = tool.drager.dragTarget;
        // The sequence lasts 0.5 + 3 × (0.2 + 0.5 + 0.2) = 3.2 s: the tool moves 0.8 above the
        // spot and turns over, then gives three drops.
        Sequence seq = DOTween.Sequence();
        seq.Append(dragTarget.DOMove(col.position + new Vector3(0, 0.8f, 0), 0.5f));
        seq.Join(dragTarget.DOLocalRotate(new Vector3(0, 0, 180), 0.5f));
        // i counts down from 3 to 1, and step copies it so each callback sees its own value. The
        // alpha (step - 1) / 3 gives 2/3, then 1/3, then 0, so the spot is invisible after the
        // third drop.
        for (int i = 3; i > 0; --i)
        {
            int step = i;
            seq.AppendInterval(0.2f);
            seq.AppendCallback(delegate
            {
                // Children 0 and 1 of the dragged tool are swapped for each drop and swapped back
                // after the drop's scale tween.
                dragTarget.GetChild(0).gameObject.SetActive(false);
                dragTarget.GetChild(1).gameObject.SetActive(true);
                col.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, ((float)step - 1) / 3);
                AudioManager.Instance.PlaySoundEffect("Effect/Perfume/water_drop", 1f, 0f);
            });
            seq.Append(water.DOScale(1f, 0.5f));
            seq.AppendInterval(0.2f);
            seq.AppendCallback(delegate
            {
                water.localScale = Vector3.zero;
                dragTarget.GetChild(0).gameObject.SetActive(true);
                dragTarget.GetChild(1).gameObject.SetActive(false);
            });
        }
        seq.AppendCallback(delegate
        {
            col.gameObject.SetActive(false);
            tool.SetDragEnable(true);
            tool.drager.BackPosition();

            clearedRedEyeCount++;
            // The second cleared spot sets STEP_3 and subscribes the return handler.
            if (clearedRedEyeCount == 2)
            {
                GamePageManager.gamePageInstance.STEP_3 = true;
                tool.drager.OnTweenOverAction += OnRedEyeToolBack;
                GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(col.parent.position);
            }
            // Blinking is switched back on after every cleared spot.
            StartBlinkEyes();
            BlockLayer.Remove();
        });
    }

    public void OnRedEyeToolBack(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnRedEyeToolBack;
        if (GamePageManager.gamePageInstance.STEP_3)
        {
            SpaPageManager.Instance.uiController.ShowBenchBtnOK(3);
            SpaPageManager.Instance.CheckCompleteAll();
        }
    }

    /// <summary>
    /// Step 4
    /// </summary>
    /// <param name="tool"></param>
    public void OnHandHover(CollisionTriggerTool tool)
    {
        foreach (var item in tool.draggingTips)
        {
            if(item)
            {
                item.gameObject.SetActive(false);
            }
        }
        // The collider is only disabled, not destroyed, so ClearOneAnce can enable it again after
        // a failed attempt.
        tool.currentCollider.enabled = false;
        AncePopupController acne = BasePopUp.Show<AncePopupController>("AcnePopUp");
        acne.container.position = tool.currentCollider.transform.position;
        Sequence seq = DOTween.Sequence();
        // The tool is sent back at once but can be dragged again only after 0.6 s.
        seq.AppendInterval(0.6f);
        seq.AppendCallback(delegate ()
        {
            tool.SetDragEnable(true);
        });
        tool.drager.BackPosition();
    }

    public void ClearOneAnce(bool success)
    {
        if (success && anceTool.currentCollider)
        {
            // DestroyImmediate removes the object now rather than at frame end, so if it sits
            // under anceContainer the childCount check below already counts it as gone.
            DestroyImmediate(anceTool.currentCollider.gameObject);
        }
        else if (anceTool.currentCollider)
        {
            // A spot kept after a failed attempt takes the hand tool again.
            anceTool.currentCollider.enabled = true;
        }
        // Step 4 ends once anceContainer has no children; the particle, OK mark 4 and the
        // completion check follow 0.5 s later.
        if (anceContainer.childCount == 0)
        {
            GamePageManager.gamePageInstance.STEP_4 = true;
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);
            seq.AppendCallback(delegate ()
            {
                GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(anceContainer.position);
                SpaPageManager.Instance.uiController.ShowBenchBtnOK(4);
                SpaPageManager.Instance.CheckCompleteAll();
            });
        }
    }

    /// <summary>
    /// Step 5
    /// </summary>
    public void OnShowMaskPopup()
    {
        BasePopUp.Show<MaskPopup>("MaskPopup", maskEmpty);
    }

    public void CompleteProductMask()
    {
        maskEmpty.gameObject.SetActive(false);
        maskFull.gameObject.SetActive(true);
        // Pulses between scale 1 and 1.1 without end (-1 loops) until OnPreStartMaskFullTool kills
        // the tween.
        maskFull.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnPreStartMaskFullTool()
    {
        // Kills the endless pulse and sets the scale back to 1, so the mask doesn't stay at an
        // in-between size.
        maskFull.DOKill(false);
        maskFull.localScale = Vector3.one;
    }

    public void OnScribbleMaskOver(ScribbleTool tool)
    {
        print("Scribble Over");
        // Removing before adding keeps one subscription however many times the scribble ends.
        tool.drager.OnTweenOverAction -= OnScribbleMaskToolBack;
        tool.drager.OnTweenOverAction += OnScribbleMaskToolBack;
        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(maskPainter.transform.position);
        tool.check.Reset();
    }

    private void OnScribbleMaskToolBack(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnScribbleMaskToolBack;
        // Locks the mask tool, shows OK mark 5 and replaces the first bar with the shower; STEP_5
        // is set only later, in OnMaskShowerBackOver.
        maskTool.SetDragEnable(false);
        SpaPageManager.Instance.uiController.ShowBenchBtnOK(5);
        SpaPageManager.Instance.uiController.HideFirstBar();
        SpaPageManager.Instance.uiController.ShowShower();
    }

    public void OnShowerCleanMaskOver(ScribbleCleanTool tool)
    {
        print("OnShowerCleanMaskOver" + tool.check);
        // Only the first painter canvas is cleared.
        tool.painterCanvas[0].ClearCanvas();
        tool.drager.OnTweenOverAction += OnMaskShowerBackOver;
    }

    private void OnMaskShowerBackOver(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnMaskShowerBackOver;
        SpaPageManager.Instance.uiController.HideShower();
        // Step 5 is recorded only now, after the shower tool has returned.
        GamePageManager.gamePageInstance.STEP_5 = true;
        SpaPageManager.Instance.CheckCompleteAll();
        // The first bar comes back unless this completion finished the level.
        if (!SpaPageManager.Instance.CheckLevelComplete())
        {
            SpaPageManager.Instance.uiController.ShowFirstBar();
        }
    }
}
