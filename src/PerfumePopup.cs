/*
 * Runs a perfume-mixing popup. At start, three distinct bottle IDs out of 1–8 are drawn into
 * selectArray and shown as small target bottles, and every other bottle's colliders are cleared.
 * Dropping a needed bottle on the bowl pours it, greys its target and sets mixColor to that
 * bottle's color, so the final color is that of the last bottle poured. After the third pour the
 * spoon slides in. Dropping the spoon on the bowl runs a timed stir-and-pour sequence that fills
 * the perfume, reports mixColor to the room view and closes the popup. A looping hand tip hints
 * each drag, and BlockLayer holds input during the animations.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PerfumePopup : BasePopUp
{
    /// <summary>
    /// The looping hand-tip sequence. It is killed before each new hint so only one runs.
    /// </summary>
    Sequence m_HandTipQue;
    private bool bCompleted = false;
    public RectTransform smallBottlesContainer;
    public RectTransform bottlesContainer;
    public RectTransform spoon;
    public RectTransform perfumeBottle;
    public RectTransform bowlWater;
    public RectTransform perfumeWater;
    public RectTransform spoonWater;


    /// <summary>
    /// Must match selectArray's length of 3. completeCount is compared against it to bring in the
    /// spoon.
    /// </summary>
    int needBottlesCount = 3;
    int maxBottlesCount = 8;
    /// <summary>
    /// selectArray[i] pairs with small bottle child i.
    /// </summary>
    int[] selectArray = new int[3];
    int completeCount = 0;

    /// <summary>
    /// Indexed by bottle ID - 1, so bottle 1 uses the first entry and bottle 8 the last.
    /// </summary>
    Color32[] colors = new Color32[]
        {
            new Color32(255, 176, 33, 255),
            new Color32(255, 37, 35, 255),
            new Color32(33, 234, 113, 255),
            new Color32(245, 132, 22, 255),
            new Color32(112, 48, 235, 255),
            new Color32(255, 249, 238, 255),
            new Color32(37, 174, 249, 255),
            new Color32(251, 37, 237, 255)
        };

    /// <summary>
    /// Overwritten by each pour. It colors the bowl, the spoon, the pour particle and the final
    /// result.
    /// </summary>
    Color32 mixColor;
    protected override void OnStart()
    {
        base.OnStart();
        RandomNeedBottles();
        spoon.gameObject.SetActive(false);
    }


    protected override void OnShow()
    {
        base.OnShow();
        // The first hint runs from the first needed bottle to the bowl; bottlesContainer's
        // children are named by bottle ID.
        var bottleID = selectArray[0];
        var startPos = bottlesContainer.Find($"{bottleID}").transform.position;
        var endPos = bowlWater.transform.position;
        ShowHandTip(startPos, endPos, 1);
    }

    public void HideHandTip()
    {
        // Kill(false) stops the loop where it is without jumping to its end.
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        // Resets full alpha, since a killed loop may have left the image faded out.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // Loops forever: fade in 0.2 s, move, fade out 0.2 s, pause 0.2 s, until HideHandTip or
        // the next ShowHandTip kills it.
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();

    }

    #region 初始化部分
    //随机需要的颜色
    void RandomNeedBottles()
    {

        int[] ids = new int[maxBottlesCount];
        for (int i = 0; i < maxBottlesCount; i++)
        {
            ids[i] = i + 1;
        }
        // A partial shuffle: each pick swaps the chosen ID to the end of a shrinking range so it
        // can't be picked again. For example, random 2 takes ids[2] = 3 and swaps it with ids[7] =
        // 8. Since maxTimes then drops to 6, the 3 stays out of later picks.
        int maxTimes = maxBottlesCount - 1;
        for (int i = 0; i < needBottlesCount; i++)
        {
            if (maxTimes >= 0)
            {
                int random = Random.Range(0, maxTimes);
                selectArray[i] = ids[random];
                int temp = ids[maxTimes];
                ids[maxTimes] = ids[random];
                ids[random] = temp;
                maxTimes--;
            }
        }

        // Each small bottle copies the sprite of the bottle child of the bottle chosen for its
        // slot; this needs no more small bottles than selectArray entries.
        for (int i = 0; i < smallBottlesContainer.childCount; i++)
        {
            RectTransform smallBottle = smallBottlesContainer.GetChild(i) as RectTransform;
            var path = $"{selectArray[i]}/bottle";
            RectTransform bottle = bottlesContainer.Find(path) as RectTransform;
            smallBottle.GetComponent<Image>().sprite = bottle.GetComponent<Image>().sprite;
        }

        //移除不需要的碰撞
        for (int i = 1; i <= maxBottlesCount; i++)
        {
            // Clears the colliders of each CollisionTriggerTool for an unneeded bottle, the same
            // step OnHoverBowl applies to a bottle once it is poured. A bottle that isn't found is
            // skipped.
            if (!CheckIsNeedColour(i))
            {
                var path = $"{i}/bottle";
                var bottle = bottlesContainer.Find(path) as RectTransform;
                if (bottle)
                {
                    var tool = bottle.GetComponent<CollisionTriggerTool>();
                    tool.colliders = null;
                }
            }
        }
    }


    //检查ID是否是需要使用的颜色
    bool CheckIsNeedColour(int bottleID)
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

    //将小瓶子颜色置灰
    void SetSmallBottleDark(int bottleID)
    {
        // Finds the slot of bottleID in selectArray; an ID not found leaves index -1 and nothing
        // is greyed.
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
            RectTransform smallBottle = smallBottlesContainer.GetChild(index) as RectTransform;
            smallBottle.GetComponent<Image>().color = new Color32(150, 140, 140, 255);
            smallBottle.GetChild(0).GetComponent<Image>().color = new Color32(150, 140, 140, 255);
        }
    }
    #endregion

    #region 颜色变化部分
    //设置碗里面的颜色
    void SetBowlWaterColor(Color32 color)
    {
        bowlWater.GetComponent<Image>().color = color;
    }

    //设置香水碗里面的颜色
    void SetPerfumeWaterColor(Color32 color)
    {
        perfumeWater.GetComponent<Image>().color = color;
        // Animates the fill from its current amount to full over 1 s.
        perfumeWater.GetComponent<Image>().DOFillAmount(1, 1f);
    }

    //设置勺子里面的颜色
    void SetSpoonWaterColor(Color32 color)
    {
        spoonWater.GetComponent<Image>().color = color;
    }
    #endregion

    #region 动画部分
    //瓶盖盖上的动画
    void PerfumeBottleCapOn()
    {
        perfumeBottle.Find("cap").DOLocalJump(new Vector3(3.7f, 58.5f, 0), 100, 1, 0.3f);
    }

    //播放粒子效果
    void SpoonPlayPouringParticle()
    {
        ParticleSystem particle = spoon.Find("magicwater").GetComponent<ParticleSystem>();
        var main = particle.main;
        // Color32 channels are bytes from 0 to 255, so each is divided by 255 for the float Color
        // the particle takes. For example, 245 becomes about 0.96.
        main.startColor = new Color(mixColor.r / 255f, mixColor.g / 255f, mixColor.b / 255f, mixColor.a / 255f);
        particle.Play();
    }
    #endregion


    #region 点击事件
    //把瓶子扔到碗上
    public void OnHoverBowl(CollisionTriggerTool tool)
    {
        HideHandTip();
        completeCount++;
        tool.SetDragEnable(false);
        BottleTool bottle = tool.transform.GetComponent<BottleTool>();

        //设置碰撞
        tool.colliders = null;

        SetSmallBottleDark(bottle.bottoleID);

        // Only the latest bottle's color is kept; colors aren't blended.
        mixColor = colors[bottle.bottoleID - 1];


        // The bottle moves over the bowl in 0.2 s and only then starts pouring.
        bottle.transform.DOLocalMove(new Vector3(52, -95, 0), 0.2f).
             OnComplete(() =>
             {
                 bottle.PouringWater(mixColor);
             });

        // Input is blocked for the 1.3 s pour. The callback then unblocks input, colors the bowl,
        // sends the bottle back with dragging re-enabled and caps it.
        BlockLayer.Show("BlockLayer2");
        var que = DOTween.Sequence();
        que.AppendInterval(1.3f);
        que.AppendCallback(() =>
        {
            BlockLayer.Remove();
            //设置碗的颜色
            SetBowlWaterColor(mixColor);

            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            bottle.CapOn();

            // After the third pour the spoon comes in; earlier pours end here.
            if (completeCount == needBottlesCount)
            {
                StartCoroutine(SpoonComeIn());
            }
        });
    }


    void SpoonMixing()
    {
        var que = DOTween.Sequence();
        que.Append(spoon.DOLocalMove(new Vector3(-57, -237, 0), 0.1f));
        que.Append(spoon.DOLocalMove(new Vector3(-43, -223, 0), 0.1f));
        que.Append(spoon.DOLocalMove(new Vector3(-21, -237, 0), 0.1f));
        que.Append(spoon.DOLocalMove(new Vector3(-42, -247, 0), 0.1f));
        // Four 0.1 s moves looped 5 times make a 2 s stir, the same length as the 2 s interval
        // after SpoonMixing in OnSpoonHoverBowl.
        que.SetLoops(5);
        que.Play();
        // The mixing loop plays as music and is stopped when the stir completes.
        AudioManager.Instance.PlayMusic("Effect/Perfume/mixing");
        que.OnComplete(()=> {
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/mixing");
        });
    }

    public void OnSpoonHoverBowl(CollisionTriggerTool tool)
    {
        HideHandTip();
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        var que = DOTween.Sequence();
        // Timeline: 0.2 + 0.8 s down into the bowl, a 2 s stir, a 0.5 s tilt, a 1 s pour, then 0.5
        // s before the popup closes.
        que.Append(tool.transform.DOLocalMove(new Vector3(-35, -120, 0), 0.2f));
        que.Append(tool.transform.DOLocalMove(new Vector3(-35, -238, 0), 0.8f));
        que.AppendCallback(() =>
        {
            SpoonMixing();
            spoonWater.gameObject.SetActive(true);
            SetSpoonWaterColor(mixColor);
        });
        que.AppendInterval(2f);
        que.Append(tool.transform.DOLocalMove(new Vector3(120, -70, 0), 0.5f));
        // Join runs the -40° tilt at the same time as the move to the perfume bottle.
        que.Join(tool.transform.DOLocalRotate(new Vector3(0, 0, -40), 0.5f));
       
        que.AppendCallback(() =>
        {
            print("播放倒水特效");
            SpoonPlayPouringParticle();
            spoonWater.gameObject.SetActive(false);
            AudioManager.Instance.PlayMusic("Effect/Perfume/pouring");
            SetPerfumeWaterColor(mixColor);
        });
        que.AppendInterval(1f);
        que.AppendCallback(() =>
        {
            AudioManager.Instance.StopMusicByPath("Effect/Perfume/pouring");
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            print("播放完成效果");
            GamePageManager.gamePageInstance.PlayFullScreenParticle(false);
            //完成粒子效果
            AudioManager.Instance.PlaySoundEffect("Effect/Perfume/success", 1f, 0f);
        });
        que.AppendInterval(0.5f);
        que.AppendCallback(() => {
            BlockLayer.Remove();
            // Marks completion, hands mixColor to the room view, then closes.
            bCompleted = true;
            print("关闭窗口");
            RoomPageManager.Instance.viewController.CompleteProductJuice(mixColor);
            Close();
        });
    }

    IEnumerator SpoonComeIn()
    {
        spoon.gameObject.SetActive(true);
        spoon.DOLocalMoveX(-160, 0.3f).SetEase(Ease.OutBack).OnComplete(()=>{
            // The spoon takes raycasts only once its slide has finished.
            spoon.GetComponent<Image>().raycastTarget = true;
        });
        // Waits past the 0.3 s slide so the hint starts from the spoon's resting position.
        yield return new WaitForSeconds(0.4f);
        print("---------提示移动勺子" );
        var startPos = spoon.transform.position;
        var endPos = bowlWater.transform.position;
        ShowHandTip(startPos, endPos, 1f);
    }
    #endregion
}
