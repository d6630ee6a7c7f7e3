/*
 * A patrolling enemy, run by a States coroutine machine, that idles, walks, falls, shoots when a
 * player is in its detection area, and reacts to being hit. Awake sorts the children of
 * "shootPoints" into left and right lists. Animation events then fire bullets from the list
 * matching the facing side, and EventEndShootAnim ends the shoot state. OnHit stores the hit and
 * sets a marker, which idle and walk poll so they can switch into StSomebodyHitMe. The state
 * machine is created in Start, and Update steps it only when state tests true.
 */
using Calretro.Game.Bullets;
using Calretro.Game.State;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
    /// <summary>
    /// this enemy walk left to rigth, if seeing a player it will shoot
    /// </summary>
    public class EnemyWalkShoot : EnemyWalkAndAbove
    {
        /// <summary>
        /// prefab pocisku
        /// </summary>
        public GameObject bullet;

        [Tooltip("time to display the effect of the shot")]
        public float shootViewTime = 0.5f;

        /// <summary>
        /// when shoot point have set rotation, but pivot point arise from rotation of guy who stay on detection point
        /// look at FBi-gun and pists prefab
        /// </summary>
        public bool isRotateShotPoint;

        /// <summary>
        /// Filled once in Awake. ShootView picks one of the two lists by the sign of Direction.x.
        /// </summary>
        LinkedList<Transform> shootLeft = new LinkedList<Transform>();
        LinkedList<Transform> shootRight = new LinkedList<Transform>();
        /// <summary>
        /// Set by the EventEndShootAnim animation event and cleared on entering StShoot, which
        /// polls it to move on to StWaitForShoot.
        /// </summary>
        bool isEndShootAnim;

        EnemySoundFX soundFx;

        protected States state;
        /// <summary>
        /// Set by EventShootName so that only the first shoot point whose name contains it fires.
        /// BulletShot resets it to null after a shot, so a later plain EventShoot fires from every
        /// point.
        /// </summary>
        protected string shootName;

        public override void Awake()
        {
            base.Awake();

            soundFx = GetComponent<EnemySoundFX>();

            // Only direct children are checked. A name containing both "left" and "right" goes to
            // the left list. Without a "shootPoints" child both lists stay empty and shooting
            // spawns nothing.
            Transform shootPointTr = tform.Find("shootPoints");
            if (shootPointTr)
            {
                foreach (Transform p in shootPointTr)
                {
                    if (p.name.Contains("left")) shootLeft.AddLast(p);
                    else if (p.name.Contains("right")) shootRight.AddLast(p);
                }
            }
        }

        public override void Start()
        {
            base.Start();
            state = new States(StIdle, true);
        }

        public virtual void Update()
        {
            if (state)
                state.Update();
        }

        public override void OnHit(Calretro.Game.Hit.HitMessage hitMsg)
        {
            base.OnHit(hitMsg);
            // Only hits with a sender are recorded, because StSomebodyHitMe reads ParentSender's
            // position to face the attacker.
            if (hitMsg != null && hitMsg.ParentSender != null) { state.SetStorage("on hit", hitMsg); state.SetMarkerBool("on hit"); }
        }

        /// <summary>
        /// Niszczy wszystkie zmienne znajdujące się w sektorze przechowywania i sektor markera
        /// </summary>
        protected void CleanStorageAndMarker()
        {
            // Drops a hit recorded before the shot began, so it can't send the unit into
            // StSomebodyHitMe once shooting returns it to idle.
            state.CleanUnitInStorage("on hit");
            state.CleanUnitMarker("on hit");
        }

        IEnumerator ShootView()
        {
            // A negative Direction.x counts as facing left; zero counts as right.
            var shotPoints = (Direction.x < 0f) ? shootLeft : shootRight;

            // With a name, only the first matching point fires. If no point matches, nothing fires
            // and shootName is kept.
            if (shootName != null)
            {
                foreach (var item in shotPoints)
                {
                    if (item.name.Contains(shootName))
                    {
                        BulletShot(item);
                        break;
                    }
                }
            }
            else
            {
                foreach (var item in shotPoints)
                {
                    BulletShot(item);
                }
            }

            // The fired points stay visible for shootViewTime. Then every point on that side is
            // hidden, including points that never fired.
            yield return new WaitForSeconds(shootViewTime);
            foreach (var item in shotPoints)
            {
                item.gameObject.SetActive(false);
            }
        }

        protected virtual void BulletShot(Transform shootPoint)
        {
            // The bullet is pulled from the pool at the point's position. Its direction is the
            // point's rotation applied to the x axis, so a point rotated 180 degrees about z sends
            // it along -x.
            var shootSingle = PoolManager.Instance.Pull(bullet, shootPoint.position, Quaternion.identity);

            var bulletBase = shootSingle.GetComponent<BulletBase>();
            bulletBase.WhoShoot = gameObject;

            // The flag only chooses which BulletBase property receives that direction.
            if (isRotateShotPoint)
                bulletBase.RotateToDirectionMove = shootPoint.rotation * Vector3.right;
            else
                bulletBase.Direction = shootPoint.rotation * Vector3.right;

            // Activating the point shows its effect until ShootView hides it.
            shootPoint.gameObject.SetActive(true);

            shootName = null;
        }

        public void EventShoot()
        {
            // The coroutine runs on the PoolManager instance, so the hide step still runs if this
            // enemy is disabled during the effect.
            PoolManager.Instance.StartCoroutine(ShootView());
            if (soundFx != null)
                soundFx.PlayFx(EnemySoundFX.SoundType.attack);
        }

        public void EventShootName(string name)
        {
            shootName = name;
            EventShoot();
        }

        public void EventEndShootAnim()
        {
            isEndShootAnim = true;
        }
        #region RANDOMS

        /// <summary>
        /// Each timer returns an absolute Time.time deadline. If RandomRange returns 5 at Time.time
        /// 100, walking starts after 107.
        /// </summary>
        public float RandomTimeToWalk
        {
            get { return 2f + Utils.RandomRange(2f, 10f) + Time.time; }
        }

        public float RandomTimeToIdle
        {
            get { return 2f + Utils.RandomRange(1f, 5f) + Time.time; }
        }

        public float RandomTimeToTurn
        {
            get { return 2f + Utils.RandomRange(1f, 5f) + Time.time; }
        }

        /// <summary>
        /// If RandomRange stays within 0 to 1, the deadline is one to two seconds ahead.
        /// </summary>
        public float RandomWaitForShoot
        {
            get { return Time.time + 1f + Utils.RandomRange(0f, 1f); }
        }

        #endregion
        #region ANIMATIONS

        /// <summary>
        /// Each animation setter does nothing when anim tests false.
        /// </summary>
        public virtual void SetAnimationIdle()
        {
            if (anim)
                anim.SetAnimationClip("idle");
        }

        public virtual void SetAnimationWalk()
        {
            if (anim)
                anim.SetAnimationClip("walk");
        }

        public virtual void SetAnimationFall()
        {
            if (anim)
                anim.SetAnimationClip("fall");
        }

        public virtual void SetAnimationShoot()
        {
            if (anim)
                anim.SetAnimationClip("shoot");
        }

        public virtual void SetAnimationWaitForShot()
        {
            if (anim)
                anim.SetAnimationClip("waitForShoot");
        }

        public virtual void SetAnimationWaitForGuy()
        {
            if (anim) anim.SetAnimationClip("waitForGuy");
        }

        #endregion
        #region STATES

        /// <summary>
        /// Each state advances one step per state.Update. Checks run in order: ground, energy,
        /// timers, target, then hit. The first check that matches switches state and ends the
        /// coroutine; otherwise the state yields.
        /// </summary>
        protected virtual IEnumerator<bool> StIdle()
        {
            SetAnimationIdle();
            float time = RandomTimeToWalk;

            while (true)
            {
                if (!IsGrounded) { state.SetState(StFall); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                if (Time.time > time) { state.SetState(StWalk); break; }
                if (guyOnDetectionArea != null) { state.SetState(StShoot); break; }
                if (state.GetMarkerBoolAndClean("on hit")) { state.SetState(StSomebodyHitMe); break; }
                // Reasserted every step so the unit holds still while idle.
                speedMove = 0f;
                yield return true;
            }
        }

        /// <summary>
        /// Spada w dół
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator<bool> StFall()
        {
            SetAnimationFall();

            while (true)
            {
                if (IsGrounded) { state.SetState(StIdle); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                yield return true;
            }
        }

        /// <summary>
        /// Stan wolnego ruchu
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator<bool> StWalk()
        {
            SetAnimationWalk();
            float time = RandomTimeToIdle;
            // The speed is sampled once on entry, so it stays constant for this whole walk.
            float randomSpeed = randomMoveSpeed;
            GameObject groundObstacle = null;

            while (true)
            {
                if (!IsGrounded) { state.SetState(StFall); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                if (Time.time > time) { state.SetState(StIdle); break; }
                if (guyOnDetectionArea != null) { state.SetState(StShoot); break; }
                if (state.GetMarkerBoolAndClean("on hit")) { state.SetState(StSomebodyHitMe); break; }
                // Checked every step. Whenever ground or a unit is in the obstacle zone, the unit
                // calls TurnAroundToDirection with that object's position.
                if ((groundObstacle = groundOrUnitsInObstacleZone) != null)
                    TurnAroundToDirection(groundObstacle.transform.position);

                speedMove = randomSpeed;
                yield return true;
            }
        }

        /// <summary>
        /// state when energy is gone, destroys the unit
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator<bool> StDestroy()
        {
            // DestroyMe is called once on entry; the loop then only keeps speed at zero.
            DestroyMe();

            while (true)
            {
                speedMove = 0f;
                yield return true;
            }
        }

        /// <summary>
        /// see enemy
        /// </summary>
        protected virtual IEnumerator<bool> StShoot()
        {
            SetAnimationShoot();
            // Cleared so an end event left over from an earlier shot can't skip this one.
            isEndShootAnim = false;

            CleanStorageAndMarker();

            while (true)
            {
                if (!IsGrounded) { state.SetState(StFall); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                if (guyOnDetectionArea == null) { state.SetState(StWaitLittleForGuy); break; }
                // Only the EventEndShootAnim event ends this state while the player stays
                // detected.
                if (isEndShootAnim) { state.SetState(StWaitForShoot); break; }
                DirectToGuy();
                speedMove = 0f;
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StWaitForShoot()
        {
            SetAnimationWaitForShot();
            float time = RandomWaitForShoot;

            while (true)
            {
                if (!IsGrounded) { state.SetState(StFall); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                // After the wait the unit shoots again if the player is still detected; otherwise
                // it waits a little longer before going idle.
                if (Time.time > time) { if (guyOnDetectionArea != null) state.SetState(StShoot); else state.SetState(StWaitLittleForGuy); break; }
                // Turns to face the player only when IsGuyInFront is false.
                if (!IsGuyInFront) DirectToGuy();
                speedMove = 0f;
                yield return true;
            }
        }

        /// <summary>
        /// waits a little for the player, after waitForTargetTime
        /// shoots again if the player is in the detection area, otherwise goes idle
        /// </summary>
        protected virtual IEnumerator<bool> StWaitLittleForGuy()
        {
            SetAnimationWaitForGuy();

            float watForGuy = waitForTargetTime + Time.time;
            while (true)
            {
                if (!IsGrounded) { state.SetState(StFall); break; }
                if (!IsEnergy) { state.SetState(StDestroy); break; }
                if (Time.time > watForGuy) { if (guyOnDetectionArea != null) state.SetState(StShoot); else state.SetState(StIdle); break; }
                speedMove = 0f;
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StSomebodyHitMe()
        {
            // Reads and removes the hit stored by OnHit. The marker that led here was already
            // cleared by GetMarkerBoolAndClean.
            var hit = (Calretro.Game.Hit.HitMessage)state.GetStorageAndClean("on hit");
            // Points Direction from this unit toward the attacker.
            Direction = hit.ParentSender.transform.position - tform.position;
            // Yields once so the new facing holds for a step before the state changes.
            yield return true;

            // A result of 0 or 1 goes to idle; any other value goes to walking.
            if (Utils.RandomRange(0, 5) < 2)
                state.SetState(StIdle);
            else
                state.SetState(StWalk);
        }
        #endregion
    }
}
