using System.Collections;
using UnityEngine;

namespace Calretro.Game.Guns
{
    /// <summary>
    /// The picture of one side of a gun (the "sprite_gun" child of a GunDirectionPart): the gun's own sprites,
    /// the muzzle flash shown for a moment at a shot and the laser beam stretched between two points.
    /// </summary>
    public class GunSprite : MonoBehaviour
    {
        [Tooltip("muzzle flash, shown for flashTime at each shot")]
        public GameObject flash;
        public float flashTime = 0.05f;
        [Tooltip("laser beam: a sprite one unit long along x (pivot in the middle), stretched between the points")]
        public Transform laser;

        protected SpriteRenderer[] renderers;
        protected Coroutine flashing;
        /// <summary>
        /// Starts true. The renderers are only collected on the first set.
        /// </summary>
        private bool visible = true;

        /// <summary>
        /// Shows or hides the gun's sprites (the flash and the laser keep working)
        /// </summary>
        public bool Visible {
            get {
                return visible;
            }

            set {
                visible = value;
                if (renderers == null) {
                    // Only the SpriteRenderers on this object, not its children, so the flash and
                    // the laser stay visible.
                    renderers = GetComponents<SpriteRenderer>();
                }
                foreach (var r in renderers) {
                    r.enabled = value;
                }
            }
        }

        public void Awake()
        {
            if (flash != null) {
                flash.SetActive(false);
            }
            // The beam starts hidden until the first draw.
            OnHideLaser();
        }

        public void OnDisable()
        {
            // Disabling stops the coroutine without reaching its end, so the flash is switched off
            // and the handle is cleared here.
            flashing = null;
            if (flash != null) {
                flash.SetActive(false);
            }
        }

        /// <summary>
        /// Muzzle flash of a shot
        /// </summary>
        public void OnSwich()
        {
            if (flash == null) {
                return;
            }
            // Restarting on each shot keeps the flash on for flashTime after the last shot of a
            // quick series.
            if (flashing != null) {
                StopCoroutine(flashing);
            }
            flashing = StartCoroutine(Flash());
        }

        public void OnDrawLaser(Vector3 from, Vector3 to)
        {
            if (laser == null) {
                return;
            }
            Vector2 ray = to - from;
            // The parent's scale is divided out, so the beam's world length equals the distance.
            // From (0,0) to (4,0) with parent scale x 2 gives localScale.x 2. The 0.0001 floor
            // avoids dividing by zero.
            var parentScale = laser.parent == null ? Vector3.one : laser.parent.lossyScale;
            laser.gameObject.SetActive(true);
            // The midpoint, because the sprite's pivot is in its middle; z is taken from the start
            // point.
            laser.position = new Vector3((from.x + to.x) * 0.5f, (from.y + to.y) * 0.5f, from.z);
            laser.rotation = Quaternion.FromToRotation(Vector3.right, ray);
            laser.localScale = new Vector3(ray.magnitude / Mathf.Max(Mathf.Abs(parentScale.x), 0.0001f), laser.localScale.y, 1f);
        }

        public void OnHideLaser()
        {
            if (laser != null) {
                laser.gameObject.SetActive(false);
            }
        }

        protected IEnumerator Flash()
        {
            flash.SetActive(true);
            yield return new WaitForSeconds(flashTime);
            flash.SetActive(false);
            flashing = null;
        }
    }
}
