using System.Runtime.CompilerServices;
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

		public FxTriggerAction()
		{
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
			Vector2 vector = (Vector2)base.transform.position;
			Vector2 vector2 = this.areaStart + vector;
			Vector2 vector3 = new Vector2(this.areaEnd.x, this.areaStart.y) + vector;
			Vector2 vector4 = new Vector2(this.areaStart.x, this.areaEnd.y) + vector;
			Vector2 vector5 = this.areaEnd + vector;
			Gizmos.DrawLine(vector2, vector3);
			Gizmos.DrawLine(vector3, vector5);
			Gizmos.DrawLine(vector5, vector4);
			Gizmos.DrawLine(vector4, vector2);
		}

		public void OnEnable()
		{
			this.layerCollision = LayersManager.GetLayerMask(this.layers);
		}

		protected override void SearchUnit()
		{
			Vector2 vector = (Vector2)base.transform.position;
			int num = Physics2D.OverlapAreaNonAlloc(this.areaStart + vector, this.areaEnd + vector, this.colliResults, this.layerCollision);
			if (num > 0)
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
