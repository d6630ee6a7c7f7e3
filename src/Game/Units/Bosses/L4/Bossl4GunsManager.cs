/*
 * Holds the boss's gun children, sorted in Start: the gun named exactly "gun dizzy" is kept apart,
 * names containing "Power" go to the power list, and the rest to the normal list. Each gun gets
 * the parent's IUnitRoot as unitArms. Callers select one gun as current, fire it through OnShoot
 * and hide it with OnHideGun, which clears currentGun. currentGunName, OnShoot and OnHideGun need
 * a gun selected first.
 */
using Calretro.Game.Guns;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L4
{
    public class Bossl4GunsManager : MonoBehaviour
    {
        static readonly string DIZZY_GUN = "gun dizzy";
        static readonly string POWER_GUN = "Power";

        private Gun currentGun;
        private Gun gunDizzy;

        private List<Gun> guns = new List<Gun>();
        private List<Gun> power = new List<Gun>();


        public string currentGunName
        {
            get { return currentGun.name; }
        }

        public void OnSelectedActiveGun(string name)
        {
            // Takes the first normal gun whose name contains the text, then the first matching
            // power gun, and falls back to the first normal gun. An empty string matches the first
            // normal gun, since every name contains it.
            currentGun = null;

            // Search with selected string name
            foreach (var g in guns)
            {
                if (g.name.Contains(name))
                {
                    currentGun = g;
                    break;
                }
            }
            // Search in power list gun
            if (currentGun == null)
            {
                foreach (var p in power)
                {
                    if (p.name.Contains(name))
                    {
                        currentGun = p;
                        break;
                    }
                }
            }

            if (currentGun == null)
            {
                currentGun = guns[0];
            }

            currentGun.gameObject.SetActive(true);
        }

        public void OnRandomActiveGun()
        {
            // Needs at least one normal gun; the power variant below needs at least one power gun.
            currentGun = guns[Utils.RandomRange(0, guns.Count - 1)];
            currentGun.gameObject.SetActive(true);
        }

        public void OnRandomPowerGun()
        {
            currentGun = power[Utils.RandomRange(0, power.Count - 1)];
            currentGun.gameObject.SetActive(true);
        }

        public void OnHideGun()
        {
            currentGun.gameObject.SetActive(false);
            currentGun = null;
        }

        public void OnShootDizzyGunEvent(string pointName)
        {
            gunDizzy.OnShotCurrentPointName(pointName);
        }

        public void OnShoot(Transform target)
        {
            currentGun.target = target;
            currentGun.OnShot();
        }

        #region MonoBehaviour
        public void Start()
        {
            Gun g = null;

            // Guns are direct children; the boss root is found on the parent.
            Unit.IUnitRoot r = transform.parent.GetComponent<Unit.IUnitRoot>();

            foreach (Transform t in transform)
            {
                g = t.GetComponent<Gun>();
                if (g != null)
                {
                    // Exact match for the dizzy gun, substring match for power guns.
                    if (g.name != DIZZY_GUN)
                    {
                        if (g.name.Contains(POWER_GUN))
                        {
                            power.Add(g);
                            g.unitArms = r;
                        }
                        else
                        {
                            guns.Add(g);
                            g.unitArms = r;
                        }
                    }
                    else
                    {
                        gunDizzy = g;
                        gunDizzy.unitArms = r;
                    }
                }
            }
        }
        #endregion

    }
}
