/*
 * One side of a thug's jump check: a box, offset from this transform, that reports whether any
 * collider on the given layers overlaps it.
 */
using UnityEngine;

namespace Calretro.Game.Units.Enemys.Thug
{
    public class JumpEyeZone : MonoBehaviour
    {
        [System.Serializable]
        public class JumpArea
        {
            public Vector2 center;
            public Vector2 size;
        }

        public JumpArea area;
        /// <summary>
        /// Set in JumpEye.Start from the names in its jumpLayers.
        /// </summary>
        public int layers { get; set; }

        public bool isCanJump
        {
            // Jumping is allowed only when nothing overlaps the box.
            get { return (CheckGround() == null); }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            if (area != null)
                Gizmos.DrawWireCube((Vector2)transform.position + area.center, area.size);
        }

        /// <summary>
        /// check collider, if null that mean ok, not have floor
        /// </summary>
        /// <returns></returns>
        public Collider2D CheckGround()
        {
            var center = (Vector2)transform.position + area.center;
            // area.size is the full box, so half of it is subtracted and added around the center
            // to get opposite corners. Size (2,1) at center (0,0) spans (-1,-0.5) to (1,0.5).
            var size = area.size * 0.5f;
            var col = Physics2D.OverlapAreaAll(center - size, center + size, layers);
            return (col != null && col.Length > 0) ? col[0] : null;
        }

    }
}
