// Stand-in for the engine's event system (UnityEngine.EventSystems): each frame the pointer is cast
// against the UI graphics (the one drawn last wins) and the pointer, click and drag handlers are
// called on it and its parents, as the engine's input module would. The host moves the pointer
// with the Host.Pointer* helpers below, each of which runs a frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
    }

    public sealed class StandaloneInputModule : Behaviour { }

    public sealed class EventSystem
    {
        public static EventSystem current { get; private set; } = new EventSystem();

        readonly List<GameObject> m_Hovered = new List<GameObject>();
        GameObject m_Down, m_Click, m_Drag;
        bool m_Pressed, m_Dragging;
        Vector2 m_Last, m_PressPosition;

        internal static void Reset() => current = new EventSystem();

        /// <summary>True while the pointer is over a UI graphic that takes hits.</summary>
        public bool IsPointerOverGameObject() => Raycast(Input.mousePosition) != null;

        static GameObject Raycast(Vector2 screen)
        {
            var cam = Camera.main;
            Vector3 world = cam ? cam.ScreenToWorldPoint(screen) : (Vector3)screen;
            return Host.ActiveObjects().LastOrDefault(go =>
                go.m_Components.OfType<Graphic>().Any(g => g.enabled && g.raycastTarget && ((RectTransform)g.transform).Contains(world)));
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.m_Components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);

        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go ? go.transform : null; t is not null; t = t.m_Parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, System.Action<T> call)
        {
            if (!go) return;
            foreach (var h in Handlers<T>(go).ToArray()) call(h);
        }

        internal void Process()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0)) m_PressPosition = pos;
            var data = new PointerEventData { position = pos, delta = pos - m_Last, pressPosition = m_PressPosition };
            var hit = Raycast(pos);

            var chain = new List<GameObject>();
            for (var t = hit ? hit.transform : null; t is not null; t = t.m_Parent) chain.Add(t.gameObject);
            foreach (var go in m_Hovered.Except(chain).ToArray()) Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            foreach (var go in chain.Except(m_Hovered).ToArray()) Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            m_Hovered.Clear();
            m_Hovered.AddRange(chain);

            if (Input.GetMouseButtonDown(0))
            {
                m_Pressed = true;
                m_Dragging = false;
                m_Down = HandlerOf<IPointerDownHandler>(hit);
                m_Click = HandlerOf<IPointerClickHandler>(hit);
                m_Drag = HandlerOf<IDragHandler>(hit);
                Execute<IPointerDownHandler>(m_Down, h => h.OnPointerDown(data));
            }
            else if (m_Pressed && Input.GetMouseButton(0) && pos != m_Last && m_Drag)
            {
                if (!m_Dragging)
                {
                    m_Dragging = true;
                    Execute<IBeginDragHandler>(m_Drag, h => h.OnBeginDrag(data));
                }
                Execute<IDragHandler>(m_Drag, h => h.OnDrag(data));
            }
            if (Input.GetMouseButtonUp(0) && m_Pressed)
            {
                m_Pressed = false;
                Execute<IPointerUpHandler>(m_Down, h => h.OnPointerUp(data));
                if (!m_Dragging && m_Click && HandlerOf<IPointerClickHandler>(hit) == m_Click)
                    Execute<IPointerClickHandler>(m_Click, h => h.OnPointerClick(data));
                if (m_Dragging) Execute<IEndDragHandler>(m_Drag, h => h.OnEndDrag(data));
                m_Dragging = false;
            }
            m_Last = pos;
        }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        public static Vector2 ScreenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>Presses the pointer at a screen point and runs a frame.</summary>
        public static void PointerDown(Vector2 screen) { Input.Set(true, screen); Frame(); }
        /// <summary>Moves the held or free pointer and runs a frame.</summary>
        public static void PointerMove(Vector2 screen) { Input.Set(Input.GetMouseButton(0), screen); Frame(); }
        /// <summary>Releases the pointer where it is and runs a frame.</summary>
        public static void PointerUp() { Input.Set(false, Input.mousePosition); Frame(); }

        /// <summary>A tap on the screen point: press in one frame, release in the next.</summary>
        public static void Tap(Vector2 screen) { PointerDown(screen); PointerUp(); }

        /// <summary>A tap on the middle of an object on the screen.</summary>
        public static void Click(GameObject target) => Tap(ScreenPoint(target.transform.position));

        /// <summary>Press at from, move to to over the given frames, release there.</summary>
        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            PointerDown(from);
            for (int i = 1; i <= steps; i++) PointerMove(from + (to - from) * ((float)i / steps));
            PointerUp();
        }

        /// <summary>Sets the touches (none to lift every finger) and runs a frame.</summary>
        public static void Touches(params Vector2[] points) { Input.SetTouches(points); Frame(); }
    }
}
