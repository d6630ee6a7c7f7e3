/*
 * Enemies use this to scan for a living player inside a rectangular or circular detection area.
 * They also use a smaller obstacle zone, placed in front, to tell when that player is close enough
 * to act on. LateUpdate runs CheckDetectionArea at most once every TIME_ON_DETECTION seconds. That
 * scan collects player-layer colliders, keeps the nearest living one (optionally only with a clear
 * line past ground), and stores it in guyOnDetectionArea. Each hit pushes the wait-little deadline
 * forward, so isTimeToWaitLittle stays true for TIME_FOR_WAIT_LITTLE seconds after the last
 * sighting. The facing queries and DirectToGuy all read that stored transform.
 */
using UnityEngine;
using Calretro.Game.Unit;
using Calretro.Game.Hit;
using Calretro.Game.Anim;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys {
	public abstract class EnemyTargets: EnemyDieDirect {
		public static readonly float TIME_FOR_WAIT_LITTLE = 1.5f;
		protected static readonly float TIME_ON_DETECTION = 0.1f;
		[System.Serializable]
		public struct ObstacleZone {
			public Vector2 size;
			public Vector2 center;
			public ObstacleZone(Vector2 s, Vector2 c) {
				size = s;
				center = c;
			}
		}
		[Tooltip("it is range did we see anything")]
		public float range = 8f;
		[Tooltip("it is width for rect area")]
		public float width = 1f;
		public Vector2 areaCenter = Vector2.zero;
		public bool rectArea = true;
		public bool twoSides = true;
		public bool eyesExcludeGround = true;
		public ObstacleZone obstacleZone = new ObstacleZone(Vector2.one, new Vector2(-1, 0));
		protected float currentTimeOnDetection = 0f;
		private float _timeToWaitLittle = 0f;

		protected Transform guyOnDetectionArea { get; set; }
		protected virtual Vector2 obstaclePosition {
			get {
				// faceFront is true when the sign of the configured center.x already matches the
				// current facing; otherwise x is mirrored so the zone follows the enemy when it
				// turns. Example: center (-1,0) while facing right gives an offset of (+1,0).
				bool faceFront = (obstacleZone.center.x < 0 && direction == SideDirect.left) || (obstacleZone.center.x > 0 && direction == SideDirect.right);
				Vector2 obstacleCenter = new Vector2(obstacleZone.center.x * ((faceFront) ? 1 : -1), obstacleZone.center.y);
				return (obstacleCenter + (Vector2)transform.position);
			}
		}
		protected virtual Vector2 obstaclePositionLeft {
			get {
				// Ignores facing and always places the zone on the negative-x side at |center.x|;
				// the right variant below mirrors this to positive x.
				Vector2 obstacleCenter = new Vector2(-Mathf.Abs(obstacleZone.center.x), obstacleZone.center.y);
				return (obstacleCenter + (Vector2)transform.position);
			}
		}
		protected virtual Vector2 obstaclePositionRight {
			get {
				Vector2 obstacleCenter = new Vector2(Mathf.Abs(obstacleZone.center.x), obstacleZone.center.y);
				return (obstacleCenter + (Vector2)transform.position);
			}
		}

		/// <summary>
		/// Compares only x against the obstacle zone's horizontal span; height is ignored. Example:
		/// zone x at 4 with size.x 1 gives true for a guy with x from 3.5 to 4.5.
		/// </summary>
		public virtual bool IsGuyInFront {
			get {
				Transform guy = guyOnDetectionArea;
				if (guy == null) {
					return false;
				} else {
					float posX = obstaclePosition.x;
					float obstLeft = posX - obstacleZone.size.x * .5f;
					float obstRight = posX + obstacleZone.size.x * .5f;
					float guyX = guy.transform.position.x;
					return guyX >= obstLeft && guyX <= obstRight;
				}
			}
		}
		public bool isGuyOnDetectionArea {
			get { return guyOnDetectionArea != null; }
		}
		/// <summary>
		/// True when the guy's x offset has the same sign as Direction.x; a guy at exactly the same
		/// x gives false.
		/// </summary>
		public virtual bool isGuyFron {
			get {
				Transform guy = guyOnDetectionArea;
				if (guy == null) {
					return false;
				} else {
					float dir = Direction.x;
					float dis = guy.transform.position.x - tform.position.x;
					return (dis < 0 && dir < 0) || (dis > 0 && dir > 0);
				}
			}
		}
		/// <summary>
		/// Uses its own physics overlap instead of guyOnDetectionArea, so it can be true even when
		/// the last scan stored no guy.
		/// </summary>
		public virtual bool isGuyInObstacleZone {
			get {
				Vector2 pos = obstaclePosition;
				return Physics2D.OverlapArea(pos + obstacleZone.size * -.5f, pos + obstacleZone.size * .5f, LayersManager.LAYER_MASK_PLAYER) != null;
			}
		}
		public bool isTimeToWaitLittle {
			get { return Time.time <= _timeToWaitLittle; }
			// Assigning true only moves the deadline forward and assigning false does nothing, so
			// the waiting window ends only by time passing.
			protected set {
				if (value) {
					_timeToWaitLittle = Time.time + TIME_FOR_WAIT_LITTLE;
				}
			}
		}

		public virtual void OnDrawGizmos() {
			Gizmos.color = Color.blue;
			if (rectArea) {
				// Drawn at twice range and width because GetGuysOnDetectionArea uses them as half
				// extents.
				Gizmos.DrawWireCube(transform.position + (Vector3)areaCenter, new Vector3(range * 2f, width * 2f));
			} else {
				Gizmos.DrawWireSphere(transform.position + (Vector3)areaCenter, range);
			}
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(obstaclePosition, obstacleZone.size);
		}
		public virtual void LateUpdate() {
			// Throttles the physics scan; with TIME_ON_DETECTION 0.1 the detection target
			// refreshes about ten times a second, not every frame.
			if (currentTimeOnDetection < Time.time) {
				currentTimeOnDetection = Time.time + TIME_ON_DETECTION;
				CheckDetectionArea();
			}
		}

		public virtual void DirectToGuy() {
			DirectToCurrentGuy(guyOnDetectionArea);
		}
		/// <summary>
		/// Returns true only if the call actually changed Direction.x, i.e. the enemy turned toward
		/// the guy.
		/// </summary>
		public virtual bool TryDirectToGuy() {
			float dir = Direction.x;
			DirectToCurrentGuy(guyOnDetectionArea);
			return (Direction.x - dir != 0);
		}
		public virtual void DirectToCurrentGuy(Transform guy) {
			// With no guy nothing changes; an x offset of exactly zero counts as right, and
			// Direction is assigned only when the side differs.
			if (guy) {
				Vector3 dir = guy.position - tform.position;
				SideDirect nextSide = (dir.x < 0) ? SideDirect.left : SideDirect.right;
				if (nextSide != direction) {
					Direction = dir;
				}
			}
		}

		protected virtual void CheckDetectionArea() {
			Vector2 positionArea = (Vector2)tform.position + areaCenter;
			Collider2D[] players = GetGuysOnDetectionArea(positionArea);
			guyOnDetectionArea = GetGuyOnDetection(positionArea, players);
			if (guyOnDetectionArea != null) {
				isTimeToWaitLittle = true;
			}
		}

		protected virtual Collider2D[] GetGuysOnDetectionArea(Vector2 positionArea) {
			Collider2D[] players = null;
			if (rectArea) {
				// range and width are half extents here, so the area is 2*range wide and 2*width
				// tall around positionArea.
				Vector2 wh = new Vector2(range, width);
				players = Physics2D.OverlapAreaAll(positionArea - wh, positionArea + wh, LayersManager.LAYER_MASK_PLAYER);
			} else {
				players = Physics2D.OverlapCircleAll(positionArea, range, LayersManager.LAYER_MASK_PLAYER);
			}
			return players;
		}
		/// <summary>
		/// Keeps the collider closest to positionArea among those carrying a living Guy; returns
		/// null for a null or empty array or when none qualify.
		/// </summary>
		protected virtual Transform GetGuyOnDetection(Vector2 positionArea, Collider2D[] resGuys) {
			if (resGuys == null) {
				return null;
			}
			Transform resTransform = null;
			Guy guy = null;
			for (int i = 0, il = resGuys.Length; i < il; i++) {
				guy = resGuys[i].GetComponent<Guy>();
				if (guy == null || guy.isDie) {
					continue;
				}
				// Only strictly farther candidates are skipped, so on an equal distance the later
				// collider can replace the earlier one.
				if (resTransform != null && Vector2.Distance(resGuys[i].transform.position, positionArea) > Vector2.Distance(resTransform.position, positionArea)) {
					continue;
				}
				if (eyesExcludeGround) {
					// The line from the guy to the area center must hit no ground, or only a
					// trigger; otherwise the previous best stays, even though this candidate was
					// closer.
					RaycastHit2D hit = Physics2D.Linecast(resGuys[i].transform.position, positionArea, LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
					resTransform = (hit.collider == null || hit.collider.isTrigger) ? resGuys[i].transform : resTransform;
				} else {
					resTransform = resGuys[i].transform;
				}
			}
			return resTransform;
		}
	}
}
