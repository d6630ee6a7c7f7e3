// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): query and contact results (RaycastHit2D,
// Collision2D, ContactPoint2D), and the 3D Physics.gravity and Collision the scripts name.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        /// <summary>The hit body's transform, else the collider's (as Unity).</summary>
        public Transform transform
        {
            get
            {
                var rb = rigidbody;
                if (rb != null) return rb.transform;
                return collider != null ? collider.transform : null;
            }
        }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>Points from the other collider towards this one.</summary>
        public Vector2 normal { get; internal set; }
        public float separation { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
    }

    /// <summary>Sent to one side of a contact: collider/rigidbody are the other side's, otherCollider/otherRigidbody this side's.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public int contactCount { get { return contacts.Length; } }
        public ContactPoint2D GetContact(int index) { return contacts[index]; }
        public bool enabled { get { return true; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
        public Transform transform { get { var g = gameObject; return g != null ? g.transform : null; } }
    }

    /// <summary>3D gravity: the scripts read its magnitude.</summary>
    public static class Physics
    {
        static Physics() { Engine.ResetHooks += () => gravity = new Vector3(0f, -9.81f, 0f); }
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    /// <summary>3D collision, named by a script's OnCollisionStay; the 2D world never sends it.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
        public Vector3 relativeVelocity { get; internal set; }
    }
}

namespace UnityEngine
{
    // 3D box collider: only its shape values are read (debug views); no 3D physics runs.
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }
}
