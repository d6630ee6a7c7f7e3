using System.Runtime.CompilerServices;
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

		public FxTriggerGuy()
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
			this.layerCollision = LayersManager.LAYER_MASK_PLAYER;
		}

		protected override void SearchUnit()
		{
			Vector2 vector = (Vector2)base.transform.position;
			Collider2D[] array = Physics2D.OverlapAreaAll(this.areaStart + vector, this.areaEnd + vector, this.layerCollision);
			if (array != null && array.Length > 0)
			{
				if (this.activeWhenPressUp)
				{
					Guy guy = null;
					Collider2D[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						Collider2D collider2D = array2[i];
						guy = collider2D.GetComponent<Guy>();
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
