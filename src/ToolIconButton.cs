using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tool or decoration icon. While locked a click opens the shop for the content instead of
/// acting; bought content unlocks it.
/// </summary>
public class ToolIconButton : UITouchScale
{
    public bool isLocked;
    public GameObject lockIcon;

    private void Start()
    {
        if (isLocked && UnlockManager.instance.GetUnlockContents())
        {
            Unlock(false);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Content);
            return;
        }
        base.OnPointerClick(eventData);
    }

    /// <summary>With isAnim the lock shrinks away, else it goes at once.</summary>
    public void Unlock(bool isAnim = true)
    {
        isLocked = false;
        if (lockIcon == null)
        {
            return;
        }
        if (isAnim)
        {
            lockIcon.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
            {
                lockIcon.SetActive(false);
            });
        }
        else
        {
            lockIcon.SetActive(false);
        }
    }
}
