using UnityEngine;

/// <summary>
/// Taps on 2D colliders of its layers: a tap that lifts where it pressed, not on the UI, calls
/// OnClick(TouchEvent) on the tapped object and the objects above it.
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    public LayerMask rayCastMask = ~0;
    [Tooltip("A press that moves further than this, in pixels, is a drag, not a tap.")]
    public float tapDistance = 10;

    private GameObject m_Pressed;
    private Vector3 m_PressPosition;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_Pressed = null;
            if (!InputUtil.isOnUI && !InputUtil.CheckMouseOnUI())
            {
                m_Pressed = TopHit();
                m_PressPosition = Input.mousePosition;
            }
        }
        else if (Input.GetMouseButtonUp(0) && m_Pressed != null)
        {
            GameObject pressed = m_Pressed;
            m_Pressed = null;
            if (Vector3.Distance(m_PressPosition, Input.mousePosition) <= tapDistance && TopHit() == pressed && !InputUtil.CheckMouseOnUI())
            {
                pressed.SendMessageUpwards("OnClick", new TouchEvent { pointerOnObject = pressed });
            }
        }
    }

    private GameObject TopHit()
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, rayCastMask);
        return hits.Length > 0 ? hits[0].collider.gameObject : null;
    }
}
