/*
 * Drives a pair of continuous lasers under a "unit" child. activeGun shows or hides that child,
 * and shot sets alwaysShoot on both GunEnemyLaser components. Both BossL7GunsManager and
 * BossL7LaserShock drive this component.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using UnityEngine;
    using Calretro.Game.Guns;

    public class BossL7Laser : MonoBehaviour
    {
        private GunEnemyLaser gunLeft;
        private GunEnemyLaser gunRight;
        private GameObject unit;

        public bool shot
        {
            set
            {
                gunLeft.alwaysShoot = value;
                gunRight.alwaysShoot = value;
            }
        }

        public bool activeGun
        {
            set
            {
                unit.SetActive(value);
            }
        }

        /// <summary>
        /// The setters depend on these references, so they work only after Start has run.
        /// </summary>
        public void Start()
        {
            unit = this.transform.Find("unit").gameObject;
            gunLeft = this.unit.transform.Find("laserL").GetComponent<GunEnemyLaser>();
            gunRight = this.unit.transform.Find("laserR").GetComponent<GunEnemyLaser>();
        }
    }
}
