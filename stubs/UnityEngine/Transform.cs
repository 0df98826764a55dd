// Stand-in for the engine's Transform and RectTransform (UnityEngine): a parent/child hierarchy with
// local and world position, rotation and scale, and for UI rects an anchored position measured from
// the anchor point in the parent's rect (pivots at the centre).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation, whereas Unity derives
        /// lossyScale from the world matrix, so the two can differ under a rotated parent with
        /// uneven scale.
        /// </summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Keeps the world position, rotation and scale by default, as the engine does.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.m_Destroyed) p = null;
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent is null) Host.RemoveRoot(this); else m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p is null) Host.AddRoot(this); else p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p is not null)
                {
                    var ps = p.lossyScale;
                    m_LocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
                }
                else m_LocalScale = scale;
            }
            Host.ActiveChanged(gameObject, wasActive);
        }

        public void SetAsLastSibling()
        {
            if (m_Parent is null) { Host.RemoveRoot(this); Host.AddRoot(this); }
            else { m_Parent.m_Children.Remove(this); m_Parent.m_Children.Add(this); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent is not null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>Moves along the transform's own axes, unscaled.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        /// <summary>Finds a child, active or not, by name or by a path such as "a/b".</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.m_Children.Find(c => !c.m_Destroyed && c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        Vector2 ParentSize => m_Parent is RectTransform p ? p.size : Vector2.zero;

        /// <summary>The rect's size: sizeDelta plus the share of the parent's rect that the anchors span.</summary>
        internal Vector2 size
        {
            get
            {
                var ps = ParentSize;
                return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
            }
        }

        Vector2 AnchorPoint
        {
            get
            {
                var ps = ParentSize;
                var pp = m_Parent is RectTransform p ? p.pivot : new Vector2(0.5f, 0.5f);
                float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
                float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2((ax - pp.x) * ps.x, (ay - pp.y) * ps.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)m_LocalPosition - AnchorPoint;
            set { var a = AnchorPoint; m_LocalPosition = new Vector3(value.x + a.x, value.y + a.y, m_LocalPosition.z); }
        }

        /// <summary>True when the world point lies inside this rect.</summary>
        internal bool Contains(Vector3 world)
        {
            var s = lossyScale;
            if (s.x == 0 || s.y == 0) return false;
            var local = InverseTransformPoint(world);
            var sz = size;
            return local.x >= -sz.x * pivot.x && local.x <= sz.x * (1 - pivot.x) && local.y >= -sz.y * pivot.y && local.y <= sz.y * (1 - pivot.y);
        }
    }
}
