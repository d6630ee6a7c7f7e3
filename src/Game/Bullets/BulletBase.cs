using UnityEngine;

namespace Calretro.Game.Bullets
{
	/// <summary>
	/// Base of everything a gun or a unit fires: which way it moves, who fired it and from which gun.
	/// </summary>
	public class BulletBase : MonoBehaviour
	{
		/// <summary>
		/// Cached transform, set when the bullet is enabled (pulled from the pool)
		/// </summary>
		protected Transform tform;
		protected Vector3 direction = Vector3.right;

		/// <summary>
		/// The unit that fired, never hit by its own bullet (null: anyone can be hit)
		/// </summary>
		public GameObject WhoShoot { get; set; }
		/// <summary>
		/// The gun that fired (null when a unit fired without a gun)
		/// </summary>
		public Guns.Gun GunShoot { get; set; }
		/// <summary>
		/// Co-op shot: players are not hit
		/// </summary>
		public bool isPlayersFriendly { get; set; }

		/// <summary>
		/// Direction of the move (x,y)
		/// </summary>
		public virtual Vector3 Direction {
			get { return direction; }
			// Stored normalized. A zero vector stays zero, and the bullet then does not move.
			set { direction = value.normalized; }
		}

		/// <summary>
		/// Sets the direction of the move and turns the bullet to it
		/// </summary>
		public virtual Vector3 RotateToDirectionMove {
			set {
				Direction = value;
				// Turns the object's +x axis to the direction.
				transform.rotation = Quaternion.FromToRotation (Vector3.right, Direction);
			}
		}

		/// <summary>
		/// A pooled bullet starts again: the shooter of its last flight is forgotten
		/// </summary>
		public virtual void OnEnable ()
		{
			// tform is set only here, so overrides must call base.OnEnable before anything uses
			// tform.
			tform = transform;
			WhoShoot = null;
			GunShoot = null;
			isPlayersFriendly = false;
		}

		/// <summary>
		/// Raises the draw gizmos event. Only in the editor events (debug)
		/// </summary>
		public virtual void OnDrawGizmos ()
		{
			Gizmos.color = Color.red;
			Gizmos.DrawRay (transform.position, Direction);
		}
	}
}
