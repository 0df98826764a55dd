/*
 * Controls the map page's home and shop buttons: it hides the shop button once the full version is
 * unlocked and slides the buttons into view with rope-swing sounds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class MapUIController : MonoBehaviour
{
    public RectTransform shopBtn;
    public RectTransform btnHome;
    public void Init()
    {
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            HideShopBtn();
        }
    }

    public void UnlockLevels()
    {
        
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.1f);
        btnHome.DOAnchorPosY(-60,0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f);
        // The shop button and its sound follow the home button 0.2 s later, and only while the
        // full version is still locked.
        if(!UnlockManager.instance.GetUnlockFullVersion())
        {
            shopBtn.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f,0.2f);
        }
    }

    public void HideShopBtn()
    {
        shopBtn.gameObject.SetActive(false);
    }
}
