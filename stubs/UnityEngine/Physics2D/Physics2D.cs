// Stand-in for UnityEngine.Physics2D and UnityEngine.RaycastHit2D (Unity engine): ray and point queries tested
// against the enabled 2D colliders on active objects, by their world position, rotation and size.
// A ray with a zero direction is a point test at its origin.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
            => RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
            => RaycastAll(origin, direction, distance, DefaultRaycastLayers);

        // Every collider the ray meets within distance, nearest first (ties: lower z first).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 dir = len > 0f ? new Vector2(direction.x / len, direction.y / len) : Vector2.zero;
            if (distance < 0f) distance = 0f;
            var hits = new List<(RaycastHit2D hit, float z, int order)>();
            int order = 0;
            // Colliders are placed from their transforms at the moment of the query, so an object
            // moved this frame is hit at its new place; Unity's queries run against the physics
            // world, which by default sees transform changes only once transforms are synced.
            foreach (Collider2D c in LiveColliders(layerMask))
            {
                order++;
                float d;
                Vector2 normal;
                if (len > 0f)
                {
                    if (!c.Cast(origin, dir, out d, out normal) || d > distance) continue;
                }
                else
                {
                    if (!c.Contains(origin)) continue;
                    d = 0f;
                    normal = Vector2.zero;
                }
                var point = new Vector2(origin.x + dir.x * d, origin.y + dir.y * d);
                hits.Add((new RaycastHit2D(c, point, normal, d), c.transform.position.z, order));
            }
            hits.Sort((a, b) => a.hit.distance != b.hit.distance ? a.hit.distance.CompareTo(b.hit.distance)
                              : a.z != b.z ? a.z.CompareTo(b.z) : a.order.CompareTo(b.order));
            return hits.ConvertAll(h => h.hit).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
            => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
            => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default;
        }

        // The collider at the point with the lowest z, or null.
        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            RaycastHit2D[] all = RaycastAll(point, Vector2.zero, 0f, layerMask);
            return all.Length > 0 ? all[0].collider : null;
        }

        static IEnumerable<Collider2D> LiveColliders(int layerMask)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D), false))
            {
                var c = (Collider2D)o;
                if (c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
            }
        }
    }

    public struct RaycastHit2D
    {
        readonly Collider2D m_Collider;
        readonly Vector2 m_Point, m_Normal;
        readonly float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance;
        }

        public Collider2D collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float distance => m_Distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }
}
