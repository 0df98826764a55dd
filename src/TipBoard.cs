/*
 * Controls a tip board that shows one background per page and scales checkmark icons in and out by
 * a 1-based index. Its popup brings the board to the screen centre, shows a checkmark, then
 * shrinks it back toward the top-right corner. selfRT is set in Start, so ShowPopupAnimation needs
 * Start to have run.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TipBoard : MonoBehaviour
{
    public RectTransform bgContainer;
    //tip object
    public RectTransform[] okIcons;

    RectTransform selfRT;

    void Start()
    {
        selfRT = transform as RectTransform;
    }


    /// <summary>
    /// Children are matched to the 1-based page ID. An ID with no matching child hides every
    /// background.
    /// </summary>
    public void ShowPageBg(int pageId)
    {
        for (int i = 0;i < bgContainer.childCount; i++)
        {
            if (i+1 == pageId)
            {
                bgContainer.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                bgContainer.GetChild(i).gameObject.SetActive(false);
            }
        }        
    }

    /// <summary>
    /// Icons are hidden by scaling them to zero, so showing one scales it back to 1. Indexes
    /// outside 1 to okIcons.Length are ignored.
    /// </summary>
    public void ShowOK(int idx,bool bScaleAnimation = true)
    {
        if(idx > 0 && idx <= okIcons.Length)
        {
            if (bScaleAnimation)
            {
                AudioManager.Instance.PlaySoundEffect("UI/checkmark",1,0);
                okIcons[idx - 1].DOScale(1, 0.2f);
            }
            else
            {
                okIcons[idx - 1].localScale = Vector3.one;
            }
        }
    }

    public void HideOK(int idx)
    {
        if (idx > 0 && idx <= okIcons.Length)
        {
            okIcons[idx - 1].localScale = Vector3.zero;
        }
    }

    public void ShowPopupAnimation(int idx,bool bScaleAnimation = true)
    {
        BlockLayer.Show("BlockLayer2", true, false);
        // Changing anchors would move the rect, so the world position is saved and restored to
        // keep the board in place.
        Vector3 orginPos = selfRT.position;
        selfRT.anchorMin = new Vector2(0.5f, 0.5f);
        selfRT.anchorMax = new Vector2(0.5f, 0.5f);
        selfRT.position = orginPos;

        Sequence seq = DOTween.Sequence();
        
        
        //全屏显示
        seq.Append(selfRT.DOScale(1, 1));
        seq.Join(selfRT.DOAnchorPos(Vector2.zero, 1,false));
        seq.Join(selfRT.DOLocalRotate(new Vector3(0,0, 360), 1, RotateMode.LocalAxisAdd));
        seq.AppendCallback(()=> {
            ShowOK(idx, bScaleAnimation);
        });
        seq.AppendInterval(0.5f);

        seq.AppendCallback(()=> {
            //切换锚点
            orginPos = selfRT.position;
            selfRT.anchorMin = new Vector2(1, 1);
            selfRT.anchorMax = new Vector2(1, 1);
            selfRT.position = orginPos;
        });
        
        seq.AppendInterval(0.5f);

        //回归原位
        seq.Append(selfRT.DOScale(0.4f, 1));
        // The board shrinks to 0.4 at this offset from the top-right anchor. The whole sequence
        // takes 3 seconds.
        seq.Join(selfRT.DOAnchorPos(new Vector3(-80,-240), 1,false));
        seq.Join(selfRT.DOLocalRotate(new Vector3(0,0, 360),1, RotateMode.LocalAxisAdd));
        seq.AppendCallback(()=> {
            BlockLayer.Remove();
        });
    }
}
