using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Guns
{
    /// <summary>
    /// A gun side that fires a beam instead of bullets: at each shot what the beam meets takes the hit at once.
    /// The beam stops at the first solid thing it meets (a GunEnemyLaser with dotStopUnitAndPlayer goes
    /// through units and players and stops at the ground); triggers it crosses are hit and let it on.
    /// </summary>
    public class GunLaserDirectionPart : GunDirectionPart
    {
        /// <summary>
        /// Filled by Trace and read straight after it. OnDrawLaser also calls Trace, so the
        /// contents only last until the next trace.
        /// </summary>
        protected readonly List<RaycastHit2D> laserHits = new List<RaycastHit2D>();
        /// <summary>
        /// Keeps one hit per object when the beam crosses several of its colliders.
        /// </summary>
        protected readonly HashSet<GameObject> laserHitObjects = new HashSet<GameObject>();

        /// <summary>
        /// The player's laser: the power, energy and kind of hit of its bullet prefab, along a thin ray
        /// </summary>
        public void Shoot(GunLaser gunLaser)
        {
            var enemyLaser = gunLaser as GunEnemyLaser;
            if (enemyLaser != null) {
                Shoot(enemyLaser);
                return;
            }
            // With no bullet prefab, or no NormalBullet on it, the beam is drawn but hits nothing.
            var normalBullet = gunLaser.bullet == null ? null : gunLaser.bullet.GetComponent<Bullets.NormalBullet>();
            if (normalBullet != null) {
                Shoot(gunLaser, normalBullet.power, normalBullet.hitEnergy, normalBullet.hitType);
            }
        }

        public void Shoot(GunEnemyLaser gunLaser)
        {
            // An enemy beam always hits as Fire.
            Shoot(gunLaser, gunLaser.power, gunLaser.hitEnergy, HitType.Fire);
        }

        /// <summary>
        /// A laser's shot (GunLaser.DirectionPartShot) is its beam, not a bullet
        /// </summary>
        public override void Shoot(GameObject bullet, GameObject shell, bool randomShoot, bool isRotate, Gun gun)
        {
            // This is the Shoot that GunLaser.DirectionPartShot calls for a laser: it traces the
            // beam, and no bullet or shell is pulled.
            if (gun is GunLaser) {
                Shoot((GunLaser)gun);
            } else {
                base.Shoot(bullet, shell, randomShoot, isRotate, gun);
            }
        }

        /// <summary>
        /// Draws the beam as far as it hurts
        /// </summary>
        public override void OnDrawLaser(GunLaser gunLaser)
        {
            if (!sprite.isActiveAndEnabled) {
                OnHideLaser(gunLaser);
                return;
            }
            // false: drawing reuses the current random point, so the beam does not jump to a new
            // point every frame.
            foreach (var i in LaserPoints(gunLaser, false)) {
                Vector2 from = pointsShoot[i].position, to;
                bool stopped = Trace(gunLaser, from, GetChildShotPointDirection(i), out to);
                sprite.OnDrawLaser(pointsShoot[i].position, to);
                gunLaser.OnFxPosition(from, stopped ? to : from, to, true, stopped, !stopped);
            }
        }

        protected void Shoot(GunLaser gunLaser, int power, float hitEnergy, HitType hitType)
        {
            if (!sprite.isActiveAndEnabled) {
                return;
            }
            // The unit holding the gun goes into the hit as the shooter; it is null with no
            // unitArms.
            var shooter = gunLaser.unitArms == null ? null : gunLaser.unitArms.gObject;
            foreach (var i in LaserPoints(gunLaser, true)) {
                Vector2 direction = GetChildShotPointDirection(i).normalized, to;
                Trace(gunLaser, pointsShoot[i].position, direction, out to);
                foreach (var hit in laserHits) {
                    // The beam direction goes in as the hit speed, and this part as the sender.
                    // Objects with no OnHit receiver are passed over without an error.
                    hit.collider.SendMessage("OnHit", new HitMessage(direction, hit.point, power, gameObject, hitEnergy, hitType, shooter),
                        SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// The shot points the beam leaves from: all of them, or one at random (a new one at each shot)
        /// </summary>
        protected IEnumerable<int> LaserPoints(GunLaser gunLaser, bool isShot)
        {
            if (!gunLaser.randomlyShoot) {
                for (int i = 0, len = pointsShoot.Count; i < len; ++i) {
                    yield return i;
                }
                yield break;
            }
            // Each shot picks a new point. Drawing only picks one when none has been chosen yet.
            if (isShot || lastRandomNumber == null) {
                lastRandomNumber = Utils.RandomRange(0, pointsShoot.Count - 1);
            }
            yield return lastRandomNumber.Value;
        }

        /// <summary>
        /// Follows the beam from a shot point: fills laserHits with what it meets (each object once), gives
        /// where it ends and whether something stopped it before its range
        /// </summary>
        protected bool Trace(GunLaser gunLaser, Vector2 from, Vector2 direction, out Vector2 end)
        {
            var enemyLaser = gunLaser as GunEnemyLaser;
            // An enemy laser uses its mask as it is, with its own width. A player laser is a
            // zero-width ray, narrowed to the co-op or non-co-op mask.
            int mask = gunLaser.layerMask;
            float width = 0f;
            bool throughUnits = false;
            if (enemyLaser != null) {
                width = enemyLaser.laserWidth;
                throughUnits = enemyLaser.dotStopUnitAndPlayer;
            } else {
                var isCoOp = SingleTemp<Respawn.Respawn>.instance == null ? false : SingleTemp<Respawn.Respawn>.instance.isCoOp;
                mask &= isCoOp ? LayersManager.LAYER_MASK_PLAYER_FRIENDLY : LayersManager.LAYER_MASK_NO_PLAYER_FRIENDLY;
            }
            var shooter = gunLaser.unitArms == null ? null : gunLaser.unitArms.gObject;

            direction = direction.normalized;
            laserHits.Clear();
            laserHitObjects.Clear();
            // Hits come sorted by distance, so the first solid one is the nearest. A radius of 0
            // casts a plain ray.
            var hits = Physics2D.CircleCastAll(from, width * 0.5f, direction, gunLaser.distanceRay, mask);
            for (int i = 0, len = hits.Length; i < len; ++i) {
                var collider = hits[i].collider;
                // not the unit that holds the gun, nor what the gun is built on
                if (shooter != null && collider.transform.IsChildOf(shooter.transform) || transform.IsChildOf(collider.transform)) {
                    continue;
                }
                // The object that stops the beam is added before the stop test, so it takes the
                // hit too.
                if (laserHitObjects.Add(collider.gameObject)) {
                    laserHits.Add(hits[i]);
                }
                var layer = collider.gameObject.layer;
                // Beams that go through units are stopped only by the two ground layers; triggers
                // never stop a beam.
                if (!collider.isTrigger && (!throughUnits 
                    || layer == LayersManager.LAYER_INDEX_GROUND || layer == LayersManager.LAYER_INDEX_GROUND_NO_EDGE)) {
                    end = hits[i].point;
                    return true;
                }
            }
            // Nothing stopped the beam, so it ends at full range.
            end = from + direction * gunLaser.distanceRay;
            return false;
        }
    }
}
