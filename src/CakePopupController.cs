/*
 * Runs a cake-decorating popup. Three tool bars of icons (cream, pattern, decoration) take turns
 * in the single slot under secondContent. Picking an icon swaps the cake's cream or pattern
 * sprite, or spawns a draggable gem under diamodContainer. Each pick sets isDone and plays the
 * particle at the changed spot. On close, a set isDone passes cakecontainer to the room view's
 * CompleteProductCake before the base close runs. TurnLeft and TurnRight scroll a bar with a
 * clamped tween, and Delete clears every gem and hides both sprite layers.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CakePopupController : BasePopUp
{
    [Space]
    public RectTransform secondContent;
    public RectTransform creamIcons;
    public RectTransform patternIcons;
    public RectTransform decorationIcons;
    public SpriteRenderer cream;
    public SpriteRenderer pattern;
    public RectTransform closeBtn;

    public Particle2DSystem particle;

    public Transform cakecontainer;
    /// <summary>
    /// While false, each pick brings up the yes button and hides the no button under closeBtn.
    /// </summary>
    bool m_bFinish = false;


    /// <summary>
    /// Scales each new gem's z offset: z = -decorateIdx * 0.01.
    /// </summary>
    int decorateIdx = 0;
    public Collider2D rangeCollider;
    public Transform diamodContainer;

    /// <summary>
    /// Set by any cream, pattern or gem pick; OnClose reports the finished cake only when this is
    /// true.
    /// </summary>
    bool isDone = false;
    // Use this for initialization
    void Awake()
    {
        // Each bar's icons get their click sound once, when the popup wakes.
        SetToolIconsClickSound(creamIcons);
        SetToolIconsClickSound(patternIcons);
        SetToolIconsClickSound(decorationIcons);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(creamIcons);
        UnlockToolIcons(patternIcons);
        UnlockToolIcons(decorationIcons);
    }


    protected override void OnShow()
    {
        base.OnShow();
        // The cream bar is the first bar in the slot whenever the popup opens.
        ShowSecondBar(creamIcons);
    }

    public void TurnLeft(RectTransform content)
    {
        // Scrolls by half the parent's width. For example, with a parent 800 wide and the content
        // at -1000, the content moves to -600. From -300 the target would be +100, which is
        // clamped to 0 so the left edge never leaves the view.
        var sizeDelta = (content.transform.parent as RectTransform).sizeDelta.x;
        // Stops a running scroll so rapid taps start from the current position instead of stacking
        // tweens.
        content.DOKill();
        var temp = content.anchoredPosition.x + sizeDelta / 2;
        if (temp > 0)
        {
            temp = 0;
        }
        content.DOAnchorPosX(temp, 0.5f);
    }

    public void TurnRight(RectTransform content)
    {
        var sizeDelta = (content.transform.parent as RectTransform).sizeDelta.x;
        content.DOKill();
        var temp = content.anchoredPosition.x - sizeDelta / 2;
        // The floor keeps the right edge in view. For example, with content 2000 wide and a view
        // 800 wide, the floor is -1200. From -1000, the target -1400 is raised to -1200.
        if (temp < -content.sizeDelta.x + sizeDelta)
        {
            temp = -content.sizeDelta.x + sizeDelta;
        }
        content.DOAnchorPosX(temp, 0.5f);
    }

    void ShowFinishButton()
    {
        if (!m_bFinish)
        {
            // If closeBtn lacks a child named yes or one named no, nothing changes.
            var yesBtn = closeBtn.Find("yes");
            var noBtn = closeBtn.Find("no");
            if (yesBtn && noBtn)
            {
                yesBtn.DOScale(1, 0.2f);
                noBtn.DOScale(0, 0);
            }
        }
    }

    public void ShowSecondBar(RectTransform bar)
    {
        // Asking for the bar already in the slot returns early, so repeated taps don't restart its
        // slide-in.
        if (secondContent.childCount > 0 && bar == secondContent.GetChild(0) as RectTransform)
        {
            return;
        }
        ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // Starts the bar 30% of its width to the right so the tween below slides it to x = 0 with
        // an overshoot.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0)
        {
            var rt = secondContent.GetChild(0) as RectTransform;
            // Moves the old bar back under the popup, off-screen and inactive, so ShowSecondBar
            // can reattach it later.
            rt.SetParent(transform);
            rt.anchoredPosition = new Vector2(2000, 2000);
            rt.gameObject.SetActive(false);
        }
    }

    public void ChangeCream(GameObject go)
    {
        isDone = true;
        ShowFinishButton();
        // The number after the last underscore of the clicked object's name picks the file:
        // cream_4 loads cakepopup/3/4.png. A name without a trailing number makes int.Parse throw.
        var result = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        var loadPath = "cakepopup/3/" + result + ".png";
        // The renderer is activated right after the loading coroutine starts, not after it
        // finishes.
        StartCoroutine(LoadSpriteAndReplace(loadPath, cream));
        cream.gameObject.SetActive(true);
        GamePageManager.gamePageInstance.PlayGeneralRandomSound();
        PlayParticle(cream.transform.position);
    }

    public void ChangePattern(GameObject go)
    {
        isDone = true;
        ShowFinishButton();
        var result = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        var loadPath = "cakepopup/2/" + result + ".png";
        StartCoroutine(LoadSpriteAndReplace(loadPath, pattern));
        pattern.gameObject.SetActive(true);
        GamePageManager.gamePageInstance.PlayGeneralRandomSound();
        PlayParticle(pattern.transform.position);
    }

    public void AddDiamod(GameObject go)
    {
        isDone = true;
        ShowFinishButton();

        // Caps the gems at 20 children; each pick beyond that plays the error sound instead.
        if (diamodContainer.childCount < 20)
        {
            GamePageManager.gamePageInstance.PlayGeneralRandomSound();
            var img = go.transform.Find("Icon").GetComponent<Image>();
            GameObject tempGo = new GameObject(img.sprite.name);
            tempGo.transform.parent = diamodContainer;
            // Integer Range(0, 20) yields 0–19, so x runs from -1.0 to 0.9 in steps of 0.1. For
            // example, 7 gives 0.7 - 1 = -0.3.
            var rx = UnityEngine.Random.Range(0, 20) / 10f - 1f;
            var ry = 0;
            var rz = -decorateIdx * 0.01f;
            tempGo.transform.localPosition = new Vector3(rx, ry, rz);
            tempGo.transform.localScale = Vector3.one;

            //add Image
            tempGo.layer = LayerMask.NameToLayer("UI");
            // The gem is a world-space sprite that copies the icon's sprite, on the UI layer and
            // UI sorting layer at order 5.
            var spr = tempGo.AddComponent<SpriteRenderer>();
            spr.sprite = img.sprite;
            spr.sortingLayerName = "UI";
            spr.sortingOrder = 5;


            //添加碰撞
            var col = tempGo.AddComponent<BoxCollider2D>();
            // A trigger box on the UI layer, which is the layer both drag masks below test.
            col.isTrigger = true;
            var drager = tempGo.AddComponent<SpriteDrag>();
            drager.dragRayCastMask = 1 << LayerMask.NameToLayer("UI");
            drager.dropRayCastMask = 1 << LayerMask.NameToLayer("UI");
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.25f, 0.25f);
            // On drop, the gem stays only if its position overlaps rangeCollider on
            // DecorateRangeLayer. Otherwise it shrinks to zero and is destroyed, which frees a
            // place under the 20-gem cap.
            drager.OnEndDragAction += obj =>
            {
                obj.transform.localScale = Vector3.one;
                var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
                var isSuccess = false;
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i] == rangeCollider)
                    {
                        isSuccess = true;
                        break;
                    }
                }
                if (!isSuccess)
                {
                    var temp = obj.transform;
                    // temp is captured so the completion callback destroys the dropped object
                    // itself.
                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => Destroy(temp.gameObject));
                }
            };
            // While dragging, the same overlap test decides between the wobble and a normal scale.
            drager.OnDragAction += obj =>
            {
                var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
                bool isIn = false;
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i] == rangeCollider)
                    {
                        isIn = true;
                        break;
                    }
                }
                if (!isIn)
                {
                    // While the gem is outside the range its scale wobbles around 1 by
                    // sin(frameCount) * 0.1 on x and y each frame, and is reset to 1 once it is
                    // back inside.
                    var n = Mathf.Sin(Time.frameCount) * 0.1f;
                    drager.transform.localScale = new Vector3(1 + n, 1 + n, 1);
                }
                else
                {
                    obj.transform.localScale = Vector3.one;
                }
            };
            PlayParticle(tempGo.transform.position);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f);
        }
    }

    public void Delete()
    {

        // Unity's Destroy takes effect at frame end, so childCount doesn't shrink during this loop
        // and every gem is removed.
        for (int i = 0; i < diamodContainer.childCount; i++)
        {
            Destroy(diamodContainer.GetChild(i).gameObject);
        }
        cream.gameObject.SetActive(false);
        pattern.gameObject.SetActive(false);
    }

    protected override void OnClose()
    {
        // Reports the cake only if something was applied, then lets the base popup close.
        if (isDone)
        {
            RoomPageManager.Instance.viewController.CompleteProductCake(cakecontainer);
        }
        base.OnClose();
    }

    private void PlayParticle(Vector3 pos)
    {
        // Without an assigned particle system the effect is skipped.
        if (particle != null)
        {
            particle.transform.position = pos;
            particle.Play();
        }
    }
}
