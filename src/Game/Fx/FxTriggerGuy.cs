/*
 * Looks for player-layer colliders in a box offset from this object. With activeWhenPressUp, it
 * switches on only while the Guy on one of those colliders reports IsControlUp; otherwise any
 * overlap switches it on. An empty box clears isInside and, for a switcher, starts the timed
 * switch-off in the base class.
 */
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.Fx
{
	public class FxTriggerGuy : FxTriggerBase
	{
		public Vector2 areaStart;
		public Vector2 areaEnd;
		[Tooltip("aktywowane kiedy player wciśnie up")]
		public bool activeWhenPressUp;
		private int layerCollision;

		public void OnDrawGizmos()
		{
			Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
			Vector2 position = (Vector2)base.transform.position;
			Vector2 start = this.areaStart + position;
			Vector2 cornerEndX = new Vector2(this.areaEnd.x, this.areaStart.y) + position;
			Vector2 cornerEndY = new Vector2(this.areaStart.x, this.areaEnd.y) + position;
			Vector2 end = this.areaEnd + position;
			Gizmos.DrawLine(start, cornerEndX);
			Gizmos.DrawLine(cornerEndX, end);
			Gizmos.DrawLine(end, cornerEndY);
			Gizmos.DrawLine(cornerEndY, start);
		}

		public void OnEnable()
		{
			this.layerCollision = LayersManager.LAYER_MASK_PLAYER;
		}

		protected override void SearchUnit()
		{
			Vector2 position = (Vector2)base.transform.position;
			// A new array is returned on each call; an empty result means nothing is in the box.
			Collider2D[] colliders = Physics2D.OverlapAreaAll(this.areaStart + position, this.areaEnd + position, this.layerCollision);
			if (colliders != null && colliders.Length > 0)
			{
				// If colliders are present but none reports IsControlUp, neither Switch nor
				// isInside is changed this frame.
				if (this.activeWhenPressUp)
				{
					Guy guy = null;
					foreach (Collider2D collider in colliders)
					{
						guy = collider.GetComponent<Guy>();
						if (guy.IsControlUp)
						{
							this.Switch = true;
							this.isInside = true;
						}
					}
				}
				else
				{
					this.Switch = true;
					this.isInside = true;
				}
			}
			else
			{
				this.isInside = false;
				if (this.isSwitcher && this.Switch)
				{
					base.StartCoroutine(this.ActivateSwitcher());
				}
			}
		}
	}
}
