/*
 * Drives a lip-makeup popup that shows one tool strip at a time in a scrolling second bar, and the
 * shown strip decides what pointer input does. While the color strip is shown, Update feeds held
 * mouse positions to the render-texture painter and the mouth colliders are off. Other strips turn
 * those colliders back on so placed stickers can be dragged. Icon handlers read a number from the
 * end of the clicked object's name to pick a color, a shading sprite or a sticker. Closing passes
 * the mouth container to the makeup page's view controller.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MakeupLisptickPopupController : BasePopUp
{
    [Space]
    public Transform mouthContainer;
    public RectTransform secondContent;
    public RectTransform color1Icons;
    public RectTransform tagIcons;
    public RectTransform shadingIcons;
    public RenderTexturePainter lisptickPaint;
    public SpriteRenderer mouthlight;
    public SpriteRenderer shading;
    public RectTransform closeBtn;
    public Particle2DSystem particle;
    private bool m_bFinish;
    public Collider2D rangeCollider;

    private int decorateIdx;

    /// <summary>
    /// Indexed by an icon's color number minus one, so icon numbers 1 to 10 map to entries 0 to 9.
    /// </summary>
    private Color32[] penColors = new Color32[10] {
        new Color32(208,000,096,255),
        new Color32(255,035,133,255),
        new Color32(255,092,034,255),
        new Color32(143,033,255,255),
        new Color32(255,077,035,255),
        new Color32(255,165,034,255),
        new Color32(112,255,040,255),
        new Color32(255,016,160,255),
        new Color32(000,168,255,255),
        new Color32(255,035,067,255),
    };

    // Use this for initialization
    private void Awake()
    {
        // Each of the three icon strips gets its click-sound setup once, when the object wakes.
        SetToolIconsClickSound(this.color1Icons);
        SetToolIconsClickSound(this.tagIcons);
        SetToolIconsClickSound(this.shadingIcons);
    }

    protected override void OnUnlockContents()
    {
        this.UnlockToolIcons(this.color1Icons);
        this.UnlockToolIcons(this.tagIcons);
        this.UnlockToolIcons(this.shadingIcons);
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The painter starts in multicolor line mode, the same mode the "-1" color icon selects.
        lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        this.lisptickPaint.Init();
        this.lisptickPaint.canvasMat.SetFloat("_BlendSrc",1);
        // Paired with the same reset in OnClose, so the random-sound count starts fresh on each
        // open and close.
        GamePageManager.gamePageInstance.ResetSoundRandCount();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The color strip is shown first, which also disables the mouth colliders and starts the
        // hand hint.
        this.ShowSecondBar(color1Icons);
    }

    public void TurnLeft(RectTransform content)
    {
        var parent = content.parent as RectTransform;
        var w = parent.sizeDelta.x;
        // Killing running tweens first keeps repeated clicks from stacking moves; the target comes
        // from the current, possibly mid-tween, position.
        content.DOKill();
        // Scrolls the strip right by half the parent's width, clamped so x never goes above 0.
        // Example: parent 600 wide, x at -500 moves to -200; from -100 the target 200 is clamped
        // to 0.
        float endX = content.anchoredPosition.x + w / 2;
        if (endX > 0)
            endX = 0;
        content.DOAnchorPosX(endX, 0.5f);
    }

    public void TurnRight(RectTransform content)
    {
        var parent = content.parent as RectTransform;
        var w = parent.sizeDelta.x;
        content.DOKill();
        // maxNum is the lowest x at which the strip's right edge still meets the parent's right
        // edge. Example: a 1500-wide strip in a 600 parent gives -900, so from -700 the target
        // -1000 becomes -900. A strip narrower than its parent gives a positive maxNum, and the
        // strip moves there.
        var maxNum = -content.sizeDelta.x + w;
        var toX = content.anchoredPosition.x - w / 2;
        if (toX < maxNum)
            toX = maxNum;
        content.DOAnchorPosX(toX, 0.5f);
    }

    private void ShowFinishButton()
    {
        // Grows the "yes" child of the close button to full size and hides "no" at once; nothing
        // happens when either child is missing or m_bFinish is set.
        if (!this.m_bFinish)
        {
            var btn1 = this.closeBtn.Find("yes");
            var btn2 = this.closeBtn.Find("no");
            if(btn1 && btn2)
            {
                btn1.DOScale(1, 0.2f);
                btn2.DOScale(0, 0);
            }
        }
    }

    public void ShowSecondBar(RectTransform bar)
    {
        // Picking the strip already shown does nothing, so its slide-in and the hand hint aren't
        // restarted.
        if(this.secondContent.childCount>0 && bar == this.secondContent.GetChild(0) as RectTransform)
        {
            return;
        }

        // The old strip is parked before the new one is parented, so the content holds one child,
        // which this check and Update read as child 0.
        this.ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        bar.SetParent(this.secondContent);
        bar.localScale = Vector3.one;
        // The strip starts 30% of its width to the right and eases back to 0 with overshoot. The
        // content width matches the strip so TurnLeft and TurnRight clamp against it.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        this.secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, this.secondContent.sizeDelta.y);
        this.secondContent.anchoredPosition = Vector2.zero;
        bar.DOKill();
        bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

        if(bar == this.color1Icons)
        {
            // Colliders under the mouth, inactive ones included, are off while painting and back
            // on for the other strips.
            var colliders = this.mouthContainer.GetComponentsInChildren<Collider2D>(true);
            foreach (var collider in colliders)
            {
                collider.enabled = false;
            }

            // The hint moves by (50, 90) in four restarting loops, then is destroyed. After that
            // Unity's null check fails, so it plays only once per popup.
            if(this.handTip)
            {
                this.handTip.gameObject.SetActive(true);
                this.handTip.DOAnchorPos(this.handTip.anchoredPosition + new Vector2(50,90), 0.85f)
                    .SetLoops(4).OnComplete(()=>{Destroy(this.handTip.gameObject);});
            }
        }
        else
        {
            var colliders = this.mouthContainer.GetComponentsInChildren<Collider2D>(true);
            foreach (var collider in colliders)
            {
                collider.enabled = true;
            }
            if (this.handTip)
            {
                // Leaving the color strip before the hint ends destroys it as well.
                Destroy(this.handTip.gameObject);
            }
        }
    }

    /// <summary>
    /// Moves the shown strip back under the popup, far off screen, and deactivates it so a later
    /// ShowSecondBar can reuse it.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (this.secondContent.childCount > 0)
        {
            var child = this.secondContent.GetChild(0) as RectTransform;
            child.SetParent(this.transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Painting runs only when no purchase popup is open and the color strip is shown. Each
        // frame the button is held passes the mouse position to Drawing, and the release frame
        // ends the stroke.
        if(IapPopUp.Instance == null
            && this.secondContent.childCount>0
            && this.secondContent.GetChild(0) == this.color1Icons
            )
        {
            if (Input.GetMouseButton(0))
            {
                lisptickPaint.Drawing(Input.mousePosition);
            }
            else if(Input.GetMouseButtonUp(0))
            {
                lisptickPaint.EndDraw();
            }
        }
    }

    public void ChangeLipShading(GameObject go)
    {
        this.ShowFinishButton();
        // Names end in "_" plus a number: "shade_3" gives 3 and loads
        // makeup/lipdesign/lipstick/3.png, while 0 or below hides the shading. A name without a
        // number after the last underscore makes int.Parse throw.
        int n = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        if(n>0)
        {
            var url = "makeup/lipdesign/lipstick/" + n +".png";
            StartCoroutine(LoadSpriteAndReplace(url, this.shading));
            this.shading.gameObject.SetActive(true);
            GamePageManager.gamePageInstance.PlayGeneralRandomSound();
            this.PlayParticle(this.shading.transform.position);
        }
        else
        {
            this.shading.gameObject.SetActive(false);
        }
    }

    public void ChangeLipstickColor(GameObject go)
    {
        this.ShowFinishButton();
        // The suffix is compared as text first. "-1" selects multicolor lines, and "0" clears the
        // canvas without changing the mode. Any other value is a 1-based index into penColors, so
        // "_4" picks entry 3 in single-color line mode.
        var n =  go.name.Substring(go.name.LastIndexOf("_") + 1);
        if (n == "-1")
        {
            this.lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        }
        else if(n == "0")
        {
            this.lisptickPaint.ClearCanvas();
        }
        else
        {
            this.lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
            this.lisptickPaint.penColor = this.penColors[int.Parse(n) - 1];
        }
    }

    public void AddDiamod(GameObject go)
    {
        this.ShowFinishButton();
        // Stickers are children of the "Diamods" child of the mouth container.
        var container = mouthContainer.Find("Diamods");
        int n = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        // A suffix of 0 or below removes every placed sticker. Destroy is deferred to the end of
        // the frame, so counting up over childCount visits each child.
        if(n<1)
        {
            for (int i = 0; i < container.childCount; i++)
            {
                Destroy(container.GetChild(i).gameObject);
            }
            return;
        }
        // At most 20 stickers; past that an error sound plays and nothing is added.
        if (container.childCount < 20)
        {
            GamePageManager.gamePageInstance.PlayGeneralRandomSound();
            var iconImage = go.transform.Find("Icon").GetComponent<Image>();
            var newInstance = new GameObject(iconImage.sprite.name);
            newInstance.transform.parent = container;
            // Random.Range's integer upper bound is exclusive, so x is one of -1.0 to 0.9 and y
            // one of -0.5 to 0.4, in steps of 0.1.
            var randX = UnityEngine.Random.Range(0, 20) / 10.0f - 1.0f;
            var randY = UnityEngine.Random.Range(0, 10) / 10.0f - 0.5f;
            var z = -this.decorateIdx * 0.01f;
            newInstance.transform.localPosition = new Vector3(-0.12f + randX, 0.98f + randY, z);
            newInstance.transform.localPosition = new Vector3(randX, randY, z);
            newInstance.transform.localScale = Vector3.one;
            // The sticker goes on the UI layer so the drag component's masks, both set to that
            // layer, can hit its trigger collider.
            newInstance.layer = LayerMask.NameToLayer("UI");
            var spriteRenderer = newInstance.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = iconImage.sprite;
            spriteRenderer.sortingLayerName = "UI";
            spriteRenderer.sortingOrder = 5;
            var collider = newInstance.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            var drager = newInstance.AddComponent<SpriteDrag>();
            drager.dragRayCastMask = (1 << LayerMask.NameToLayer("UI"));
            drager.dropRayCastMask = (1 << LayerMask.NameToLayer("UI"));
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.25f, 0.25f);
            // On drop, a sticker whose pivot lies outside rangeCollider shrinks to zero and is
            // destroyed. Other colliders on DecorateRangeLayer at that point don't count.
            drager.OnEndDragAction += (obj) => {
                obj.transform.localScale = Vector3.one;
                var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
                bool isIn = false;
                foreach (var c in hits)
                {
                    if (c == this.rangeCollider)
                    {
                        isIn = true;
                        break;
                    }
                }
                if (!isIn)
                {
                    var temp = obj.transform;
                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => { Destroy(temp.gameObject); });
                }
            };
            // While being dragged outside the range, the sticker's scale pulses by up to ±10% from
            // the sine of the frame count; inside the range it goes back to normal scale.
            drager.OnDragAction += (obj) => {
                var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
                bool isIn = false;
                foreach (var c in hits)
                {
                    if (c == this.rangeCollider)
                    {
                        isIn = true;
                        break;
                    }
                }
                if (!isIn)
                {
                    var s = Mathf.Sin(Time.frameCount) * 0.1f;
                    drager.transform.localScale = new Vector3(1 + s, 1 + s, 1);
                }
                else
                {
                    obj.transform.localScale = Vector3.one;
                }
            };
            this.PlayParticle(newInstance.transform.position);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1, 0.2f);
        }
    }

    /// <summary>
    /// Clears stickers, shading and paint, but leaves the paint mode and the shown strip as they
    /// are.
    /// </summary>
    public void Delete()
    {
        var container = mouthContainer.Find("Diamods");
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
        this.shading.gameObject.SetActive(false);
        this.lisptickPaint.ClearCanvas();
    }

    protected override void OnClose()
    {
        base.OnClose();
        GamePageManager.gamePageInstance.ResetSoundRandCount();
        // Runs after the base close logic, with the decorated mouth container as the argument.
        MakeupPageManager.Instance.viewController.RefreshMouthStyle( mouthContainer);
    }

    #region Particle

    /// <summary>
    /// Moves the single shared particle system to the given world position and restarts it; if no
    /// system is assigned, the effect is skipped.
    /// </summary>
    private void PlayParticle(Vector3 pos)
    {
        if(this.particle != null)
        {
            this.particle.transform.position = pos;
            this.particle.Play();
        }
    }

    #endregion
}
