using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a UI tool with the pointer. At the end of a drag the tool goes back to where its first
/// drag began (BackPosition), and OnTweenOverAction is raised when it is back.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Tooltip("The moved object, by default this one.")]
    public RectTransform dragTarget;
    [Tooltip("The point that meets the targets, by default the drag target.")]
    public Transform triggerPos;
    public float backDuration = 0.3f;

    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    private Vector3 m_OriginPos;
    private bool m_HasOrigin;
    private Vector3 m_Offset;
    private bool m_IsDragging;

    public bool isDragging
    {
        get { return m_IsDragging; }
    }

    private void Awake()
    {
        if (!dragTarget)
        {
            dragTarget = transform as RectTransform;
        }
        if (!triggerPos)
        {
            triggerPos = dragTarget;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The bench place is taken once, at the first drag, when the tool bar has settled.
        if (!m_HasOrigin)
        {
            m_OriginPos = dragTarget.localPosition;
            m_HasOrigin = true;
        }
        dragTarget.DOKill();
        m_IsDragging = true;
        InputUtil.isOnUI = true;
        // Grabbed where the press was, which the pointer may have left when the drag begins.
        m_Offset = dragTarget.position - Camera.main.ScreenToWorldPoint(eventData.pressPosition);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_IsDragging)
        {
            return;
        }
        Vector3 pos = PointerWorld(eventData) + m_Offset;
        dragTarget.position = new Vector3(pos.x, pos.y, dragTarget.position.z);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_IsDragging)
        {
            return;
        }
        StopDrag();
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        BackPosition();
    }

    /// <summary>A drag stops when the drag is turned off or the tool hidden.</summary>
    private void OnDisable()
    {
        if (m_IsDragging)
        {
            StopDrag();
        }
    }

    private void StopDrag()
    {
        m_IsDragging = false;
        InputUtil.isOnUI = false;
    }

    public void BackPosition()
    {
        if (!m_HasOrigin)
        {
            m_OriginPos = dragTarget.localPosition;
            m_HasOrigin = true;
        }
        dragTarget.DOKill();
        dragTarget.DOLocalMove(m_OriginPos, backDuration).OnComplete(() =>
        {
            if (OnTweenOverAction != null)
            {
                OnTweenOverAction(this);
            }
        });
    }

    private Vector3 PointerWorld(PointerEventData eventData)
    {
        return Camera.main.ScreenToWorldPoint(eventData.position);
    }
}
