/*
 * Drives a boss as a state machine. Each St method is an iterator run by States, which Update
 * steps, and each one moves the boss through the BossL2Track child, plays animations on the
 * BossL2Main child and picks the next state with SetState. Damage arrives from outside as markers
 * set by OnDrillDestroy, OnAllDrillDestroy and OnBackEngineDestroy, and the running state polls
 * them on each step. The fight waits for an activator object, then patrols between two points.
 * After a drill is lost it charges and drills into a wall, once all drills are gone it runs a
 * left-right madness loop, and it explodes after the back engine is destroyed. The nested
 * serializable structs hold the inspector settings each phase reads.
 */
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Units.Bosses.L2.Main;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L2
{
    public class BossL2 : MonoBehaviour
    {
        /// <summary>
        /// Marker keys shared between the damage callbacks and the states: a callback sets a key to
        /// true and the active state reads it on its next step.
        /// </summary>
        private static readonly string MSG_DRILL_DESTROY = "drill destroy";
        private static readonly string MSG_ALL_DRILL_DESTROY = "all drill destroy";
        private static readonly string MSG_BACK_ENGINE_DESTROY = "back engine destroy";

        public BossL2.NormalAttack normalAttack;
        public BossL2.WallAttack wallAttack;
        public BossL2.ChargeAttack chargeAttack;
        public BossL2.MadnessAttack madnessAttack;
        public BossL2.DestroyUnit destroyUnit;


        public BossL2Track track { get; private set; }
        public BossL2Main main { get; private set; }

        private States state;
        /// <summary>
        /// Side of the last patrol leg: -1 after going to secondPoint, 1 after going to firstPoint.
        /// StNormalIdle sends the next leg to the other point, and the start value 1 sends the
        /// first leg to secondPoint.
        /// </summary>
        private int lastDirection;

        /// <summary>
        /// Raised by BossL2MainDrill for every drill but the last one. StGoToStart, StNormalIdle
        /// and the two patrol states act on this marker, while StOutWall only discards it.
        /// </summary>
        public void OnDrillDestroy()
        {
            state.SetMarkerBool(MSG_DRILL_DESTROY, true);
        }

        /// <summary>
        /// Raised for the last drill instead of OnDrillDestroy. The patrol states read this marker
        /// with GetMarkerBool, and StCharge reads it with the clean variant to choose StMadness
        /// over the wall attack.
        /// </summary>
        public void OnAllDrillDestroy()
        {
            state.SetMarkerBool(MSG_ALL_DRILL_DESTROY, true);
        }

        /// <summary>
        /// Subscribed by BossL2Main to the back engine's destroy event; the madness states poll
        /// this marker to break off to StMadnessGoDestroyPlace.
        /// </summary>
        public void OnBackEngineDestroy(UnitBase unit)
        {
            state.SetMarkerBool(MSG_BACK_ENGINE_DESTROY, true);
        }

        /// <summary>
        /// Needs children named track and main; the machine starts in StWait.
        /// </summary>
        public void Start()
        {
            track = transform.Find("track").GetComponent<BossL2Track>();
            main = transform.Find("main").GetComponent<BossL2Main>();

            state = new States(StWait, true);
            lastDirection = 1;
        }

        public void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        /// <summary>
        /// Returns an absolute deadline, not a duration: timeWaitWhenGo scaled by (1 + r) plus
        /// Time.time, where r comes from RandomRange between -timeWaitWhenGoOffset and
        /// timeWaitWhenGoOffset. With timeWaitWhenGo 2 and offset 0.25, r of -0.25 gives a 1.5 s
        /// wait and r of 0.25 gives 2.5 s.
        /// </summary>
        public float TimeOfWait()
        {
            return Utils.RandomRange(-normalAttack.timeWaitWhenGoOffset, normalAttack.timeWaitWhenGoOffset)
                   * normalAttack.timeWaitWhenGo + normalAttack.timeWaitWhenGo + Time.time;
        }

        /// <summary>
        /// Unity coroutine that runs beside the state machine. It shows the rock-drop object for
        /// timeOutDropRockActive seconds while the boss pulls out of the wall.
        /// </summary>
        private IEnumerator ShowOutDropRockActive()
        {
            wallAttack.outDropRockActive.SetActive(true);
            yield return new WaitForSeconds(wallAttack.timeOutDropRockActive);
            wallAttack.outDropRockActive.SetActive(false);
        }

        /// <summary>
        /// Flashes one side's shake marker for timeShowPointShake seconds; an unassigned marker is
        /// skipped.
        /// </summary>
        private IEnumerator ShowPointShake(GameObject pointShake)
        {
            if (pointShake == null)
            {
                yield break;
            }

            pointShake.SetActive(true);
            yield return new WaitForSeconds(madnessAttack.timeShowPointShake);
            pointShake.SetActive(false);
        }

        /// <summary>
        /// Pulls the explosion from the pool at the boss position plus offsetPosition and pushes it
        /// back after timeShow. It runs on this object, which stays active while StMadnessDestroy
        /// switches its children off, so the Push still happens.
        /// </summary>
        private IEnumerator ShowDestroy()
        {
            GameObject g = PoolManager.Instance.Pull(destroyUnit.unit, (Vector2)transform.position + destroyUnit.offsetPosition, Quaternion.identity);
            yield return new WaitForSeconds(destroyUnit.timeShow);

            if (g != null)
            {
                PoolManager.Instance.Push(g);
            }
        }

        /// <summary>
        /// Polls on every step until waitForActiveUnit becomes active, then starts the opening run.
        /// </summary>
        protected IEnumerator<bool> StWait()
        {
            while (true)
            {
                if (normalAttack.waitForActiveUnit.activeSelf)
                {
                    state.SetState(StGoToStart);
                    break;
                }

                yield return true;
            }
        }

        /// <summary>
        /// Opening run to firstPoint at firstSpeed with exhaust fire and the madness-left
        /// animation. A drill lost on the way goes straight to the wall attack through
        /// StDestroyDrill and skips the charge.
        /// </summary>
        protected IEnumerator<bool> StGoToStart()
        {
            track.Movement(normalAttack.firstSpeed, normalAttack.firstPoint.transform.position);
            track.SetAnimTrack(true);

            main.OnShowExhaustFire(madnessAttack.timeShowExhaustFire);
            main.OnAnimMadnessLeft();
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StNormalIdle);
                    break;
                }
                if (state.GetMarkerBoolAndClean(MSG_DRILL_DESTROY))
                {
                    state.SetState(StDestroyDrill);
                    break;
                }

                yield return true;
            }

            // Code after a break runs in the same step as SetState, before the next yield, so the
            // animations are reset whichever way the loop ended.
            main.OnAnimMadnessWait();
            track.SetAnimTrack(false);
            float time = Time.time + normalAttack.timeFirstWait;
            do
            {
                yield return true;
            }
            while (Time.time < time);
        }

        /// <summary>
        /// Pause between patrol legs, with its length from TimeOfWait. A lost drill or the
        /// all-drills marker starts a charge at once; otherwise the next leg heads to the point
        /// opposite lastDirection. Each entry also counts down toward showing the drop column.
        /// </summary>
        protected IEnumerator<bool> StNormalIdle()
        {
            main.OnTryShowDropColum();

            float time = TimeOfWait();

            do
            {
                // || short-circuits, so when the drill marker is set the all-drills marker is not
                // read here. The all-drills marker is only read, not cleaned, so StCharge can
                // still see it.
                if (state.GetMarkerBoolAndClean(MSG_DRILL_DESTROY) ||
                    state.GetMarkerBool(MSG_ALL_DRILL_DESTROY))
                {
                    state.SetState(StCharge);
                    yield break;
                }

                yield return true;
            }

            while (Time.time < time);

            if (lastDirection > -1)
            {
                state.SetState(StGoSecondTarget);
            }
            else
            {
                state.SetState(StGoFirstTarget);
            }

        }

        /// <summary>
        /// Patrol leg toward secondPoint, which may stop short of the point.
        /// </summary>
        protected IEnumerator<bool> StGoSecondTarget()
        {
            lastDirection = -1;
            track.Movement(normalAttack.speed, normalAttack.secondPoint.transform.position);
            // Must follow Movement, which sets moveDistance to the full path. RandomDystance gives
            // a factor of 0.6 to 1, so a factor of 0.7 on a 10-unit path ends the leg after 7
            // units.
            track.moveDistance *= track.RandomDystance(BossL2Track.RANDOM_DISCANCE);

            // Called after Movement so SetAnimMoveNormal reads the new move.x to pick the left or
            // right animation.
            track.SetAnimMoveNormal(true);
            while (true)
            {

                if (track.moveDistance <= 0)
                {
                    state.SetState(StNormalIdle);
                    break;
                }

                if (state.GetMarkerBoolAndClean(MSG_DRILL_DESTROY) ||
                    state.GetMarkerBool(MSG_ALL_DRILL_DESTROY))
                {
                    state.SetState(StCharge);
                    break;
                }

                yield return true;
            }

            // Called before anything zeroes move, so the same left or right bool set at the start
            // is cleared. This call also zeroes move and resets the multiplier.
            track.SetAnimMoveNormal(false);
        }

        /// <summary>
        /// Mirror of StGoSecondTarget toward firstPoint; it sets lastDirection back to 1 so the
        /// next leg goes to secondPoint.
        /// </summary>
        protected IEnumerator<bool> StGoFirstTarget()
        {
            lastDirection = 1;
            track.Movement(normalAttack.speed, normalAttack.firstPoint.transform.position);
            track.moveDistance *= track.RandomDystance(BossL2Track.RANDOM_DISCANCE);

            track.SetAnimMoveNormal(true);
            while (true)
            {

                if (track.moveDistance <= 0)
                {
                    state.SetState(StNormalIdle);
                    break;
                }

                if (state.GetMarkerBoolAndClean(MSG_DRILL_DESTROY) ||
                    state.GetMarkerBool(MSG_ALL_DRILL_DESTROY))
                {
                    state.SetState(StCharge);
                    break;
                }

                yield return true;
            }

            track.SetAnimMoveNormal(false);
        }

        /// <summary>
        /// Charges toward firstPoint at chargeAttack.speed while the track multiplies move by
        /// speedMultiplied on every fixed step. The exit test uses speed, not distance: the state
        /// ends once move has decayed to 0.25 or less, which needs speedMultiplied below 1. With
        /// speed 20 and multiplier 0.95, 20·0.95^n drops to 0.25 or below after 86 steps.
        /// </summary>
        protected IEnumerator<bool> StCharge()
        {
            track.Movement(chargeAttack.speed, normalAttack.firstPoint.transform.position, chargeAttack.speedMultiplied);
            track.SetAnimTrack(true);
            // The track switches its animator off once |move.x| falls below 1.5; OnAnimEnable
            // after the loop turns it back on.
            track.OnTrackStopSpeed(1.5f);
            main.OnAnimCharge(true);
            while (true)
            {
                if (Mathf.Abs(track.move.magnitude) <= 0.25f)
                {
                    // With every drill gone the boss enters madness; otherwise it rams the wall.
                    // The all-drills marker is consumed here.
                    if (state.GetMarkerBoolAndClean(MSG_ALL_DRILL_DESTROY))
                    {
                        state.SetState(StMadness);
                    }
                    else
                    {
                        state.SetState(StDestroyDrill);
                    }


                    break;
                }

                yield return true;
            }

            main.OnAnimCharge(false);
            track.SetAnimTrack(false);
            track.OnAnimEnable();
        }

        /// <summary>
        /// Waits one step, then hands over to StHitWall.
        /// </summary>
        protected IEnumerator<bool> StDestroyDrill()
        {
            yield return true;
            state.SetState(StHitWall);
        }

        /// <summary>
        /// Drives to hitPoint with the charge effect shown. chargeUnit and isVisibleChargeFx both
        /// refer to the charge_fx child found in BossL2Track.Start. Drill markers are not checked
        /// anywhere in the wall sequence.
        /// </summary>
        protected IEnumerator<bool> StHitWall()
        {
            track.Movement(wallAttack.speed, wallAttack.hitPoint.transform.position);
            track.SetAnimMoveNormal(true);
            track.chargeUnit.SetActive(true);
            track.isVisibleChargeFx = true;
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StStayInWall);
                    break;
                }

                yield return true;
            }
            track.isVisibleChargeFx = false;
            track.chargeUnit.SetActive(false);
            track.SetAnimMoveNormal(false);
        }

        /// <summary>
        /// Holds at the wall for timeStayInWall seconds with rock drops and drill animations on
        /// both parts, then switches them off and leaves.
        /// </summary>
        protected IEnumerator<bool> StStayInWall()
        {
            wallAttack.dropRockActive.SetActive(true);
            main.OnAnimDrill(true);
            track.OnAnimDrill(true);
            float time = Time.time + wallAttack.timeStayInWall;
            do
            {
                yield return true;
            }
            while (Time.time < time);

            track.OnAnimDrill(false);
            main.OnAnimDrill(false);
            wallAttack.dropRockActive.SetActive(false);
            state.SetState(StOutWall);
        }

        /// <summary>
        /// Backs off to firstPoint while the rock-drop effect runs on its own timer, then returns
        /// to StNormalIdle.
        /// </summary>
        protected IEnumerator<bool> StOutWall()
        {
            track.Movement(normalAttack.speed, normalAttack.firstPoint.transform.position);
            track.SetAnimMoveNormal(true);
            StartCoroutine(ShowOutDropRockActive());
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StNormalIdle);
                    break;
                }

                yield return true;
            }

            track.SetAnimMoveNormal(false);
            // Discards a drill marker raised during the wall sequence so StNormalIdle does not
            // start another charge straight away; the all-drills marker stays set.
            state.GetMarkerBoolAndClean(MSG_DRILL_DESTROY);
        }

        /// <summary>
        /// Starts the drill-hide delay in BossL2Main, waits timeOnMadnesWait, then begins the
        /// side-to-side loop by going right.
        /// </summary>
        protected IEnumerator<bool> StMadness()
        {
            main.OnHideDrill();

            float time = madnessAttack.timeOnMadnesWait + Time.time;
            do
            {
                yield return true;
            }
            while (Time.time < time);

            state.SetState(StMadnessGoRight);
        }

        /// <summary>
        /// Runs to pointLeft at madnessAttack.speed with exhaust fire and the charge effect.
        /// Arriving leads to StMadnessWaitInLeft, and a destroyed back engine breaks off to the
        /// destroy place.
        /// </summary>
        protected IEnumerator<bool> StMadnessGoLeft()
        {
            track.Movement(madnessAttack.speed, madnessAttack.pointLeft.transform.position);
            track.SetAnimTrack(true);
            main.OnShowExhaustFire(madnessAttack.timeShowExhaustFire);
            main.OnAnimMadnessLeft();
            track.isVisibleChargeFx = true;
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StMadnessWaitInLeft);
                    break;
                }

                if (state.GetMarkerBoolAndClean(MSG_BACK_ENGINE_DESTROY))
                {
                    state.SetState(StMadnessGoDestroyPlace);
                    break;
                }

                yield return true;
            }

            main.OnAnimMadnessWait();
            track.SetAnimTrack(false);
            track.isVisibleChargeFx = false;
        }

        /// <summary>
        /// Runs to pointRight at speedRight. OnShowEngine after the loop uncovers the back engine
        /// after the first right run.
        /// </summary>
        protected IEnumerator<bool> StMadnessGoRight()
        {
            track.Movement(madnessAttack.speedRight, madnessAttack.pointRight.transform.position);
            track.SetAnimTrack(true);
            main.OnAnimMadnessRight();
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StMadnessWaitInRight);
                    break;
                }


                if (state.GetMarkerBoolAndClean(MSG_BACK_ENGINE_DESTROY))
                {
                    state.SetState(StMadnessGoDestroyPlace);
                    break;
                }

                yield return true;
            }

            main.OnAnimMadnessWait();
            main.OnShowEngine();
            track.SetAnimTrack(false);
        }

        /// <summary>
        /// Pauses timeWaitHitSide seconds at the left side with its shake marker, then runs right.
        /// GoRight, WaitInRight, GoLeft and WaitInLeft repeat until the back-engine marker ends the
        /// loop.
        /// </summary>
        protected IEnumerator<bool> StMadnessWaitInLeft()
        {
            StartCoroutine(ShowPointShake(madnessAttack.pointShakeLeft));
            float time = madnessAttack.timeWaitHitSide + Time.time;
            do
            {
                if (state.GetMarkerBoolAndClean(MSG_BACK_ENGINE_DESTROY))
                {
                    state.SetState(StMadnessGoDestroyPlace);
                    yield break;
                }

                yield return true;
            }
            while (Time.time < time);
            state.SetState(StMadnessGoRight);
        }

        /// <summary>
        /// Right-hand counterpart of StMadnessWaitInLeft, leading to StMadnessGoLeft.
        /// </summary>
        protected IEnumerator<bool> StMadnessWaitInRight()
        {

            StartCoroutine(ShowPointShake(madnessAttack.pointShakeRight));
            float time = madnessAttack.timeWaitHitSide + Time.time;
            do
            {
                if (state.GetMarkerBoolAndClean(MSG_BACK_ENGINE_DESTROY))
                {
                    state.SetState(StMadnessGoDestroyPlace);
                    yield break;
                }

                yield return true;
            }
            while (Time.time < time);
            state.SetState(StMadnessGoLeft);
        }

        /// <summary>
        /// Moves to pointDestroyPlace without checking any markers, then starts the explosion
        /// sequence.
        /// </summary>
        protected IEnumerator<bool> StMadnessGoDestroyPlace()
        {
            track.Movement(destroyUnit.speed, destroyUnit.pointDestroyPlace.transform.position);
            track.SetAnimMoveNormal(true);
            while (true)
            {
                if (track.moveDistance <= 0)
                {
                    state.SetState(StMadnessDestroy);
                    break;
                }

                yield return true;
            }
            track.SetAnimMoveNormal(false);
        }

        /// <summary>
        /// Final state: after timeWitForExplo it hides every direct child of the boss, including
        /// track and main, and starts the pooled explosion.
        /// </summary>
        protected IEnumerator<bool> StMadnessDestroy()
        {
            float time = Time.time + destroyUnit.timeWitForExplo;
            do
            {
                yield return true;
            }
            while (Time.time < time);

            foreach (Transform tr in transform)
            {
                tr.gameObject.SetActive(false);
            }

            StartCoroutine(ShowDestroy());

            // Keeps yielding so the machine stays here and no other state runs.
            while (true)
            {
                yield return true;
            }
        }

        [Serializable]
        public struct NormalAttack
        {
            public GameObject waitForActiveUnit;
            public GameObject firstPoint;
            [Tooltip("pierwszy wyjazd ze ściany")]
            public float firstSpeed;

            public GameObject secondPoint;
            public float speed;
            [Tooltip("to jest ten pierwszy czas zatrzymania")]
            public float timeFirstWait;
            public float dropColumnShowTime;
            [Tooltip("czas postoju podczas ataku w sekundach")]
            public float timeWaitWhenGo;
            [Tooltip("procentowe plus minus")]
            public float timeWaitWhenGoOffset;
        }

        [Serializable]
        public struct WallAttack
        {
            public GameObject hitPoint;
            [Tooltip("aktywowanie spadających elementow")]
            public GameObject dropRockActive;
            [Tooltip("przy oderwaniu się od skały")]
            public GameObject outDropRockActive;
            public float speed;
            public float timeStayInWall;
            [Tooltip("czas wyświetlenia tego obiektu")]
            public float timeOutDropRockActive;
            [Tooltip("czas po ktorym showany zostanie drill")]
            public float timeWhenHideDestroyDrill;
        }

        [Serializable]
        public struct ChargeAttack
        {
            public float speed;
            [Tooltip("zmniejsza spieeda powodujac ze ten ruch sie plynnie zminiejsza gyd jest < 1")]
            public float speedMultiplied;
        }

        [Serializable]
        public struct DestroyUnit
        {
            [Tooltip("obiekt z poolisty explozji")]
            public GameObject unit;
            public Vector2 offsetPosition;
            public GameObject pointDestroyPlace;
            public float speed;
            [Tooltip("czas odczekania do explozji")]
            public float timeWitForExplo;
            [Tooltip("czas wyswietlania unita explozji")]
            public float timeShow;
        }

        [Serializable]
        public struct MadnessAttack
        {
            public GameObject pointRight;
            public GameObject pointLeft;
            public GameObject pointShakeRight;
            public GameObject pointShakeLeft;
            [Tooltip("czekaj gdy wpadniesz w madnes")]
            public float timeOnMadnesWait;
            [Tooltip("przy udezeniu w sciane poczekaj")]
            public float timeWaitHitSide;
            public float timeShowPointShake;
            public float timeShowExhaustFire;
            public float speed;
            public float speedRight;
        }
    }
}
