/*
 * Base for physics-driven 2D units: it holds a Rigidbody2D and a facing direction, converts
 * between rigidbody velocity and per-step transform offsets, and decides whether the unit stands
 * on ground by casting lines down from two foot points. CheckGround shifts the feet by the current
 * motion and probes each one with IsGround. It then registers the unit with any IElevator under it
 * through SetLift, looks for slope bends with CheckBend and CheckUtmostBend, and snaps the
 * transform through GroundAdjustToSurface. DestroyMe and OnResurrection switch the game object,
 * its colliders and IsActive together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Units.Enemys.Box;
using Calretro.Game.Unit;

namespace Calretro.Game.Unit
{
	public abstract class UnitBase : MonoBehaviour, IUnitRoot {
		/// <summary>
		/// The values are -1 and 1, so casting direction to int gives the sign of the facing that
		/// Direction multiplies by.
		/// </summary>
		public enum SideDirect { left = -1, right = 1 };

		public          SideDirect      direction = SideDirect.left;

		public          Rigidbody2D     body { get; protected set; }

		/// <summary>
		/// Caps only downward speed, inside the velocity setter.
		/// </summary>
		public static readonly float    MAX_SPEED = 18f;
		/// <summary>
		/// FORCE_PROPORTIAL and BODY_SPEED_PROPORTION are reciprocals (1 / 50.2 ≈ 0.01992032), so a
		/// velocity of 10 becomes an offset of about 0.1992 and converts back to about 10.
		/// </summary>
		public static readonly float    FORCE_PROPORTIAL = 50.2f;
		protected static readonly float BODY_SPEED_PROPORTION = 0.01992032f;

		public virtual  bool    isLockJump { get; set; }

		protected Transform     tform;

		/// <summary>
		/// The elevator this unit last called OnStepUnit on, or null when it stands on none;
		/// SetLift keeps it current.
		/// </summary>
		protected IElevator _lift;

        /// <summary>
        /// Write-only extra velocity, kept only while IsGrounded and added once by the next
        /// velocity write, which then clears it.
        /// </summary>
        private Vector2 _additionalVelocity = Vector2.zero;
        public Vector2 additionalVelocity
        {
            set
            {
                if (IsGrounded)
                    _additionalVelocity = value;
            }
        }

        public virtual Vector2 jumpVelocity { get; set; }

        /// <summary>
        /// The getter yields (-1,0,0) or (1,0,0). The setter ignores writes while timeScale is 0.01
        /// or lower, so a paused game keeps its facing; an x of exactly zero counts as right.
        /// </summary>
        public virtual Vector3 Direction 
        {
            get 
            { 
                return Vector3.right * (int)direction;
            }
            set
            { 
                if(Time.timeScale > 0.01f)
                    direction = value.x < 0? SideDirect.left : SideDirect.right; 
            }
        }

        /// <summary>
        /// Raised by DestroyMe before the unit is deactivated.
        /// </summary>
        public event System.Action<UnitBase> evtDestroyUnit;
        
        /// <summary>
        /// These keep the last ground object under each foot and are not cleared when that foot
        /// loses contact.
        /// </summary>
        public GameObject   lastHitLeft { get; protected set; }
        public GameObject   lastHitRight { get; protected set; }

		protected static readonly Quaternion HIT_DIRECTION_OYLEFT = Quaternion.AngleAxis(180f, Vector3.up);
        protected static readonly Quaternion HIT_DIRECTION_OYRIGHT = Quaternion.identity;

		/// <summary>
		/// The setter clamps y to -MAX_SPEED, then adds and clears the pending additional velocity.
		/// Example: value (3,-25) with pending (1,0) sets the body to (4,-18).
		/// </summary>
		protected virtual Vector2   velocity
		{
            get
            {
                return body.velocity;
            }

            set
            {
                if(value.y < -MAX_SPEED)
                    value.y = -MAX_SPEED;

                body.velocity = value + _additionalVelocity;
                _additionalVelocity = Vector2.zero;
            }
		}

        /// <summary>
        /// Touches only colliders on this game object, not on its children.
        /// </summary>
        protected bool enabledAllCollisions
        {
            set
            {
                Collider2D[] colliders = GetComponents<Collider2D>();
                for (int i = 0; i < colliders.Length; i++)
                    colliders[i].enabled = value;
            }
        }

        public virtual bool IsMoved { get { return false; } }
        public virtual bool IsGrounded { get; protected set; }
        public bool IsActive { get; protected set; }
        public virtual bool isJumped { get; protected set; }
        public virtual bool isShoots { get { return false; } }
        public virtual GameObject gObject { get { return gameObject; } }

        public virtual void OnHit(HitMessage hitMsg){}
        public virtual void OnInstancKill(HitMessage hitMsg){}
        public virtual void OnResurrection()
        {
            gameObject.SetActive(true);
            enabledAllCollisions = true;
            IsActive = true;
        }
        public virtual void OnTeleported(){}

        /// <summary>
        /// Uses UnityEngine.Object's overloaded inequality, so a destroyed unit also converts to
        /// false.
        /// </summary>
        public static implicit operator bool(UnitBase ub) 
        {
            return ub != null;
        }

        /// <summary>
        /// body stays null without a Rigidbody2D; the ground checks then treat motion as zero.
        /// </summary>
        public virtual void Awake()
        {
            tform = transform;
            body = GetComponent<Rigidbody2D>();
        }
        
        public virtual void Start()
        {
            IsActive = true;
        }

        /// <summary>
        /// The event fires first, so listeners still see the unit active with its colliders
        /// enabled.
        /// </summary>
        public virtual void DestroyMe()
        {
            if(evtDestroyUnit != null)
                evtDestroyUnit(this);

            IsActive = false;
            enabledAllCollisions = false;
            gameObject.SetActive (false);
        }

        /// <summary>
        /// Shows the "_leftside" child when the hit speed x is negative and "_rightside" otherwise,
        /// including zero; a missing child is skipped and a null msg changes nothing.
        /// </summary>
        protected void CheckThrowSite(Transform t, HitDie hit)
        {
            if (hit.msg == null)
                return;

            Transform leftSide = t.Find("_leftside");
            Transform rightSide = t.Find("_rightside");
            if (hit.msg.Speed.x < 0f)
            {
                if (leftSide)
                    leftSide.gameObject.SetActive(true);

                if (rightSide)
                    rightSide.gameObject.SetActive(false); 
            }
            else
            {
                if (leftSide)
                    leftSide.gameObject.SetActive(false);

                if (rightSide)
                    rightSide.gameObject.SetActive(true); 
            }
        }

        /// <summary>
        /// A left-foot elevator wins and the right hit is then not examined. Changing elevators
        /// unsteps the old one before stepping onto the new one. OnStepUnit is called again on
        /// every check even for the same elevator. With no elevator under either foot, the old one
        /// is unstepped, _lift is cleared and isLockJump is reset.
        /// </summary>
        protected void SetLift(RaycastHit2D hitLeft, RaycastHit2D hitRight)
        {
            if (hitLeft.collider != null)
            {
                IElevator e = hitLeft.collider.GetComponent<IElevator>();
                if(e != null)
                {
                    if (_lift != null && _lift != e)
                        _lift.OnUnstepUnit(this);
                    e.OnStepUnit(this);
                    _lift = e;
                    return;
                }
            }

            if (hitRight.collider != null)
            {
                IElevator e = hitRight.collider.GetComponent<IElevator>();
                if (e != null)
                {
                    if (_lift != null && _lift != e)
                        _lift.OnUnstepUnit(this);
                    e.OnStepUnit(this);
                    _lift = e;
                    return;
                }
            }

            if (_lift != null)
                _lift.OnUnstepUnit(this);

            _lift = null;
            isLockJump = false;
        }


        /// <summary>
        /// Returns whether the unit is grounded after snapping it. offsetBendSpeed receives a unit
        /// slope direction from the bend checks, or zero.
        /// </summary>
        protected virtual bool CheckGround(Vector2 position, Vector2 footLeftPosition, Vector2 footRightPosition, float rayDistance, float speedMove, ref Vector2 offsetBendSpeed)
        {
            // Estimated displacement for this step, derived from the rigidbody velocity.
            Vector2 offsetMove = body != null? ConvertVelocityToTransformOffset(body.velocity) : Vector2.zero;

            Vector2 leftFoot = footLeftPosition + position;
            Vector2 rightFoot = footRightPosition + position;
            // Only the foot on the facing side is shifted: forward by the x motion when speedMove
            // is positive, otherwise its y is reduced by the y motion.
            if (Direction.x < 0f)
            {
                if (speedMove > 0f)
                    leftFoot.x += offsetMove.x;
                else
                    leftFoot.y -= offsetMove.y;
            }
            else
            {
                if (speedMove > 0f)
                    rightFoot.x += offsetMove.x;
                else
                    rightFoot.y -= offsetMove.y;
            }

            Vector3 offsetTranslateLeft = Vector3.zero;
            Vector3 offsetTranslateRight = Vector3.zero;

            RaycastHit2D hitLeft, hitRight;
            // Lengthened by the vertical motion so a fast fall still reaches ground. Example:
            // rayDistance 0.2 and velocity y -10 give 0.25 + 0.1992 = 0.4492, which IsGround
            // stretches by a further 1.3.
            float rayDistanceMove = rayDistance * 1.25f + Mathf.Abs(offsetMove.y);
            // Foot y lowered by rayDistance; a hit y minus this value is the vertical translation
            // that lands the foot on the surface.
            float oyFootLeft = footLeftPosition.y + position.y - rayDistance;
            float oyFootRight = footRightPosition.y + position.y - rayDistance;
            bool isGroundLeft = IsGround(leftFoot, rightFoot, Vector2.left, offsetMove, rayDistanceMove, oyFootLeft, out hitLeft, ref offsetTranslateLeft);
            bool isGroundRight = IsGround(rightFoot, leftFoot, Vector2.right, offsetMove, rayDistanceMove, oyFootRight, out hitRight, ref offsetTranslateRight);

            // Elevator registration uses the raw foot hits, before any bend adjustment.
            SetLift(hitLeft, hitRight);

            if(hitLeft.collider != null)
                lastHitLeft = hitLeft.collider.gameObject;
            
            if(hitRight.collider != null)
                lastHitRight = hitRight.collider.gameObject;

            // With only one foot grounded and not jumping, CheckBend is tried from the grounded
            // foot toward the hanging one. If that finds nothing and the unit faces the hanging
            // foot, CheckUtmostBend is tried and the unit snaps to its hit, returning at once.
            if (isGroundLeft && !isGroundRight)
            {
                if(!isJumped)
                {
                    Vector2 rpos = rightFoot + new Vector2(0f, offsetMove.y);
                    if(!CheckBend(leftFoot, rpos, Vector2.right, rayDistance, hitLeft, ref offsetBendSpeed))
                    {
                        if(Direction.x > 0f && CheckUtmostBend(leftFoot, rightFoot, rayDistance, ref offsetBendSpeed, oyFootRight, ref hitRight, ref offsetTranslateRight))
                        {
                            return GroundAdjustToSurface(offsetTranslateRight, hitRight.point);
                        }
                    }
                }
                else
                {
                    offsetBendSpeed = Vector2.zero;
                }
            }
            else if (isGroundRight && !isGroundLeft)
            {
                if(!isJumped)
                {
                    Vector2 lpos = leftFoot + new Vector2(0f, offsetMove.y);
                    if(!CheckBend(rightFoot, lpos, Vector2.left, rayDistance, hitRight, ref offsetBendSpeed))
                    {
                        if(Direction.x < 0f && CheckUtmostBend(rightFoot, leftFoot, rayDistance, ref offsetBendSpeed, oyFootLeft, ref hitLeft, ref offsetTranslateLeft))
                        {
                            return GroundAdjustToSurface(offsetTranslateLeft, hitLeft.point);
                        }
                    }
                }
                else
                {
                    offsetBendSpeed = Vector2.zero;
                }
            }

            // No foot is grounded: a line runs from below the trailing foot to a point 10% short
            // of the leading foot, to catch a rising edge just ahead.
            if(!isGroundLeft && !isGroundRight && !isJumped)
            {
                if(Direction.x > 0f)
                {
                    Vector2 from = leftFoot + Vector2.down * rayDistance;
                    Vector2 to = rightFoot - (rightFoot - leftFoot) * 0.1f;
                    if(CheckUtmostBend(from, to, rayDistance, ref offsetBendSpeed, oyFootRight, ref hitRight, ref offsetTranslateRight))
                    {
                        return GroundAdjustToSurface(offsetTranslateRight, hitRight.point);
                    }
                }
                else
                {
                    Vector2 from = rightFoot + Vector2.down * rayDistance;
                    Vector2 to = leftFoot - (leftFoot - rightFoot) * 0.1f;
                    if(CheckUtmostBend(from, to, rayDistance, ref offsetBendSpeed, oyFootLeft, ref hitLeft, ref offsetTranslateLeft))
                    {
                        return GroundAdjustToSurface(offsetTranslateLeft, hitLeft.point);
                    }
                }
            }
          
            // Both feet are grounded, so the two vertical offsets are averaged; for example, 0.1
            // and 0.3 give 0.2. The front foot's hit point is passed along. A refused adjustment,
            // which happens while jumping, reports the unit as airborne.
            if(isGroundLeft && isGroundRight)
            {
                Vector2 offsetTranslate = Vector2.Lerp(offsetTranslateLeft, offsetTranslateRight, 0.5f);
                Vector2 hitPoint = Direction.x < 0f ? hitLeft.point : hitRight.point;
                if(!GroundAdjustToSurface(offsetTranslate, hitPoint))
                {
                    isGroundLeft = false;
                    isGroundRight = false;
                }
            }
            else if (isGroundLeft)
            {
                if(!GroundAdjustToSurface(offsetTranslateLeft, hitLeft.point))
                {
                    isGroundLeft = false;
                    isGroundRight = false;
                }
            }
            else if(isGroundRight)
            {
                if(!GroundAdjustToSurface(offsetTranslateRight, hitRight.point))
                {
                    isGroundLeft = false;
                    isGroundRight = false;
                }
            }

            return isGroundLeft || isGroundRight;
        }

        /// <summary>
        /// Runs the same two foot probes without shifting the feet, bend checks, snapping or
        /// lastHit updates, but still updates the elevator through SetLift.
        /// </summary>
        protected virtual bool CheckOnlyGround(Vector2 position, Vector2 footLeftPosition, Vector2 footRightPosition, float rayDistance)
        {
            Vector2 offsetMove = body != null? ConvertVelocityToTransformOffset(body.velocity) : Vector2.zero;

            Vector3 offsetTranslateLeft = Vector3.zero;
            Vector3 offsetTranslateRight = Vector3.zero;

            RaycastHit2D hitLeft, hitRight;
            float rayDistanceMove = rayDistance * 1.25f + Mathf.Abs(offsetMove.y);
            bool isGroundLeft = IsGround(footLeftPosition + position, footRightPosition + position, Vector2.left, offsetMove, rayDistanceMove, footLeftPosition.y + position.y - rayDistance, out hitLeft, ref offsetTranslateLeft);
            bool isGroundRight = IsGround(footRightPosition + position, footLeftPosition + position, Vector2.right, offsetMove, rayDistanceMove, footRightPosition.y + position.y - rayDistance, out hitRight, ref offsetTranslateRight);

            SetLift(hitLeft, hitRight);

            return isGroundLeft || isGroundRight;
        }

		/// <summary>
		/// Translate uses local space by default. The base ignores hitPoint and refuses while
		/// jumping, and callers then treat the unit as not grounded.
		/// </summary>
		protected virtual bool GroundAdjustToSurface(Vector2 offsetTranslate, Vector2 hitPoint)
		{
			if(!isJumped)
			{
                tform.Translate(offsetTranslate);
                return true;
			}

			return false;
		}


        // присутствует ли изгиб поверхности на пути
        private bool CheckBend(Vector2 footPosition, Vector2 footPositionSecond, Vector2 direction, float rayDistance, RaycastHit2D hitPoint, 
                               ref Vector2 offsetBendSpeed)
        {
            // Casts from the second foot diagonally down and back toward the grounded foot,
            // reaching 5 × rayDistance. offsetBendSpeed is zeroed first, so every false return
            // leaves it at zero.
            int mask = LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE;

            RaycastHit2D hit = Physics2D.Raycast(footPositionSecond, (Vector2.down + (direction * -1f)).normalized, rayDistance * 5f, mask);
            offsetBendSpeed = Vector2.zero;

            if (hit.collider != null)
            {
                Vector2 dir = (hit.point - hitPoint.point) * Direction.x;
                if (direction.x < 0f)
                    dir *= -1f;

                // A bend counts only when the line between the two hits is more than 30° from
                // straight down and more than 30° from straight up. The midpoint must also be
                // visible from the second foot, with any hit within 0.01 of it.
                float ang = Vector2.Angle(dir, Vector2.down);
                if (ang > 30f)
                {
                    Vector2 pt = Vector2.Lerp(hit.point, hitPoint.point, 0.5f);
                    RaycastHit2D newHit = Physics2D.Linecast(footPositionSecond, pt, mask);
                    if (newHit.collider == null || Vector2.Distance(pt, newHit.point) < 0.01f)
                    {
                        float angBend = Vector2.Angle((hit.point - hitPoint.point).normalized, Vector2.up);
                        if(angBend > 30f)
                        {
                            offsetBendSpeed = dir.normalized;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        // присутствует ли сгиб поверхности на пути
        private bool CheckUtmostBend(Vector2 fromPos, Vector2 toPos, float rayDistance, ref Vector2 offsetBendSpeed, 
                                     float footOffset, ref RaycastHit2D hitFoot, ref Vector3 offsetHitPosition)
        {
            // The first line runs from fromPos to rayDistance below toPos, and the second drops
            // from 2 units above toPos to the same end. The segment between the hits must rise, be
            // shorter than 0.35, and lie more than 30° from vertical. The second hit then replaces
            // hitFoot, and only the y of the offset is set.
            int mask = LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE;
            Vector2 dir = Vector2.down * rayDistance;
            RaycastHit2D hit = Physics2D.Linecast(fromPos, toPos + dir, mask);
            if (hit.collider != null)
            {
                RaycastHit2D hit2 = Physics2D.Linecast(toPos + Vector2.up * 2f, toPos + dir, mask);
                if (hit2.collider != null)
                {
                    Vector2 speed = (hit2.point - hit.point).normalized;
                    if (speed.y > 0f)
                    {
                        if (Vector2.Distance(hit.point, hit2.point) < 0.35f)
                        {
                            if (Vector2.Angle(Vector2.up, speed) > 30f)
                            {
                                offsetBendSpeed = speed.normalized;
                                hitFoot = hit2;
                                offsetHitPosition.y = hitFoot.point.y - footOffset;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private bool IsGround(Vector2 position, Vector2 secondPosition, Vector2 direction, Vector2 offsetPosition, float distance, float oyFoot, out RaycastHit2D hit, ref Vector3 offsetHitPosition)
        {
            // Casts down 1.3 × distance and takes the first hit in the returned order.
            int      mask = LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE;
            bool    isGround = false;

            hit = new RaycastHit2D();

            Vector2 end = position + (Vector2.down * distance * 1.3f);

            RaycastHit2D[] hits = Physics2D.LinecastAll(position, end, mask);
            if (hits != null)
            {
                // This probe runs from 0.5 above the foot down to 0.18 above it, so it finds a
                // collider the foot is already inside. When it finds one, hits on that collider
                // are skipped, and another collider is accepted only if a short probe below the
                // midpoint between the feet also hits.
                RaycastHit2D firstHit = Physics2D.Raycast(position + Vector2.up * 0.5f, Vector2.down, 0.32f, mask);
                for (int i = 0; i < hits.Length; i++)
                {
                    if (firstHit.collider != null)
                    {
                        if(firstHit.collider != hits[i].collider)
                        {
                            RaycastHit2D newHit = Physics2D.Raycast(Vector2.Lerp(position, secondPosition, 0.5f), Vector2.down, 0.32f, mask);
                            if (newHit.collider != null)
                            {
                                hit = hits[i];
                                isGround = true;

                                offsetHitPosition.y = hit.point.y - oyFoot;
                                break;
                            }
                        }
                    }
                    else
                    {
                        hit = hits[i];
                        isGround = true;

                        offsetHitPosition.y = hit.point.y - oyFoot;
                        break;
                    }
                }
            }

            return isGround;
        }

        public static Vector2 ConvertVelocityToTransformOffset(Vector2 velocity)
        {
            return velocity * BODY_SPEED_PROPORTION;
        }

        public static float ConvertVelocityToTransformOffset(float value)
        {
            return value * BODY_SPEED_PROPORTION;
        }

        public static Vector2 ConvertTransformToVelosity(Vector2 move)
        {
            return move * FORCE_PROPORTIAL;
        }

        public static float ConvertTransformOffsetToVelocity(float value)
        {
            return value * FORCE_PROPORTIAL;
        }

        /// <summary>
        /// Must run through StartCoroutine. It pulls the effect from the pool, waits hit.time
        /// seconds and then returns it to the pool.
        /// </summary>
        protected virtual IEnumerator ShowDie (HitDie hit)
        {
            GameObject currentDie = PoolManager.Instance.Pull(hit.exploObject, hit.position, hit.rotation);
			if(currentDie != null)
				CheckThrowSite (currentDie.transform, hit);
			
            yield return new WaitForSeconds(hit.time);

			if(currentDie != null)
            	PoolManager.Instance.Push(currentDie);
        }

        /// <summary>
        /// Unlike ShowDie, this creates a fresh instance instead of using the pool and relies on
        /// Destroy's delay to remove it after hit.time.
        /// </summary>
        protected void ShowDieInstant (HitDie hit)
        {
			GameObject currentDie = Instantiate (hit.exploObject, hit.position, hit.rotation);

			if (currentDie != null) 
			{
				CheckThrowSite (currentDie.transform, hit);
				Destroy (currentDie, hit.time);
			}
        }
	}
}
