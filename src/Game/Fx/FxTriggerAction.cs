/*
 * Drives the shared trigger switch from physics. Each LateUpdate it tests an axis-aligned box,
 * offset from this object's position, for 2D colliders on the configured layers. Any hit turns the
 * switch on. No hits mark the area as empty and, for a switcher, start the timed switch-off in the
 * base class.
 */
using UnityEngine;


namespace Calretro.Game.Fx
{
	public class FxTriggerAction : FxTriggerBase
	{
		public Vector2 areaStart;
		public Vector2 areaEnd;
		[Tooltip("layer where we are looking for")]
		public string[] layers;
		private int layerCollision;
		private Collider2D[] colliResults = new Collider2D[10];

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
			// SearchUnit filters its query with this mask, so the layer names are turned into a
			// mask once per enable rather than every frame.
			this.layerCollision = LayersManager.GetLayerMask(this.layers);
		}

		protected override void SearchUnit()
		{
			Vector2 position = (Vector2)base.transform.position;
			// Only the count is used, so the 10-slot buffer is enough: any number of overlaps
			// still just means count is above zero.
			int count = Physics2D.OverlapAreaNonAlloc(this.areaStart + position, this.areaEnd + position, this.colliResults, this.layerCollision);
			if (count > 0)
			{
				this.Switch = true;
				this.isInside = true;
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
