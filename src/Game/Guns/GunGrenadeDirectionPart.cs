/*
 * Grenade side part. It spawns the projectile as the base part does, then, when the gun has a
 * target, replaces the rigidbody velocity with a ballistic launch toward that target and sets the
 * spin from the horizontal speed.
 */
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Guns
{
    public class GunGrenadeDirectionPart : GunDirectionPart {

        /// <summary>
        /// Random multiplier between throwRatioMin and throwRatio for the gravity term; each read
        /// draws a new value.
        /// </summary>
        protected float randomThrowRatio { 
            get
            {
                return Utils.RandomRange(throwRatioMin, throwRatio);
            }
        }
        [Tooltip("powyzej 1 wyzuca wyzej")]
        public float throwRatio = 1f;
        public float throwRatioMin = 1f;
        protected override void Shot(Vector3 position, Vector3 direction, GameObject bullet, bool isRotate, Gun gun)
        {
            var go = PoolManager.Instance.Pull(bullet, position, Quaternion.identity);
            var bulletBase = go.GetComponent<Bullets.BulletBase>();
            bulletBase.WhoShoot = gun.unitArms.gObject;
            bulletBase.GunShoot = gun;
            bulletBase.isPlayersFriendly = SingleTemp<Respawn.Respawn>.instance == null ? false : SingleTemp<Respawn.Respawn>.instance.isCoOp;
            if (isRotate) {
                bulletBase.RotateToDirectionMove = direction;
            } else {
                bulletBase.Direction = direction;
            }
            // Without a target the bullet keeps only the direction set above.
            if (gun.target == null) {
                Debug.Log(" --- gun grenade direction: brak targetu");
                currentShotPointName = null;
                return;
            }
            Vector2 originFrom = transform.position;
            Vector2 targetTo = gun.target.position;
            var bulletPhysics2D = bulletBase.GetComponent<Rigidbody2D>();
            bulletPhysics2D.velocity = BallisticVel(originFrom, targetTo, bulletPhysics2D.gravityScale);
            // The spin opposes the horizontal travel; a velocity x of 2 gives an angular velocity
            // of -2000.
            bulletPhysics2D.angularVelocity = bulletPhysics2D.velocity.x * -1000f;
            currentShotPointName = null;
        }

        protected Vector2 BallisticVel(Vector2 origin, Vector2 target, float gravityScale)
        {
            var diff = target - origin;
            float diffX = diff.x;
            float diffY = diff.y;
            // Flight time is diffX/30 rounded up and clamped to 1..4. For example, diffX 45 gives
            // 2, and any target to the left (diffX -45 gives ceil(-1.5) = -1) is clamped to 1.
            float flightTime = Mathf.Abs(Mathf.Clamp(Mathf.CeilToInt(diffX / 30), 1, 4));

            // Initial vertical speed that covers diffY in flightTime seconds under gravity
            // g·gravityScale·ratio: dy/t + ½·t·g; Physics.gravity is the 3D gravity setting.
            float speedY = diffY / flightTime + 0.5f * flightTime * Physics.gravity.magnitude * (gravityScale * randomThrowRatio);
            float speedX = diffX / flightTime;

            // For diffX -60 and t 1, the normalized (-1,0) times speedX -60 gives +60, and the
            // flip below restores -60, so vel.x always ends as diffX / flightTime.
            Vector2 vel = new Vector2(diffX, 0f).normalized;
            vel *= speedX;
            vel.y = speedY;
            if (diff.x < 0) {
                vel.x = -vel.x;
            }

            return vel;
        }
    }
}
