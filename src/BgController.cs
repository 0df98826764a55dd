/*
 * Scrolls a background horizontally, either by a mouse or single-touch drag or by an automatic
 * back-and-forth drift, and keeps its world x between two bounds that Start derives from the
 * screen edges. Start picks the starting offset, which is the newest unlocked child or the
 * position saved by the last instance. LateUpdate then drives DoMoving every frame, and a press
 * that hits this object's collider starts a drag that SetBgPosition follows until release. The
 * release sets the drift direction from the swipe, and OnDestroy stores position and direction in
 * static fields for the next instance.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections;
public class BgController : MonoBehaviour
{
    /// <summary>
    /// True from a press that hit this object until the matching release; it gates drag and release
    /// handling.
    /// </summary>
    private bool isDown;
    private bool canDrag = true;
    [Tooltip("拖动的对象，默认为自己.")]
    public Transform dragTarget = null;
    [Tooltip("如果为null，则使用mainCamera.")]
    public Camera rayCastCamera = null;

    [Tooltip("射线检测的Layer")]
    public LayerMask dragRayCastMask = ~0;
    public bool dragCheckUGUI = true;
    public bool dragIgnoreTop = true;
    [SerializeField]
    private UnityEvent onTouchDragBg;
    [SerializeField]
    private UnityEvent onEndTouchBg;

    private bool isDragging;
    /// <summary>
    /// World y of the target, captured in Start and later passed as the screen-space y when
    /// converting the cursor to world coordinates.
    /// </summary>
    private float fixedY;

    public enum MoveDirect
    {
        Left,
        Right
    }

    /// <summary>
    /// Drift direction; it starts as Left, the enum's default, unless Start restores a saved one or
    /// a swipe changes it.
    /// </summary>
    private MoveDirect moveDirect;

    private Vector3 screenSpacePosition;
    private Vector3 dragOffset;

    private Vector3 lastScreenToWorldPoint;
    private Vector3 curMousePosition;

    private bool isStop;
    public bool isAutoMove;
    private float moveSpeed = 0.5f;

    /// <summary>
    /// World-space x limits derived in Start; both dragging and drifting compare the target's world
    /// x against them.
    /// </summary>
    private float m_minX;
    private float m_maxX;

    public Transform car;

    /// <summary>
    /// Static so they outlive the destroyed instance; OnDestroy writes them and Start reads them
    /// only when eight or more maps are unlocked.
    /// </summary>
    private static bool isEnteredMap;
    private static float lastX;
    private static MoveDirect lastDirect;
    // Use this for initialization
    void Start()
    {
        // 当拖动目标未指定时，默认是自己
        if (!dragTarget)
            dragTarget = this.transform;

        //射线检测的相机，如果没有则使用默认相机.
        if (!rayCastCamera)
            rayCastCamera = Camera.main;
        fixedY = dragTarget.position.y;
        Vector3 minPoint = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 localMin = transform.parent.InverseTransformPoint(minPoint);
        Vector3 maxPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        Vector3 localMax = transform.parent.InverseTransformPoint(maxPoint);

        // Example: if the screen corners map to parent-local x of -5 and 5, the range runs from 5
        // - 9.785 = -4.785 to -5 + 9.785 = 4.785.
        float cameraMinX = localMax.x - 9.785f;
        float cameraMaxX = localMin.x + 9.785f;

        int unlockMap = UnlockManager.instance.GetUnlockMapLevel();
        if(unlockMap < 8)
        {
            // GetChild needs at least unlockMap + 1 children; with unlockMap 3 the fourth child is
            // used.
            Transform t = this.transform.GetChild(unlockMap);
            // Negating the child's local x shifts the background so that child sits at the
            // parent's x origin (for a self target with unit scale); a child at 3 gives x = -3,
            // which is then clamped into the range.
            float x = -t.localPosition.x;
            if(x < cameraMinX)
            {
                x = cameraMinX;
            }
            else if(x > cameraMaxX)
            {
                x = cameraMaxX;
            }
            dragTarget.localPosition = new Vector3(x, 0);
            // The position is read after the move above, so the particle plays at the child's new
            // world position.
            GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(t.position);
            StartCoroutine(ReadyMove());
        }
        else
        {
            // Restores the x and direction saved by a previous instance's OnDestroy; on first
            // entry the background starts at the upper bound.
            if (isEnteredMap)
            {
                moveDirect = lastDirect;
                dragTarget.localPosition = new Vector3(lastX, 0);
            }
            else
            {
                dragTarget.localPosition = new Vector3(cameraMaxX, 0);
            }
            // Here drifting starts at once, while the other branch waits two seconds in ReadyMove.
            isAutoMove = true;
        }      

        // The local bounds are converted to world space because AutoMoveBg and SetBgPosition
        // compare world x.
        Vector3 worldMin = dragTarget.parent.TransformPoint(new Vector3(cameraMinX, base.transform.localPosition.y));
        Vector3 worldMax = dragTarget.parent.TransformPoint(new Vector3(cameraMaxX, base.transform.localPosition.y));
        
        m_minX = worldMin.x;
        m_maxX = worldMax.x;

        // Loops forever: each 8-second cycle moves the car linearly to local x 11.64, then
        // restarts from its start x.
        car.DOLocalMoveX(11.64f, 8).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }

    IEnumerator ReadyMove()
    {
        yield return new WaitForSeconds(2.0f);
        isAutoMove = true;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        DoMoving();
    }
    public void DoMoving()
    {
        // After Stop, neither drag nor drift runs again; nothing in this class clears isStop.
        if (isStop)
            return;
        // Drag input is ignored while two or more touches are down, but the drift below still
        // runs.
        if (Input.touchCount < 2)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!isDown && !InputUtil.isOnUI)
                {
                    // Returning here also skips the drift for this frame.
                    if (dragCheckUGUI && InputUtil.CheckMouseOnUI())
                        return;
                    // A zero-length cast from the cursor's world point acts as a point query for
                    // colliders under it on the given layers.
                    RaycastHit2D[] hits = Physics2D.RaycastAll(rayCastCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, dragRayCastMask);
                    if (hits != null && hits.Length > 0)
                    {
                        for (int i = 0; i < hits.Length; i++)
                        {
                            if (hits[i].collider.gameObject == this.gameObject)
                            {
                                isDown = true;
                                // 获取拖动点的Z位置，保持不变
                                screenSpacePosition = rayCastCamera.WorldToScreenPoint(dragTarget.position);

                                // 获取和拖动点的偏移量.
                                lastScreenToWorldPoint = rayCastCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, fixedY, screenSpacePosition.z));
                                // Keeps the grab point fixed relative to the target, so the target
                                // does not jump to the cursor when the drag starts.
                                dragOffset = dragTarget.position - lastScreenToWorldPoint;
                                // Press position, compared with the release position to pick the
                                // drift direction.
                                curMousePosition = Input.mousePosition;
                                break;
                            }
                            // With dragIgnoreTop set, only the first hit is examined; if it is
                            // another collider, no drag starts.
                            if (dragIgnoreTop)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else if (isDown && Input.GetMouseButton(0))
            {
                // The press frame never reaches this branch, so dragging begins on the following
                // frame.
                OnMouseDragHandler();
            }
            else if (isDown && Input.GetMouseButtonUp(0))
            {
                OnMouseUpHandler();
            }
        }
        // Drift also runs during a drag and adds its step after SetBgPosition has placed the
        // target.
        if (isAutoMove)
        {
            AutoMoveBg();
        }
    }

    private void AutoMoveBg()
    {
        switch (moveDirect)
        {
            case MoveDirect.Left:        
                dragTarget.Translate(Vector3.left * Time.deltaTime * moveSpeed);

                if(dragTarget.position.x < m_minX)
                {
                    // The direction flips only after the target has passed the bound, so it can
                    // overshoot by one frame's step.
                    moveDirect = MoveDirect.Right;
                }
                break;
            case MoveDirect.Right:
                dragTarget.Translate(Vector3.right * Time.deltaTime * moveSpeed);

                if (dragTarget.position.x > m_maxX)
                {
                    moveDirect = MoveDirect.Left;
                }
                break;
            default:
                break;
        }
    }

    private void OnMouseBeginDrag()
    {
        if (!enabled || !isDown)
            return;

        canDrag = true;

        isDragging = true;
    }
    public void OnMouseDragHandler()
    {
        // The first drag frame of each press sets isDragging; the release clears it.
        if (enabled && !isDragging)
            OnMouseBeginDrag();

        if (!enabled || !isDown)
            return;
        SetBgPosition();
        // Raised on every frame the button stays held during a drag, not once per drag.
        onTouchDragBg.Invoke();
    }
    private void OnMouseUpHandler()
    {
        if (!enabled || !isDown)
            return;

        isDown = false;
        isDragging = false;
        SetBgPosition();

        // Example: a press at x 500 and a release at 480 give 20 > 10, so Left; a move of 10
        // pixels or less keeps the current direction.
        if (curMousePosition.x - Input.mousePosition.x > 10)
        {
            moveDirect = MoveDirect.Left;
        }
        else if (curMousePosition.x - Input.mousePosition.x < -10)
        {
            moveDirect = MoveDirect.Right;
        }
        onEndTouchBg.Invoke();
    }

    private void SetBgPosition()
    {
        Vector3 now = rayCastCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, fixedY, screenSpacePosition.z));
        Vector3 desPos = now + dragOffset;
        if(desPos.x > m_maxX)
        {
            // Rebuilding the vector sets z to 0 when x is clamped; an unclamped position keeps its
            // computed z.
            desPos = new Vector3(m_maxX, desPos.y);
        }
        else if(desPos.x < m_minX)
        {
            desPos = new Vector3(m_minX, desPos.y);
        }
        dragTarget.position = desPos;
      
    }

    public void Stop()
    {
        isStop = true;
    }

    protected void OnDestroy()
    {
        // Marks that a map was shown, so the next Start in the eight-plus branch restores the
        // saved state instead of starting at the bound.
        isEnteredMap = true;
        // Saved as the local x that Start restores.
        lastX = dragTarget.localPosition.x;
        lastDirect = moveDirect;
    }
}
