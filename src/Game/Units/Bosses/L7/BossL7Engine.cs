/*
 * Moves the level-7 boss machine up and down through states run in FixedUpdate. It waits for
 * enabledEngine, rises with the laser on, eases to a stop near the top of the machine's free-move
 * zone, holds, then falls in StRaiseIdle until a bottom line starts the rise again. Each state
 * only writes offsetMove, the displacement for one fixed step; nothing here applies it. Clearing
 * enabledEngine while moving leads to StStopMove, which shrinks offsetMove and returns to StWait.
 * backupSpeedRaise carries speed from one state into the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Calretro.Game.Guns;
using Calretro.Game.Unit;

namespace Calretro.Game.Units.Bosses.L7
{
    using Bosses.L7;
    using Calretro.Game.State;

    public class BossL7Engine : MonoBehaviour
    {
        #region Privates
        private GunEnemyLaser laser;
        private BossL7Machine machine;
        private UnitBase exhaust;
        private Animator exhaustAnim;


        States states;

        float backupSpeedRaise;
        float saveRiseSpeed;
        #endregion

        #region Public
        public bool isLaserActive
        {
            // Turning this on makes the laser shoot continuously.
            get { return laser.alwaysShoot; }
            set { laser.alwaysShoot = value; }
        }
        public Vector2 offsetMove { get; private set; }
        public bool enabledEngine { get; set; }
        public bool lockExhaust
        {
            // Get is true while animator layer 0 is in the "engine_off" state. Set drives the
            // "hide" bool and is skipped until the animator is initialised.
            get { return this.exhaustAnim.GetCurrentAnimatorStateInfo(0).IsName("engine_off"); }
            set { if (exhaustAnim.isInitialized) exhaustAnim.SetBool("hide", value); }
        }
        /// <summary>
        /// Set when a StRaiseEngine run ends; OnRestartFirstMove clears it.
        /// </summary>
        public bool isFirstMove { get; private set; }
        #endregion

        Vector2 machinePosition
        {
            // Centre of the machine's free-move zone: the machine parent's position plus the zone
            // offset.
            get { return (Vector2)machine.transform.parent.position + machine.freeMoveZone.position; }
        }

        public void OnExhausResurrection()
        {
            exhaust.OnResurrection();
        }
        public void OnRestartFirstMove()
        {
            isFirstMove = false;
        }

        #region MonoBehaviour method

        public void Start()
        {
            states = new States(StWait);
            // The machine is two levels above this engine. A destroyed exhaust is reported to it
            // through OnDestroyExhaust.
            machine = transform.parent.parent.GetComponent<BossL7Machine>();

            exhaust = transform.Find("exhaust").GetComponent<UnitBase>();
            exhaust.evtDestroyUnit += OnDestroyExhaust;

            exhaustAnim = exhaust.GetComponent<Animator>();
            laser = transform.Find("units/laser").GetComponent<GunEnemyLaser>();

            isFirstMove = false;
        }
        public void FixedUpdate()
        {
            if (states)
                states.Update();
        }

        /// <summary>
        /// Event unit destroy "machine exhaust" - unlock...
        /// </summary>
        protected void OnDestroyExhaust(UnitBase unit)
        {
            machine.OnExhaustDestroy();
        }
        #endregion

        #region States

        /// <summary>
        /// Inital.
        /// </summary>
        protected IEnumerator<bool> StWait()
        {
            // Resets speed and displacement, then waits for enabledEngine.
            saveRiseSpeed = 0f;
            offsetMove = Vector2.zero;
            while (true)
            {
                if (enabledEngine)
                {
                    states.SetState(StRaiseEngine);
                    break;
                }
                yield return true;
            }
        }

        /// <summary>
        /// First state for quick start.
        /// </summary>
        protected IEnumerator<bool> StRaiseIdle()
        {
            // Starts at 0.998 of the maximum so the speed begins near zero. With gravitySpeddMax
            // 5, currentSpeedRaiseUp is 4.99 and the first speed is about -0.01; each step
            // multiplies by gravityScale, so with a scale below 1 the fall speed grows toward -5.
            float currentSpeedRaiseUp = machine.raiseMove.gravitySpeddMax * 0.998f;
            Vector2 positionBottom = machinePosition + new Vector2(0f, machine.freeMoveZone.yPositionActivateRaise);
            while (true)
            {
                if (machine.transform.position.y < positionBottom.y)
                {
                    // Passes on the size of the fall speed; StRaiseEngine subtracts it from its
                    // exit speed.
                    backupSpeedRaise = machine.raiseMove.gravitySpeddMax - currentSpeedRaiseUp;
                    states.SetState(StRaiseEngine);
                    break;
                }
                else if(!enabledEngine)
                {
                    states.SetState(StStopMove);
                    break;
                }
                else
                {
                    currentSpeedRaiseUp *= machine.raiseMove.gravityScale;
                    saveRiseSpeed = -(machine.raiseMove.gravitySpeddMax - currentSpeedRaiseUp);
                    offsetMove = new Vector2(0f, saveRiseSpeed * Time.fixedDeltaTime);
                }
                yield return true;
            }
        }

        /// <summary>
        /// Second state where start raise up to position target y.
        /// </summary>
        protected IEnumerator<bool> StRaiseEngine()
        {
            // Same easing toward riseUpSpeed. With riseUpSpeed 4 and gravityScale 0.95, speedUp
            // 3.992 becomes 3.792 on the first step, a speed of 0.208, which then climbs toward 4.
            float speedUp = machine.raiseMove.riseUpSpeed * 0.998f;
            Vector2 positionStopRaise = machinePosition + new Vector2(0f, machine.freeMoveZone.yPositionUpStopRaise);

            // The laser fires only during the rise; after the loop it is switched off on either
            // exit, top reached or engine disabled.
            isLaserActive = true;
            while (true)
            {
                if (machine.transform.position.y > positionStopRaise.y)
                {
                    backupSpeedRaise = (machine.raiseMove.riseUpSpeed - speedUp) - backupSpeedRaise;
                    states.SetState(StRaiseStop);
                    break;
                }
                else if(!enabledEngine)
                {
                    states.SetState(StStopMove);
                    break;
                }
                else
                {
                    speedUp *= machine.raiseMove.gravityScale;
                    saveRiseSpeed = machine.raiseMove.riseUpSpeed - speedUp; // rise up
                    offsetMove = new Vector2(0f, saveRiseSpeed * Time.fixedDeltaTime);
                }
                yield return true;
            }
            isLaserActive = false;
            isFirstMove = true;
        }

        /// <summary>
        /// Third state: Slow reduce raise up, for stop on position target Y.
        /// </summary>
        protected IEnumerator<bool> StRaiseStop()
        {
            float saveSpeed = backupSpeedRaise;
            // sizeY is the distance from the stop line to the top of the zone. Speed scales with
            // the distance left to the top: full carried speed at the stop line, zero at the top,
            // and Lerp clamps beyond that. With sizeY 2 and the machine 0.5 below the top, speed
            // is a quarter.
            float sizeY = (machine.freeMoveZone.size * 0.5f).y - machine.freeMoveZone.yPositionUpStopRaise;
            Vector2 positionTop = machinePosition + (machine.freeMoveZone.size * 0.5f);
            while (true)
            {
                float dy = machine.transform.position.y - positionTop.y;
                backupSpeedRaise = Mathf.Lerp(0f, saveSpeed, Mathf.Abs(dy) / sizeY);
                saveRiseSpeed = backupSpeedRaise;
                offsetMove = new Vector2(0f, backupSpeedRaise * Time.fixedDeltaTime);
                // Below 0.05 the machine counts as arrived and starts holding.
                if (backupSpeedRaise < 0.05f)
                {
                    states.SetState(StRaiseStayTop);
                    break;
                }
                else if(!enabledEngine)
                {
                    states.SetState(StStopMove);
                    break;
                }
                yield return true;
            }
        }

        /// <summary>
        /// Fourth and fin state: Stay on position target Y. Wait time.
        /// </summary>
        protected IEnumerator<bool> StRaiseStayTop()
        {
            // Holds for timeToStayTop seconds, then starts the fall in StRaiseIdle.
            float time = machine.raiseMove.timeToStayTop + Time.time;
            saveRiseSpeed = 0f;
            while (true)
            {
                if (Time.time > time)
                {
                    states.SetState(StRaiseIdle);
                    break;
                }
                else if (!enabledEngine)
                {
                    states.SetState(StStopMove);
                    break;
                }
                yield return true;
            }
        }

        /// <summary>
        /// Stop engine. Emergency.
        /// </summary>
        protected IEnumerator<bool> StStopMove()
        {
            do
            {
                // Shrinks the displacement by a fixed ratio each step until its y size is 0.01 or
                // less; for example, a ratio of 0.9 brings 0.1 down in about 22 steps. The loop
                // runs at least once.
                offsetMove = offsetMove * BossL7Machine.STOP_MOVE_SLOW_RATIO;
                yield return true;
            } while (Mathf.Abs(offsetMove.y) > 0.01f);
            states.SetState(StWait);
        }
        #endregion
    }
}
