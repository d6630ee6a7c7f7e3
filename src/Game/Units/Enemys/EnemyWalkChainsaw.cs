/*
 * A chainsaw enemy runs a coroutine-style States machine created in Start. StWalk chooses each
 * tick between falling, chasing the detected player, pacing under the above-area player, waiting,
 * or patrolling. It switches to StAttack when grounded with a player in the obstacle zone. Two
 * child saw objects are shown on the side matching the facing, and StAttack hides both when it
 * ends. A sprite flip re-sides them only while one is visible. The animation setters also set
 * speedMove, which EnemyWalk.FixedUpdate turns into velocity, so changing a clip can also change
 * speed.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.State;

namespace Calretro.Game.Units.Enemys {
	public class EnemyWalkChainsaw: EnemyWalkAndAbove {
		protected EnemyAnimStates lastState = EnemyAnimStates.idle;
		private GameObject _sawLeft;
		private GameObject _sawRight;
		private float canWalkInAboveTime = 0;
		private int canWalkInAboveId = 1;
		protected States state;

		//accessors

		public virtual bool isCanWalkInAbove {
			// Rerolls only once the timer expires. Roll 3 returns false for 0.2–1 s. Roll 2 turns
			// around, returns true and rerolls on the next read because the timer is 0. Any other
			// roll idles for 1–2 s and returns true.
			get {
				if (Time.time > canWalkInAboveTime) {
					switch (Utils.RandomRange(0, 4)) {
						case 3:
							canWalkInAboveTime = 1f * Utils.RandomRange(.2f, 1f) + Time.time;
							canWalkInAboveId = 0;
							break;
						case 2:
							canWalkInAboveTime = 0;
							TurnAround();
							canWalkInAboveId = 2;
							break;
						default:
							canWalkInAboveTime = 2f * Utils.RandomRange(.5f, 1f) + Time.time;
							canWalkInAboveId = 1;
							break;
					}
				}
				// Only id 0 returns false, the one case where StWalk starts the slow walk; ids 1
				// and 2 leave the unit idle or just turned, both with speed zero.
				if (canWalkInAboveId == 1) {
					SetAnimationIdle();
					return true;
				} else if (canWalkInAboveId == 0) {
					return false;
				}
				return true;
			}
		}

		protected override Vector3 SpriteScale {
			set {
				base.SpriteScale = value;
				// Saws are re-sided only if one is already showing, so turning while they are
				// hidden keeps them hidden.
				if (SawLeft.activeSelf || SawRight.activeSelf) {
					ActiveSawSide = value;
				}
			}
		}

		protected GameObject SawLeft {
			get {
				if (!_sawLeft) {
					Transform tr = transform.Find("sawLeft");
					if (tr != null) {
						_sawLeft = tr.gameObject;
					}
				}
				return _sawLeft;
			}
		}

		protected GameObject SawRight {
			get {
				if (!_sawRight) {
					Transform tr = transform.Find("sawRight");
					if (tr != null) {
						_sawRight = tr.gameObject;
					}
				}
				return _sawRight;
			}
		}
		protected virtual Vector2 ActiveSawSide {
			set {
				// An x of zero counts as left.
				if (value.x <= 0) {
					SawLeft.SetActive(true);
					SawRight.SetActive(false);
				} else {
					SawLeft.SetActive(false);
					SawRight.SetActive(true);
				}
			}
		}

		//unity

		public override void OnDrawGizmos() {
			base.OnDrawGizmos();
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(transform.position + (Vector3)aboveArea.center, aboveArea.size);
			Gizmos.DrawWireCube(transform.position + (Vector3)aboveAreaSecond.center, aboveAreaSecond.size);
		}
		public virtual void OnActiveSaw() {
			ActiveSawSide = Direction;
		}
		public override void Start() {
			base.Start();
			SawInactive();
			state = new States(StWalk, true);
		}
		public virtual void Update() {
			if (state) {
				state.Update();
			}
		}

		//methods

		public void SawInactive() {
			if (SawLeft != null) {
				SawLeft.SetActive(false);
			}
			if (SawRight != null) {
				SawRight.SetActive(false);
			}
		}

		public virtual void SetAnimationIdle() {
			if (anim) {
				anim.SetAnimationClip("idle");
				lastState = EnemyAnimStates.idle;
			}
			speedMove = 0;
		}
		public virtual void SetAnimationWalk() {
			// A new random speed is rolled only when entering the run clip, so speed stays
			// constant during continuous walking.
			if (lastState != EnemyAnimStates.run) {
				speedMove = randomMoveSpeed;
			}
			if (anim) {
				anim.SetAnimationClip("walk");
				lastState = EnemyAnimStates.run;
			}
		}
		public virtual void SetAnimationWalkInAbove() {
			// The slow walk also rerolls when speed is almost zero, for example after
			// SetAnimationIdle zeroed it while the clip was unchanged.
			if (lastState != EnemyAnimStates.walk || Mathf.Abs(speedMove) < .1f) {
				speedMove = randomMoveSpeedAbove;
			}
			if (anim) {
				anim.SetAnimationClip("walk_slow");
				lastState = EnemyAnimStates.walk;
			}
		}
		public virtual void SetAnimationFall() {
			if (anim) {
				anim.SetAnimationClip("fall");
				lastState = EnemyAnimStates.fall;
			}
		}
		public virtual void SetAnimationAttack() {
			if (anim) {
				anim.SetAnimationClip("attack");
				lastState = EnemyAnimStates.attack;
			}
			speedMove = 0;
		}

		//states

		protected virtual void ChaseGuy() {
			DirectToGuy();
			SetAnimationWalk();
		}
		protected virtual void WaitLittle() {
			SetAnimationIdle();
		}
		protected virtual IEnumerator<bool> StWalk() {
			while (true) {
				// Death and attack are checked before the movement branches; each yield ends one
				// Update tick.
				if (!IsEnergy) { state.SetState(Dead); break; }
				if (IsGrounded && isGuyInObstacleZone) { state.SetState(StAttack); break; }
				if (!IsGrounded) {
					SetAnimationFall();
				} else if (isGuyOnDetectionArea) {
					ChaseGuy();
				} else if (isGuyInAboveArea) {
					WatchWhereMoveInAbove();
					// When isCanWalkInAbove returns true it has already set idle or turned the
					// unit itself.
					if (!isCanWalkInAbove) SetAnimationWalkInAbove();
				} else if (isTimeToWaitLittle) {
					WaitLittle();
				} else {
					// Patrol turns away from the obstacle that FixedUpdate cached, if any.
					TurnAroundFromObstacle();
					SetAnimationWalk();
				}
				yield return true;
			}
		}
		protected virtual IEnumerator<bool> StAttack() {
			// SetAnimationAttack zeroes speed, so the enemy stands still until it runs out of
			// energy or the player leaves the zone; StWalk's first check then handles death.
			SetAnimationAttack();
			while (IsEnergy && isGuyInObstacleZone) {
				yield return true;
			}
			SawInactive();
			state.SetState(StWalk);
		}
	}
}
