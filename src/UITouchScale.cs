/*
 * Shrinks the button by touchScale while pressed and gives back the scale taken at the press on
 * release; a click plays clickSound when it is set, then invokes onTouchClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>A UI button that shrinks while pressed; a click plays its sound and raises onTouchClick.</summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public string clickSound = "UI/button_common";
    public float touchScale = 0.9f;
    public UnityEvent onTouchClick;

    private Vector3 m_Scale;
    private bool m_IsPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        m_IsPressed = true;
        // The scale is read at each press, so a size set elsewhere between presses is kept; with
        // the default, a scale of 1 becomes 0.9.
        m_Scale = transform.localScale;
        transform.localScale = m_Scale * touchScale;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_IsPressed)
        {
            m_IsPressed = false;
            transform.localScale = m_Scale;
        }
    }

    /// <summary>
    /// Virtual so that a subclass such as ToolIconButton can refuse the click before the sound and
    /// event.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(clickSound))
        {
            AudioManager.Instance.PlaySoundEffect(clickSound, 1f, 0f);
        }
        onTouchClick.Invoke();
    }
}
