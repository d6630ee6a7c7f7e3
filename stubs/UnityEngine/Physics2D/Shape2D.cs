// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): the geometry. Every shape is a "rounded box":
// an axis-aligned box (centre c, half extents e) grown by a radius r. A box has r = 0, a circle e = 0, and the
// sum of two such shapes (for casts and distances) is again one.
using System;

namespace UnityEngine
{
    internal struct Shape2D
    {
        public Vector2 c, e;
        public float r;

        public static Shape2D Box(Vector2 center, Vector2 halfExtents) { return new Shape2D { c = center, e = halfExtents }; }
        public static Shape2D Circle(Vector2 center, float radius) { return new Shape2D { c = center, r = radius }; }

        public Vector2 Min { get { return new Vector2(c.x - e.x - r, c.y - e.y - r); } }
        public Vector2 Max { get { return new Vector2(c.x + e.x + r, c.y + e.y + r); } }

        // Signed distance from q (relative to the centre) to the box of half extents e: negative inside.
        static float BoxDistance(Vector2 q, Vector2 e)
        {
            float dx = Math.Abs(q.x) - e.x, dy = Math.Abs(q.y) - e.y;
            float ox = Math.Max(dx, 0f), oy = Math.Max(dy, 0f);
            return (float)Math.Sqrt(ox * ox + oy * oy) + Math.Min(Math.Max(dx, dy), 0f);
        }

        /// <summary>Gap between two shapes; negative when they overlap.</summary>
        public static float Distance(Shape2D a, Shape2D b) { return BoxDistance(b.c - a.c, a.e + b.e) - a.r - b.r; }

        public bool Contains(Vector2 p) { return BoxDistance(p - c, e) - r <= 0f; }

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        public Vector2 Closest(Vector2 p)
        {
            var q = p - c;
            var k = new Vector2(Math.Max(-e.x, Math.Min(e.x, q.x)), Math.Max(-e.y, Math.Min(e.y, q.y)));
            var n = q - k;
            float len = n.magnitude;
            if (len <= r || len == 0f) return p;
            return c + k + n * (r / len);
        }

        /// <summary>Outward normal of the shape at the side facing p.</summary>
        public Vector2 NormalTowards(Vector2 p)
        {
            var q = p - c;
            var k = new Vector2(Math.Max(-e.x, Math.Min(e.x, q.x)), Math.Max(-e.y, Math.Min(e.y, q.y)));
            var n = q - k;
            if (n.sqrMagnitude > 1e-8f) return n.normalized;
            return Math.Abs(q.x) - e.x > Math.Abs(q.y) - e.y ? new Vector2(q.x < 0 ? -1f : 1f, 0f) : new Vector2(0f, q.y < 0 ? -1f : 1f);
        }

        /// <summary>
        /// Sweeps a shape of half extents castE and radius castR from origin along dir (unit length or zero) up to
        /// maxDistance against this shape. A start that already overlaps hits at 0 when startInside allows it.
        /// </summary>
        public bool Cast(Vector2 castE, float castR, Vector2 origin, Vector2 dir, float maxDistance, bool startInside, out float t)
        {
            var m = new Shape2D { c = c, e = e + castE, r = r + castR };
            t = 0f;
            if (m.Contains(origin)) return startInside;
            if (dir.sqrMagnitude == 0f) return false;
            float best = float.PositiveInfinity, h;
            if (m.r <= 0f)
            {
                if (RayBox(origin, dir, m.c, m.e, maxDistance, out h)) best = h;
            }
            else
            {
                if (RayBox(origin, dir, m.c, new Vector2(m.e.x + m.r, m.e.y), maxDistance, out h)) best = Math.Min(best, h);
                if (RayBox(origin, dir, m.c, new Vector2(m.e.x, m.e.y + m.r), maxDistance, out h)) best = Math.Min(best, h);
                for (int i = 0; i < 4; i++)
                {
                    var corner = m.c + new Vector2((i & 1) == 0 ? -m.e.x : m.e.x, (i & 2) == 0 ? -m.e.y : m.e.y);
                    if (RayCircle(origin, dir, corner, m.r, maxDistance, out h)) best = Math.Min(best, h);
                }
            }
            t = best;
            return best <= maxDistance;
        }

        static bool RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, float max, out float t)
        {
            float tmin = 0f, tmax = max;
            t = 0f;
            for (int a = 0; a < 2; a++)
            {
                float oq = a == 0 ? o.x - c.x : o.y - c.y, dd = a == 0 ? d.x : d.y, ex = a == 0 ? e.x : e.y;
                if (Math.Abs(dd) < 1e-9f) { if (Math.Abs(oq) > ex) return false; continue; }
                float t1 = (-ex - oq) / dd, t2 = (ex - oq) / dd;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }

        static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float radius, float max, out float t)
        {
            t = 0f;
            var m = o - c;
            float b = Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - radius * radius;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            return t <= max;
        }
    }
}
