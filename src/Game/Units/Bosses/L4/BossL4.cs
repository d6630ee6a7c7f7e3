/*
 * Runs the level-4 boss as a state coroutine on top of the thug enemy. Each frame StFight walks a
 * fixed priority of flags and clip checks and runs one behaviour: idling and walking, shooting,
 * charging with the shield, hitting a wall, dizziness, turning, or a one-time energy-down phase.
 * The msg fields are the state the parts share. Animation setters and property getters set or
 * clear them, and StFight reads them on the next frame to pick its branch. A shot goes from
 * PrepareGun to the attack clip to ShootEnd, which either repeats the shot or sets msgRun to start
 * a charge. The guns manager and shield come from child objects in Start, so Direction must not be
 * set before Start runs.
 */
using Calretro.Game.Guns;
using Calretro.Game.Hit;
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Units.Enemys.Thug;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L4
{
    public class BossL4 : EnemyThug
    {
        [HideInInspector] public bool viewBasicData = false;
        [HideInInspector] public bool viewHist = false;

        /// <summary>
        /// Box relative to the boss, read by isGuyInMelee. The x offset applies as given when
        /// facing right and is mirrored when facing left.
        /// </summary>
        [System.Serializable]
        public class MeleeZone
        {
            public Vector2 position;
            public Vector2 size;
        }
        /// <summary>
        /// timeIdlStay is the upper bound and timeIdleStayMin the lower bound of the random delay
        /// before the next shot, drawn through idleTime.
        /// </summary>
        public float timeIdlStay = 10f;
        public float timeIdleStayMin = 2f;
        public float chargeSpeedMove = 3f;
        /// <summary>
        /// Lerp rate per second in StopRunSlowMove; a larger value brakes the charge faster.
        /// </summary>
        public float stopChargeTime = 2f;
        /// <summary>
        /// Seconds that the stop-run and wall-hit FX objects stay visible.
        /// </summary>
        public float timeFxStopRunView = 2f;
        public float timeFxHitWall = 2f;
        public MeleeZone meleeZone;
        /// <summary>
        /// When non-empty, PrepareGun and PreparePowerGun pick a gun whose name contains this text
        /// instead of a random one.
        /// </summary>
        public string tymczasownikAttack = string.Empty;

        protected Bossl4GunsManager gunManager;
        protected Bossl4Shield shield;

        /// <summary>
        /// Time.time after which RandomSelectMoveIdleFromBack may roll a new idle or walk choice.
        /// </summary>
        protected float randomTimeState;
        /// <summary>
        /// Countdown in seconds. It only shrinks when isTimeToAttack is read.
        /// </summary>
        protected float currentTimeToAttack;
        /// <summary>
        /// Shots fired in a row. ShootEnd resets it to zero when it switches to a charge.
        /// </summary>
        protected int normalAttackCount;
        /// <summary>
        /// 0 means idle, 1 means walk front, 2 means walk back.
        /// </summary>
        protected int idSelectedAnim;

        protected bool isIdleAnim;
        /// <summary>
        /// True from gun selection until ShootEnd hides the gun. While it is set, StFight plays the
        /// attack clip.
        /// </summary>
        protected bool prepareGun = false;

        /// <summary>
        /// Lets the energy-down phase run only once. It is none until energy falls below half, down
        /// while the Energy_down clip plays, and done afterwards, so it never starts again.
        /// </summary>
        protected enum EnergyDown
        {
            none,
            down,
            done
        }

        protected GameObject fxStopRun;
        protected GameObject fxWallHitL;
        protected GameObject fxWallHitR;

        /// <summary>
        /// Flags passed between animation setters and StFight; the set of flags decides the next
        /// frame's branch.
        /// </summary>
        protected bool msgRun;
        protected bool msgStopRun;
        protected bool msgDizzy;
        protected bool msgTurnEnd;
        protected EnergyDown msgEnergyDown;


        /// <summary>
        /// Keeps the visible shield side in step with facing. It uses the shield found in Start, so
        /// it needs Start to have run.
        /// </summary>
        public override Vector3 Direction
        {
            get => base.Direction;
            set
            {
                shield.direction = value;
                base.Direction = value;
            }
        }

        #region Base on class for Properities
        /// <summary>
        /// Last animation "HitWall" achive msg "Dizzy".
        /// </summary>
        public bool isStillHitWall
        {
            // Reading this property changes state. Once the HitWall clip ends, it clears msgRun
            // and sets msgDizzy, so the next StFight frame takes the dizzy branch.
            get
            {
                if (anim.CurrentClipName.Contains("HitWall"))
                {
                    if (anim.isEndAnimation)
                    {
                        msgRun = false;
                        msgDizzy = true;
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
        public bool isDizzy
        {
            get { return msgDizzy; }
        }
        public bool isCharge
        {
            get { return msgRun; }
        }
        public bool isTimeToAttack
        {
            get
            {
                // Every read takes one frame's time off the countdown. The delay therefore only
                // runs on frames where StFight reaches this branch; earlier branches in the chain
                // pause it.
                currentTimeToAttack -= Time.deltaTime;
                return currentTimeToAttack < 0;
            }
        }
        public bool isLowEnergy
        {
            get { return currentEnergy < energy * 0.5f; }
        }
        public bool isTurnEnd
        {
            get { return msgTurnEnd; }
        }
        public bool isMeleeAttack
        {
            get
            {
                // Contains is case-sensitive, so only clip names with lowercase "attack" match
                // here.
                return anim.CurrentClipName.Contains("attack") && !anim.isEndAnimation;
            }
        }
        public bool isGuyInMelee
        {
            get
            {
                // Mirrors the zone's x offset by facing. For example, a zone position of (1.5, 0)
                // with Direction.x = -1 puts the centre 1.5 units to the left of the boss.
                Vector2 offset = new Vector2(meleeZone.position.x * Direction.x, meleeZone.position.y) + (Vector2)tform.position;

                // The overlap returns a collider or null, which converts to true or false.
                return Physics2D.OverlapArea(offset + meleeZone.size * -0.5f, offset + meleeZone.size * 0.5f, LayersManager.LAYER_MASK_PLAYER);
            }
        }
        public bool isStopRun
        {
            get { return msgStopRun; }
        }
        public bool isWaitForEnergyDown
        {
            get
            {
                // Becomes down the first time energy is below half. After SetAnimEnergyDown sets
                // done, this returns false for good.
                if (msgEnergyDown == EnergyDown.none && currentEnergy < energy * 0.5f)
                    msgEnergyDown = EnergyDown.down;
                return msgEnergyDown == EnergyDown.down;
            }
        }
        protected float idleTime
        {
            get { return Utils.RandomRange(timeIdleStayMin, timeIdlStay); }
        }
        protected override GameObject obstacleZoneUnit
        {
            get
            {
                // Scans in the direction of movement, not facing. Walking backwards gives a
                // negative speedMove, which flips the cast.
                var dir = (Vector2)Direction * (speedMove < 0f ? -1f : 1f);
                float px = obstacleZone.size.x * (-0.5f * dir.x);
                float dist = Mathf.Abs(obstacleZone.size.x);
                // Starts at the obstacle point on that side, pulled back half the zone width, and
                // casts a box half the zone size across one full zone width.
                Vector2 position = (dir.x < 0f ? obstaclePositionLeft : obstaclePositionRight) + new Vector2(px, 0f);
                var hit = Physics2D.BoxCast(
                    position,
                    obstacleZone.size * 0.5f,
                    0f,
                    dir,
                    dist,
                    LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_WALK_DRIVER | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
                // Returns the first collider hit on the unit, ground, walk-driver or no-edge
                // ground layers, or null when the path is clear.
                if (hit.collider) return hit.collider.gameObject;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Editor drawing of both obstacle boxes, the detection area, the foot rays and the melee
        /// zone on both sides, since the side used at runtime depends on facing.
        /// </summary>
        public override void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(obstaclePositionLeft, obstacleZone.size);
            Gizmos.DrawWireCube(obstaclePositionRight, obstacleZone.size);

            Gizmos.color = Color.blue;
            if (rectArea)
                Gizmos.DrawWireCube(transform.position + (Vector3)areaCenter, new Vector3(range * 2f, width * 2f));
            else
                Gizmos.DrawWireSphere(transform.position + (Vector3)areaCenter, range);

            Gizmos.color = Color.green;
            var l = transform.Find("footLeft");
            var r = transform.Find("footRight");
            if (l != null)
            {
                Gizmos.DrawRay(transform.position + l.transform.localPosition, Vector3.down * footDistance);
            }
            if (r != null)
            {
                Gizmos.DrawRay(transform.position + r.transform.localPosition, Vector3.down * footDistance);
            }

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position + new Vector3(meleeZone.position.x, meleeZone.position.y), meleeZone.size);
            Gizmos.DrawWireCube(transform.position + new Vector3(meleeZone.position.x * -1, meleeZone.position.y), meleeZone.size);
        }
        public void OnShootEvent()
        {
            // Fires the current gun at whatever guyOnDetectionArea holds; the guns manager needs a
            // gun selected.
            gunManager.OnShoot(guyOnDetectionArea);
        }
        public void OnShootDizzy(string pointName)
        {
            gunManager.OnShootDizzyGunEvent(pointName);
        }

        #region Overridande support method for check shoes
        public override void OnHit(HitMessage hitMsg)
        {
            // While the energy-down clip plays, every hit is ignored, and so are hits from a Shoe
            // at any time; all other hits go to the base handler.
            if (msgEnergyDown == EnergyDown.down)
                return;

            if (hitMsg.unitObject is Calretro.Game.Units.Player.Shoes.Shoe)
                return;

            base.OnHit(hitMsg);
        }
        #endregion

        #region MonoBehaviour
        public override void Start()
        {
            base.Start();
            // The children "guns", "shield", "FX_stopRun", "FX_wallHit_L" and "FX_wallHit_R" must
            // exist, otherwise the call chained on Find fails.
            gunManager = transform.Find("guns").GetComponent<Bossl4GunsManager>();
            shield = transform.Find("shield").GetComponent<Bossl4Shield>();
            // Shows the shield on the side the boss faces at start.
            shield.direction = Direction;

            fxStopRun = transform.Find("FX_stopRun").gameObject;
            fxWallHitL = transform.Find("FX_wallHit_L").gameObject;
            fxWallHitR = transform.Find("FX_wallHit_R").gameObject;

            // Random first delay before the first shot, and no shots counted yet.
            SetCurrentTimeToAttack();
            normalAttackCount = 0;
            state = new States(StFight, true);
        }
        #endregion

        #region Overridande support methods for Enemy AI
        // -------------------------------
        public void RandomSelectMoveIdleFromBack()
        {
            // Rolls a new choice only after randomTimeState has passed; in between, the chosen
            // animation is applied again each frame.
            if (Time.time > randomTimeState)
            {
                int i = Utils.RandomRange(0, 100);
                // A roll up to 60 gives idle, and idle is also forced whenever the current
                // animation is a walk, so every walk is followed by idle. Rolls up to 80 walk
                // front and higher rolls walk back. Idle lasts 0.5 to 2.5 s, walks 0.3 to 1.5 s.
                if (i <= 60 || isIdleAnim == false)
                {
                    randomTimeState = 2.5f * Utils.RandomRange(0.2f, 1f) + Time.time;
                    idSelectedAnim = 0;
                }
                else if (i <= 80)
                {
                    randomTimeState = 1.5f * Utils.RandomRange(0.2f, 1f) + Time.time;
                    idSelectedAnim = 1;
                }
                else
                {
                    randomTimeState = 1.5f * Utils.RandomRange(0.2f, 1f) + Time.time;
                    idSelectedAnim = 2;
                }
            }
            switch (idSelectedAnim)
            {
                case 0:
                    SetAnimationIdle();
                    break;
                case 1:
                    SetAnimationWalkFront();
                    break;
                case 2:
                default:
                    SetAnimationkWalkBack();
                    break;
            }
        }
        public void PrepareGun()
        {
            // The prepareGun guard picks a gun only once per shot; ShootEnd clears it again.
            if (prepareGun == false)
            {
                prepareGun = true;

                // An empty name means a random normal gun.
                if (tymczasownikAttack.Length < 1)
                {
                    gunManager.OnRandomActiveGun();
                }
                else
                {
                    gunManager.OnSelectedActiveGun(tymczasownikAttack);
                }
            }
        }
        public void PreparePowerGun()
        {
            // Same guard as PrepareGun. A named override still goes through OnSelectedActiveGun,
            // which searches normal guns before power guns.
            if (prepareGun == false)
            {
                prepareGun = true;

                if (tymczasownikAttack.Length < 1)
                {
                    gunManager.OnRandomPowerGun();
                }
                else
                {
                    gunManager.OnSelectedActiveGun(tymczasownikAttack);
                }
            }
        }
        /// <summary>
        /// Driven step by step from StFight's loop. It eases speedMove toward zero until it is at
        /// most 0.1; with stopChargeTime 2 at 60 fps each frame keeps about 97% of the speed, so 3
        /// falls to 0.1 in about 100 frames. It then ends the charge and sets msgTurnEnd so the
        /// turn clip plays next.
        /// </summary>
        public IEnumerator<bool> StopRunSlowMove()
        {
            StartCoroutine(ShowFxObject(fxStopRun, timeFxStopRunView));
            do
            {
                speedMove = Mathf.Lerp(speedMove, 0f, stopChargeTime * Time.deltaTime);
                yield return true;
            } while (speedMove > 0.1f);

            msgTurnEnd = true;
            msgRun = false;
            msgStopRun = false;
            DirectToGuy();
        }
        public void DirectShieldToGuy()
        {
            // Gives the current facing to the shield again.
            shield.direction = Direction;
        }
        #endregion

        #region Local support method
        protected System.Collections.IEnumerator ShowFxObject(GameObject g, float time)
        {
            // A missing FX object is skipped; otherwise the object is shown for the given number
            // of seconds.
            if (g == null)
                yield break;

            g.SetActive(true);
            yield return new WaitForSeconds(time);
            g.SetActive(false);
        }
        protected void SetDirectionShowFxHitWall(float dx)
        {
            // Zero or negative x counts as left.
            if (dx > 0f)
            {
                StartCoroutine(ShowFxObject(fxWallHitR, timeFxHitWall));
            }
            else
            {
                StartCoroutine(ShowFxObject(fxWallHitL, timeFxHitWall));
            }
        }
        protected void ShootEnd()
        {
            // After the first shot, a roll under 70 fires again at once: the delay is zeroed, the
            // gun hidden and the clip reset. The second shot, or a failed roll, starts a charge
            // through msgRun with a new random delay, so at most two shots come in a row.
            int i = Utils.RandomRange(0, 100);
            normalAttackCount++;
            if (normalAttackCount < 2 && i < 70)
            {
                currentTimeToAttack = 0;
                gunManager.OnHideGun();
                prepareGun = false;
                anim.ResetAnimationFull();
            }
            else
            {
                msgRun = true;
                gunManager.OnHideGun();
                SetCurrentTimeToAttack();
                prepareGun = false;
                normalAttackCount = 0;
            }
        }
        #endregion

        #region Pattern "Set Animator state"
        /// <summary>
        /// StFight calls these setters every frame while their branch holds, so the end-of-clip
        /// checks below run each frame.
        /// </summary>
        public override void SetAnimationIdle()
        {
            anim.SetAnimationClip("Idle");
            speedMove = 0f;
            isIdleAnim = true;
        }
        public virtual void SetAnimationWalkFront()
        {
            anim.SetAnimationClip("WalkFront");
            speedMove = moveSpeed;
            isIdleAnim = false;
        }
        public virtual void SetAnimationkWalkBack()
        {
            anim.SetAnimationClip("WalkBack");
            speedMove = -moveSpeed;
            isIdleAnim = false;
        }
        public virtual void SetAnimationRun()
        {
            anim.SetAnimationClip("Run");
            speedMove = chargeSpeedMove;
            // The shield kills the player on contact only while running.
            shield.isKillPlayer = true;
            msgStopRun = false;
        }
        public virtual void SetAnimationStopRun()
        {
            anim.SetAnimationClip("StopRun");
            shield.isKillPlayer = false;
            msgStopRun = true;
        }
        public virtual void SetAnimationHitWall()
        {
            anim.SetAnimationClip("HitWall");
            speedMove = 0f;
            shield.isKillPlayer = false;
            // Shows the wall-hit FX on the side the boss faces.
            SetDirectionShowFxHitWall(Direction.x);
        }
        public virtual void SetAnimationDizzy()
        {
            anim.SetAnimationClip("Dizzy");
            speedMove = 0f;
            // When the Dizzy clip ends, if TryDirectToGuy returns true the turn clip is queued;
            // otherwise facing flips, and the shield follows through Direction.
            if (anim.CurrentClipName.Contains("Dizzy") && anim.isEndAnimation)
            {
                msgDizzy = false;

                if (!TryDirectToGuy())
                {
                    Direction *= -1f;
                }
                else
                {
                    msgTurnEnd = true;
                }
            }
        }
        public virtual void SetAnimationAttackNormal()
        {
            anim.SetAnimationClip(gunManager.currentGunName);
            speedMove = 0f;
            msgStopRun = false;
            // ShootEnd only runs when the gun name, used as the clip name, contains "Attack".
            if (anim.CurrentClipName.Contains("Attack") && anim.isEndAnimation)
            {
                ShootEnd();
            }
        }
        public virtual void SetAnimationAttackPower()
        {
            anim.SetAnimationClip(gunManager.currentGunName);
            speedMove = 0f;
            msgStopRun = false;
            if (anim.CurrentClipName.Contains("Attack") && anim.isEndAnimation)
            {
                ShootEnd();
            }
        }
        public virtual void SetAnimationTurnEnd()
        {
            anim.SetAnimationClip("TurnEnd");
            speedMove = 0f;
            // Uses isEndAnimAndWait rather than isEndAnimation to clear the turn flag.
            if (anim.CurrentClipName.Contains("TurnEnd") && anim.isEndAnimAndWait)
            {
                msgTurnEnd = false;
            }
        }
        public virtual void SetAnimEnergyDown()
        {
            anim.SetAnimationClip("Energy_down");
            speedMove = 0f;
            // Clears the dizzy, braking and charge flags so no other branch resumes after the
            // phase.
            msgDizzy = false;
            msgStopRun = false;
            msgRun = false;
            if (anim.CurrentClipName.Contains("Energy_down") && anim.isEndAnimation)
            {
                msgEnergyDown = EnergyDown.done;
                msgTurnEnd = true;
                // When the clip ends, the phase is marked done and a turn is queued. Facing flips
                // if LastClipName contains Dizzy or StopRun.
                if (anim.LastClipName.Contains("Dizzy") || anim.LastClipName.Contains("StopRun"))
                {
                    Direction *= -1f;
                }
            }
        }
        #endregion

        #region Additional methods
        public void SetCurrentTimeToAttack()
        {
            // For example, with min 2 and max 10 the delay is 2 to 10 s plus one frame's time.
            currentTimeToAttack = idleTime + Time.deltaTime;
        }
        #endregion

        #region States
        // idles, shoots, charges with the shield into the wall, is dizzy, turns; once below half energy it plays "Energy_down"
        protected virtual IEnumerator<bool> StFight()
        {
            // The order of the chain is its priority: death, energy down, turn, wall hit, dizzy,
            // braking, charge, shooting, melee, timed shot, idle wandering. One branch runs per
            // frame.
            DirectShieldToGuy();
            while (true)
            {
                // No energy left switches to Dead and ends this state.
                if (!IsEnergy) { state.SetState(Dead); break; }
                if (isWaitForEnergyDown) SetAnimEnergyDown();
                else if (isTurnEnd) SetAnimationTurnEnd();
                else if (isStillHitWall) { }
                else if (isDizzy) SetAnimationDizzy();
                else if (isStopRun) { for (var slow = StopRunSlowMove(); slow.MoveNext();) yield return true; }
                else if (isCharge)
                {
                    // Every charge frame applies Run again, which resets speed to chargeSpeedMove
                    // and clears msgStopRun. An obstacle ahead ends the run in a wall hit; a
                    // player in the detection area with isGuyFron false starts braking.
                    SetAnimationRun();
                    if (isGroundOrUnitInObstacleZone) SetAnimationHitWall();
                    else if (isGuyOnDetectionArea && !isGuyFron) SetAnimationStopRun();
                }
                else if (prepareGun) { if (isLowEnergy) SetAnimationAttackPower(); else SetAnimationAttackNormal(); }
                else if (isMeleeAttack) { }
                else if (isGuyInMelee) { anim.ResetAnimationFull(); SetAnimationAttack(); }
                else if (isTimeToAttack) { if (isLowEnergy) PreparePowerGun(); else PrepareGun(); }
                else RandomSelectMoveIdleFromBack();
                // Gives control back until the next state update.
                yield return true;
            }
        }
        #endregion
    }
}
