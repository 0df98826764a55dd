/*
 * Moves a 2D object with the left mouse button. Each frame Update starts a drag on a press where
 * this object is the first 2D hit of dragRayCastMask, follows the pointer while the button stays
 * held, and ends the drag on the first frame it is not held. Listeners get the begin, drag and end
 * events in that order. TweenBack returns the object to where its first drag began.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Drags a sprite in the scene: a press on it (its collider the topmost hit of dragRayCastMask)
/// starts a drag that follows the pointer until release. TweenBack returns it to where it was.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    public bool canDrag = true;
    [Tooltip("While set, the collision tool on this object looks for targets under it.")]
    public bool sendHoverEvent;
    [Tooltip("If null, the main camera.")]
    public Camera rayCastCamera;
    public LayerMask dragRayCastMask = ~0;
    public LayerMask dropRayCastMask = ~0;
    public bool dragCheckUGUI = true;
    [Tooltip("Added to z while dragged, to draw in front.")]
    public float dragOffsetZ;
    [Tooltip("The object's origin goes to the pointer plus dragOffset, not where it was grabbed.")]
    public bool isDragOriginPoint;
    public Vector2 dragOffset;
    public float backDuration = 0.3f;

    public event Action<GameObject> OnBeginDragAction;
    public event Action<GameObject> OnDragAction;
    public event Action<GameObject> OnEndDragAction;
    public event Action<SpriteDrag> OnTweenBackAction;

    private bool m_IsDragging;
    private Vector3 m_Offset;
    private float m_Z;
    private Vector3 m_StartPos;
    private bool m_HasStart;

    private void Update()
    {
        Camera cam = rayCastCamera ? rayCastCamera : Camera.main;
        if (Input.GetMouseButtonDown(0))
        {
            // With dragCheckUGUI a press over UI is ignored, and another collider returned ahead
            // of this one takes the press.
            if (canDrag && !(dragCheckUGUI && InputUtil.CheckMouseOnUI()) && IsTopHit(cam))
            {
                BeginDrag(cam);
            }
        }
        else if (m_IsDragging && Input.GetMouseButton(0))
        {
            Follow(cam);
            if (OnDragAction != null)
            {
                OnDragAction(gameObject);
            }
        }
        else if (m_IsDragging)
        {
            // Release restores the z taken at BeginDrag before OnEndDragAction runs; x and y stay
            // where the pointer left them.
            m_IsDragging = false;
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x, pos.y, m_Z);
            if (OnEndDragAction != null)
            {
                OnEndDragAction(gameObject);
            }
        }
    }

    private bool IsTopHit(Camera cam)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, dragRayCastMask);
        return hits.Length > 0 && hits[0].collider.gameObject == gameObject;
    }

    private void BeginDrag(Camera cam)
    {
        // The start is taken only once, so TweenBack goes back to the first drag's start even
        // after later drags end elsewhere.
        if (!m_HasStart)
        {
            m_StartPos = transform.position;
            m_HasStart = true;
        }
        // Stops a running TweenBack, so a grab during the return holds the object where it is.
        transform.DOKill();
        m_IsDragging = true;
        m_Z = transform.position.z;
        // Without isDragOriginPoint the grab point stays under the pointer: an object at (2,1)
        // pressed at (1.5,1) keeps an offset of (0.5,0).
        Vector3 offset = isDragOriginPoint ? (Vector3)dragOffset : transform.position - cam.ScreenToWorldPoint(Input.mousePosition);
        // z is dropped so that Follow sets depth only from m_Z and dragOffsetZ.
        m_Offset = new Vector3(offset.x, offset.y, 0);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(gameObject);
        }
        // Follow runs after the begin event, so the object already moves in the frame of the
        // press.
        Follow(cam);
    }

    private void Follow(Camera cam)
    {
        Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition) + m_Offset;
        transform.position = new Vector3(pos.x, pos.y, m_Z + dragOffsetZ);
    }

    /// <summary>Back to where the first drag began; OnTweenBackAction is raised when it is there.</summary>
    public void TweenBack()
    {
        transform.DOKill();
        // Goes to m_StartPos in world space, which is the zero vector if no drag has begun yet.
        transform.DOMove(m_StartPos, backDuration).OnComplete(() =>
        {
            if (OnTweenBackAction != null)
            {
                OnTweenBackAction(this);
            }
        });
    }
}
