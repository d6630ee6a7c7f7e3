/*
 * Controls two groups of cannon shooters under unit/uLeft and unit/uRight. Start collects the
 * EnemyShoot on each direct child and subscribes to its destroy event. activeGun shows or hides
 * every shooter, and canShoot lets them fire or holds them. isDestroy turns true once a shooter
 * has been destroyed on each side.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using System.Collections.Generic;
    using Calretro.Game.Unit;
    using Calretro.Game.Units.Enemys;
    using UnityEngine;

    public class BossL7Triplecannon : MonoBehaviour
    {
        private GameObject leftGuns;
        private GameObject rightGuns;
        private GameObject unit;

        private bool isDestroyLeft;
        private bool isDestroyRight;

        private LinkedList<EnemyShoot> leftUnits = new LinkedList<EnemyShoot>();
        private LinkedList<EnemyShoot> rightUnits = new LinkedList<EnemyShoot>();

        public bool activeGun
        {
            set
            {
                unit.SetActive(value);
                // Shooters are toggled one by one as well as through the unit object, so each
                // one's own active flag and enabled state follow value.
                foreach (var a in leftUnits)
                {
                    a.gameObject.SetActive(value);
                    a.enabled = value;
                }
                foreach (var a in rightUnits)
                {
                    a.gameObject.SetActive(value);
                    a.enabled = value;
                }
            }
        }

        public bool canShoot
        {
            set
            {
                foreach (var a in leftUnits)
                {
                    // dontShot and enabled are set together; BossL7GunsManager reapplies this
                    // every frame while the cannons are shown.
                    a.dontShot = !value;
                    a.enabled = value;
                }
                foreach (var a in rightUnits)
                {
                    a.dontShot = !value;
                    a.enabled = value;
                }
            }
        }

        public bool isDestroy
        {
            get
            {
                return isDestroyLeft && isDestroyRight;
            }
        }

        /// <summary>
        /// One destroyed shooter retires its whole side: every other child of uLeft is deactivated,
        /// and the destroyed unit's transform is left alone. For example, with three left cannons,
        /// destroying one hides the other two and sets isDestroyLeft.
        /// </summary>
        protected void OnDestroyLeftGun(UnitBase unit)
        {
            foreach (Transform t in leftGuns.transform)
            {
                if (unit.transform != t)
                {
                    t.gameObject.SetActive(false);
                }
            }

            isDestroyLeft = true;
        }
        protected void OnDestroyRightGun(UnitBase unit)
        {
            foreach (Transform t in rightGuns.transform)
            {
                if (unit.transform != t)
                {
                    t.gameObject.SetActive(false);
                }
            }

            isDestroyRight = true;
        }

        public void Start()
        {
            unit = transform.Find("unit").gameObject;
            leftGuns = unit.transform.Find("uLeft").gameObject;
            rightGuns = unit.transform.Find("uRight").gameObject;

            EnemyShoot shoot = null;

            // Each direct child must carry an EnemyShoot, because the result is used without a
            // null check.
            foreach (Transform t in leftGuns.transform)
            {
                shoot = t.GetComponent<EnemyShoot>();
                shoot.evtDestroyUnit += OnDestroyLeftGun;
                leftUnits.AddLast(shoot);
            }
            foreach (Transform t in rightGuns.transform)
            {
                shoot = t.GetComponent<EnemyShoot>();
                shoot.evtDestroyUnit += OnDestroyRightGun;
                rightUnits.AddLast(shoot);
            }
        }

    }
}
