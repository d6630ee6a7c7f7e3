/*
 * A chainsaw enemy that can jump over obstacles while chasing. Animation events drive the saw:
 * OnShowSaw activates it on the facing side and plays the attack sound, and OnHideSaw deactivates
 * it and ends the attack. StAttack waits on isAttackContinues between those two events. The
 * "jump_eye" child's JumpEye checks whether the zone on the player's side is free, and ChaseGuy
 * jumps only when an obstacle blocks and that check passes. SetAnimationFall treats rising as a
 * jump with sideways drift.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Calretro.Game.Units.Enemys.Thug
{
    public class EnemyThug : EnemyWalkChainsaw
    {
        public static readonly float JUMP_X = 0.3f;

        public float jumpVerticalSpeed = 5f;

        EnemySoundFX soundFx;
        public virtual bool isAttackContinues { get; private set; }
        public JumpEye mgJumpEye { get; private set; }

        /// <summary>
        /// Reads the JumpEye found in Start, which returns false when DirGuyOnDetection is null.
        /// </summary>
        public bool isCanJump { get { return mgJumpEye.isCanJump; } }

        /// <summary>
        /// The empty setter makes writes through this class do nothing. OnShowSaw sets the base
        /// property directly.
        /// </summary>
        protected override Vector2 ActiveSawSide { set { } }

        /// <summary>
        /// A unit vector toward the detected player, or toward the player in the above area if none
        /// is detected; null if neither exists. A player at x 3 with the thug at x 5 gives left.
        /// </summary>
        public Vector2? DirGuyOnDetection
        {
            get
            {
                var target = guyOnDetectionArea ?? currentGuyInAboveArea;
                if (target != null)
                    return (((target.position - tform.position).x < 0f) ? Vector2.left : Vector2.right);

                return null;
            }
        }

        #region EVENTS ANIMATION
        public void OnShowSaw()
        {
            base.ActiveSawSide = Direction;
            if (soundFx != null) soundFx.PlayFx(EnemySoundFX.SoundType.attack);
        }

        public void OnHideSaw()
        {
            SawInactive();
            isAttackContinues = false;
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
            soundFx = GetComponent<EnemySoundFX>();
            isAttackContinues = false;
        }

        public override void Start()
        {
            base.Start();
            var t = transform.Find("jump_eye");
            if (t != null)
                mgJumpEye = t.GetComponent<JumpEye>();
        }

        #region ANIMATIONS & JUMPS
        public virtual void JumpOverObstacle()
        {
            if (IsGrounded)
            {
                // Sets only vertical velocity. Sideways motion while rising comes from
                // SetAnimationFall.
                jumpVelocity = Vector2.up * jumpVerticalSpeed;
            }
        }

        public override void SetAnimationAttack()
        {
            base.SetAnimationAttack();
            isAttackContinues = true;
        }

        public virtual void SetAnimationWaitLittle()
        {
            if (anim)
            {
                anim.SetAnimationClip("wait_little");
                lastState = EnemyAnimStates.waitLittle;
            }

            speedMove = 0f;
        }

        public virtual void SetAnimationJump()
        {
            if (anim)
            {
                anim.SetAnimationClip("jump");
                lastState = EnemyAnimStates.jump;
            }
        }

        public override void SetAnimationFall()
        {
            // A vertical velocity below 0.1 counts as falling. Otherwise the thug is rising: it
            // faces the detected player and moves at JUMP_X × jumpVerticalSpeed, which is 0.3 × 5
            // = 1.5 with the defaults.
            if (body.velocity.y < 0.1f) base.SetAnimationFall();
            else
            {
                SetAnimationJump();

                if (guyOnDetectionArea != null)
                    Direction = new Vector3((guyOnDetectionArea.position.x - tform.position.x < 0f) ? -1f : 1f, 0, 0);

                speedMove = JUMP_X * jumpVerticalSpeed;
            }
        }
        #endregion

        #region STATES
        protected override void ChaseGuy()
        {
            base.ChaseGuy();
            if (isGroundOrUnitInObstacleZone && isCanJump) JumpOverObstacle();
        }

        protected override void WaitLittle()
        {
            SetAnimationWaitLittle();
        }

        protected override IEnumerator<bool> StAttack()
        {
            SetAnimationAttack();
            while (IsEnergy && isAttackContinues) yield return true;
            SetAnimationWaitLittle();
            state.SetState(StWalk);
        }
        #endregion
    }
}
