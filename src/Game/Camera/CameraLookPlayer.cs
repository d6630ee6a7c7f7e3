/*
 * Moves the camera each fixed step toward the average position of all tracked players, limited by
 * a ZoneLimitation and scaled by registered stop-moving zones. In LateUpdate it marks players
 * standing in the keep zones and grows or decays an upward offset from the tighten-up zone. Player
 * additions and removals requested through OnAddPlayer and OnRemovePlayer are queued and applied
 * at the end of LateUpdate. A teleport stores a target that the next DeltaMove snaps to.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Units.Player;
using Calretro.Game.Singleton;
using static Calretro.Game.Unit.UnitBase;
using Calretro.Game.ZoneLimit;

namespace Calretro.Game.Camera
{
	public class CameraLookPlayer : SingleTemp<CameraLookPlayer>
	{

		/// <summary>
		/// is current zone limit
		/// </summary>
		[Tooltip ("is current zone limit")]
		public ZoneLimitation zone;
		public KeepCameraZone keepZoneFirst;
		public KeepCameraZone keepZoneSecond;
		public TightenUpZone tightenUpZone;

		/// <summary>
		/// While set, FixedUpdate skips moving and only reports the current position to the zone as
		/// positionLockZone.
		/// </summary>
		public bool lockUpdateMove {
			get;
			set; 
		}



		/// <summary>
		/// Wraps a Guy with a cached transform and body; velocity reads zero for a dead guy, and
		/// lockZone writes straight into guy.oXLock.
		/// </summary>
		class Player
		{
			public Calretro.Game.Units.Player.Guy guy;
			public Transform tform;
			public Rigidbody2D body;
			public GameObject gameObject;

			public Player (Guy g)
			{
				guy = g;
				tform = guy.transform;
				body = guy.GetComponent<Rigidbody2D> ();
				gameObject = guy.gameObject;
			}

			public SideDirect? lockZone {
				set {
					guy.oXLock = value;
				}
				get {
					return guy.oXLock;
				}
			}

			public Vector3 velocity {
				get {
					return guy.isDie ? Vector3.zero : (Vector3)body.velocity;
				}
			}
		}

		#region buffers

		List<ClamZone> clampZones = new List<ClamZone> ();
		List<Player> allPlayers = new List<Player> ();

		LinkedList<Player> allRemovePlayers = new LinkedList<Player> ();

		LinkedList<Player> allAddPlayers = new LinkedList<Player> ();
		bool isRemovePlayers, isAddPlayers;
	


		#endregion

		/// <summary>
		/// Applies at most one queue per call: pending removals go first, and queued additions wait
		/// for a later call with no removals pending.
		/// </summary>
		void ClearAndAddPlayers ()
		{
			if (isRemovePlayers) {
				isRemovePlayers = false;
				foreach (var item in allRemovePlayers) {
					allPlayers.Remove (item);
				}
				allRemovePlayers.Clear ();

			} else if (isAddPlayers) {
				isAddPlayers = false;
				foreach (var item in allAddPlayers) {
					allPlayers.Add (item);
				}
				allAddPlayers.Clear ();
			}
		}

		public void OnDrawGizmos ()
		{
			Gizmos.color = Color.blue;
			var calcCamZ = transform.position - Vector3.back * 2;
			if (keepZoneFirst != null) {
				Gizmos.DrawWireCube (calcCamZ + (Vector3)keepZoneFirst.center, keepZoneFirst.size);
			}
			if (keepZoneSecond != null) {
				Gizmos.DrawWireCube (calcCamZ + (Vector3)keepZoneSecond.center, keepZoneSecond.size);
			}
			Gizmos.color = Color.red;
			if (tightenUpZone != null) {
				Gizmos.DrawWireCube (calcCamZ + (Vector3)tightenUpZone.center, tightenUpZone.size);
			}
		}

		public void OnNewPlayerAdd (Guy guy)
		{
			var p = new Player (guy);
			allPlayers.Add (p);
		}

		/// <summary>
		/// Raises the add player event.
		/// </summary>
		/// <param name="guy">Guy.</param>
		public void OnAddPlayer (Guy guy)
		{
			// If the guy is still waiting for removal, that removal is cancelled instead; the
			// remove flag stays set only if other removals remain queued, since Count is read
			// before the Remove.
			Player p = null;
			foreach (var item in allRemovePlayers) {
				if (item.guy == guy) {
					isRemovePlayers = allRemovePlayers.Count > 1;
					p = item;
					break;
				}
			}
			if (p == null) {
				p = new Player (guy);
			} else {
				allRemovePlayers.Remove (p);
				return;
			}
			allAddPlayers.AddLast (p);
			isAddPlayers = true;

		}

		/// <summary>
		/// Raises the remove player event.
		/// </summary>
		/// <param name="guy">Guy.</param>
		public void OnRemovePlayer (Guy guy)
		{
			var player = allPlayers.Find ((g) => {
				return g.guy == guy;
			});
			if (player != null) { 
				allRemovePlayers.AddLast (player);
				isRemovePlayers = true;

			}
		}

		/// <summary>
		/// Moves the camera to the given position
		/// </summary>
		/// <param name="position">new camera position</param>
		public void OnTeleportPosition (Vector2 position, string limitName)
		{
			var distance = position - (Vector2)transform.position;
			transform.Translate (distance);
			zone.OnTeleport (position, limitName);
			teleportedPosition = (Vector3)position;
		}


		public override void Awake ()
		{

			base.Awake ();
			tform = transform;
			backupZPosition = tform.position;
			// Keeps only the camera's z, so targets built from the players' x and y keep the
			// camera's depth.
			backupZPosition.x = backupZPosition.y = 0;
			zone.SetCameraLook (this);
			
		}

		#region Private functions

		/// <summary>
		/// Averages positions and velocities over all players, dead ones included in the position
		/// average; players at x 0 and 4 give a center x of 2. The step is 9.5% of the remaining
		/// offset plus 1% of the average velocity, so a target 10 units away with players at rest
		/// gives 0.95 units. Stop zones then scale the step and the zone clamps it; the result is
		/// zero when nobody is alive.
		/// </summary>
		private Vector3 DeltaMove ()
		{
			if (allPlayers.Count > 0) {
				var center = allPlayers [0].tform.position;
				var vel = allPlayers [0].velocity;
				bool haveAlive = allPlayers [0].guy.isDie ? false : true;
				for (int i = 1; i < allPlayers.Count; i++) {
					center += allPlayers [i].tform.position;
					vel += allPlayers [i].velocity;
					haveAlive = allPlayers [i].guy.isDie ? haveAlive : true; 
				}
				center /= allPlayers.Count;
				vel /= allPlayers.Count;
				center.y += tightenUp;
				var currentPosition = tform.position;
				// A pending teleport is applied once, by placing the camera at that point plus the
				// saved z, and is then cleared.
				if (teleportedPosition.HasValue && Vector2.Distance(currentPosition, teleportedPosition.Value) > 0f) {
					tform.Translate (Vector3.zero);
					currentPosition = teleportedPosition.Value + backupZPosition;
					tform.position = currentPosition;
					teleportedPosition = null;
				}
					
				if (haveAlive) {
					var targetPosition = center + backupZPosition;
					Vector3 toTarget = targetPosition + zone.DisplacementCamera (currentPosition) - currentPosition;
					Vector3 move = toTarget * 0.095f + vel * 0.01f;
					move = zone.Clamp (ApplyClampZones (move));
		
					return move;
				}
				return Vector3.zero;
			}
			return Vector3.zero;
		}

		#endregion

		#region Clamp zone - stop moving 

		public void AddClampZone (StopMovingZone zone)
		{
			// A zone already registered is ignored; a factor of 0 stops that axis and 1 leaves it
			// free.
			if (!clampZones.Exists ((x) => {
				return x.zone == zone;
			})) {

				clampZones.Add (new ClamZone (zone, zone.stopOx ? 0f : 1f, zone.stopOy ? 0f : 1f));
			}
		}

		public void ReleaseClampZone (StopMovingZone zone)
		{
			var clamp = clampZones.Find ((x) => {
				return x.zone == zone;
			});
			if (clamp != null) {
				clampZones.Remove (clamp);
			}
		}

		/// <summary>
		/// Multiplies the factors of every active zone, so a single zone with stopOx set zeroes the
		/// x step for as long as it stays registered.
		/// </summary>
		private Vector2 ApplyClampZones (Vector2 move)
		{
			var x = 1f;
			var y = 1f;
			foreach (var item in clampZones) {
				Debug.DrawRay (item.zone.transform.position, Vector3.up * 3, Color.red);
				x *= item.x;
				y *= item.y;
			}
			move.x *= x;
			move.y *= y;
			return move;
		}

		#endregion

		float tightenUp;



		public void FixedUpdate ()
		{
			if (allPlayers.Count < 1)
				return;
			
			if (lockUpdateMove) {
				zone.positionLockZone = tform.position;
				return;
			}
			tform.Translate (DeltaMove ());


		}

		public void LateUpdate ()
		{
			var currentPosition = transform.position + (Vector3)keepZoneFirst.center;
			var sizeZone = (Vector3)(keepZoneFirst.size * 0.5f);
			Collider2D[] result = null;
			Player playerTemp = null;

			// Locks are cleared every frame and rebuilt from the zones; a player inside both keep
			// zones ends up with keepZoneSecond's direction.
			for (int i = 0, imax = allPlayers.Count; i < imax; i++) {
				allPlayers [i].lockZone = null;
			}
			// A zone under about 0.01 units in size is treated as switched off.
			if (keepZoneFirst.size.magnitude > 0.01f) {
				result = Physics2D.OverlapAreaAll (currentPosition - sizeZone, currentPosition + sizeZone, LayersManager.LAYER_MASK_PLAYER);
				foreach (var item in result) {
					
					playerTemp = allPlayers.Find ((p) => {
						return p.gameObject == item.gameObject;
					});
					if (playerTemp != null) {
						playerTemp.lockZone = keepZoneFirst.dirLock;
					}
				}
			}
				
			currentPosition = transform.position + (Vector3)keepZoneSecond.center;
			sizeZone = (Vector3)(keepZoneSecond.size * 0.5f);

			if (keepZoneSecond.size.magnitude > 0.01f) {
				result = Physics2D.OverlapAreaAll (currentPosition - sizeZone, currentPosition + sizeZone, LayersManager.LAYER_MASK_PLAYER);
				foreach (var item in result) {
				
					playerTemp = allPlayers.Find ((p) => {
						return p.gameObject == item.gameObject;
					});
					if (playerTemp != null) {
						playerTemp.lockZone = keepZoneSecond.dirLock;
					}
				}
			}


			currentPosition = transform.position + (Vector3)tightenUpZone.center;
			sizeZone = (Vector3)(tightenUpZone.size * 0.5f);
			result = tightenUpZone.size.magnitude > 0.01f ?
			Physics2D.OverlapAreaAll (currentPosition - sizeZone, currentPosition + sizeZone, LayersManager.LAYER_MASK_PLAYER)
			: null;
			// While any player is inside the tighten-up zone, the offset grows by 2.1 units per
			// second; otherwise it shrinks by 2% per frame. DeltaMove raises the target height by
			// this offset.
			tightenUp = result != null && result.Length > 0 ? tightenUp += 2.1f * Time.deltaTime : tightenUp * 0.98f;

			// Queued player changes are applied last, after this frame's lock pass.
			ClearAndAddPlayers ();
		}

		#region LOCKs

		[System.Serializable]
		public class KeepCameraZone
		{
			public Vector2 center;
			public Vector2 size;
			public SideDirect dirLock;
		}

		[System.Serializable]
		public class TightenUpZone
		{
			public Vector2 center;
			public Vector2 size;
		}

		Vector3 backupZPosition;
		Transform tform;
		Vector3? teleportedPosition;

		#endregion
	}
}
