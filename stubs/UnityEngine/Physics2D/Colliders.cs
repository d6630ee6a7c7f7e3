// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): Collider2D, BoxCollider2D, CircleCollider2D,
// PhysicsMaterial2D. A collider's world shape is an axis-aligned box or a circle taken from its transform.
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public abstract class Collider2D : Behaviour, IEngineComponent
    {
        protected Collider2D() { Physics2D.Register(this); }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var s = WorldShape();
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(2 * (s.e.x + s.r), 2 * (s.e.y + s.r), 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) { return WorldShape().Contains(point); }

        // Half extents of the box part and radius of the rounding, in world units (scale applied).
        internal abstract void WorldSize(Vector3 scale, out Vector2 halfExtents, out float radius);

        internal Shape2D WorldShape()
        {
            var t = transform;
            WorldSize(t.lossyScale, out var e, out var r);
            return new Shape2D { c = t.TransformPoint(offset), e = e, r = r };
        }

        // Enabled, on an active object, not destroyed: seen by queries and the step.
        internal bool Live { get { return !destroyed && enabled && go != null && !go.destroyed && !go.pending && go.activeInHierarchy; } }

        void IEngineComponent.OnActive(bool active) { if (!active) Physics2D.Drop(this); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void WorldSize(Vector3 scale, out Vector2 halfExtents, out float radius)
        {
            halfExtents = new Vector2(size.x * 0.5f * System.Math.Abs(scale.x), size.y * 0.5f * System.Math.Abs(scale.y));
            radius = 0f;
            // Boxes stay axis-aligned; a quarter turn swaps the sides, other angles are ignored.
            float z = transform.rotation.eulerAngles.z % 180f;
            if (z < 0) z += 180f;
            if (System.Math.Abs(z - 90f) < 1f) halfExtents = new Vector2(halfExtents.y, halfExtents.x);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void WorldSize(Vector3 scale, out Vector2 halfExtents, out float r)
        {
            halfExtents = Vector2.zero;
            r = radius * System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
        }
    }
}
