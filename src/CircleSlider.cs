/*
 * Turns dragging a handle around a circle into an angle-based value. Awake derives the radius and
 * start angle from the handle's initial local position. Entering the control starts TrackPointer,
 * which runs each frame while the pointer is held. It converts the mouse position to an angle in
 * [0, 360) and moves the handle only when the step is in the allowed direction. Crossing 0/360 in
 * that direction counts a turn and fires m_onAroundChange, and each accepted move updates
 * PercentValue and fires m_onValueChange.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class CircleSlider : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler {

    public RectTransform handleButton;

    private float circleRadius;
    private bool isPointerDown;
    /// <summary>
    /// 底部背景
    /// </summary>
    public Image baseCircle;
    private Vector3 handleButtonLocation;
    /// <summary>
    /// Angle in degrees, within [0, 360), of the last accepted handle position; new pointer angles
    /// are judged against it.
    /// </summary>
    private float m_lastAngle;
    private float m_percentValue;
    private int m_aroundCount;
    private float m_startAngle;

    private GraphicRaycaster ray;
    private StandaloneInputModule input;
    public float ignoreInTouchRadiusHandleOffset = 50;
    [Tooltip("是否顺时针方向")]
    public bool isClockwise = true;
    public UnityEvent m_onValueChange = new UnityEvent();
    public UnityEvent m_onAroundChange = new UnityEvent();

    private float tempAngle = 30;

    public float PercentValue {
        get {
            return m_percentValue;
        }

        set {
            m_percentValue = value;
        }
    }

    public int aroundCount {
        get {
            return m_aroundCount;
        }
    }

    // Use this for initialization
    public void Awake() {
        // Distance of the handle from this object's pivot, e.g. a handle at (120, 160) gives 200.
        circleRadius = Mathf.Sqrt(Mathf.Pow(handleButton.localPosition.x, 2) + Mathf.Pow(handleButton.localPosition.y, 2));
        // Rewritten into an inner radius: with the handle at distance 200 and the default 50, it
        // becomes 150.
        ignoreInTouchRadiusHandleOffset = circleRadius - ignoreInTouchRadiusHandleOffset;
        // Atan2 returns (-180, 180], so negative results are shifted up, e.g. -90 becomes 270.
        m_lastAngle = Mathf.Atan2(handleButton.localPosition.y, handleButton.localPosition.x) * Mathf.Rad2Deg;
        if (m_lastAngle < 0) {
            m_lastAngle = 360 + m_lastAngle;
        }
        m_startAngle = m_lastAngle;
        handleButtonLocation = handleButton.localPosition;

        ray = GetComponentInParent<GraphicRaycaster>();
        input = GameObject.FindObjectOfType<StandaloneInputModule>();
    }

    public void ReSet() {
        handleButton.GetComponent<Image>().raycastTarget = true;
        handleButton.localPosition = handleButtonLocation;
        m_aroundCount = 0;
        m_lastAngle = m_startAngle;
    }
    /// <summary>
    /// Disables hits on the handle; ReSet turns them back on and clears aroundCount and the stored
    /// angle.
    /// </summary>
    public void Stop() {
        handleButton.localPosition = handleButtonLocation;
        handleButton.GetComponent<Image>().raycastTarget = false;
        isPointerDown = false;
    }
    public void OnPointerEnter(PointerEventData eventData) {
        // Started by name, so StopCoroutine("TrackPointer") can stop the one an earlier enter
        // started.
        StopCoroutine("TrackPointer");
        StartCoroutine("TrackPointer");
    }

    public void OnPointerExit(PointerEventData eventData) {
    }

    public void OnPointerDown(PointerEventData eventData) {
        isPointerDown = true;
    }
    public void OnPointerUp(PointerEventData eventData) {
        isPointerDown = false;
    }
    IEnumerator TrackPointer() {
        // Without a GraphicRaycaster among the parents or a StandaloneInputModule in the scene,
        // the coroutine ends at once and the handle never moves.
        if (ray != null && input != null) {
            while (Application.isPlaying) {
                if (isPointerDown) {
                    Vector2 pos;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, ray.eventCamera, out pos);
                    float angle = Mathf.Atan2(pos.y, pos.x);
                    float newAngle = angle * Mathf.Rad2Deg;
                    if (newAngle < 0) {
                        newAngle = 360 + newAngle;
                    }
                    bool checkChange = false;
                    if (isClockwise) {
                        // A move counts only when the angle grows by less than 45°: 100→130 is
                        // accepted, 100→160 is rejected. A jump from above 315 to below 45 is the
                        // wrap that counts a turn.
                        if (newAngle > m_lastAngle && newAngle - m_lastAngle < 45f) {
                            checkChange = true;
                        } else {
                            if (newAngle < 45f && m_lastAngle > 315f) {
                                m_aroundCount++;
                                m_onAroundChange.Invoke();
                                checkChange = true;
                            }
                        }
                    } else {
                        // This direction has no 45° step limit, so any decrease is accepted, e.g.
                        // 200→20.
                        if (newAngle < m_lastAngle) {
                            checkChange = true;
                        } else {
                            if (newAngle > 315f && m_lastAngle < 45f) {
                                m_aroundCount++;
                                m_onAroundChange.Invoke();
                                checkChange = true;
                            }
                        }
                    }

                    if (checkChange) {
                        // Uses the pointer's direction but the stored radius, so the handle stays
                        // on the circle however far the pointer is from the center.
                        handleButton.localPosition = new Vector3(Mathf.Cos(angle) * circleRadius, Mathf.Sin(angle) * circleRadius, 0);
                        handleButton.localRotation = Quaternion.Euler(new Vector3(0, 0, newAngle));
                        m_lastAngle = newAngle;
                        // Position within one turn only, e.g. 90° gives 0.25; completed turns are
                        // kept separately in aroundCount.
                        m_percentValue = newAngle / 360f;
                        m_onValueChange.Invoke();
                    }
                }
                // Waits one frame; the loop runs until the next pointer enter restarts it or the
                // coroutine is otherwise stopped.
                yield return 0;
            }
        }
    }
}
