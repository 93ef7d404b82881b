// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and PolygonCollider2D (Unity engine): shapes
// placed by the transform's position, rotation and lossy scale, which Physics2D's queries really test.
// Until the game sets a size or offset they follow the object's sprite, as Unity fits a new collider to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        Vector2? _offset;

        public Vector2 offset
        {
            // Until offset is set, each read takes it from the sprite the object has now, and the
            // same holds for a box's size and a circle's radius, so a later sprite change moves or
            // resizes the collider; Unity fits a collider to the sprite once, when the collider is
            // added.
            get => _offset ?? DefaultOffset;
            set => _offset = value;
        }

        // World-space axis-aligned box around the shape.
        public Bounds bounds
        {
            get
            {
                GetWorldBox(out float minX, out float minY, out float maxX, out float maxY);
                return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, transform.position.z),
                                  new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Contains(point);

        internal virtual Vector2 DefaultOffset => Vector2.zero;

        internal Bounds? SpriteBounds()
        {
            SpriteRenderer r = GetComponent<SpriteRenderer>();
            if (r == null || r.sprite == null) return null;
            return r.sprite.bounds;
        }

        // Box and polygon shapes give their closed outline in world space; the circle overrides the tests below.
        internal virtual Vector2[] WorldPoints() => new Vector2[0];

        internal virtual void GetWorldBox(out float minX, out float minY, out float maxX, out float maxY)
            => Shapes2D.Box(WorldPoints(), out minX, out minY, out maxX, out maxY);
        internal virtual bool Contains(Vector2 p) => Shapes2D.PolygonContains(WorldPoints(), p);
        // Distance along the (unit) direction to where the ray first enters the shape; 0 when it starts inside.
        internal virtual bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
            => Shapes2D.CastPolygon(WorldPoints(), origin, dir, out distance, out normal);

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is Collider2D c) _offset = c._offset;
        }

        internal Vector2 ToWorld(float x, float y)
        {
            Vector3 w = transform.TransformPoint(new Vector3(x, y, 0f));
            return new Vector2(w.x, w.y);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2? _size;

        public Vector2 size
        {
            get
            {
                if (_size.HasValue) return _size.Value;
                Bounds? b = SpriteBounds();
                return b.HasValue ? new Vector2(b.Value.size.x, b.Value.size.y) : Vector2.one;
            }
            set => _size = value;
        }

        internal override Vector2 DefaultOffset
        {
            get
            {
                Bounds? b = SpriteBounds();
                return b.HasValue ? new Vector2(b.Value.center.x, b.Value.center.y) : Vector2.zero;
            }
        }

        internal override Vector2[] WorldPoints()
        {
            Vector2 o = offset, s = size;
            float hx = s.x * 0.5f, hy = s.y * 0.5f;
            return new[] { ToWorld(o.x - hx, o.y - hy), ToWorld(o.x + hx, o.y - hy), ToWorld(o.x + hx, o.y + hy), ToWorld(o.x - hx, o.y + hy) };
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is BoxCollider2D b) _size = b._size;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        Vector2[] _points;

        // Local outline; by default the outline of the object's sprite rectangle, or a unit square without one.
        public Vector2[] points
        {
            get
            {
                if (_points != null) return (Vector2[])_points.Clone();
                Bounds? b = SpriteBounds();
                // The default outline is the sprite's bounding rectangle; Unity traces the
                // sprite's own physics shape, so a sprite that is not rectangular gets a different
                // outline there.
                float cx = b.HasValue ? b.Value.center.x : 0f, cy = b.HasValue ? b.Value.center.y : 0f;
                float hx = b.HasValue ? b.Value.extents.x : 0.5f, hy = b.HasValue ? b.Value.extents.y : 0.5f;
                return new[] { new Vector2(cx - hx, cy - hy), new Vector2(cx + hx, cy - hy), new Vector2(cx + hx, cy + hy), new Vector2(cx - hx, cy + hy) };
            }
            set => _points = value == null ? null : (Vector2[])value.Clone();
        }

        internal override Vector2[] WorldPoints()
        {
            Vector2[] local = points;
            Vector2 o = offset;
            var world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = ToWorld(local[i].x + o.x, local[i].y + o.y);
            return world;
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is PolygonCollider2D p) _points = p._points == null ? null : (Vector2[])p._points.Clone();
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float? _radius;

        public float radius
        {
            get
            {
                if (_radius.HasValue) return _radius.Value;
                Bounds? b = SpriteBounds();
                return b.HasValue ? Math.Max(b.Value.extents.x, b.Value.extents.y) : 0.5f;
            }
            set => _radius = value;
        }

        internal override Vector2 DefaultOffset
        {
            get
            {
                Bounds? b = SpriteBounds();
                return b.HasValue ? new Vector2(b.Value.center.x, b.Value.center.y) : Vector2.zero;
            }
        }

        void World(out Vector2 center, out float r)
        {
            Vector2 o = offset;
            center = ToWorld(o.x, o.y);
            Vector3 s = transform.lossyScale;
            r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        internal override void GetWorldBox(out float minX, out float minY, out float maxX, out float maxY)
        {
            World(out Vector2 c, out float r);
            minX = c.x - r; maxX = c.x + r; minY = c.y - r; maxY = c.y + r;
        }

        internal override bool Contains(Vector2 p)
        {
            World(out Vector2 c, out float r);
            float dx = p.x - c.x, dy = p.y - c.y;
            return dx * dx + dy * dy <= r * r;
        }

        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            World(out Vector2 c, out float r);
            distance = 0f;
            normal = Vector2.zero;
            float fx = origin.x - c.x, fy = origin.y - c.y;
            float cc = fx * fx + fy * fy - r * r;
            if (cc <= 0f) { normal = new Vector2(-dir.x, -dir.y); return true; }
            float b = fx * dir.x + fy * dir.y;
            float disc = b * b - cc;
            if (disc < 0f || b > 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            float px = origin.x + dir.x * distance - c.x, py = origin.y + dir.y * distance - c.y;
            float len = (float)Math.Sqrt(px * px + py * py);
            normal = len > 0f ? new Vector2(px / len, py / len) : Vector2.zero;
            return true;
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is CircleCollider2D c) _radius = c._radius;
        }
    }

    // Plane geometry on world-space outlines, shared by the collider shapes.
    internal static class Shapes2D
    {
        const float Eps = 1e-6f;

        internal static void Box(Vector2[] pts, out float minX, out float minY, out float maxX, out float maxY)
        {
            minX = minY = float.PositiveInfinity;
            maxX = maxY = float.NegativeInfinity;
            foreach (var p in pts)
            {
                if (p.x < minX) minX = p.x; if (p.x > maxX) maxX = p.x;
                if (p.y < minY) minY = p.y; if (p.y > maxY) maxY = p.y;
            }
            if (pts.Length == 0) minX = minY = maxX = maxY = 0f;
        }

        // Inside or on the edge (even-odd rule).
        internal static bool PolygonContains(Vector2[] pts, Vector2 p)
        {
            int n = pts.Length;
            if (n < 3) return false;
            bool inside = false;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Vector2 a = pts[j], b = pts[i];
                if (OnSegment(a, b, p)) return true;
                if ((b.y > p.y) != (a.y > p.y))
                {
                    float x = (a.x - b.x) * (p.y - b.y) / (a.y - b.y) + b.x;
                    if (p.x < x) inside = !inside;
                }
            }
            return inside;
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            float abx = b.x - a.x, aby = b.y - a.y, apx = p.x - a.x, apy = p.y - a.y;
            float len2 = abx * abx + aby * aby;
            float cross = abx * apy - aby * apx;
            float scale = Math.Max(1f, len2);
            if (Math.Abs(cross) > Eps * scale) return false;
            float dot = apx * abx + apy * aby;
            return dot >= -Eps && dot <= len2 + Eps;
        }

        internal static bool CastPolygon(Vector2[] pts, Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = Vector2.zero;
            if (PolygonContains(pts, origin)) { normal = new Vector2(-dir.x, -dir.y); return true; }
            if (dir.x == 0f && dir.y == 0f) return false;
            bool hit = false;
            float best = float.PositiveInfinity;
            int n = pts.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Vector2 a = pts[j], b = pts[i];
                float ex = b.x - a.x, ey = b.y - a.y;
                float denom = dir.x * ey - dir.y * ex;
                if (Math.Abs(denom) < 1e-12f) continue;
                float ax = a.x - origin.x, ay = a.y - origin.y;
                float t = (ax * ey - ay * ex) / denom;
                float u = (ax * dir.y - ay * dir.x) / denom;
                if (t < 0f || u < -Eps || u > 1f + Eps || t >= best) continue;
                best = t;
                hit = true;
                float len = (float)Math.Sqrt(ex * ex + ey * ey);
                float nx = ey / len, ny = -ex / len;
                if (nx * dir.x + ny * dir.y > 0f) { nx = -nx; ny = -ny; }
                normal = new Vector2(nx, ny);
            }
            if (hit) distance = best;
            return hit;
        }
    }
}
