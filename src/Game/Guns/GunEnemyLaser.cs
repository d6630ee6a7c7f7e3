/*
 * Enemy laser variant. Its hit mask comes from the inspector layer names rather than the bullet
 * prefab, and each timed shot is handed to a GunLaserDirectionPart, which receives this gun
 * itself.
 */
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Game.Guns
{
    public class GunEnemyLaser : GunLaser
    {
        public bool dotStopUnitAndPlayer;
        public string[] layers;
        public int power = 1;
        public float hitEnergy = 1;
        public float laserWidth = 0.1f;

        public override void Awake()
        {
            InitFx();
            layerMask = LayersManager.GetLayerMask(layers);
        }

        protected override void DirectionPartShot(GunDirectionPart currentDirectionPart)
        {
            var partDirection = currentDirectionPart as GunLaserDirectionPart;
            partDirection.Shoot(this);
        }
    }
}
