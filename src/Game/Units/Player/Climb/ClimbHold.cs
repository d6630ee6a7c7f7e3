/*
 * Detects whether a hand probe on one side of a climbing character overlaps the top corner of a
 * ground box, and records the corner and ground object while the hold lasts. Each instance is
 * built for one side from a transform with two circle colliders sorted by horizontal offset.
 * IsHold is polled with the character position. Throw and Jump drop the hold and start a short
 * lock, and IsHold returns false while that lock is on. IsJump is a one-shot flag that is cleared
 * when it is read.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Units.Player.Climb
{
    class ClimbHold
    {
        /// <summary>
        /// Seconds after a Throw or Jump during which IsHold refuses every hold.
        /// </summary>
        public static readonly float LOCK_HOLD_TIME = 0.125f;
        /// <summary>
        /// IsHold searches with the collider radius times this factor; a radius of 0.4 gives a
        /// search radius of 0.6.
        /// </summary>
        public static readonly float EDGE_LARGER_RADIUS = 1.5f;
        public static readonly Color RED = new Color(1, 0, 0, 0.5f);

        private Vector2 position = Vector2.zero;
        private float radius = 0f;
        private bool lockHold = false;
        private SafeClimbJump safeClimb;
        private Guy guy = null;

        /// <summary>
        /// Instances come only from BuildLeft or BuildRight, where p is the climb transform's local
        /// position plus the chosen collider's offset.
        /// </summary>
        private ClimbHold(Vector2 p, float r, SafeClimbJump safeClimbJump, Guy g)
        {
            position = p;
            radius = r;
            IsClimb = false;
            climbGround = null;
            safeClimb = safeClimbJump;
            guy = g;
        }

        public bool IsClimb { get; private set; }

        public GameObject climbGround { get; private set; }

        public Vector2 ClimbPoint { get; private set; }

        private bool _isJump = false;
        /// <summary>
        /// Reading this consumes the flag. A true read also clears IsClimb and climbGround, so the
        /// next read returns false until Jump sets it again. IsHold resets the flag when a new hold
        /// is taken.
        /// </summary>
        public bool IsJump
        {
            get
            {
                if (_isJump == false) return false;
                else
                {
                    _isJump = false;
                    IsClimb = false;
                    climbGround = null;
                    return true;
                }
            }
            private set { _isJump = value; }
        }

        public static ClimbHold BuildLeft(Transform climb, Guy g)
        {
            // Both builders rely on Reorder, so index 0 is the collider further left and index 1
            // the one further right, whatever the component order.
            CircleCollider2D[] circles = Reorder(climb);
            // Returns null when the climb transform has no child named "left", so callers must
            // handle a missing side.
            Transform side = climb.Find("left");
            if (side != null)
            {
                return new ClimbHold
                (
                    climb.localPosition + (Vector3)circles[0].offset,
                    circles[0].radius,
                    side.GetComponent<SafeClimbJump>(),
                    g
                );
            }
            else
                return null;
        }

        public static ClimbHold BuildRight(Transform climb, Guy g)
        {
            CircleCollider2D[] circles = Reorder(climb);
            Transform side = climb.Find("right");
            if (side != null)
            {
                return new ClimbHold
                (
                    climb.localPosition + (Vector3)circles[1].offset,
                    circles[1].radius,
                    side.GetComponent<SafeClimbJump>(),
                    g
                );
            }
            else
                return null;
        }

        /// <summary>
        /// Expects at least two CircleCollider2D components on climb. Only the first two are
        /// compared by offset.x, and when their x values are equal the second one is put first.
        /// </summary>
        private static CircleCollider2D[] Reorder(Transform climb)
        {

            CircleCollider2D[] circles = climb.GetComponents<CircleCollider2D>();
            CircleCollider2D[] ret = new CircleCollider2D[2];
            if (circles[0].offset.x < circles[1].offset.x)
            {
                ret[0] = circles[0];
                ret[1] = circles[1];
            }
            else
            {
                ret[0] = circles[1];
                ret[1] = circles[0];
            }
            return ret;
        }

        public bool IsHold(Vector2 position)
        {
			// Shifts the probe vertically by the body's y velocity, converted to a transform
			// offset, so the check looks where the character is heading.
			var diff = new Vector2(0,Calretro.Game.Unit.UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y));
            var offset = this.position + position + diff;
            var radius = this.radius * EDGE_LARGER_RADIUS;

            // The lock set by LockHold comes before every other check, so a hold that was just
            // released can't be grabbed again at once.
            if (lockHold)
            {
                climbGround = null;
                return false;
            }

            if (safeClimb.isCanCatch == false || guy.IsGrounded == true)
            {
                climbGround = null;
                return false;
            }
   
            // Only one overlapping ground collider is inspected; if it is not a BoxCollider2D, no
            // hold is found.
            var ground = Physics2D.OverlapCircle(offset, radius, LayersManager.LAYER_MASK_GROUND);

            BoxCollider2D box = ground as BoxCollider2D;
            if (box != null)
            {
                var scale = ground.transform.localScale;

                // halfHeight, le and re run from the box center to its top edge and to its left
                // and right ends, scaled by localScale; rotation is not taken into account.
                Vector2 halfHeight = new Vector2(0f, box.size.y * 0.5f * scale.y);
                Vector2 le = new Vector2(-box.size.x * 0.5f *scale.x, 0f);
                Vector2 re = new Vector2(box.size.x * 0.5f*scale.x, 0f);

                Vector2 pos = ground.transform.position;
                // pos is now the box's top center in world space, so pos + le and pos + re are its
                // top-left and top-right corners.
                pos += box.offset + halfHeight;

                // The left corner is tested first, so it wins when both corners are in reach. For
                // example, a 2-wide box centred at x = 0, a probe at x = -0.9 and a radius of 0.6
                // grab the corner at x = -1.
                if (Vector2.Distance(pos + le, offset) <= radius)
                {
                    ClimbPoint = pos + le;
                    IsClimb = true;
                    climbGround = ground.gameObject;
                    _isJump = false;
                    return true;
                }
                else if (Vector2.Distance(pos + re, offset) <= radius)
                {
                    ClimbPoint = pos + re;
                    IsClimb = true;
                    climbGround = ground.gameObject;
                    _isJump = false;
                    return true;
                }
            }

            climbGround = null;
            return false;
        }

        public void DrawGizmo(Vector2 position)
        {
            Gizmos.color = RED;
            Gizmos.DrawSphere(position + this.position, radius);
        }

        /// <summary>
        /// Moves the character position by the gap between the probe center and ClimbPoint, so the
        /// probe lands on the grabbed corner. With position (0,0), a probe offset of (0.5,1) and
        /// ClimbPoint (1,1.2), the result is (0.5,0.2).
        /// </summary>
        public Vector3 GetHoldPosition(Vector2 position)
        {
            Vector2 offset = this.position + position;
            return position + (ClimbPoint - offset);
        }

        /// <summary>
        /// Both Throw and Jump need a running MonoBehaviour to host the lock coroutine. Jump also
        /// raises the one-shot IsJump flag, while Throw only drops the hold.
        /// </summary>
        public void Throw(MonoBehaviour m)
        {
            IsClimb = false;
            climbGround = null;
            m.StartCoroutine(LockHold());
        }

        public void Jump(MonoBehaviour m)
        {
            IsJump = true;
            climbGround = null;
            m.StartCoroutine(LockHold());
        }

        private IEnumerator LockHold()
        {
            lockHold = true;
            yield return new WaitForSeconds(LOCK_HOLD_TIME);
            lockHold = false;
        }
    }
}
