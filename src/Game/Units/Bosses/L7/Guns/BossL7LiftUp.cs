/*
 * Shows and hides the side-laser lift attack through two coroutines started from the activeGun
 * setter. Showing revives both side units and opens their animator; only after sLasers_on does it
 * raise the floor lift and start the lasers. Hiding stops the lasers, waits for sLasers_off and
 * lowers the lift. It then waits for lift_down and deactivates both units and this object.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using UnityEngine;
    using System.Collections;
    using Calretro.Game.Units.Enemys;
    using Calretro.Game.Guns;

    public class BossL7LiftUp : MonoBehaviour
    {
        public GameObject magnet;
        public GameObject flor;

        private GameObject unitLeft;
        private GameObject unitRight;
        private GunEnemyLaser gunLeft;
        private GunEnemyLaser gunRight;
        private EnemySimpleBox enmLeft;
        private EnemySimpleBox enmRight;
        private Animator anims;
        private Animator animLift;

        public bool activeGun
        {
            set
            {
                if (value)
                {
                    // The object is activated before StartCoroutine because Unity cannot start a
                    // coroutine on an inactive GameObject.
                    this.gameObject.SetActive(true);
                    StartCoroutine(LaserOn());
                }
                else
                {
                    StartCoroutine(HideUnits());
                }

            }
        }
        public bool isHide
        {
            get
            {
                // True only once both units are deactivated, which HideUnits does at its end;
                // BossL7GunsManager reports this as isLiftUpHide.
                return !unitLeft.activeSelf && !unitRight.activeSelf;
            }
        }

        /// <summary>
        /// Awake runs as soon as the object is first activated, including inside the activeGun
        /// setter, so these references exist before LaserOn uses them.
        /// </summary>
        public void Awake()
        {
            unitLeft = transform.Find("slaserL").gameObject;
            unitRight = transform.Find("slaserR").gameObject;
            enmLeft = unitLeft.GetComponent<EnemySimpleBox>();
            enmRight = unitRight.GetComponent<EnemySimpleBox>();
            gunLeft = unitLeft.GetComponentInChildren<GunEnemyLaser>();
            gunRight = unitRight.GetComponentInChildren<GunEnemyLaser>();
            anims = GetComponent<Animator>();
            animLift = flor.GetComponent<Animator>();
        }

        private IEnumerator LaserOn()
        {
            magnet.SetActive(true);
            // Both side units are revived and their lasers silenced and hidden, so each show
            // starts from unhurt, non-firing units.
            enmLeft.OnResurrection();
            enmRight.OnResurrection();
            gunLeft.alwaysShoot = false;
            gunRight.alwaysShoot = false;
            gunLeft.OnLaserHideAll();
            gunRight.OnLaserHideAll();
            unitLeft.SetActive(true);
            unitRight.SetActive(true);
            anims.SetBool("open", true);
            yield return new WaitUntil(() => { return anims.GetCurrentAnimatorStateInfo(0).IsName("sLasers_on"); });
            animLift.SetBool("open", true);
            gunLeft.alwaysShoot = true;
            gunRight.alwaysShoot = true;
        }

        private IEnumerator HideUnits()
        {
            anims.SetBool("open", false);
            gunLeft.alwaysShoot = false;
            gunRight.alwaysShoot = false;
            yield return new WaitUntil(() => { return anims.GetCurrentAnimatorStateInfo(0).IsName("sLasers_off"); });
            magnet.SetActive(false);
            animLift.SetBool("open", false);
            yield return new WaitUntil(() => { return animLift.GetCurrentAnimatorStateInfo(0).IsName("lift_down"); });
            unitLeft.SetActive(false);
            unitRight.SetActive(false);
            // Deactivating this object last also stops any coroutine still running on it.
            this.gameObject.SetActive(false);
        }
    }
}
