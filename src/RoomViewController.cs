/*
 * Drives the room-decorating level. It swaps desk and flower art, places candles and lights them
 * with a match, pours juice into two cups and places a finished cake. Each task sets its STEP_n
 * flag on GamePageManager only the first time, shows bench OK button n and asks RoomPageManager to
 * check overall completion. The match tool is one CollisionTriggerTool that is reconfigured
 * between drags. OnMatchStickToolStart targets the matchbox, striking it retargets the tool to the
 * three candles, and lighting the third candle completes the step once the match returns.
 * SwitchToEnding fades out, restages the girl and plays the ending line before the level-complete
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class RoomViewController : BaseView{
    public UnityArmatureComponent girl;
    public UnityArmatureComponent boy;
    public SpriteRenderer desk;
    public SpriteRenderer flower;
    public SpriteRenderer flysprite;
    public Image blackLayer;
    public Transform matchBox;
    public Transform candle;
    public CollisionTriggerTool matchboxTool;
    public ParticleSystem matchfire;
    /// <summary>
    /// Lit candles across all drags. Each candle's collider is removed once lit, so each candle
    /// adds one.
    /// </summary>
    int m_fireCandleCount;
    
    public SpriteRenderer cupWater1,cupWater2;
    public RectTransform juiceEmpty,juiceFull;
    /// <summary>
    /// Colour chosen in the juice popup, reused for both cups and the pour particles.
    /// </summary>
    Color m_juiceColor;
    
    
    public Transform cakecontainer;

    public TalkUIController talkUIController;

    public void Init(){

    }

    public void StartModelsAnimation()
    {
        girl.animation.Play("ct_duihua");
        boy.animation.Play("ct_duihua");
    }

    public void ChangeDesk(GameObject go){
        // The number after the last underscore picks the art, e.g. "desk_3" loads
        // "room/desk/3.png". With no underscore the whole name is parsed, and int.Parse throws if
        // it is not numeric.
        var index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        string path = "room/desk/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, desk));

        if (desk.gameObject.activeSelf == false)
            desk.gameObject.SetActive(true);

        GamePageManager.gamePageInstance.PlayGeneralRandomSound();
        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(desk.transform.position);

        if (!GamePageManager.gamePageInstance.STEP_1)
        {
            GamePageManager.gamePageInstance.STEP_1 = true;
            // The OK button and completion check wait until the second bar finishes hiding. The
            // STEP_1 guard keeps this listener from being added twice.
            RoomPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() =>
            {
                RoomPageManager.Instance.uiController.ShowBenchBtnOK(1);
                RoomPageManager.Instance.CheckCompleteAll();
            });
        }
    }

    public void OnHoverFlower(CollisionTriggerTool tool)
    {
        RoomPageManager.Instance.uiController.ShowFloweIcons();

        tool.drager.gameObject.SetActive(false);
        // Removing before adding keeps exactly one subscription even if hover fires again before
        // the tool returns.
        tool.drager.OnTweenOverAction -= OnFlowerToolBack;
        tool.drager.OnTweenOverAction += OnFlowerToolBack;
        tool.SetDragEnable(true);
        tool.drager.BackPosition();
    }

    void OnFlowerToolBack(UGUIDrag drag)
    {
        // One-shot: the handler unsubscribes itself and shows the tool again once its return tween
        // ends.
        drag.OnTweenOverAction -= OnFlowerToolBack;
        drag.gameObject.SetActive(true);
    }

    public void ChangeFlower(GameObject go)
    {
        var index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));

        string path = "room/flower/" + index + ".png";
        StartCoroutine(LoadTexture(path, t =>
        {
            DestroyImmediate(flysprite.sprite,false);
            // Pivot at the centre and 100 pixels per unit. The same texture is later used for the
            // flower's own sprite.
            flysprite.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one*0.5f,100);

            flysprite.transform.position = go.transform.position;
            flysprite.gameObject.SetActive(true);
            
            // The copy flies from the picked item to the flower in 0.5 seconds, and only then is
            // the real flower replaced.
            flysprite.transform.DOMove(flower.transform.position, 0.5f).OnComplete(() =>
            {
                DestroyImmediate(flower.sprite.texture,false);
                DestroyImmediate(flower.sprite,false);
                flower.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one*0.5f,100);

                flysprite.gameObject.SetActive(false);
                flower.gameObject.SetActive(true);

                GamePageManager.gamePageInstance.PlayGeneralRandomSound();
                GamePageManager.gamePageInstance.PlayTogetherParticle(flower.transform.position);
            });
        }));

        if (!GamePageManager.gamePageInstance.STEP_2)
        {
            GamePageManager.gamePageInstance.STEP_2 = true;
            RoomPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() =>
            {
                RoomPageManager.Instance.uiController.ShowBenchBtnOK(2);
                RoomPageManager.Instance.CheckCompleteAll();
            });
        }
    }

    public void OnCandleToolHover(CollisionTriggerTool tool)
    {
        // Disabling the collider stops this hover from firing again while the placement tween
        // runs.
        tool.currentCollider.enabled = false;
        tool.drager.gameObject.SetActive(false);
        var candleContainer = tool.currentCollider.transform;
        tool.SetDragEnable(false);
        Sequence seq = DOTween.Sequence();
        // Child 1 is the middle slot. The tool snaps there in 0.2 seconds before the three candles
        // appear.
        seq.Append(tool.drager.transform.DOMove(candleContainer.GetChild(1).position,0.2f));
        seq.AppendCallback(() => {
            tool.drager.gameObject.SetActive(false);
            for (int i = 0; i < 3; i++)
            {
                candleContainer.GetChild(i).gameObject.SetActive(true);
            }
            GamePageManager.gamePageInstance.PlayTogetherParticle(candleContainer.GetChild(1).position);

            tool.drager.BackPosition();
            
            matchboxTool.gameObject.SetActive(true);
            // Pulses between scales of 1 and 1.1 forever (-1 loops) to draw attention.
            // OnMatchStickToolStart kills this tween.
            matchboxTool.transform.DOScale(1.1f, 0.4f).SetLoops(-1, LoopType.Yoyo);
        });
    }

    void OnMatchStickHoverBox(CollisionTriggerTool tool)
    {
        // Striking happens once per drag; OnMatchStickToolStart enables the collider again.
        tool.currentCollider.enabled = false;
        matchfire.gameObject.SetActive(true);
        matchfire.Play();
        AudioManager.Instance.PlaySoundEffect("Effect/match");
        matchBox.GetComponent<Animator>().enabled = false;
        matchBox.GetChild(0).gameObject.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            // The tool's first three collider slots are retargeted from the box to the three
            // candles, so the next hover lights a candle. Candles already lit have no Collider2D,
            // so their slots hold null and are skipped.
            matchboxTool.colliders[i] = candle.GetChild(i).GetComponent<Collider2D>();
            if (matchboxTool.colliders[i] != null)
            {
                matchboxTool.colliders[i].enabled = true;
            }
        }

        // Replaces the strike handler so further hovers go to the candles.
        matchboxTool.onHoverCollisionsEvt.RemoveAllListeners();
        matchboxTool.onHoverCollisionsEvt.AddListener(() => OnMatchStickToolHoverCandle(matchboxTool));

        for (int i = 0; i < 3; i++)
        {
            var arrow = candle.GetChild(i).Find("Arrow");
            if (arrow != null)
            {
                arrow.gameObject.SetActive(true);
            }
        }
    }

    public void OnMatchStickToolStart()
    {
        matchboxTool.transform.DOKill();
        matchboxTool.transform.localScale = Vector3.one;

        matchBox.gameObject.SetActive(true);
        matchBox.GetComponent<Animator>().enabled = true;
        // Each drag begins aimed only at the matchbox, with the candle slots cleared, so a candle
        // cannot be lit before the match is struck.
        matchboxTool.colliders[0] = matchBox.GetComponent<Collider2D>();
        // Striking disabled it; a new drag must be able to strike again.
        matchboxTool.colliders[0].enabled = true;
        matchboxTool.colliders[1] = null;
        matchboxTool.colliders[2] = null;
        matchboxTool.onHoverCollisionsEvt.RemoveAllListeners();
        matchboxTool.onHoverCollisionsEvt.AddListener(() => OnMatchStickHoverBox(matchboxTool));
    }
    public void OnMatchStickToolEnd()
    {
        // Runs when a drag ends, whether or not anything was lit. Candles keep their flames, and
        // arrows already destroyed stay gone.
        matchfire.Stop();
        matchfire.gameObject.SetActive(false);
        matchBox.gameObject.SetActive(false);
        matchBox.GetComponent<Animator>().enabled = false;

        for (int i = 0; i < 3; i++)
        {
            var arrow = candle.GetChild(i).Find("Arrow");
            if (arrow != null)
            {
                arrow.gameObject.SetActive(false);
            }
        }
    }


    void OnMatchStickToolHoverCandle(CollisionTriggerTool tool)
    {
        RoomPageManager.Instance.uiController.PlayToolVoice(4);

        var candleContainer = tool.currentCollider.transform;
        // Removing the collider makes this candle unreachable for later hovers, so it is counted
        // once.
        Destroy(tool.currentCollider);

        m_fireCandleCount++;
        // Child 0 of a candle is its flame.
        candleContainer.GetChild(0).gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Effect/fire");

        var arrow = candleContainer.Find("Arrow");
        if (arrow != null)
        {
            Destroy(arrow.gameObject);
        }

        // On the third candle, completion is deferred until the match has tweened back to its
        // start.
        if (m_fireCandleCount == 3)
        {
            GamePageManager.gamePageInstance.PlayTogetherParticle(candle.position);
            tool.drager.OnTweenOverAction -= OnMatchStickBackOver;
            tool.drager.OnTweenOverAction += OnMatchStickBackOver;
        }
        
    }

    void OnMatchStickBackOver(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnMatchStickBackOver;

        if (!GamePageManager.gamePageInstance.STEP_3)
        {
            GamePageManager.gamePageInstance.STEP_3 = true;
            RoomPageManager.Instance.uiController.ShowBenchBtnOK(3);
            RoomPageManager.Instance.CheckCompleteAll();
        }
    }

    public void OnShowJuicePopup()
    {
        // Opens the perfume popup with juiceEmpty as its argument. CompleteProductJuice takes the
        // chosen colour.
        BasePopUp.Show<PerfumePopup>("PerfumePopup", juiceEmpty);
    }

    public void CompleteProductJuice(Color c)
    {
        // Cup water starts at zero scale so the pour can grow it to full size.
        cupWater1.transform.localScale = Vector3.zero;
        cupWater2.transform.localScale = Vector3.zero;
        
        m_juiceColor = c;
        juiceEmpty.gameObject.SetActive(false);
        juiceFull.gameObject.SetActive(true);
        // The full bottle pulses until OnPreStartJuiceFullTool stops it when a drag begins.
        juiceFull.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        var bottleWater = juiceFull.Find("bottle/water").GetComponent<Image>();
        if (bottleWater != null)
        {
            bottleWater.color = c;
            bottleWater.fillAmount = 1;
        }
    }

    public void OnPreStartJuiceFullTool()
    {
        juiceFull.DOKill();
        juiceFull.localScale = Vector3.one;
    }

    public void OnJuiceToolHoverCup(CollisionTriggerTool tool)
    {
        var cupTF1 = tool.currentCollider.transform;
        // Whichever cup was hovered is filled first and the other second. The code uses only two
        // collider slots.
        var cupTF2 = tool.currentCollider == tool.colliders[0] ? tool.colliders[1].transform : tool.colliders[0].transform;

        tool.colliders[0].enabled = false;
        tool.colliders[1].enabled = false;
        tool.draggingTips[0].gameObject.SetActive(false);
        tool.draggingTips[1].gameObject.SetActive(false);

        // Input stays blocked for the whole pour until BlockLayer.Remove in the final callback.
        BlockLayer.Show("BlockLayer2",true,false);

        var pos1 = cupTF1.Find("pos");
        var pos2 = cupTF2.Find("pos");

        var w1 = cupTF1.Find("water").GetComponent<SpriteRenderer>();
        var w2 = cupTF2.Find("water").GetComponent<SpriteRenderer>();
        // This tween is not in the sequence. The first cup starts growing over 2 seconds right
        // away, overlapping the move and the first pour.
        w1.transform.DOScale(1f,2);

        w1.color = m_juiceColor;
        w2.color = m_juiceColor;

        var water = tool.drager.dragTarget.Find("water").GetComponent<Image>();
        var waterParticle = tool.drager.dragTarget.Find("magicwater").GetComponent<ParticleSystem>();
        var main = waterParticle.main;
        main.startColor = m_juiceColor;
        

        tool.SetDragEnable(false);
        Sequence seq = DOTween.Sequence();
        seq.Append(tool.drager.dragTarget.DOMove(pos1.position,0.2f));
        seq.Join(tool.drager.dragTarget.DOLocalRotate(pos1.localRotation.eulerAngles, 0.2f));
        seq.AppendCallback(() =>
        {
            waterParticle.Play();

            AudioManager.Instance.PlayMusic("Effect/Perfume/pouring", 1, true, false);
        });
        // The tool's water goes to half over 2 seconds for the first cup, then from half to empty
        // for the second. The whole sequence lasts about 5 seconds (0.2+2+0.1+0.4+0.2+2+0.1).
        seq.Append(water.DOFillAmount(0.5f, 2));
        seq.AppendCallback(()=>
        {
            waterParticle.Stop();
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/pouring");
        });
        seq.Append(tool.drager.dragTarget.DOLocalRotate(Vector3.zero, 0.1f));


        seq.Append(tool.drager.dragTarget.DOMove(pos2.position,0.4f));
        seq.Append(tool.drager.dragTarget.DOLocalRotate(pos2.localRotation.eulerAngles, 0.2f));
        seq.AppendCallback(() =>
        {
            waterParticle.Play();
            w2.transform.DOScale(1f,2);

            AudioManager.Instance.PlayMusic("Effect/Perfume/pouring", 1, true, false);
        });
        seq.Append(water.DOFillAmount(0, 2));
        seq.AppendCallback(() =>
        {
            waterParticle.Stop();
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/pouring");
        });
        seq.Append(tool.drager.dragTarget.DOLocalRotate(Vector3.zero, 0.1f));


        // Dragging resumes only after both pours. The tool returns, and the step completes in
        // OnJuiceFullToolBack when it arrives.
        seq.AppendCallback(() =>
        {
            tool.SetDragEnable(true);

            tool.drager.OnTweenOverAction -= OnJuiceFullToolBack;
            tool.drager.OnTweenOverAction += OnJuiceFullToolBack;

            tool.drager.BackPosition();
            BlockLayer.Remove();
            GamePageManager.gamePageInstance.PlayFullScreenSmallParticle((pos1.position+pos2.position)/2);
        });
    }

    void OnJuiceFullToolBack(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= OnJuiceFullToolBack;
        // After returning, the full bottle is swapped back to the empty one, ready for another
        // round.
        juiceFull.gameObject.SetActive(false);
        juiceEmpty.gameObject.SetActive(true);

        if (!GamePageManager.gamePageInstance.STEP_4)
        {
            GamePageManager.gamePageInstance.STEP_4 = true;
            RoomPageManager.Instance.uiController.ShowBenchBtnOK(4);
            RoomPageManager.Instance.CheckCompleteAll();
        }
    }

    public void OnShowCakePopup(RectTransform cakeBtn)
    {
        BasePopUp.Show<CakePopupController>("CakePopUp", cakeBtn);

        RoomPageManager.Instance.uiController.PlayToolVoice(6);
    }
    public void CompleteProductCake(Transform tf)
    {
        // Walks backwards because DestroyImmediate removes children at once. Walking forward would
        // shift indices and skip every other child.
        for (int i = cakecontainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(cakecontainer.GetChild(i).gameObject);
        }

        // The new cake replaces any earlier one and is shown at half size above the container's
        // origin.
        tf.SetParent(cakecontainer);
        tf.localPosition = new Vector3(0,0.71f,0);
        tf.localScale = new Vector3(0.5f,0.5f,0.5f);

        int renderOrder = 35;
        var renderers = tf.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = "Default";
            // Adding a fixed 35 keeps the pieces' order among themselves, e.g. orders 0 and 2
            // become 35 and 37.
            renderers[i].sortingOrder += renderOrder;
        }

        var colliders = tf.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < colliders.Length; i++)
        {
            // The placed cake is display only, so its colliders are removed.
            Destroy(colliders[i]);
        }


        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(cakecontainer.position);

        if (!GamePageManager.gamePageInstance.STEP_5)
        {
            GamePageManager.gamePageInstance.STEP_5 = true;

            RoomPageManager.Instance.uiController.ShowBenchBtnOK(5);
            RoomPageManager.Instance.CheckCompleteAll();
        }
    }


    public IEnumerator SwitchToEnding()
    {
        yield return new WaitForSeconds(1);
        var block = BlockLayer.Show("BlockLayer2",false,false);
        var blackImg = block.GetComponent<Image>();
        // The scene is restaged while the block layer is fully opaque so the jumps are not seen.
        yield return blackImg.DOFade(1, 1).WaitForCompletion();
        RoomPageManager.Instance.uiController.firstBar.gameObject.SetActive(false);
        boy.transform.parent.gameObject.SetActive(false);
        girl.transform.parent.localPosition = new Vector3(-1.4f,-5.96f,0);
        girl.sortingLayerName = "UI";

        blackLayer.gameObject.SetActive(true);
        
        talkUIController.transform.GetComponent<RectTransform>().localPosition = new Vector3(13,120);
        // Fading back only to half and then destroying the block leaves blackLayer as the
        // remaining backdrop behind the girl.
        yield return blackImg.DOFade(0.5f, 0.5f).WaitForCompletion();
        Destroy(block.gameObject);
        girl.animation.Play("ct_ending");
        talkUIController.gameObject.SetActive(true);
        talkUIController.ShowLeft("What a disappointing date it is...I feel so bad right now. Is there anything different?", "lv2/7", true);
        yield return new WaitForSeconds(6.2f);// 配音时间
        // Freezes the ending animation on its current frame.
        girl.animation.timeScale = 0;
        talkUIController.gameObject.SetActive(false);
        // Runs on RoomPageManager, so it does not depend on this view staying active.
        RoomPageManager.Instance.StartCoroutine(RoomPageManager.Instance.ShowLevelComplete());
    }

}
