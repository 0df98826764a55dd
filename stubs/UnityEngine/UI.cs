// Stand-in for the engine's UI components (UnityEngine.UI): graphics that take pointer hits,
// Button, Toggle, Slider (dragged along its own x axis), GraphicRaycaster and RectTransformUtility.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen point on the rect's plane, in the rect's local space (the camera's world space when cam is null).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Anything drawn on the UI that a pointer can hit while raycastTarget is on.</summary>
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public sealed class Button : Behaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEvent onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) onClick.Invoke();
        }
    }

    public sealed class Toggle : Behaviour
    {
        public bool isOn;
    }

    public sealed class Slider : Behaviour, IPointerDownHandler, IDragHandler
    {
        public float minValue = 0, maxValue = 1;
        public UnityEvent<float> onValueChanged;
        [SerializeField] float m_Value;

        /// <summary>Clamped to the range; a change calls onValueChanged, also from inside a listener.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerDown(PointerEventData eventData) => Follow(eventData);
        public void OnDrag(PointerEventData eventData) => Follow(eventData);

        void Follow(PointerEventData e)
        {
            var rt = (RectTransform)transform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, Camera.main, out var local);
            float w = rt.size.x;
            value = minValue + Mathf.Clamp01(local.x / w + rt.pivot.x) * (maxValue - minValue);
        }
    }

    public sealed class GraphicRaycaster : Behaviour
    {
        public Camera eventCamera => Camera.main;
    }
}
