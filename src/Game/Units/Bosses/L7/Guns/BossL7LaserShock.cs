/*
 * Runs the laser-shock attack as a two-state machine driven by the activeGun flag. While idle it
 * waits for activeGun. The attack state then opens the top laser bank and activates the bottom
 * BossL7Laser and a third laser. All of them fire only once the toplasers_on clip is reached.
 * Clearing activeGun reverses the sequence, and the machine returns to idle only after
 * toplasers_off.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using System.Collections.Generic;
    using Calretro.Game.Guns;
    using Calretro.Game.State;
    using UnityEngine;

    public class BossL7LaserShock : MonoBehaviour
    {
        public GameObject laserTop;
        public GameObject laserBottom;
        public GunEnemyLaser laserThird;

        private Animator laserTopAnim;
        /// <summary>
        /// Filled once in Start with every GunEnemyLaser found under the children of laserTop's L
        /// and R branches.
        /// </summary>
        private LinkedList<GunEnemyLaser> topLasers = new LinkedList<GunEnemyLaser>();
        private BossL7Laser gunLaserBottom;
        private States state;

        /// <summary>
        /// Plain flag set by BossL7GunsManager; setting it does not activate any object by itself.
        /// </summary>
        public bool activeGun { get; set; }
        public bool isActiveShoot { get; private set; }
        /// <summary>
        /// True only while States compares equal to StIdle, so it stays false for the whole closing
        /// animation.
        /// </summary>
        public bool isIdle { get { return state == StIdle; } }

        private bool shotTopLasers
        {
            set
            {
                foreach (var g in topLasers)
                {
                    g.alwaysShoot = value;
                }
            }
        }

        private bool isTopLaserShow
        {
            get
            {
                return laserTopAnim.GetCurrentAnimatorStateInfo(0).IsName("toplasers_on");
            }
        }
        private bool isTopLaserHide
        {
            get
            {
                return laserTopAnim.GetCurrentAnimatorStateInfo(0).IsName("toplasers_off");
            }
        }

        public void Start()
        {
            state = new States(StIdle, true);

            GunEnemyLaser[] glasers = null;

            Transform tLeft = laserTop.transform.Find("L");
            Transform tRight = laserTop.transform.Find("R");
            foreach (Transform t in tLeft)
            {
                // GetComponentsInChildren includes t itself, so a laser on t or anywhere below it
                // is collected.
                glasers = t.GetComponentsInChildren<GunEnemyLaser>();

                foreach (GunEnemyLaser g in glasers)
                {
                    if (g != null)
                    {

                        topLasers.AddLast(g);
                    }
                }
            }
            foreach (Transform t in tRight)
            {
                glasers = t.GetComponentsInChildren<GunEnemyLaser>();

                foreach (GunEnemyLaser g in glasers)
                {
                    if (g != null)
                    {
                        topLasers.AddLast(g);
                    }
                }
            }

            // The animator and bottom laser are taken from the assigned objects, so laserTop and
            // laserBottom must be set before Start runs.
            laserTopAnim = laserTop.GetComponent<Animator>();
            gunLaserBottom = laserBottom.GetComponent<BossL7Laser>();
        }

        public void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        protected IEnumerator<bool> StIdle()
        {
            do
            {
                yield return true;
            } while (!activeGun);
            state.SetState(StAttack);
        }

        protected IEnumerator<bool> StAttack()
        {
            // The top bank is activated first, because the previous attack ends by deactivating
            // it.
            laserTop.SetActive(true);
            laserTopAnim.SetBool("open", true);
            gunLaserBottom.activeGun = true;
            laserThird.gameObject.SetActive(true);
            isActiveShoot = false;
            do
            {
                yield return true;
            } while (!isTopLaserShow);
            // Firing and isActiveShoot both begin at the moment the opening clip is reached.
            isActiveShoot = true;
            shotTopLasers = true;
            gunLaserBottom.shot = true;
            laserThird.alwaysShoot = true;
            do
            {
                yield return true;
            } while (this.activeGun);
            // Shooting stops before the close animation starts. The objects stay active until
            // toplasers_off, so the lasers remain visible while they retract.
            isActiveShoot = false;
            shotTopLasers = false;
            gunLaserBottom.shot = false;
            laserTopAnim.SetBool("open", false);
            laserThird.alwaysShoot = false;
            do
            {
                yield return true;
            } while (!isTopLaserHide);
            gunLaserBottom.activeGun = false;
            laserThird.gameObject.SetActive(false);
            laserTop.SetActive(false);
            state.SetState(StIdle);
        }

    }
}
