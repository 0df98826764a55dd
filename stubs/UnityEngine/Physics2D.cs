// Stand-in for the engine's 2D physics queries (UnityEngine): box colliders sized by their
// transform, and point queries filtered by layer mask. Hits come topmost first (nearest the
// camera, then the one drawn last).
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract bool OverlapPoint(Vector2 point);
    }

    /// <summary>A box of size (in local units, default 1 x 1) around offset, turned and scaled with its transform.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        public override bool OverlapPoint(Vector2 point)
        {
            var s = transform.lossyScale;
            if (s.x == 0 || s.y == 0) return false;
            var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= size.x / 2 && Mathf.Abs(local.y - offset.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1)
        {
            var objects = Host.ActiveObjects();
            return objects
                .Where(go => (layerMask & 1 << go.layer) != 0)
                .SelectMany(go => go.m_Components.OfType<Collider2D>())
                .Where(c => c.enabled && !c.m_Destroyed && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z)
                .ThenByDescending(c => objects.IndexOf(c.gameObject))
                .ToArray();
        }

        /// <summary>Only the point form (a zero direction) is supported: the colliders at the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) =>
            OverlapPointAll(origin, layerMask).Select(c => new RaycastHit2D { collider = c }).ToArray();
    }
}
