/*
 * Attaches the two big guns found under this object to the Guy and resolves GunsList requests to
 * them, so the inherited GunsManager logic works with just these two slots.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Guns
{
    public class SuperGunManager : GunsManager
    {
        private Game.Guns.Gun gunBigMini;
        private Game.Guns.Gun gunBigTurret;

        public override void Awake()
        {
            Transform g = null;
            // Both guns are bound to the Guy on the grandparent, not on the immediate parent.
            Unit.IUnitRoot guyRoot = transform.parent.parent.GetComponent<Guy>();

            g = transform.Find("G_BIG_mini");
            if (g != null)
            {
                gunBigMini = g.GetComponent<Game.Guns.Gun>();
                if (gunBigMini != null)
                {
                    gunBigMini.unitArms = guyRoot;
                }
            }
            g = transform.Find("G_BIG_turret");
            if (g != null)
            {
                gunBigTurret = g.GetComponent<Game.Guns.Gun>();
                if (gunBigTurret != null)
                {
                    gunBigTurret.unitArms = guyRoot;
                }
            }

            TakAnimMove();
        }

        /// <summary>
        /// Only GB_mini and GB_turret map to a gun here; any other value, or a child that was not
        /// found, yields null.
        /// </summary>
        protected override Game.Guns.Gun GetGun(GunsList activGun)
        {
            switch (activGun)
            {
                case GunsList.GB_mini:
                    return gunBigMini;
                case GunsList.GB_turret:
                    return gunBigTurret;
                default:
                    return null;
            }
        }
    }
}
