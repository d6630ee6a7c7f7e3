// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): Rigidbody2D and its enums. The body's pose
// is its object's transform; Physics2D's step moves it.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public class Rigidbody2D : Component
    {
        public Rigidbody2D() { Physics2D.Register(this); }

        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second around z.</summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        internal Vector2 force;          // Force-mode forces, applied at the next step
        internal Vector2 stepVelocity;   // velocity when the last step began (for Collision2D.relativeVelocity)
        float rotationValue;             // unwrapped angle, so that rotation does not jump at 360

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Degrees around z, not wrapped to 0..360 (as Unity's).</summary>
        public float rotation
        {
            get { return rotationValue + Mathf.DeltaAngle(rotationValue, transform.eulerAngles.z); }
            set
            {
                rotationValue = value;
                var e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        public void WakeUp() { }
        public void Sleep() { }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / Mass;
            else this.force += force;
        }
        // Torque from the lever arm is not simulated: the force acts on the centre.
        public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForce(force, ForceMode2D.Force); }
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) { AddForce(force, mode); }

        internal float Mass { get { return mass > 0f ? mass : 1f; } }
        internal bool Live { get { return !destroyed && go != null && !go.destroyed && !go.pending && go.activeInHierarchy; } }
    }
}
