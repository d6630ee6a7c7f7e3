/*
 * A walking enemy gets two configurable boxes placed relative to itself, checked in order, with
 * the second used only when the first holds no player. The overriding LateUpdate keeps the base
 * throttle. It refreshes the detection target while excluding players found in the active box, and
 * tracks the nearest player in that box in currentGuyInAboveArea. A new above target is picked up
 * only during the wait-little window. Once held, it is refreshed on every scan until the box
 * empties. WatchWhereMoveInAbove turns the enemy toward that player when it nears the box edge.
 */
using UnityEngine;
using Calretro.Game.Anim;
using System.Collections.Generic;

namespace Calretro.Game.Units.Enemys {
	public abstract class EnemyWalkAndAbove: EnemyWalk {
		[System.Serializable]
		public struct AboveArea {
			public Vector2 center;
			public Vector2 size;
		}
		public static readonly float TIME_FOR_JUST_A_MOMENT_AT_ABOVE_END = 1f;
		public AboveArea aboveArea;
		public AboveArea aboveAreaSecond;
		public float walkSpeedInAbove = 1f;

		protected Transform currentGuyInAboveArea;
		private float aboveTimeChangeDir = -1;
		private AboveArea? currentAboveArea = null;

		//accessors

		protected virtual Collider2D[] guysInAboveArea {
			get {
				// Sizes are halved to serve as half extents for OverlapAreaAll.
				Vector2 
					size = aboveArea.size * .5f,
					areaPosition = (Vector2)tform.position + aboveArea.center;
				Collider2D[] guysInAbove = Physics2D.OverlapAreaAll(areaPosition - size, areaPosition + size, LayersManager.LAYER_MASK_PLAYER);
				if (guysInAbove != null && guysInAbove.Length > 0) {
					currentAboveArea = aboveArea;
				} else {
					size = aboveAreaSecond.size * .5f;
					areaPosition = (Vector2)tform.position + aboveAreaSecond.center;
					// Reading this getter also sets currentAboveArea to the box last checked, the
					// second one even when it is empty too, so after the first read it always
					// holds a value.
					currentAboveArea = aboveAreaSecond;
					guysInAbove = Physics2D.OverlapAreaAll(areaPosition - size, areaPosition + size, LayersManager.LAYER_MASK_PLAYER);
				}
				return guysInAbove;
			}
		}
		public bool isGuyInAboveArea {
			get { return (currentGuyInAboveArea != null); }
		}
		public bool isJustAMomentAtAboveEnd {
			// aboveTimeChangeDir is reset to -1, which keeps this false once game time is above
			// zero; it is true only within one second after a turn.
			get { return (Time.time - aboveTimeChangeDir <= TIME_FOR_JUST_A_MOMENT_AT_ABOVE_END); }
		}
		public virtual float randomMoveSpeedAbove {
			// Like randomMoveSpeed but with a spread of 15% around walkSpeedInAbove.
			get { return (isRandomlyMoveSpeed) ? Utils.RandomRange(-walkSpeedInAbove * .15f, walkSpeedInAbove * .15f) + walkSpeedInAbove : walkSpeedInAbove; }
		}

		//unity

		public override void LateUpdate() {
			if (currentTimeOnDetection < Time.time) {
				currentTimeOnDetection = Time.time + TIME_ON_DETECTION;
				// Read once per scan so the above box, currentAboveArea and the detection
				// exclusion all use the same result.
				Collider2D[] guysInAbove = guysInAboveArea;
				CheckDetectionArea(guysInAbove);
				// With no current above target, one is only taken while isTimeToWaitLittle is
				// true, i.e. shortly after the player was in the detection area.
				if (currentGuyInAboveArea == null) {
					if (isTimeToWaitLittle) {
						if (guysInAbove != null && guysInAbove.Length > 0) {
							// currentAboveArea.Value is set by the guysInAboveArea read just
							// above, so it is never empty here.
							currentGuyInAboveArea = GetNearestPlayer(guysInAbove, (Vector2)tform.position + currentAboveArea.Value.center);
						} else {
							currentGuyInAboveArea = null;
						}
					}
				} else {
					if (guysInAbove != null && guysInAbove.Length > 0) {
						currentGuyInAboveArea = GetNearestPlayer(guysInAbove, (Vector2)tform.position + currentAboveArea.Value.center);
					} else {
						currentGuyInAboveArea = null;
					}
				}
			}
		}

		public virtual void WatchWhereMoveInAbove() {
			if (currentGuyInAboveArea != null) {
				// dir is the guy's x distance from the active box's center, not from the enemy.
				float dir = currentGuyInAboveArea.position.x - (tform.position.x + currentAboveArea.Value.center.x);
				float halfSize = currentAboveArea.Value.size.x * .5f;
				// The enemy turns only when the guy is at least 80% of the half width from the
				// center. Example: size.x 4 gives a threshold of 1.6.
				if (Mathf.Abs(dir) >= halfSize * .8f) {
					Direction = new Vector3(dir, 0);
					aboveTimeChangeDir = Time.time;
					return;
				}
			}
			aboveTimeChangeDir = -1;
		}

		/// <summary>
		/// Calls DestroyMe once, then holds speed at zero on every later tick and never finishes.
		/// </summary>
		public virtual IEnumerator<bool> Dead() {
			DestroyMe();
			while (true) {
				speedMove = 0;
				yield return true;
			}
		}

		//methods

		protected virtual void CheckDetectionArea(Collider2D[] guysInAbove) {
			Vector2 positionArea = (Vector2)tform.position + areaCenter;
			Collider2D[] players = GetGuysOnDetectionArea(positionArea);
			if (guysInAbove != null && guysInAbove.Length > 0) {
				// Players standing in the above box are removed first, so the same player is not
				// both chased and tracked from the box.
				guyOnDetectionArea = GetGuyOnDetection(positionArea, FindDetectionAndAbove(guysInAbove, players));
			} else {
				guyOnDetectionArea = GetGuyOnDetection(positionArea, players);
			}
			if (guyOnDetectionArea != null) {
				isTimeToWaitLittle = true;
			}
		}
		/// <summary>
		/// Unlike GetGuyOnDetection it does no Guy or death check; callers pass it only non-empty
		/// arrays, and on an equal distance a later collider can win.
		/// </summary>
		protected virtual Transform GetNearestPlayer(Collider2D[] players, Vector2 areaPosition) {
			//find player
			Transform resTransform = null;
			for (int i = 0, il = players.Length; i < il; i++) {
				if (resTransform != null && Vector2.Distance(players[i].transform.position, areaPosition) > Vector2.Distance(resTransform.position, areaPosition)) {
					continue;
				}
				resTransform = players[i].transform;
			}
			return resTransform;
		}

		/// <summary>
		/// Returns the detection colliders that are not present in guysInAbove, compared by
		/// reference.
		/// </summary>
		protected virtual Collider2D[] FindDetectionAndAbove(Collider2D[] guysInAbove, Collider2D[] guysInDetection) {
			List<Collider2D> onlyDetection = new List<Collider2D>();
			foreach (Collider2D guyInDetection in guysInDetection) {
				bool isContains = false;
				foreach (Collider2D guy in guysInAbove) {
					if (guyInDetection == guy) {
						isContains = true;
						break;
					}
				}
				if (!isContains) {
					onlyDetection.Add(guyInDetection);
				}
			}
			return onlyDetection.ToArray();
		}
	}
}
