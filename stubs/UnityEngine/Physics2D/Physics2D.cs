// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): Physics2D's settings and queries (raycasts,
// line casts, box and circle casts, point/circle/area overlaps) against enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        // Layer collision matrix (Unity's project settings): bit b of ignored[a] set = layers a and b never touch.
        static readonly int[] ignored = new int[32];
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
            else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignored[layer1] & (1 << layer2)) != 0; }
        static bool LayersCollide(int a, int b) { return (ignored[a & 31] & (1 << (b & 31))) == 0; }

        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        static Physics2D()
        {
            Engine.PhysicsStep += Step;
            Engine.ResetHooks += Reset;
        }
        internal static void Register(Collider2D c) { colliders.Add(c); }
        internal static void Register(Rigidbody2D b) { bodies.Add(b); }

        static void Reset()
        {
            colliders.Clear(); bodies.Clear(); contacts.Clear();
            Array.Clear(ignored, 0, ignored.Length);
            gravity = new Vector2(0f, -9.81f);
            queriesHitTriggers = queriesStartInColliders = true;
        }

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (var c in colliders.ToArray())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger)) yield return c;
        }

        // ---- casts ----

        // Every collider hit by a shape (half extents castE, radius castR) swept from origin, nearest first.
        static List<RaycastHit2D> CastAll(Vector2 castE, float castR, Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            if (distance < 0f) distance = 0f;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                // Every collider's shape comes from WorldShape, so a box turned by any angle other
                // than a quarter turn is still cast against unrotated. Unity tests the rotated
                // box.
                var s = c.WorldShape();
                if (!s.Cast(castE, castR, origin, dir, distance, queriesStartInColliders, out float t)) continue;
                var centroid = origin + dir * t;
                var grown = new Shape2D { c = s.c, e = s.e + castE, r = s.r + castR };
                hits.Add(new RaycastHit2D
                {
                    collider = c,
                    centroid = centroid,
                    point = s.Closest(centroid),
                    normal = t == 0f ? -dir : grown.NormalTowards(centroid),
                    distance = t,
                    fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f,
                });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : new RaycastHit2D(); }
        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return First(CastAll(Vector2.zero, 0f, origin, direction, distance, layerMask));
        }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(CastAll(Vector2.zero, 0f, origin, direction, distance, layerMask), results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return First(CastAll(Vector2.zero, 0f, start, end - start, (end - start).magnitude, layerMask));
        }
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(Vector2.zero, 0f, start, end - start, (end - start).magnitude, layerMask).ToArray();
        }

        /// <summary>Sweeps an axis-aligned box (angle is ignored) of the given full size.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var half = new Vector2(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f);
            return First(CastAll(half, 0f, origin, direction, distance, layerMask));
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(Vector2.zero, Math.Abs(radius), origin, direction, distance, layerMask).ToArray();
        }

        // ---- overlaps (touching counts) ----

        static List<Collider2D> Overlapping(Shape2D area, int layerMask)
        {
            return Candidates(layerMask).Where(c => Shape2D.Distance(c.WorldShape(), area) <= 0f).ToList();
        }
        static Shape2D Area(Vector2 a, Vector2 b)
        {
            return Shape2D.Box((a + b) * 0.5f, new Vector2(Math.Abs(b.x - a.x) * 0.5f, Math.Abs(b.y - a.y) * 0.5f));
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Shape2D.Box(point, Vector2.zero), layerMask).FirstOrDefault();
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Shape2D.Box(point, Vector2.zero), layerMask).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Shape2D.Circle(point, Math.Abs(radius)), layerMask).FirstOrDefault();
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Shape2D.Circle(point, Math.Abs(radius)), layerMask).ToArray();
        }

        /// <summary>The box with corners pointA and pointB, in any order.</summary>
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Area(pointA, pointB), layerMask).FirstOrDefault();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Area(pointA, pointB), layerMask).ToArray();
        }
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Overlapping(Area(pointA, pointB), layerMask), results);
        }
    }
}
