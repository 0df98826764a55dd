using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged tool that meets targets: each frame of a drag that its trigger point is over one of
/// its enabled colliders, that collider becomes currentCollider and onHoverCollisionsEvt is raised.
/// </summary>
public class CollisionTriggerTool : BaseTool
{
    public Collider2D[] colliders;
    [HideInInspector]
    public Collider2D currentCollider;
    public UnityEvent onHoverCollisionsEvt;

    private void Update()
    {
        if (colliders == null || !IsDragging)
        {
            return;
        }
        Vector3 point = drager.triggerPos.position;
        foreach (Collider2D c in colliders)
        {
            if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(point))
            {
                currentCollider = c;
                onHoverCollisionsEvt.Invoke();
                return;
            }
        }
    }
}
