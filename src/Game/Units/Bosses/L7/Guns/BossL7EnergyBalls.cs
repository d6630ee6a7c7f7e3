/*
 * Switches the boss's pair of energy-ball shooters on and off. activeGun shows or hides the shared
 * "unit" child. shot enables or disables the left and right EnemyShoot components that Start finds
 * under that child.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using UnityEngine;
    using Calretro.Game.Units.Enemys;

    public class BossL7EnergyBalls : MonoBehaviour
    {
        private EnemyShoot gunLeft;
        private EnemyShoot gunRight;
        private GameObject unit;

        public bool activeGun
        {
            set
            {
                unit.SetActive(value);
            }
        }

        public bool shot
        {
            set
            {
                this.gunLeft.enabled = value;
                this.gunRight.enabled = value;
            }
        }


        /// <summary>
        /// The lookups run here in Start, so neither setter can be used before Start has run.
        /// </summary>
        public void Start()
        {
            unit = this.transform.Find("unit").gameObject;
            gunLeft = unit.transform.Find("energyL").GetComponent<EnemyShoot>();
            gunRight = unit.transform.Find("energyR").GetComponent<EnemyShoot>();
        }
    }
}
