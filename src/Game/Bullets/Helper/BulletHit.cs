using UnityEngine;

namespace Calretro.Game.Bullets.Helper
{
	/// <summary>
	/// What a bullet met: the collider and the point of the hit
	/// </summary>
	public class BulletHit
	{
		/// <summary>
		/// Both fields are readonly; a hit is built once per contact and only read.
		/// </summary>
		public readonly Collider2D collider;
		public readonly Vector2 position;

		public BulletHit (Collider2D collider, Vector2 position)
		{
			this.collider = collider;
			this.position = position;
		}
	}
}
