using UnityEngine;
using Calretro.Game.Bullets.Helper;
using Calretro.Game.Hit;

namespace Calretro.Game.Bullets
{
	/// <summary>
	/// Flies straight each physics step and hits the first valid collider on its layers, then
	/// spawns an explosion and goes back to the pool. It also dies when its live time runs out.
	/// </summary>
	public class NormalBullet : BulletBase
	{
		public static readonly float CAST_DISTANCE = 10000f;
		public static readonly string BULLET_SPRITE = "bullets_0";

		/// <summary>
		/// Speed move is one unit for second
		/// </summary>
		[Tooltip("speed move is one unit for second")]
		public float speed = 5f;
		public float speedMin = 1f;
		/// <summary>
		/// Live time in seconds
		/// </summary>
		[Tooltip("live time in seconds")]
		public float liveTime = 2f;
		public float liveTimeMin = 1f;
		/// <summary>
		/// Numbers of the take energy units
		/// </summary>
		[Tooltip("numbers of take energy units")]
		public int power = 1;
		/// <summary>
		/// Radius of the collision detection with the environment
		/// </summary>
		[Tooltip("radius of the collision detection with the environment")]
		public float hitRay = 0.35f;
		/// <summary>
		/// inmpact energy to be transferred in to unit with rigidbody
		/// </summary>
		[Tooltip("impact energy to be transferred in to unit with rigidbody")]
		public float hitEnergy = 2f;
		/// <summary>
		/// it is prefab show when collision will be a ground
		/// </summary>
		[Tooltip("it is prefab show when collision will be a ground")]
		public GameObject explosionGround;
		/// <summary>
		/// it is a prefab show when collision will be a unit
		/// </summary>
		[Tooltip("it is a prefab show when collision will be a unit")]
		public GameObject explosionUnit;
		/// <summary>
		/// it is a prefab show when collision will be a something else like ground or unit
		/// </summary>
		[Tooltip("it is a prefab show when collision will be a something else like ground or unit")]
		public GameObject explosionElse;
		/// <summary>
		/// two types of impact - kinetic or explosive
		/// </summary>
		[Tooltip("two types of impact - kinetic or explosive")]
		public HitType hitType;
		/// <summary>
		/// Layers which will be interference
		/// </summary>
		[Tooltip("layers which will be interference")]
		public string[] layers;


		/// <summary>
		/// Local collision mask
		/// </summary>
		protected int layerCollision;
		/// <summary>
		/// Current live time
		/// </summary>
		protected float currentLiveTime;
		/// <summary>
		/// Current speed
		/// </summary>
		protected float currentSpeed;
		/// <summary>
		/// It is direction of bullet move
		/// </summary>
		protected Vector3 _direction;
		/// <summary>
		/// bullet sprite scale and rotate
		/// </summary>
		protected Transform _spriteScale;

		/// <summary>
		/// It is Direction of bullet move (x,y)
		/// </summary>
		/// <value>The direction.</value>
		public override Vector3 Direction {
			// Uses its own _direction field, and setting it also flips the sprite.
			set {
				_direction = value.normalized;
				SpriteScale = value;
			}
			get {
				return _direction;
			}
		}
		/// <summary>
		/// Sets the direction of bullet move and rotates the sprite to it.
		/// </summary>
		/// <value>The rotate to direction move.</value>
		public override Vector3 RotateToDirectionMove {
			set {
				// Direction must be set first, because it sets the flip that SpriteRotation reads.
				Direction = value;
				SpriteRotation = Direction;
			}
		}
		/// <summary>
		/// It is direction of bullet move (x,y)
		/// </summary>
		/// <value>The direction.</value>
		virtual protected Vector3 SpriteScale {
			set {
				// The sprite child is found by name BULLET_SPRITE once and then cached.
				if (_spriteScale == null)
					_spriteScale = transform.Find (BULLET_SPRITE);
				// Scale x is -1 for moves to the right and 1 otherwise, including x = 0.
				_spriteScale.localScale = new Vector3 (value.x > 0f ? -1f : 1f, 1f, 1f);
			}
		}
		/// <summary>
		/// It is direction of bullet move (x,y)
		/// </summary>
		/// <value>The direction.</value>
		virtual protected Vector3 SpriteRotation {
			set {
				if (_spriteScale == null)
					_spriteScale = transform.Find (BULLET_SPRITE);
				// Rotates from the way the flipped sprite faces (left when scale x is negative) to
				// the direction.
				_spriteScale.localRotation = Quaternion.FromToRotation (_spriteScale.localScale.x<0f? Vector3.left : Vector3.right, value);
			}
		}

		public override void OnEnable ()
		{
			base.OnEnable ();
			// Drawn again each time the bullet is pulled from the pool.
			currentLiveTime = Utils.RandomRange (liveTimeMin, liveTime);
			currentSpeed = Utils.RandomRange (speedMin, speed);
			// The screen-offset layer is always added, so teleport triggers are found whatever
			// layers are set.
			layerCollision = LayersManager.GetLayerMask (layers) | LayersManager.LAYER_MASK_SCREEN_OFFSET_BULLET;
		}


		/// <summary>
		/// Raises the draw gizmos event. Only in the editor events (debug)
		/// </summary>
		public override void OnDrawGizmos ()
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere (transform.position, hitRay);
			base.OnDrawGizmos ();
		}

		/// <summary>
		/// Update is called every fixed framerate frame, if the MonoBehaviour is enabled.
		/// </summary>
		public virtual void FixedUpdate ()
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step. For example, speed 5 at 0.02 s
			// moves 0.1 per step.
			Vector3 dSpeed = Direction * (currentSpeed * Time.deltaTime);
			// Checked before moving, so the bullet dies on the first step after its time went
			// below zero.
			if (currentLiveTime < 0) {
				// dead by live time
				if (explosionElse != null)
					PoolManager.Instance.Pull (explosionElse, transform.position, Quaternion.identity);
				PoolManager.Instance.Push (gameObject);
				return;
			}

			var hit = CheckCollision (dSpeed);
			// On a hit the bullet is already back in the pool, so it must not move or count time.
			if (CollisionTypeTest (hit, dSpeed)) {
				return;
			}
			currentLiveTime -= Time.deltaTime;
			tform.position += dSpeed;
			if (this is ManyDeathBullet) {
				Debug.LogFormat (" - {2} -- {0}, {1}", dSpeed, Direction, name);

			}
		}

		virtual protected bool CollisionTypeTest (BulletHit hit, Vector2 velocitySpeed) {
			if (hit != null) {
				// The ground prefab is used only for the ground layer when it is set. Every other
				// hit, including ground without that prefab, uses explosionUnit.
				if (explosionGround != null && hit.collider.gameObject.layer == LayersManager.LAYER_INDEX_GROUND) {
					PoolManager.Instance.Pull (explosionGround, hit.position, Quaternion.identity);
				} else if (explosionUnit != null) {
					PoolManager.Instance.Pull (explosionUnit, hit.position, Quaternion.identity);

				}
				// velocitySpeed is this step's displacement, not a speed per second.
				hit.collider.SendMessage ("OnHit", new HitMessage (velocitySpeed, hit.position, 
					power, gameObject, hitEnergy, hitType, WhoShoot), SendMessageOptions.DontRequireReceiver);
				PoolManager.Instance.Push (gameObject);
				return true;
			}
			return false;
		}

		virtual protected BulletHit CheckCollision (Vector2 dSpeed)
		{
			// The cast starts one hitRay behind the bullet, so a collider at its current spot is
			// also swept.
			Vector2 start = tform.position - Direction * hitRay;
		
			// A co-op shot keeps only the player-friendly layers; any other shot keeps only the
			// non-friendly ones.
			int maskLayerFriend = layerCollision & (isPlayersFriendly ? LayersManager.LAYER_MASK_PLAYER_FRIENDLY : LayersManager.LAYER_MASK_NO_PLAYER_FRIENDLY);
			Collider2D[] check = Physics2D.OverlapPointAll (tform.position, maskLayerFriend);

			if (check != null) {
				for (int i = 0, count = check.Length; i < count; i++) {
					// The first overlapped collider that is not the shooter wins. Its point is the
					// bullet's own position.
					if ((WhoShoot == null) || (check [i].gameObject != WhoShoot)) {
						return TypeImpact (check [i], check [i].transform, tform.position);
					}
				}
			}
				

			RaycastHit2D[] hits = Physics2D.CircleCastAll (start, hitRay, Direction, CAST_DISTANCE, maskLayerFriend);
			for (int i = 0, count = hits.Length; i < count; i++) {
				
				if (hits [i].collider != null) {
					// Only hits within 1.5 × (step + 2·hitRay) of the start count. With step 0.1
					// and hitRay 0.35 that is 1.2 units; farther hits wait for later steps.
					if (Vector2.Distance (start, hits [i].point) <= (dSpeed.magnitude + hitRay * 2) * 1.5f) {
						if (WhoShoot != null && hits [i].collider.gameObject == WhoShoot) {
							continue;
						}
						return TypeImpact (hits [i].collider, hits[i].transform, hits [i].point);
					}
				}
			}

			return null;
		}

		virtual protected BulletHit TypeImpact (Collider2D collider, Transform transform, Vector2 hitPoint) {
			// A ground or Box trigger takes OnHit, without the shooter, and the bullet flies on.
			if (collider.isTrigger) {
				if (transform.gameObject.layer == LayersManager.LAYER_INDEX_GROUND 
					|| transform.GetComponent<Calretro.Game.Units.Enemys.Box.Box> () != null) {
					transform.SendMessage ("OnHit", new HitMessage (Direction * (currentSpeed * Time.deltaTime), 
						hitPoint, power, gameObject, hitEnergy, hitType), SendMessageOptions.DontRequireReceiver);
					// Null is returned straight from CheckCollision, so no further colliders are
					// checked this step.
					return null;
				}
			}
			if (collider.isTrigger && collider.gameObject.layer == LayersManager.LAYER_INDEX_SCREEN_OFFSET_BULLET) {
				// A screen-offset trigger makes its parent's ScreenOffset teleport the bullet, and
				// the bullet flies on.
				transform.parent.GetComponent<Ground.ScreenOffset> ().OnTeleport (tform);
				return null;
			}
			return new BulletHit (collider, hitPoint);
		}
	}
}
