/*
 * Runs the level-seven boss's weapons one at a time through a state machine that ticks once per
 * frame. Other code raises a turret request or sets one of the show flags, and StIdle checks them
 * in a fixed priority and switches to that weapon's state. A weapon state opens the shared guns
 * animator, activates the weapon and waits while its flag stays true. It then closes the animator,
 * waits for the guns_off clip and returns to StIdle. The read-only properties and the shot setters
 * forward to the child weapon components that Start finds.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using System;
    using System.Collections.Generic;
    using Calretro.Game.State;
    using UnityEngine;

    public class BossL7GunsManager : MonoBehaviour
    {
        /// <summary>
        /// Animator bool that opens the guns bay when true and closes it when false.
        /// </summary>
        private static readonly string GUNS_ANIM_SHOW = "show";

        private BossL7Turrents gunsTurrents;
        private BossL7Laser gunsLaser;
        private BossL7EnergyBalls gunsEnergyBalls;
        private BossL7Triplecannon gunsTriplecannon;
        private BossL7LiftUp gunsLiftUp;
        private BossL7LaserShock gunsLaserShock;
        private States states;

        private Animator gunsAnims;
        /// <summary>
        /// One-shot request set by OnShowTurrent and cleared by StIdle when it is used, unlike the
        /// show flags, which callers must clear themselves.
        /// </summary>
        private bool msgShowGunTurrent;

        /// <summary>
        /// Invoked once the triple cannon's closing clip reaches guns_off, before the cannon is
        /// deactivated.
        /// </summary>
        public System.Action evtTripleCannonEnd;
        /// <summary>
        /// Seconds StGunTurrent waits after a request before it activates the turrets.
        /// </summary>
        public float timeShowTurrent = 2;

        public bool isTurrentDestroy
        {
            get
            {
                return gunsTurrents.isDestroy;
            }
        }

        public bool isLaserHide
        {
            get
            {
                // False only while States compares equal to StGunLaser, so it stays false through
                // the laser's closing animation.
                return this.states != StGunLaser;
            }
        }
        public bool laserShot
        {
            set
            {
                gunsLaser.shot = value;
            }
        }
        public bool energyBallsShot
        {
            set
            {
                gunsEnergyBalls.shot = value;
            }
        }
        public bool isLaserShockActiveShot
        {
            get
            {
                return gunsLaserShock.isActiveShoot;
            }
        }
        public bool isLaserShockIdle
        {
            get
            {
                return this.gunsLaserShock.isIdle;
            }
        }

        public bool isLiftUpHide
        {
            get
            {
                return gunsLiftUp.isHide;
            }
        }


        public bool isAnimGunsOff
        {
            get
            {
                // Reads layer 0 of the guns animator; each weapon state waits on this before it
                // deactivates its gun.
                return this.gunsAnims.GetCurrentAnimatorStateInfo(0).IsName("guns_off");
            }
        }

        public bool isAnimGunsOn
        {
            get
            {
                // StGunTriplecannon reads this every frame so the cannons fire only while the bay
                // is fully open.
                return gunsAnims.GetCurrentAnimatorStateInfo(0).IsName("guns_on");
            }
        }

        /// <summary>
        /// Each show flag starts its weapon from StIdle and keeps it up; the weapon stays until the
        /// caller sets the flag back to false.
        /// </summary>
        public bool showLaser { get; set; }
        public bool showEnergyBalls { get; set; }
        public bool showTriplecannon { get; set; }
        public bool showLiftUp { get; set; }
        public bool showLaserShock { get; set; }

        public void OnShowTurrent()
        {
            msgShowGunTurrent = true;
        }

        public void Start()
        {
            gunsTurrents = transform.Find("turrets").GetComponent<BossL7Turrents>();
            gunsLaser = transform.Find("guns/1_laser").GetComponent<BossL7Laser>();
            gunsEnergyBalls = transform.Find("guns/1_energyballs").GetComponent<BossL7EnergyBalls>();
            gunsTriplecannon = transform.Find("guns/1_triple").GetComponent<BossL7Triplecannon>();
            gunsLiftUp = transform.Find("side_lasers").GetComponent<BossL7LiftUp>();
            gunsLaserShock = transform.Find("liser shock").GetComponent<BossL7LaserShock>();
            msgShowGunTurrent = false;
            showLaser = false;
            gunsAnims = transform.Find("guns").GetComponent<Animator>();

            states = new States(StIdle, true);
        }
        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }

        /// <summary>
        /// The priority runs from the turret first to the laser shock last. For example, with
        /// showLaser and showEnergyBalls both true, the laser runs first, and the energy balls
        /// start only after showLaser is cleared and the laser state has ended. Each branch breaks
        /// after SetState, so this enumerator stops once the new state is set.
        /// </summary>
        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (msgShowGunTurrent)
                {
                    msgShowGunTurrent = false;

                    states.SetState(StGunTurrent);
                    break;
                }
                if (showLaser)
                {
                    states.SetState(StGunLaser);
                    break;
                }
                if (showEnergyBalls)
                {
                    states.SetState(StGunEnergyBalls);
                    break;
                }
                if (showTriplecannon)
                {
                    states.SetState(StGunTriplecannon);
                    break;
                }
                if (showLiftUp)
                {
                    states.SetState(StGunLiftUp);
                    break;
                }
                if (showLaserShock)
                {
                    states.SetState(StGunLaserShock);
                    break;
                }
                yield return true;
            }
        }

        /// <summary>
        /// Delays by timeShowTurrent: with the default of 2, a request at Time.time 10 activates
        /// the turrets at 12. The state then holds until the turrets report destroyed. Because they
        /// stay destroyed, a later request returns to idle right after the delay.
        /// </summary>
        private IEnumerator<bool> StGunTurrent()
        {
            float time = Time.time + timeShowTurrent;

            do
            {
                yield return true;
            } while (Time.time < time);
            gunsTurrents.OnActiveGun();

            while (true)
            {
                if (gunsTurrents.isDestroy)
                {
                    states.SetState(StIdle);
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StGunLaser()
        {
            gunsAnims.SetBool(GUNS_ANIM_SHOW, true);
            gunsLaser.activeGun = true;
            do
            {
                yield return true;
            } while (showLaser);
            // The laser is deactivated only after the closing clip ends, so it stays visible while
            // the bay closes.
            gunsAnims.SetBool(GUNS_ANIM_SHOW, false);
            do
            {
                yield return true;
            } while (!isAnimGunsOff);
            gunsLaser.activeGun = false;

            states.SetState(StIdle);
        }
        private IEnumerator<bool> StGunEnergyBalls()
        {
            gunsAnims.SetBool(GUNS_ANIM_SHOW, true);
            gunsEnergyBalls.activeGun = true;
            do
            {
                yield return true;
            } while (showEnergyBalls);
            gunsAnims.SetBool(GUNS_ANIM_SHOW, false);
            do
            {
                yield return true;
            } while (!isAnimGunsOff);
            this.gunsEnergyBalls.activeGun = false;

            states.SetState(StIdle);
        }
        private IEnumerator<bool> StGunTriplecannon()
        {
            gunsAnims.SetBool(GUNS_ANIM_SHOW, true);
            gunsTriplecannon.activeGun = true;
            // This is reapplied every frame, so the cannons hold fire until guns_on is reached and
            // stop if the animator leaves it.
            do
            {
                gunsTriplecannon.canShoot = isAnimGunsOn;
                yield return true;
            } while (showTriplecannon);
            gunsTriplecannon.canShoot = false;
            gunsAnims.SetBool(GUNS_ANIM_SHOW, false);
            do
            {
                yield return true;
            } while (!isAnimGunsOff);
            if (evtTripleCannonEnd != null)
                evtTripleCannonEnd();
            gunsTriplecannon.activeGun = false;

            states.SetState(StIdle);
        }
        private IEnumerator<bool> StGunLiftUp()
        {
            gunsAnims.SetBool(GUNS_ANIM_SHOW, true);
            gunsLiftUp.activeGun = true;
            do
            {
                yield return true;
            } while (showLiftUp);
            gunsAnims.SetBool(GUNS_ANIM_SHOW, false);
            do
            {
                yield return true;
            } while (!isAnimGunsOff);
            this.gunsLiftUp.activeGun = false;

            states.SetState(StIdle);
        }

        private IEnumerator<bool> StGunLaserShock()
        {
            gunsAnims.SetBool(GUNS_ANIM_SHOW, true);
            gunsLaserShock.activeGun = true;
            do
            {
                yield return true;
            } while (showLaserShock);
            // Unlike the other weapons, the laser shock is switched off before the bay closes,
            // because it runs its own shutdown sequence; isLaserShockIdle reports when that
            // sequence has finished.
            gunsLaserShock.activeGun = false;
            gunsAnims.SetBool(GUNS_ANIM_SHOW, false);
            do
            {
                yield return true;
            } while (!isAnimGunsOff);

            states.SetState(StIdle);
        }

    }
}
