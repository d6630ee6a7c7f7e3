using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Hit;

namespace Calretro.Game.Bullets.Helper
{
	/// <summary>
	/// A bullet that goes through units: each one on its way takes the hit once; only the ground
	/// (or the end of its live time) stops it.
	/// </summary>
	public class ManyDeathBullet : NormalBullet
	{
		protected readonly HashSet<Collider2D> hitColliders = new HashSet<Collider2D> ();

		public override void OnEnable ()
		{
			base.OnEnable ();
			hitColliders.Clear ();
		}

		protected override bool CollisionTypeTest (BulletHit hit, Vector2 velocitySpeed)
		{
			// Null and ground hits go to the base, where ground stops the bullet and sends it back
			// to the pool.
			if (hit == null || hit.collider.gameObject.layer == LayersManager.LAYER_INDEX_GROUND
				|| hit.collider.gameObject.layer == LayersManager.LAYER_INDEX_GROUND_NO_EDGE)
				return base.CollisionTypeTest (hit, velocitySpeed);

			// Add is false for a collider already hit, so each one takes one hit per flight. The
			// set is cleared in OnEnable for pool reuse.
			if (hitColliders.Add (hit.collider)) {
				if (explosionUnit != null)
					PoolManager.Instance.Pull (explosionUnit, hit.position, Quaternion.identity);
				hit.collider.SendMessage ("OnHit", new HitMessage (velocitySpeed, hit.position,
					power, gameObject, hitEnergy, hitType, WhoShoot), SendMessageOptions.DontRequireReceiver);
			}
			// False keeps the bullet moving.
			return false;
		}
	}
}
