/*
 * Drives five makeup steps on a character: hair dye, eyebrows, eyeshadow, blusher and lipstick.
 * Drag-tool callbacks subscribe to the UGUIDrag events, raise a block layer when a drag ends and
 * clear it when the tool tweens back, then show the matching icon bar or popup. Picking an icon
 * loads a texture whose path comes from the icon's name. The step flags STEP_1 to STEP_5 on the
 * shared GamePageManager instance make sure the completion work for each step is registered or run
 * only once. For eyeshadow and lipstick, a hover plays a four-point stroke and then opens a popup,
 * whose chosen style transform the Refresh methods move onto the face.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class MakeupViewController : BaseView {

    public RectTransform     colorHairIcons;
    public RenderTexturePainter     hairColor;
    
    public ScribbleTool     eyebrowTool;
    public RectTransform    eyebrowIcons;
    
    public Transform        blinkeyesContainer;
    public Transform        eyeshadowContainer;
    public SpriteRenderer   blusher;
    public Transform        lipContainer;


    public void Init()
    {
        // The texture arrives asynchronously, so the eyebrow tool has no replacement texture until
        // the coroutine completes.
        StartCoroutine(LoadTexture("makeup/eyebrow/4.png", (tx) =>
            {
                eyebrowTool.SetReplaceTexture(tx);
            }));
    }

    public void LoadSourceTexture()
    {
        // BasePageManager.loadedTexture2D must already hold this key. The source texture is set
        // before Init is called.
        hairColor.sourceTexture = BasePageManager.loadedTexture2D["makeup/rang_fa/mo_ren.png"];
        hairColor.Init();
    }

    public void ShowModels()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
    }

    #region 染发

    public void OnHairLightComplete(ScribbleTool tool)
    {
        tool._arrayPainter[0].ShowScribbleComplete();

        UGUIDrag drager = tool.drager;

        // Removing and then adding keeps exactly one subscription, even if this completion
        // callback runs more than once.
        drager.OnEndDragAction -= OnColorHairToolEndDrag;
        drager.OnEndDragAction += OnColorHairToolEndDrag;

        drager.OnTweenOverAction -= OnColorHairToolTweenBack;
        drager.OnTweenOverAction += OnColorHairToolTweenBack;

        if (tool.draggingTip)
        {
            tool.draggingTip.SetActive(false);
            tool.draggingTip = null;
        }

        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairColor.transform.position);

        // Clearing the voice path silences the start-drag voice for later drags.
        tool.startDragVoicePath = null;
    }

    void OnColorHairToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
    {
        // The handler removes itself, so only the first drop after completion raises the block
        // layer. The layer stays up until the tween-back handler removes it.
        drager.OnEndDragAction -= OnColorHairToolEndDrag;
        BlockLayer.Show("BlockLayer2", true, false);
    }

    void OnColorHairToolTweenBack(UGUIDrag drager)
    {
        BlockLayer.Remove();

        MakeupPageManager.Instance.uiController.ShowSecondBar(colorHairIcons);
    }

    public void OnColorToolHoverHair(CollisionTriggerTool tool)
    {
        // Destroying the collider's object means each hair zone can trigger only once.
        GameObject.Destroy(tool.currentCollider.gameObject);
    }

    public void ChangeHairColor(GameObject go)
    {
        // Takes the text after the last underscore: an icon named "color_red" loads
        // "makeup/rang_fa/red.png". With no underscore, LastIndexOf returns -1 and the whole name
        // is used.
        string name = go.name.Substring(go.name.LastIndexOf("_") + 1);

        string path = "makeup/rang_fa/" + name + ".png";

        // Only the texture swap waits for the load; the sound and particle below play at once.
        StartCoroutine(LoadTexture(path, (tex) =>
        {
            hairColor.sourceTexture = tex;
                
        }));

        GamePageManager.gamePageInstance.PlayGeneralRandomSound();
        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairColor.transform.position);

        // Only the first pick sets STEP_1 and registers the listener that shows OK button 1 and
        // rechecks overall completion when the second bar finishes hiding.
        if (!GamePageManager.gamePageInstance.STEP_1)
        {
            GamePageManager.gamePageInstance.STEP_1 = true;
            MakeupPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() =>
                {
                    MakeupPageManager.Instance.uiController.ShowBenchBtnOK(1);
                    MakeupPageManager.Instance.CheckCompleteAll();
                });
        }
    }

    #endregion

    #region 画眉毛

    public void OnDrawEyebrowComplete(ScribbleTool tool)
    {
        // Every drag hint is destroyed, not only the single draggingTip handled below.
        foreach (var item in tool.draggingTips)
        {
            GameObject.Destroy(item.gameObject);
        }

        tool._arrayPainter[0].ShowScribbleComplete();

        UGUIDrag drager = tool.drager;

        drager.OnEndDragAction -= OnEyebrowToolEndDrag;
        drager.OnEndDragAction += OnEyebrowToolEndDrag;

        drager.OnTweenOverAction -= OnEyebrowToolTweenBack;
        drager.OnTweenOverAction += OnEyebrowToolTweenBack;

        if (tool.draggingTip)
        {
            tool.draggingTip.SetActive(false);
            tool.draggingTip = null;
        }

        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(tool._arrayPainter[0].transform.position);

        tool.startDragVoicePath = null;
    }

    void OnEyebrowToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
    {
        drager.OnEndDragAction -= OnColorHairToolEndDrag;
        BlockLayer.Show("BlockLayer2", true, false);
    }

    void OnEyebrowToolTweenBack(UGUIDrag drager)
    {

        // Turns dragging off and touch scaling on for the same object, which must carry a
        // UITouchScale component.
        drager.enabled = false;
        drager.GetComponent<UITouchScale>().enabled = true;
        BlockLayer.Remove();
        MakeupPageManager.Instance.uiController.ShowSecondBar(eyebrowIcons);
    }
        
    public void ChangeEyebrow(GameObject go)
    {
        // Uses the same suffix-after-underscore rule as ChangeHairColor, under "makeup/eyebrow/".
        string name = go.name.Substring(go.name.LastIndexOf("_") + 1);

        string path = "makeup/eyebrow/" + name + ".png";

        StartCoroutine(LoadTexture(path, (tex) =>
            {
                // The new texture is applied to the first painter only, and only once loading
                // finishes.
                eyebrowTool._arrayPainter[0].ChangeTexture(tex);

            }));

        GamePageManager.gamePageInstance.PlayTogetherParticle(eyebrowTool._arrayPainter[0].transform.position);
        GamePageManager.gamePageInstance.PlayGeneralRandomSound();

        // Only the first eyebrow pick sets STEP_2 and registers the listener for OK button 2 and
        // the completion check.
        if (!GamePageManager.gamePageInstance.STEP_2)
        {
            GamePageManager.gamePageInstance.STEP_2 = true;
            MakeupPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() =>
                {
                    MakeupPageManager.Instance.uiController.ShowBenchBtnOK(2);
                    MakeupPageManager.Instance.CheckCompleteAll();
                });
        }

        MakeupPageManager.Instance.uiController.PlayToolVoice(2);
    }

    #endregion

    #region 眼影

    public void OnHoverEyeshadowZone(CollisionTriggerTool tool)
    {
        // Dragging and the trigger are switched off so the scripted stroke cannot be interrupted
        // or retriggered. Both are restored when the sequence completes.
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence seq = DOTween.Sequence();

        // The hovered zone needs at least four children as waypoints; four legs of 0.4 s make a
        // 1.6 s stroke.
        Transform tf = tool.currentCollider.transform;
        
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(0).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(1).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(2).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(3).position, 0.4f));

        seq.Play();
        // The block layer stays up through the stroke and the return tween, and is removed in
        // OnEyeShadowToolBack.
        BlockLayer.Show("BlockLayer2", true, false);

        seq.OnComplete(() =>
            {
                // Subscribed before BackPosition so the handler is in place when the drager
                // reports its tween is over.
                tool.drager.OnTweenOverAction -= OnEyeShadowToolBack;
                tool.drager.OnTweenOverAction += OnEyeShadowToolBack;

                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
    }

    void OnEyeShadowToolBack(UGUIDrag drager)
    {
        // One-shot: the handler unsubscribes itself, and the next hover subscribes it again.
        drager.OnTweenOverAction -= OnEyeShadowToolBack;
       
        BlockLayer.Remove();
      
        BasePopUp.Show<MakeupEyeShadowPopupController>("MakeupEyeShadowPopUp", drager.dragTarget);

        MakeupPageManager.Instance.uiController.PlayToolVoice(3);
    }

    public void RefreshEyeStyle(Transform tf)
    {
        // Hides the renderer on the first child of the blink-eyes container, and the eyeshadow
        // container is shown instead.
        blinkeyesContainer.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        eyeshadowContainer.gameObject.SetActive(true);

        // The first eyeshadow applied gets the full-screen particle, the level check and OK button
        // 3; any later one only plays the shiny sound.
        if (!GamePageManager.gamePageInstance.STEP_3)
        {
            GamePageManager.gamePageInstance.PlayFullScreenParticle(true);

            GamePageManager.gamePageInstance.STEP_3 = true;
            MakeupPageManager.Instance.CheckLevelComplete(true);
            MakeupPageManager.Instance.uiController.ShowBenchBtnOK(3);

            MakeupPageManager.Instance.CheckCompleteAll();
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f, 0f);
        }

        // Remove old eyeshadows
        for (int i = eyeshadowContainer.childCount - 1; i >= 0; i--)
        {
            // Destroys in reverse and immediately, so the indices stay valid and the old shadows
            // are gone before the new one is parented.
            DestroyImmediate(eyeshadowContainer.GetChild(i).gameObject);
        }

        // With an offset of 0, the sorting orders stay as they are; the loops below only move
        // everything to the Default sorting layer.
        int sortingOrderOffset = 0;

        tf.SetParent(eyeshadowContainer);

        tf.gameObject.layer = LayerMask.NameToLayer("Default");
       
        // The negative x scale mirrors the chosen style, which is placed as the right eye.
        tf.localScale = new Vector3(-0.29f, 0.29f, 0.29f);
        tf.localPosition = new Vector3(0.931f, 0.029f, 0f);
        tf.name = "right";

       
        SpriteRenderer[] renderers = tf.GetComponentsInChildren<SpriteRenderer>(true);
        
        foreach (var item in renderers)
        {
            item.sortingOrder += sortingOrderOffset;
            item.sortingLayerName = "Default";
        }
        RenderTexturePainter[] painters = tf.GetComponentsInChildren<RenderTexturePainter>(true);
      
        foreach (var item in painters)
        {
            item.sortingOrder += sortingOrderOffset;
            item.sortingLayerName = "Default";
        }
       
        // Colliders are stripped before the clone is made, so neither eye on the face keeps any
        // hit areas.
        Collider2D[] colliders = tf.GetComponentsInChildren<Collider2D>(true);
        foreach (var item in colliders)
        {
            DestroyImmediate(item);
        }
       
        // The clone is the left eye, with a positive scale and its own offset.
        var copyTransform = Instantiate(tf);
        copyTransform.SetParent(eyeshadowContainer);
        copyTransform.localScale = new Vector3(0.29f, 0.29f, 0.29f);
        copyTransform.localPosition = new Vector3(-0.995f, 0.018f, 0f);
        copyTransform.name = "left";

       
        var copyPainters= copyTransform.GetComponentsInChildren<RenderTexturePainter>(true);
      
        // Relies on the clone listing its painters in the same order and number as the original.
        // Each copy is initialised, then given the original's canvas texture and mask so both eyes
        // show the same painting.
        for (int i = 0; i < copyPainters.Length; i++)
        {
            RenderTexturePainter ori = painters[i];

            RenderTexturePainter copy = copyPainters[i];
            copy.Init();
            copy.canvasMat.mainTexture = ori.canvasMat.mainTexture;
            copy.maskTexture = ori.maskTexture;
        }

    }

    #endregion

    #region 腮红

    public void ChangeBlusher(GameObject go)
    {
        // Uses the same suffix rule as ChangeHairColor, under "makeup/blusher/". The sprite is
        // swapped on the blusher renderer when loading finishes, with no callback.
        string name = go.name.Substring(go.name.LastIndexOf("_") + 1);
        
        string path = "makeup/blusher/" + name + ".png";

        StartCoroutine(LoadSpriteAndReplace(path, blusher, null));

        GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(blusher.transform.position);
        GamePageManager.gamePageInstance.PlayGeneralRandomSound();

        // Only the first blusher pick sets STEP_4 and registers the listener for OK button 4 and
        // the completion check.
        if (!GamePageManager.gamePageInstance.STEP_4)
        {
            GamePageManager.gamePageInstance.STEP_4 = true;
            MakeupPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() =>
                {
                    MakeupPageManager.Instance.uiController.ShowBenchBtnOK(4);
                    MakeupPageManager.Instance.CheckCompleteAll();
                });
        }
    }

    #endregion

    #region 口红

    public void OnHoverMouthZone(CollisionTriggerTool tool)
    {
        // Follows the same four-waypoint stroke as OnHoverEyeshadowZone, but hands off to the
        // lipstick popup.
        tool.SetDragEnable(false);
        tool.enabled = false;

        Sequence seq = DOTween.Sequence();

        Transform tf = tool.currentCollider.transform;

        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(0).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(1).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(2).position, 0.4f));
        seq.Append(tool.drager.dragTarget.DOMove(tf.GetChild(3).position, 0.4f));

        seq.Play();
        BlockLayer.Show("BlockLayer2", true, false);

        seq.OnComplete(() =>
            {
                tool.drager.OnTweenOverAction -= OnLipstickToolBack;
                tool.drager.OnTweenOverAction += OnLipstickToolBack;

                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
    }

    void OnLipstickToolBack(UGUIDrag drager)
    {
        // One-shot, like OnEyeShadowToolBack; it removes the block layer before the popup opens.
        drager.OnTweenOverAction -= OnLipstickToolBack;

        BlockLayer.Remove();

        BasePopUp.Show<MakeupLisptickPopupController> ("MakeupMouthPopup", drager.dragTarget);

        MakeupPageManager.Instance.uiController.PlayToolVoice(5);
    }

    public void RefreshMouthStyle(Transform tf)
    {
        lipContainer.gameObject.SetActive(true);

        // The first lipstick applied gets the particle, STEP_5 and OK button 5, but unlike
        // eyeshadow it does not call CheckLevelComplete.
        if (!GamePageManager.gamePageInstance.STEP_5)
        {
            GamePageManager.gamePageInstance.PlayFullScreenParticle(true);

            GamePageManager.gamePageInstance.STEP_5 = true;
            MakeupPageManager.Instance.uiController.ShowBenchBtnOK(5);

            MakeupPageManager.Instance.CheckCompleteAll();
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f, 0f);
        }

        // Remove old lipsticks
        for (int i = lipContainer.childCount - 1; i >= 0; i--)
        {
            // Clears the previous lipstick immediately, in reverse order, before the new one is
            // parented.
            DestroyImmediate(lipContainer.GetChild(i).gameObject);
        }

        int sortingOrderOffset = 0;

        tf.SetParent(lipContainer);

        // Unlike the eyeshadow, the lips stay a single, unmirrored copy, scaled to 0.35 and
        // centred on the container.
        tf.localScale = Vector3.one * 0.35f;
        tf.localPosition = Vector3.zero;
        tf.gameObject.layer = LayerMask.NameToLayer("Default");

        SpriteRenderer[] renderers = tf.GetComponentsInChildren<SpriteRenderer>(true);

        foreach (var item in renderers)
        {
            item.sortingOrder += sortingOrderOffset;
            item.sortingLayerName = "Default";
        }
        RenderTexturePainter[] painters = tf.GetComponentsInChildren<RenderTexturePainter>(true);

        foreach (var item in painters)
        {
            item.sortingOrder += sortingOrderOffset;
            item.sortingLayerName = "Default";
        }

        // Colliders are removed so the lips placed on the face no longer react to the tools.
        Collider2D[] colliders = tf.GetComponentsInChildren<Collider2D>(true);
        foreach (var item in colliders)
        {
            DestroyImmediate(item);
        }
    }


    #endregion

}
