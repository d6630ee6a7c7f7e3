/*
 * Until a player is detected, this enemy stands idle. It then takes a fixed direction, toward the
 * player or away when isRunnOpposite is set, and runs at one random speed, reversing at obstacles.
 * The run ends when a player is in its obstacle zone or its energy runs out. Touching the player
 * replaces the hit message with an explosion and destroys the unit; DestroyMe first sets the hit
 * speed to the current direction. The States machine, recreated in OnEnable, moves between StIdle,
 * StRun, StFall and StDestroy, and isRunning lets StFall return to the state held before the fall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Hit;
using Calretro.Game.Anim;

namespace Calretro.Game.Units.Enemys {
    public class EnemyWalkIdiot : EnemyWalk {
        public bool dontHitGuy;
        public bool isDontMove;
        public bool isRunnOpposite;
        bool isRunning = false;
        States state;

        protected override Quaternion HitDirection {
            get {
                // With changeZtoY set, facing left or zero x selects HIT_DIRECTION_OYRIGHT and
                // facing right selects HIT_DIRECTION_OYLEFT; otherwise the base direction is used.
                if (changeZtoY) {
                    return (Direction.x <= 0) ? HIT_DIRECTION_OYRIGHT : HIT_DIRECTION_OYLEFT;
                } else {
                    return base.HitDirection;
                }
            }
        }

        public override void Start() {
            base.Start();
        }
        public override void OnEnable() {
            base.OnEnable();
            // Resetting here makes a re-enabled unit start idle and return from a fall to idle
            // rather than to running.
            isRunning = false;
            state = new States(StIdle, true);
        }

        public void Update() {
            if (state) {
                state.Update();
            }
        }
        public void HitGuy() {
            // Replaces the whole hit message with an explosion hit; DestroyMe then adds the
            // direction as its speed.
            hitMsg = new HitMessage().SetHit(HitType.Explosion);
        }

        public override void DestroyMe() {
            hitMsg.SetSpeed(Direction);
            base.DestroyMe();
        }

        protected void SetAnimationIdle() {
            if (anim) {
                anim.SetAnimationClip("idle");
            }
        }
        protected void SetAnimationFall() {
            if (anim) {
                anim.SetAnimationClip("fall");
            }
        }
        protected void SetAnimationWalk() {
            if (anim) {
                anim.SetAnimationClip("walk");
            }
        }

        protected virtual IEnumerator<bool> StIdle() {
            SetAnimationIdle();
            while (true) {
                if (!IsGrounded) {
                    state.SetState(StFall);
                    break;
                }
                if (!IsEnergy) {
                    state.SetState(StDestroy);
                    break;
                }
                // isDontMove keeps the unit idle indefinitely, with speed held at zero.
                if (!isDontMove && guyOnDetectionArea) {
                    Vector2 guyPos = guyOnDetectionArea.position;
                    if (isRunnOpposite) {
                        // tform.x - guy.x below zero means the guy is to the right, so running
                        // opposite faces left, away from the guy.
                        Direction = tform.position.x - guyPos.x < 0 ? Vector3.left : Vector3.right;
                    } else {
                        Direction = guyPos.x - tform.position.x < 0 ? Vector3.left : Vector3.right;
                    }
                    state.SetState(StRun);
                    isRunning = true;
                    break;
                }
                speedMove = 0;
                yield return true;
            }
        }
        protected virtual IEnumerator<bool> StFall() {
            SetAnimationFall();
            while (true) {
                if (IsGrounded) {
                    if (isRunning) {
                        state.SetState(StRun);
                    } else {
                        state.SetState(StIdle);
                    }
                    break;
                }
                if (!IsEnergy) {
                    state.SetState(StDestroy);
                    break;
                }
                yield return true;
            }
        }
        protected virtual IEnumerator<bool> StRun() {
            Transform fxRun = tform.Find("fx_run");
            if (fxRun != null) { 
                fxRun.gameObject.SetActive(true);
            }
            SetAnimationWalk();
            // The speed is rolled once per entry into StRun and kept for that whole run.
            float randomSpeed = randomMoveSpeed;
            while (true) {
                if (!IsGrounded) {
                    state.SetState(StFall);
                    break;
                }
                if (!IsEnergy) {
                    state.SetState(StDestroy);
                    break;
                }
                // With dontHitGuy set the unit runs through the player without exploding.
                if (!dontHitGuy && isGuyInObstacleZone) {
                    HitGuy();
                    state.SetState(StDestroy);
                    break;
                }
                GameObject groundObstacle = groundOrUnitsInObstacleZone;
                if (groundObstacle != null) {
                    // TurnAroundToDirection zeroes speedMove, but the next line restores
                    // randomSpeed in the same tick, so the unit reverses without pausing.
                    TurnAroundToDirection(groundObstacle.transform.position); 
                }
                speedMove = randomSpeed;
                yield return true;
            }
        }
        protected virtual IEnumerator<bool> StDestroy() {
            // Calls DestroyMe once, then keeps speed at zero on every later tick and never
            // finishes.
            DestroyMe();
            while (true) {
                speedMove = 0;
                yield return true;
            }
        }
    }
}
