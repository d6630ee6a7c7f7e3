/*
 * Steers a pooled bullet toward the nearest living object tagged "Player" with a Guy component,
 * reusing NormalBullet's speed, lifetime and collision handling. OnEnable rebuilds the target list
 * and resets two countdowns. FixedUpdate ticks both countdowns. Once the no-attack time runs out,
 * it eases startRot toward the heading to the nearest guy and rotates the step by it. Collisions
 * are checked only after the no-collide time runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Bullets
{
	public class RocketBullet : NormalBullet
	{
		/// <summary>
		/// Turn applied each frame to the step built from the unchanged Direction; it is reset to
		/// identity on enable, so each reuse from the pool starts flying straight.
		/// </summary>
		protected Quaternion startRot;
		public float timeNoAttack = 2;
		protected float currentTimeNoAttack;
		public float timeNoCollid = 1;
		protected float currentTimeNoCollid;
		public float speedRotation = 1.2f;
		protected List<Guy> guys = new List<Guy>();
		/// <summary>
		/// Linear scan that skips dead guys; it returns null if the list is empty or every guy is
		/// dead or farther than 99999 units.
		/// </summary>
		protected Guy nearestGuy {
			get {
				Guy result = null;
				float min = 99999f;
				float distance = 0;
				foreach (var item in guys) {
					if (item.isDie)
						continue;
					distance = (item.transform.position - tform.position).magnitude;
					if (distance < min) {
						min = distance;
						result = item;
					}
				}
				return result;
			}
		}

		public override void OnEnable ()
		{
			base.OnEnable ();
			startRot = Quaternion.identity;
			currentTimeNoAttack = timeNoAttack;
			currentTimeNoCollid = timeNoCollid;
			var gos = GameObject.FindGameObjectsWithTag ("Player");
			Guy guy = null;
			guys.Clear ();
			foreach (var item in gos) {
				guy = item.GetComponent<Guy> ();
				if (guy != null) {
					guys.Add (guy);
				}
			}
		}

		public virtual void Start ()
		{
		}

		public override void FixedUpdate ()
		{
			if (currentTimeNoCollid > 0)
				currentTimeNoCollid -= Time.deltaTime;
			if (currentTimeNoAttack > 0)
				currentTimeNoAttack -= Time.deltaTime;

			Vector3 dSpeed = Direction * (currentSpeed * Time.deltaTime);
			if (currentTimeNoAttack <= 0) {
				var guy = nearestGuy;
				if (guy != null) {
					Vector2 projectileNormilize = ((guy.transform.position - tform.position)).normalized;
					// dSpeed is still built from Direction here, so the target turn is measured
					// from the launch heading.
					var angle = Quaternion.FromToRotation (dSpeed, projectileNormilize);
					startRot = Quaternion.Lerp (startRot, angle, Time.deltaTime * speedRotation);
				}
			}
			dSpeed = startRot * dSpeed;

			if (currentLiveTime < 0) {

				// dead by live time
				if (explosionElse != null)
					PoolManager.Instance.Pull (explosionElse, transform.position, Quaternion.identity);
				PoolManager.Instance.Push (gameObject);
				return;
			}
			if (currentTimeNoCollid <= 0) {
				var hit = CheckCollision (dSpeed);
				if (CollisionTypeTest (hit, dSpeed)) {
					return;
				}
			}

			currentLiveTime -= Time.deltaTime;
			tform.position += dSpeed;
			SpriteRotation = dSpeed;
		}
	}
}
