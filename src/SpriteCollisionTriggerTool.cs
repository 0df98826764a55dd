using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged sprite (SpriteDrag) dropped on a target: while its drag sends hover events, the one of
/// its colliders under it is hoverCollider2D. On release onHoverCollisionsEvt is raised for that
/// target; a sprite that may still be dragged then goes back.
/// </summary>
public class SpriteCollisionTriggerTool : MonoBehaviour
{
    public Collider2D[] colliders;
    [HideInInspector]
    public Collider2D hoverCollider2D;
    public string endDragSoundPath;
    public UnityEvent onStartDragEvt;
    public UnityEvent onEndDragEvt;
    public UnityEvent onHoverCollisionsEvt;

    private SpriteDrag m_Drag;

    private void Awake()
    {
        m_Drag = GetComponent<SpriteDrag>();
        m_Drag.OnBeginDragAction += OnBeginDrag;
        m_Drag.OnDragAction += OnDrag;
        m_Drag.OnEndDragAction += OnEndDrag;
    }

    private void OnBeginDrag(GameObject go)
    {
        hoverCollider2D = null;
        onStartDragEvt.Invoke();
    }

    private void OnDrag(GameObject go)
    {
        hoverCollider2D = null;
        if (!m_Drag.sendHoverEvent)
        {
            return;
        }
        foreach (Collider2D c in Physics2D.OverlapPointAll(transform.position, m_Drag.dropRayCastMask))
        {
            if (Array.IndexOf(colliders, c) >= 0)
            {
                hoverCollider2D = c;
                return;
            }
        }
    }

    private void OnEndDrag(GameObject go)
    {
        onEndDragEvt.Invoke();
        if (hoverCollider2D != null)
        {
            onHoverCollisionsEvt.Invoke();
        }
        if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath, 1f, 0f);
        }
        if (m_Drag.canDrag)
        {
            m_Drag.TweenBack();
        }
    }
}
