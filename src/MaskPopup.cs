/*
 * Runs a mask-making mini game in a popup. The player drags the three required bottles onto the
 * bowl. Each pour ticks a checkmark and animates that ingredient into the bowl. When completeCount
 * reaches needBottlesCount, the bowl cap closes and a mix switch is enabled. Pressing the switch
 * runs a three-second mixer animation, reopens the cap and makes bowTop draggable. Dropping bowTop
 * on the perfume pours it, plays success effects, reports to SpaPageManager's view controller and
 * closes the popup. Each step shows a looping hand hint. BlockLayer2 covers the screen during the
 * animations and is removed at each sequence's end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MaskPopup : BasePopUp
{
    /// <summary>
    /// The running hint loop. ShowHandTip and HideHandTip kill it first, so only one loop drives
    /// handTip at a time.
    /// </summary>
    private Sequence m_HandTipQue;
    private bool bCompleted = false;
    public RectTransform smallBottlesContainer;
    public RectTransform bottlesContainer;
    public RectTransform bowContainer;
    public RectTransform bowTop;
    public RectTransform perfumeBottle;
    public RectTransform bowlWater;
    public RectTransform perfumeWater;
    public Animator mixAnimator;

    /// <summary>
    /// Counts the bottles that have been poured. It is raised on every OnHoverBowl call and checked
    /// in that sequence's last callback to start mixing.
    /// </summary>
    private int completeCount;

    int needBottlesCount = 3;
    int maxBottlesCount = 8;
    /// <summary>
    /// Holds the required bottle IDs. A bottle's position in this array (0 to 2) picks its
    /// checkmark child, "OK/1" to "OK/3".
    /// </summary>
    int[] selectArray = new int[3];
    Color32[] colors = new Color32[]
    {
        new Color32(0xd9,0x18,0xd9,0xff),
        new Color32(0xd8,0x1c,0x74,0xff),
        new Color32(0x92,0x13,0xd9,0xff),
        new Color32(0x18,0xad,0xe8,0xff),
        new Color32(0x6c,0xff,0xab,0xff),
        new Color32(0xff,0x22,0x2b,0xff),
        new Color32(0xff,0xb2,0x48,0xff),
        new Color32(0xff,0xff,0x34,0xff),
    };

    protected override void OnStart()
    {
        base.OnStart();
        // OnShow reads selectArray[0], so it relies on this call having filled the array first.
        RandomNeedBottles();
    }

    protected override void OnShow()
    {
        base.OnShow();
        int id = selectArray[0];
        // Bottles are children of bottlesContainer named by their decimal ID. The first hint
        // therefore runs from bottle "1" to the bowl water.
        Vector3 startPos = bottlesContainer.Find(string.Format("{0}", id)).transform.position;
        Vector3 endPos = bowlWater.transform.position;
        ShowHandTip(startPos, endPos, 1);
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        // Resets alpha to fully opaque, in case the previous loop was killed partway through its
        // fade-out.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Moving the hand to last sibling makes it draw above the other children of its parent.
        handTip.transform.SetAsLastSibling();

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // One cycle lasts 0.2 + during + 0.2 + 0.2 seconds, so 1.6 s when during is 1. It repeats
        // without end until the sequence is killed.
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }
    private void RandomNeedBottles()
    {
        // The required IDs are fixed as 1, 3 and 7. OnHoverBowl and PourToBow have branches only
        // for these three.
        selectArray[0] = 1;
        selectArray[1] = 3;
        selectArray[2] = 7;
        //限制
        for (int i = 1; i <= maxBottlesCount; i++)
        {
            // Each ID from 1 to 8 that is not required gets its CollisionTriggerTool colliders set
            // to null. IDs with no matching child are skipped by the null check.
            if (!CheckIsNeedColour(i))
            {
                var id = string.Format("{0}", i);
                var bottle = bottlesContainer.Find(id) as RectTransform;
                if (bottle)
                {
                    bottle.GetComponent<CollisionTriggerTool>().colliders = null;
                }
            }
        }
    }
    private bool CheckIsNeedColour(int bottleID)
    {
        for (int i = 0; i < selectArray.Length; i++)
        {
            if (bottleID == selectArray[i])
            {
                return true;
            }
        }
        return false;
    }
    void SetSmallBottleDark(int bottleID)
    {
        // Finds the bottle's slot in selectArray and leaves -1 if it is not required. For example,
        // bottle 7 is at index 2, so "OK/3" scales up to 1.
        int index = -1;
        for (int i = 0; i < selectArray.Length; i++)
        {
            if (bottleID == selectArray[i])
            {
                index = i;
                break;
            }
        }
        if (index >= 0 && index < smallBottlesContainer.childCount)
        {
            int blackBottleIndex = index + 1;
            var checkmark = smallBottlesContainer.Find(string.Format("OK/{0}", blackBottleIndex)) as RectTransform;
            checkmark.DOScale(1, 0.2f);
        }
    }
    void SetPerfumeWaterColor(Color32 color)
    {
        perfumeWater.GetComponent<Image>().color = color;
        // Fills the image to full over one second after its colour is applied.
        perfumeWater.GetComponent<Image>().DOFillAmount(1, 1);
    }


    void PerfumeBottleCapOn()
    {
        // Jumps the cap to a fixed local position in 0.3 s.
        perfumeBottle.Find("cap").DOLocalJump(new Vector3(3.7f, 58.5f, 0), 100, 1, 0.3f);
    }

    /// <summary>
    /// 当容器划到碗上
    /// </summary>
    public void OnHoverBowl(CollisionTriggerTool tool)
    {
        HideHandTip();
        // Incremented as soon as the bottle arrives. The finished check only runs in the
        // sequence's last callback.
        completeCount++;
        tool.SetDragEnable(false);
        RectTransform bottle = tool.transform as RectTransform;
        var bottleID = int.Parse(bottle.name);
        // Clears this bottle's colliders, the same treatment RandomNeedBottles gives to bottles
        // that are not required.
        tool.colliders = null;
        SetSmallBottleDark(bottleID);
        // The "pos" child of the collider that was hit is the pouring spot. Bottles 1 and 7 tilt
        // 45° there; bottle 3 stops half a unit left without tilting.
        var posTarget = tool.currentCollider.transform.Find("pos");
        BlockLayer.Show("BlockLayer2");
        Sequence seq = DOTween.Sequence();
        if (bottleID == 1)
        {
            seq.Append(bottle.DOMove(posTarget.position, 0.2f));
            seq.Join(bottle.DOLocalRotate(new Vector3(0, 0, 45), 0.2f));
        }
        else if (bottleID == 3)
        {
            seq.Append(bottle.DOMove(posTarget.position + Vector3.left * 0.5f, 0.2f));
        }
        else if (bottleID == 7)
        {
            seq.Append(bottle.DOMove(posTarget.position, 0.2f));
            seq.Join(bottle.DOLocalRotate(new Vector3(0, 0, 45), 0.2f));
        }
        // The pour starts once the 0.2 s approach ends. After a 0.5 s wait and a 0.1 s tilt back,
        // the bottle is returned and dragging is re-enabled.
        seq.AppendCallback(() =>
        {
            // The drager's triggerPos world position is where the ingredient visual starts before
            // sliding into the bowl.
            PourToBow(bottleID, tool.drager.triggerPos.position);

        });
        seq.AppendInterval(0.5f);
        seq.Append(bottle.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
        seq.AppendCallback(() =>
        {
            BlockLayer.Remove();
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            if (completeCount == needBottlesCount)
            {
                // Only after the third pour are the "part" visuals hidden and the mix switch
                // readied.
                bowTop.Find("part").gameObject.SetActive(false);
                ReadyMixing();
            }
        });
    }
    void PourToBow(int bottleId, Vector3 pos)
    {
        if (bottleId == 1)
        {
            // Each part is switched on, moved to the pour point, then tweened back to the position
            // it had in the layout. Its scene position is therefore where it lands.
            var part = bowTop.Find("part/1") as RectTransform;
            part.gameObject.SetActive(true);
            var startPos = part.position;
            part.position = pos;
            part.DOMove(startPos, 0.2f);
            part.DOScale(1, 0.2f);
            AudioManager.Instance.PlaySoundEffect("Effect/Perfume/water_drop");
        }
        else if (bottleId == 3)
        {
            var part = bowTop.Find("part/3") as RectTransform;
            part.gameObject.SetActive(true);
            var startPos = part.position;
            part.position = pos;
            part.DOMove(startPos, 0.2f);
            part.DOScale(1, 0.2f);
            AudioManager.Instance.PlaySoundEffect("Effect/Perfume/mask_ingredient2");
        }
        else if (bottleId == 7)
        {
            var part = bowTop.Find("part/7") as RectTransform;
            part.gameObject.SetActive(true);
            var startPos = part.position;
            part.position = pos;
            // Bottle 7 replays its 0.1 s move four times, 0.4 s in total, which matches the 0.4 s
            // fill of bowlWater.
            part.DOMove(startPos, 0.1f).SetLoops(4, LoopType.Restart);
            bowlWater.GetComponent<Image>().DOFillAmount(1, 0.4f);
            AudioManager.Instance.PlaySoundEffect("Effect/Perfume/pouring");
        }
    }
    /// <summary>
    /// 将碗放上瓶身
    /// </summary>
    public void OnBowHoverPerfume(CollisionTriggerTool tool)
    {
        HideHandTip();
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        Sequence seq = DOTween.Sequence();
        // Tilts bowTop 45° over a fixed local position above the perfume bottle, taking 0.5 s.
        seq.Append(tool.transform.DOLocalMove(new Vector3(268, -214, 0), 0.5f));
        seq.Join(tool.transform.DOLocalRotate(new Vector3(0, 0, 45), 0.5f));
        seq.AppendCallback(() =>
       {
           print("播放倒水特效");
           tool.transform.Find("water").GetComponent<Image>().DOFillAmount(0, 1);
           tool.transform.Find("magicwater").GetComponent<ParticleSystem>().Play();
           perfumeWater.DOScale(1, 1);
           // The pouring sound starts here and is stopped by path after the 1 s interval that
           // follows.
           AudioManager.Instance.PlayMusic("Effect/Perfume/pouring", 1, true, false);
       });
        seq.AppendInterval(1);
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/pouring");
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            print("播放完成效果");
            GamePageManager.gamePageInstance.PlayFullScreenParticle(false);
            AudioManager.Instance.PlaySoundEffect("Effect/Perfume/success");
        });
        // The whole sequence takes about 2 s: a 0.5 s move, a 1 s pour, then 0.5 s before the
        // popup closes.
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
       {
           BlockLayer.Remove();
           // Marked complete before the view controller is notified and the popup is closed.
           bCompleted = true;
           print("关闭窗口");
           SpaPageManager.Instance.viewController.CompleteProductMask();
           Close();
       });
    }
    void ReadyMixing()
    {
        // Closes the bowl cap, then turns on the switch's UITouchScale and its first child image.
        // Mixing later turns both off again.
        CloseCap();
        var switchBtn = bowContainer.Find("SwitchCollider") as RectTransform;
        switchBtn.GetComponent<UITouchScale>().enabled = true;
        var img = switchBtn.GetChild(0) as RectTransform;
        img.gameObject.SetActive(true);
    }
    void CloseCap()
    {
        var bowCap = bowContainer.Find("cap") as RectTransform;
        bowCap.transform.DOLocalJump(new Vector3(78.4f, 165.4f, 0), 200, 1, 0.2f);
    }
    void OpenCap()
    {
        var bowCap = bowContainer.Find("cap") as RectTransform;
        bowCap.transform.DOLocalJump(new Vector3(-67, -78, 0), 100, 1, 0.2f);
    }
    public void Mixing(UITouchScale btn)
    {
        // Undoes ReadyMixing's switch setup before the mixing starts.
        btn.enabled = false;
        btn.transform.GetChild(0).gameObject.SetActive(false);
        BlockLayer.Show("BlockLayer2");
        mixAnimator.enabled = true;
        AudioManager.Instance.PlayMusic("Effect/Perfume/blender", 1, true, false);
        Sequence seq = DOTween.Sequence();
        // The mixing lasts three seconds. The animator and the blender sound run only during this
        // wait.
        seq.AppendInterval(3);
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/blender");
            mixAnimator.enabled = false;
            OpenCap();
            BlockLayer.Remove();
            var posStart = bowTop.position;
            var posEnd = perfumeWater.transform.position;
            // The new hint runs from bowTop to the perfume water with a 0.5 s move. Drag and
            // collision detection are then enabled on bowTop for the final step.
            ShowHandTip(posStart, posEnd, 0.5f);
            bowTop.GetComponent<UGUIDrag>().enabled = true;
            bowTop.GetComponent<CollisionTriggerTool>().enabled = true;
        });
    }
}
