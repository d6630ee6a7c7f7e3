/*
 * Drives a stationary shooting enemy through a four-state loop held in a States object. Idle waits
 * for a player in the detection area. SeeGuy turns toward the player and counts down a shot timer.
 * Shoot pulls a bullet from the pool along the arm's aim and briefly swaps the arm sprite for a
 * flash object. WaitForGuy keeps counting the same timer, so a returning player resumes tracking
 * and a lost one drops the enemy back to Idle. States hand the target to each other through the
 * state storage under the keys "guy" and "tGuy", and setting Direction also mirrors the arm and
 * body. Awake must run before Update, because it builds the state machine and caches the arm's
 * children.
 */
using Calretro.Game.Bullets;
using Calretro.Game.Unit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Calretro.Game.State;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys
{
    public class EnemyShoot : EnemyTargets
    {
        public float firstWaitTimeShot;

        [Tooltip("Time which after will be shot repeated")]
        public float shootRepeat = 2;
        /// <summary>
        /// Fraction of shootRepeat added at random on each timer reset; 0 gives a fixed interval.
        /// </summary>
        [Tooltip("")]
        [Range(0, 10)]
        public float shootRepeatRange = .5f;
        [Tooltip("time to display the shot")]
        public float shootViewTime = .5f;

        public GameObject bullet;
        
        protected States state;

        /// <summary>
        /// The arm's "showme" child, shown in place of the arm sprite for shootViewTime after each
        /// shot.
        /// </summary>
        protected GameObject showmeShoot;
        protected SpriteRenderer armSprite;
        protected Transform shootPoint;
        /// <summary>
        /// Countdown in seconds shared by two states: in SeeGuy it is the time to the next shot,
        /// and in WaitForGuy it is the time left before giving up and returning to Idle.
        /// </summary>
        protected float currentShotTime = 0;

        protected EnemySoundFX soundFx;
        
        protected Transform _sprite;
        protected Transform Sprite
        {
            // Finds the child once and caches it; the test uses Unity's object-to-bool conversion,
            // so a destroyed child is looked up again.
            get {return _sprite ? _sprite:_sprite = transform.Find("sprite");}
        }
        
        protected Transform _arm;
        protected Transform Arm
        {
            get {return _arm ? _arm:_arm = transform.Find("arm");}
        }

        public override Vector3 Direction
        {
            get
            {
                return base.Direction;
            }

            set
            {
                base.Direction = value;
                // Every facing change re-mirrors the arm and body, and the setter reads only the
                // sign of value.x.
                ArmSpriteScale = value;
            }
        }
        
        public virtual Vector3 ArmSpriteScale
        {
            set
            {
                // An x of zero counts as left. A MeshRenderer body takes the EnemyWalk scale
                // constants, while any other renderer takes the EnemyDieDirect ones, as the arm
                // does.
                if (value.x <= 0) {
                    Arm.localScale = EnemyDieDirect.SCALE_RIGHT;
                    if (Sprite.GetComponent<Renderer>() is MeshRenderer) {
                        Sprite.localScale = EnemyWalk.SPRITE_SCALE_LEFT;
                    } else {
                        Sprite.localScale = EnemyDieDirect.SCALE_RIGHT;
                    }
                } else {
                    Arm.localScale = EnemyDieDirect.SCALE_LEFT;
                    if (Sprite.GetComponent<Renderer>() is MeshRenderer) {
                        Sprite.localScale = EnemyWalk.SPRITE_SCALE_RIGHT;
                    } else {
                        Sprite.localScale = EnemyDieDirect.SCALE_LEFT;
                    }
                }
            }
        }

        /// <summary>
        /// When set, SeeGuy skips firing and only restarts the timer, so the enemy keeps turning
        /// toward the player without shooting.
        /// </summary>
        public bool dontShot
        {
            get;
            set;
        }
        
        protected virtual Vector2 ShootPointDirection
        {
            // Aim follows the arm: its current rotation is applied to the facing vector, so a
            // tilted arm fires along its tilt.
            get {return Arm.rotation * Direction;}
        }

        protected Vector2 VerticalAxisUp
        {
            get {return tform.rotation * Vector3.up;}
        }

        protected Vector2 VerticalAxisDown
        {
            get {return tform.rotation * Vector3.down;}
        }

        protected float ResetShootTime
        {
            // Next interval in seconds is shootRepeat plus a random share, up to shootRepeatRange
            // times shootRepeat; with 2 and 0.5 it falls between 2 and 3.
            get{return shootRepeat + Random.value * (shootRepeatRange * shootRepeat);}
        }

        public virtual void OnValidate()
        {
            // The body's x scale is negated before comparing, so a negative scale matches facing
            // right. When the signs already agree nothing changes, and a zero on either side
            // forces a re-apply.
            float spriteScale = Sprite.localScale.x * -1;
            float direct = Direction.x;
            if (spriteScale < 0 && direct < 0 || spriteScale > 0 && direct > 0)
                return;
            
            // Passes a scale constant as a direction; the ArmSpriteScale setter reads only its x
            // sign.
            if (direction == UnitBase.SideDirect.left)
                ArmSpriteScale = EnemyWalk.SPRITE_SCALE_RIGHT;
            else
                ArmSpriteScale = EnemyWalk.SPRITE_SCALE_LEFT;
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            // Reads the children directly rather than through the cached Arm; a missing "arm" or
            // "point" child throws here.
            Transform arm = transform.Find("arm");
            Transform point = arm.Find("point");

            Vector3 dir = this.Direction;
            Vector3 src = point.position;
            Vector3 vertical = transform.rotation * Vector3.up;
            Vector3 armDirect = arm.rotation * dir;

            Gizmos.color = Color.green;
            // Green shows the unit's rotated up axis from the arm, 2 units long; red shows the aim
            // ray from the shoot point.
            Gizmos.DrawLine(arm.position, arm.position + vertical*2);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(src, armDirect);
        }

        public override void Awake()
        {
            base.Awake();
            
            soundFx = GetComponent<EnemySoundFX>();
            // The arm must have a SpriteRenderer and children named "point" and "showme"; the
            // flash object starts hidden.
            armSprite = Arm.GetComponent<SpriteRenderer>();
            shootPoint = Arm.Find("point");
            showmeShoot = Arm.Find("showme").gameObject;
            showmeShoot.SetActive(false);
            
            // The machine starts in StateIdle, and Update ticks it once per frame.
            state = new States(StateIdle, true);
        }

        public void Update()
        {
            // Skipped until Awake has created the state machine.
            if (state)
                state.Update();
        }

        protected virtual void Shoot(Vector3 position, Vector3 direction, Transform currentGuy)
        {
            // Bullets come from the pool with no rotation and are then aimed through BulletBase;
            // the currentGuy argument is not read here.
            GameObject blet = PoolManager.Instance.Pull(bullet, position, Quaternion.identity);
            BulletBase bulletBase = blet.GetComponent<BulletBase>();
            bulletBase.RotateToDirectionMove = direction;
            bulletBase.Direction = direction;
            
            StartCoroutine(ShowmeObject());
        }

        protected virtual IEnumerator ShowmeObject()
        {
            // Swaps the arm sprite for the flash object for shootViewTime seconds, then swaps
            // back.
            showmeShoot.SetActive(true);
            armSprite.enabled = false;

            yield return new WaitForSeconds(shootViewTime);

            showmeShoot.SetActive(false);
            armSprite.enabled = true;
        }

        protected virtual void TurnToGuy(Transform guy)
        {
            if (guy)
            {
                // A one-sided enemy ignores a player behind it (a negative dot with the current
                // facing) and keeps its facing; a player exactly side-on still turns it.
                if (!twoSides)
                {
                    Vector2 toGuy = guy.position - tform.position;
                    if (Vector2.Dot(toGuy, Direction) < 0)
                    {
                        return;
                    }
                }
                
                // Direction takes the raw offset to the player, not a unit vector.
                Direction = guy.position - tform.position;
            }
        }

        protected virtual bool IsGuyNoFront(Transform guy)
        {
            // True when the player's x offset and the facing x have opposite signs, and zero on
            // either side counts as in front. Example: a player 3 units left while facing +x gives
            // true. guy must not be null.
            float guyDir = (guy.position - tform.position).normalized.x; //juicy direct
            float myDir = Direction.x;                                //juicy looking
            if ((guyDir > 0 && myDir < 0) || (guyDir < 0 && myDir > 0))
            {
                return true;
            }
            
            return false;
        }

        protected virtual IEnumerator<bool> StateIdle()
        {
            currentShotTime = firstWaitTimeShot;
            // The first wait is used only once, so later entries into Idle set the timer to 0 and
            // the next SeeGuy fires on its first frame.
            firstWaitTimeShot = 0;
            
            while (true)
            {
                if (guyOnDetectionArea)
                {
                    // Hands the target to StateSeeGuy through storage, which StateSeeGuy clears as
                    // it reads.
                    state.SetStorage("guy", guyOnDetectionArea);
                    state.SetState(StateSeeGuy);
                    break;
                }
                
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StateSeeGuy()
        {
            var tGuy = state.GetStorageAndClean("guy") as Transform;
            Guy guy = tGuy != null ? tGuy.GetComponent<Guy>() : null;
            
            // A missing target, or one without a Guy, goes straight to WaitForGuy.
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
                
                TurnToGuy(tGuy);
                
                // Decrements and tests in one step, removing deltaTime each frame until the timer
                // drops below zero.
                if ((currentShotTime -= Time.deltaTime) < 0)
                {
                    if (!dontShot)
                    {
                        state.SetStorage("tGuy", tGuy);
                        state.SetState(StateShoot);
                        break;
                    }
                    
                    // With dontShot set, only the timer restarts and tracking continues.
                    currentShotTime = ResetShootTime;
                }
                
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StateShoot()
        {
            // Clears the "tGuy" entry SeeGuy stored, because this version aims with
            // ShootPointDirection instead.
            state.CleanStorage();
            
            Shoot(shootPoint.position, ShootPointDirection, null);

            if (soundFx != null)
            {
                soundFx.PlayFx(EnemySoundFX.SoundType.attack);
            }

            // Yields once so the shot frame finishes before the switch; the timer is reset
            // afterwards, and WaitForGuy counts it down.
            yield return true;
            
            state.SetState(StateWaitForGuy);
            currentShotTime = ResetShootTime;
        }

        protected virtual IEnumerator<bool> StateWaitForGuy()
        {
            while (true)
            {
                if (guyOnDetectionArea)
                {
                    state.SetStorage("guy", guyOnDetectionArea);
                    state.SetState(StateSeeGuy);
                    break;
                }
                
                // Reuses the shot timer as a grace period: if the player stays out of the area
                // until it runs out, the enemy returns to Idle.
                if ((currentShotTime -= Time.deltaTime) < 0)
                {
                    state.SetState(StateIdle);
                    break;
                }
                
                yield return true;
            }
        }
    }
}
