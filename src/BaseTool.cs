/*
 * Dragging is delegated to a UGUIDrag whose begin and end callbacks Awake routes into
 * OnToolDragBegin and OnToolDragEnd. Start decides once, from UnlockManager, whether the tool is
 * locked; while it is, the drager is disabled and a click opens the shop. Unlock reverses that
 * state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A tool dragged from the tool bar (by its drager). While dragged its tips show; its voice plays
/// as a drag starts and its sound as it ends. A tool of a product not bought yet does not drag: a
/// tap opens the shop for it.
/// </summary>
public class BaseTool : MonoBehaviour, IPointerClickHandler
{
    public IapPopUp.IapShopType iapShopType;
    public UGUIDrag drager;
    public GameObject draggingTip;
    public Transform[] draggingTips;
    public GameObject lockIcon;
    public string startDragVoicePath;
    public string endDragSoundPath;
    public UnityEvent onStartDragEvt;
    public UnityEvent onEndDragEvt;

    /// <summary>
    /// Set only in Start and cleared only in Unlock; it decides whether a click opens the shop.
    /// </summary>
    private bool m_IsLocked;

    protected bool IsDragging
    {
        // False when no drager is set, so subclasses that poll this in Update do nothing.
        get { return drager != null && drager.isDragging; }
    }

    private void Awake()
    {
        // An inspector-assigned drager wins; otherwise a UGUIDrag on this object is required for
        // the subscriptions below.
        if (!drager)
        {
            drager = GetComponent<UGUIDrag>();
        }
        // The lambdas drop the drag arguments; subclasses extend OnToolDragBegin and OnToolDragEnd
        // instead.
        drager.OnBeginDragAction += (d, e) => OnToolDragBegin();
        drager.OnEndDragAction += (d, e) => OnToolDragEnd();
    }

    private void Start()
    {
        // Runs after every Awake, so the drager is already resolved here.
        if (!UnlockManager.instance.IsUnlocked(iapShopType))
        {
            m_IsLocked = true;
            drager.enabled = false;
            if (lockIcon != null)
            {
                lockIcon.SetActive(true);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_IsLocked)
        {
            IapPopUp.ShowShop(iapShopType);
        }
    }

    public void Unlock()
    {
        // Does nothing on a tool that was never locked, so a repeated unlock leaves a drager
        // disabled by SetDragEnable alone.
        if (!m_IsLocked)
        {
            return;
        }
        m_IsLocked = false;
        drager.enabled = true;
        if (lockIcon != null)
        {
            lockIcon.SetActive(false);
        }
    }

    public void SetDragEnable(bool enable)
    {
        // Only toggles the drager; m_IsLocked and the lock icon are left as they are.
        drager.enabled = enable;
    }

    protected virtual void OnToolDragBegin()
    {
        ShowTips(true);
        if (!string.IsNullOrEmpty(startDragVoicePath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragVoicePath, 1f, 0f);
        }
        onStartDragEvt.Invoke();
    }

    protected virtual void OnToolDragEnd()
    {
        ShowTips(false);
        if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath, 1f, 0f);
        }
        onEndDragEvt.Invoke();
    }

    private void ShowTips(bool show)
    {
        if (draggingTip)
        {
            draggingTip.SetActive(show);
        }
        foreach (Transform tip in draggingTips)
        {
            // Null entries are skipped, so one destroyed tip does not stop the others from
            // toggling.
            if (tip)
            {
                tip.gameObject.SetActive(show);
            }
        }
    }
}
