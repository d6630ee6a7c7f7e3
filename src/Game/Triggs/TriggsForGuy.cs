using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
				Vector2 vector = (Vector2)base.transform.position + this.area.position;
				Vector2 p = vector - this.area.size * 0.5f;
				Vector2 p2 = vector + this.area.size * 0.5f;
				Collider2D[] array = Physics2D.OverlapAreaAll(p, p2, LayersManager.LAYER_MASK_PLAYER);
				Guy guy = null;
				this.allGuys.Clear();
				Collider2D[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					Collider2D collider2D = array2[i];
					if (collider2D != null && collider2D.gameObject != null)
					{
						guy = collider2D.GetComponent<Guy>();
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
			Vector2 vector = (Vector2)base.transform.position;
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube((Vector3)(this.area.position + vector), (Vector3)this.area.size);
		}

		protected override IEnumerator<bool> StLockOut()
		{
			switch (this.type)
			{
			case TriggsForGuy.Type.lockMove:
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
