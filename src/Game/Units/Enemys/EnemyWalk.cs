/*
 * Enemies get ground walking from this. Each FixedUpdate checks footing through two foot
 * transforms and turns gravity off while grounded. It stops horizontal motion when a box cast
 * ahead hits ground, units or walk-driver colliders, and applies any pending one-shot jump.
 * Subclass states only set speedMove and Direction, and FixedUpdate turns those into body
 * velocity. Facing is mirrored on a child named "sprite" through two fixed scale vectors. Awake
 * caches the feet, animator and gravity scale that FixedUpdate depends on.
 */
using UnityEngine;
using Calretro.Game.Anim;

namespace Calretro.Game.Units.Enemys {
	public abstract class EnemyWalk: EnemyTargets {
		/// <summary>
		/// Facing left uses a positive x scale and facing right a negative one, both at double
		/// size.
		/// </summary>
		public static readonly Vector3 SPRITE_SCALE_LEFT = new Vector3(2f, 2f, 1f);
		public static readonly Vector3 SPRITE_SCALE_RIGHT = new Vector3(-2f, 2f, 1f);
		[Tooltip("radius for ground ray")]
		public float footDistance = .5f;
		public float moveSpeed = .5f;
		public float waitForTargetTime = 2f;
		public bool isRandomlyMoveSpeed = true;

		protected float speedMove;
		protected Vector2 currentVelocity;
		protected AnimSprite anim;
		private float saveGravityScale;
		protected Transform footLeft;
		protected Transform footRight;
		private GameObject currentObstacleUnit;
		protected Transform _sprite;
		private Vector2 _jumpVelocity = Vector2.zero;

		//accessors

		public override Vector3 Direction {
			get { return base.Direction; }
			set {
				// Values on the same side as the current direction are ignored, so the sprite is
				// rescaled only on a real turn; a value with x of zero passes through and selects
				// the right-facing scale.
				if ((Direction.x < 0 && value.x < 0) || (Direction.x > 0 && value.x > 0)) {
					return;
				}
				base.Direction = value;
				SpriteScale = value;
			}
		}
		public virtual GameObject groundOrUnitsInObstacleZone {
			get { return currentObstacleUnit; }
		}
		protected virtual Vector3 SpriteScale {
			set { Sprite.localScale = value.x < 0 ? SPRITE_SCALE_LEFT : SPRITE_SCALE_RIGHT; }
		}

		protected virtual Transform Sprite {
			get {
				if (!_sprite) {
					_sprite = transform.Find("sprite");
				}
				return _sprite;
			}
		}
		protected virtual GameObject obstacleZoneUnit {
			get {
				// The cast starts half a zone width behind obstaclePosition (opposite Direction)
				// and sweeps one zone width forward with a box half the zone size. Example: size.x
				// 1, Direction.x 1 starts 0.5 left of the zone center and sweeps 1 unit right.
				float offsetX = obstacleZone.size.x * (-0.5f * Direction.x);
				float distance = Mathf.Abs(obstacleZone.size.x);
				Vector2 pos = obstaclePosition + new Vector2(offsetX, 0);
				RaycastHit2D hit = Physics2D.BoxCast(pos, obstacleZone.size * .5f, 0, Direction, distance, LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_WALK_DRIVER | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
				if (hit.collider) {
					return hit.collider.gameObject;
				}
				return null;
			}
		}
		public override Vector2 jumpVelocity {
			// Reading consumes the value: the getter returns the stored jump and resets it to
			// zero, so FixedUpdate applies each jump only once.
			get {
				Vector2 fixJump = _jumpVelocity;
				_jumpVelocity = Vector2.zero;
				return fixJump;
			}
			set {
				_jumpVelocity = value;
				if (_jumpVelocity.y > 0) {
					isJumped = true;
				}
			}
		}

		public virtual bool isGroundOrUnitInObstacleZone {
			get { return currentObstacleUnit != null; }
		}
		/// <summary>
		/// Any obstacle outside the ground, walk-driver and ground-no-edge layers counts as
		/// destroyable; isGroundInObstacleUnit below does not count walk-driver as ground.
		/// </summary>
		public virtual bool isDestroyableObstacleUnit {
			get {
				if (currentObstacleUnit != null) {
					int layer = currentObstacleUnit.layer;
					return layer != LayersManager.LAYER_INDEX_GROUND && layer != LayersManager.LAYER_INDEX_WALK_DRIVER && layer != LayersManager.LAYER_INDEX_GROUND_NO_EDGE;
				} else {
					return false;
				}
			}
		}
		public virtual bool isGroundInObstacleUnit {
			get {
				if (currentObstacleUnit != null) {
					int layer = currentObstacleUnit.layer;
					return layer == LayersManager.LAYER_INDEX_GROUND || layer == LayersManager.LAYER_INDEX_GROUND_NO_EDGE;
				} else {
					return false;
				}
			}
		}
		public float randomMoveSpeed {
			// Adds a Utils.RandomRange offset between -10% and +10% of moveSpeed; with moveSpeed
			// 0.5 the bounds are 0.45 and 0.55.
			get { return (isRandomlyMoveSpeed) ? Utils.RandomRange(-moveSpeed * 0.1f, moveSpeed * 0.1f) + moveSpeed : moveSpeed; }
		}

		//unity

		public virtual void OnValidate() {
			// Flips the sprite's x scale sign so it can be compared with Direction.x: the left
			// scale +2 becomes -2, which matches a negative (left) direction, and the method
			// returns early.
			float spriteScale = Sprite.localScale.x * -1;
			float direct = Direction.x;
			if ((spriteScale < 0 && direct < 0) || (spriteScale > 0 && direct > 0)) {
				return;
			}
			SpriteScale = direction == SideDirect.left ? Vector3.left : Vector3.right;
		}
		public override void OnEnable() {
			base.OnEnable();
			// Clears grounding on enable so the next FixedUpdate must detect ground again before
			// gravity is switched off.
			IsGrounded = false;
		}
		public override void Awake() {
			base.Awake();
			// Stores the prefab gravity before FixedUpdate can zero it, so it can be restored
			// whenever the unit is airborne.
			saveGravityScale = body.gravityScale;
			tform = transform;
			footLeft = tform.Find("footLeft");
			footRight = tform.Find("footRight");
			anim = GetComponent<AnimSprite>();
		}
		public virtual void FixedUpdate() {
			Vector2 fixedPos = Vector2.zero;
			Vector2 pos = tform.position;
			currentVelocity = velocity;
			IsGrounded = CheckGround(pos, footLeft.localPosition, footRight.localPosition, footDistance, speedMove, ref fixedPos);
			// While grounded, vertical velocity and gravity are zeroed so the unit neither sinks
			// nor drifts down slopes.
			if (IsGrounded) {
				currentVelocity.y = 0;
				body.gravityScale = 0;
			} else {
				body.gravityScale = saveGravityScale;
			}
			// Cached once per physics step; isGroundOrUnitInObstacleZone,
			// isDestroyableObstacleUnit and the turn methods read this cached value.
			currentObstacleUnit = obstacleZoneUnit;
			if (currentObstacleUnit == null) {
				currentVelocity.x = speedMove * Direction.x;
			} else {
				currentVelocity.x = 0;
			}
			//jump
			Vector2 jv = jumpVelocity;
			// A pending jump with y above 0.01 replaces the whole velocity for this step;
			// otherwise isJumped simply tracks whether the unit is still moving up.
			if (jv.y > .01f) {
				velocity = jv;
			} else {
				velocity = currentVelocity;
				isJumped = currentVelocity.y > 0;
			}
		}
		public virtual void TurnAround() {
			// Also stops the unit; an x of zero turns it left.
			Direction = Direction.x < 0 ? Vector3.right : Vector3.left;
			speedMove = 0;
		}
		public virtual void TurnAroundFromObstacle() {
			if (currentObstacleUnit != null) {
				// Faces away from the cached obstacle: an obstacle to the right (negative
				// difference) makes the enemy face left.
				Direction = tform.position.x - currentObstacleUnit.transform.position.x < 0 ? Vector3.left : Vector3.right;
			}
		}
		public virtual void TurnAroundToDirection(Vector2 position) {
			// Stops the unit and faces it away from position, the same rule as
			// TurnAroundFromObstacle.
			speedMove = 0;
			Direction = tform.position.x - position.x < 0 ? Vector3.left : Vector3.right;
		}
	}
}
