/*
 * Turns the shooting enemy into a thrower. The arm is mirrored by a 0 or 180 degree Y rotation,
 * and the projectile is a pooled Rigidbody2D given either a ballistic velocity aimed at the player
 * or a fixed-speed velocity along the stored aim. StateShoot only starts the "throw" clip and
 * waits while isShoot is set. The projectile leaves when EventShoot runs, reading the "tGuy"
 * target that SeeGuy stored. isShoot is cleared when the flash coroutine ends or when EventShoot
 * finds the player no longer in front, which sends StateShoot back to WaitForGuy.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Anim;
using Calretro.Game.State;
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
    public class EnemyShootThrow : EnemyShoot
    {
        public bool staticThrow;
        [Tooltip("alway throw with the same speed")]
        public float staticThrowSpeed = 2;

        AnimSprite anims;
        /// <summary>
        /// Set by StateShoot; cleared when ShowmeObject ends or when EventShoot cancels.
        /// </summary>
        bool isShoot;
        
        //directions of the shot of the guy
        Vector2 shotPointDirectOne;
        /// <summary>
        /// Two mirrored copies of the aim captured in Awake; this one has x negated.
        /// </summary>
        Vector2 shotPointDirectTwo;

        public override Vector3 ArmSpriteScale
        {
            set
            {
                if (value.x <= 0)
                {
                    ShowLeft();
                }
                else
                {
                    ShowRight();
                }
            }
        }

        protected void ShowLeft()
        {
            // Keeps the X and Z angles and sets Y to 0, while ShowRight sets 180, so the arm is
            // mirrored by rotation instead of scale.
            Vector3 currentRotation = Arm.eulerAngles;
            Arm.eulerAngles = new Vector3(currentRotation.x, 0, currentRotation.z);
            if (Sprite.GetComponent<Renderer>() is MeshRenderer)
            {
                Sprite.localScale = EnemyWalk.SPRITE_SCALE_LEFT;
            }
            else
            {
                Sprite.localScale = EnemyDieDirect.SCALE_RIGHT;
            }
        }

        protected void ShowRight()
        {

            Vector3 currentRotation = Arm.eulerAngles;

            Arm.eulerAngles = new Vector3(currentRotation.x, 180, currentRotation.z);
            
            if (Sprite.GetComponent<Renderer>() is MeshRenderer)
            {
                Sprite.localScale = EnemyWalk.SPRITE_SCALE_RIGHT;
            }
            else
            {
                Sprite.localScale = EnemyDieDirect.SCALE_LEFT;
            }
        }

        protected override Vector2 ShootPointDirection
        {
            get
            {
                // Returns whichever stored aim has an x sign matching the facing, with a facing x
                // of 0 treated as right. If the first aim has an x of 0, the second is returned
                // either way.
                if (Direction.x < 0)
                {
                    if (shotPointDirectOne.x < 0)
                    {
                        return shotPointDirectOne;
                    }
                    return shotPointDirectTwo;
                }

                if (shotPointDirectOne.x > 0)
                {
                    return shotPointDirectOne;
                }
                return shotPointDirectTwo;
            }
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Transform arm = transform.Find("arm");
            Transform point = arm.Find("point");

            Gizmos.color = Color.green;
            Gizmos.DrawCube(point.position, Vector3.one * .1f);
        }

        public void EventShoot()
        {
            // Consumes the stored target. If the player has moved behind, nothing is thrown and
            // isShoot is cleared so StateShoot can finish.
            Transform currentGuy = state.GetStorageAndClean("tGuy") as Transform;
            if (IsGuyNoFront(currentGuy))
            {
                isShoot = false;
                return;
            }
            
            Shoot(shootPoint.position, ShootPointDirection, currentGuy);
            
            if (soundFx != null)
            {
                soundFx.PlayFx(EnemySoundFX.SoundType.attack);
            }
        }

        public override void Awake()
        {
            // Captures the aim from the arm's starting rotation before base.Awake runs; the Arm
            // getter finds the child on demand, so this works before the base caches anything.
            shotPointDirectOne = base.ShootPointDirection;
            shotPointDirectTwo = shotPointDirectOne;
            shotPointDirectTwo.x *= -1;
            anims = GetComponent<AnimSprite>();
            
            base.Awake();
        }

        protected override void Shoot(Vector3 position, Vector3 direction, Transform currentGuy)
        {
            // Without a target, nothing is pulled or thrown and no flash starts.
            if (currentGuy == null)
            {
                return;
            }
            
            GameObject blet = PoolManager.Instance.Pull(bullet, position, Quaternion.identity);
            Rigidbody2D bulletBody = blet.GetComponent<Rigidbody2D>();
            // Wakes the pooled body so it takes the new velocity.
            bulletBody.WakeUp();

            if (!staticThrow)
            {
                // The ballistic source is this unit's position; the position argument only places
                // the projectile.
                Vector2 src = transform.position;
                Vector2 dest = currentGuy.position;
                bulletBody.velocity = BallisticVel(src, dest, bulletBody.gravityScale);
            }
            else
            {
                bulletBody.velocity = ShootPointDirection.normalized * staticThrowSpeed;
            }
            
            // Spin in degrees per second follows the facing sign: a Direction.x of 1 gives -1000,
            // and an unnormalized Direction scales it.
            bulletBody.angularVelocity = Direction.x * -1000;
            StartCoroutine(ShowmeObject());
        }

        public Vector2 BallisticVel(Vector2 origin, Vector2 target, float gravityScale)
        {
            Vector2 diff = target - origin;
            float diff_x = diff.x;
            float diff_y = diff.y;

            // factor acts as the flight time in seconds: ceil(dx/30) clamped to 1..3. So dx 45
            // gives 2, dx 100 gives 3, and any dx of 30 or less, including every leftward throw,
            // gives 1.
            float factor = Mathf.Abs(Mathf.Clamp(Mathf.CeilToInt(diff_x / 30), 1, 3));

            // Vertical speed that reaches diff_y after time t under gravity g times gravityScale
            // is vy = dy/t + g·t/2, with g taken from Physics.gravity.magnitude. Example: dx 45,
            // dy 2, g 9.81 and scale 1 give t 2, vy 10.81 and vx 22.5.
            float vy = diff_y / factor + 0.5f * factor * Physics.gravity.magnitude * gravityScale;

            float vx = diff_x / factor;
            // normalized(dx,0) times dx/t yields |dx|/t, and the sign is restored below. For a dx
            // of 0 the normalized vector is zero, so the horizontal speed is zero too.
            Vector2 v = new Vector2(diff_x, 0).normalized;
            v *= vx;
            v.y = vy;
            
            if (diff_x < 0)
            {
                v.x = -v.x;
            }
            
            return v;
        }
        
        protected override IEnumerator ShowmeObject()
        {
            showmeShoot.SetActive(true);
            armSprite.enabled = false;

            yield return new WaitForSeconds(shootViewTime);

            showmeShoot.SetActive(false);
            armSprite.enabled = true;
            
            // Clearing isShoot here lets StateShoot leave its wait loop.
            isShoot = false;
        }
        
        protected override IEnumerator<bool> StateSeeGuy()
        {
            var tGuy = state.GetStorageAndClean("guy") as Transform;
            Guy guy = tGuy != null ? tGuy.GetComponent<Guy>() : null;
            
            if (tGuy == null || guy == null)
            {
                state.SetState(StateWaitForGuy);
                yield break;
            }
            
            while (true)
            {
                if (guy.isDie)
                {
                    state.SetState(StateWaitForGuy);
                    break;
                }

                // A one-sided thrower ignores a player behind it, neither turning nor counting
                // down.
                if (!twoSides && IsGuyNoFront(guy.transform))
                {
                    yield return true;
                    continue;
                }
                
                TurnToGuy(tGuy);
                
                // Unlike the base version, dontShot is not checked here.
                if ((currentShotTime -= Time.deltaTime) < 0)
                {
                    state.SetStorage("tGuy", tGuy);
                    state.SetState(StateShoot);
                    break;
                }
                
                yield return true;
            }
        }

        protected override IEnumerator<bool> StateShoot()
        {
            anims.SetAnimationClip("throw", 0);
            // The timer is reset on entry, before the throw plays.
            currentShotTime = ResetShootTime;
            isShoot = true;

            // Waits until EventShoot or ShowmeObject clears isShoot, then returns to the idle
            // clip.
            do //wait until the shot is finished
            {
                yield return true;
            } while (isShoot);

            anims.SetAnimationClip("idle", 0);
            state.SetState(StateWaitForGuy);
        }
    }
}
