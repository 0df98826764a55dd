using DG.Tweening;
using Torbedex.Util;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A popup made from a prefab in Resources. It opens from the transform it was shown from (or in
/// place), calls OnStart once and OnShow, and on Close hands back with OnClose, shrinks away and
/// raises onCloseEvent. Bought content reaches OnUnlockContents while it is open.
/// </summary>
public class BasePopUp : BaseView
{
    [Header("Popup")]
    public RectTransform container;
    public RectTransform handTip;
    public UnityEvent onCloseEvent;

    private Transform m_From;
    private bool m_IsClosing;

    public static T Show<T>(string prefab, Transform from = null) where T : BasePopUp
    {
        GameObject popup = Instantiate(Resources.Load<GameObject>(prefab));
        T view = popup.GetComponent<T>();
        view.m_From = from;
        return view;
    }

    protected virtual void OnEnable()
    {
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
    }

    protected virtual void OnDisable()
    {
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
    }

    private void Start()
    {
        OnStart();
        OnShow();
        if (container != null)
        {
            Vector3 pos = container.position;
            if (m_From != null)
            {
                container.position = m_From.position;
                container.DOMove(pos, 0.4f).SetEase(Ease.OutBack);
            }
            container.localScale = Vector3.zero;
            container.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
        }
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    public void Close()
    {
        if (m_IsClosing)
        {
            return;
        }
        m_IsClosing = true;
        OnClose();
        Sequence seq = DOTween.Sequence();
        if (container != null)
        {
            container.DOKill();
            seq.Append(container.DOScale(0f, 0.3f).SetEase(Ease.InBack));
            if (m_From != null)
            {
                seq.Join(container.DOMove(m_From.position, 0.3f));
            }
        }
        seq.AppendCallback(() =>
        {
            onCloseEvent.Invoke();
            Destroy(gameObject);
        });
    }

    /// <summary>The icons' own click sound gives way to the page's icon click sound.</summary>
    protected void SetToolIconsClickSound(RectTransform icons)
    {
        if (icons)
        {
            foreach (UITouchScale icon in icons.GetComponentsInChildren<UITouchScale>(true))
            {
                icon.clickSound = null;
                icon.onTouchClick.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.PlayClickIconsSound();
                });
            }
        }
    }

    protected void UnlockToolIcons(RectTransform icons)
    {
        if (icons)
        {
            foreach (ToolIconButton icon in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                icon.Unlock(false);
            }
        }
    }
}
