/*
 * Collects living player units inside a rectangle into allGuys each time detection runs. In the
 * lock-out state of type lockMove, it calls OnTriggsMoveLock with timeLockMove once on each guy
 * from the latest detection, then idles for good.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.Triggs
{
	public class TriggsForGuy : TriggsBase
	{
		[Serializable]
		public enum Type
		{
			lockMove
		}

		public Rect area;
		public TriggsForGuy.Type type;
		public float timeLockMove = 2f;
		private List<Guy> allGuys = new List<Guy>(8);

		protected override bool isFindSomeone
		{
			get
			{
				// area.position is the box center relative to the transform. For example, an
				// object at (10,0) with area position (0,1) and size (4,2) gets corners (8,0) and
				// (12,2).
				Vector2 center = (Vector2)base.transform.position + this.area.position;
				Vector2 from = center - this.area.size * 0.5f;
				Vector2 to = center + this.area.size * 0.5f;
				Collider2D[] colliders = Physics2D.OverlapAreaAll(from, to, LayersManager.LAYER_MASK_PLAYER);
				Guy guy = null;
				this.allGuys.Clear();
				foreach (Collider2D collider in colliders)
				{
					if (collider != null && collider.gameObject != null)
					{
						guy = collider.GetComponent<Guy>();
						// Units with isDie set are left out of allGuys.
						if (guy != null && !guy.isDie)
						{
							this.allGuys.Add(guy);
						}
					}
				}
				return this.allGuys.Count > 0;
			}
		}

		public void OnDrawGizmos()
		{
			Vector2 position = (Vector2)base.transform.position;
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube((Vector3)(this.area.position + position), (Vector3)this.area.size);
		}

		protected override IEnumerator<bool> StLockOut()
		{
			switch (this.type)
			{
			case TriggsForGuy.Type.lockMove:
				// allGuys still holds the result of the detection that led here, because StIdle
				// switches to lock-out right after it.
				foreach (Guy current in this.allGuys)
				{
					current.OnTriggsMoveLock(this.timeLockMove);
				}
				break;
			}
			while (true)
			{
				yield return true;
			}
		}
	}
}
