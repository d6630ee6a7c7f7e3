/*
 * A level teleport watches a rectangular area for a living player; once one enters, it moves every
 * living player to a target point, moves the camera into a named zone and saves a checkpoint. It
 * runs as a coroutine state machine: StIdle polls the area on each state update and passes the
 * first player found to StTeleport under the storage key "guy". StTeleport marks all live players
 * with this teleport, yields, moves them and saves, yields again, then clears the mark and returns
 * to idle. Start must create the state before Update can advance it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Camera;
using Calretro.Game.SaveDatas.SavePoint;
using Calretro.Game.State;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Grenades;

namespace Calretro.Game.Units.Teleports
{
	/// <summary>
	/// Teleport w levelu: gracz ktory wejdzie przechodzi do punktu z kamera i strefa, zapisuje sie checkpoint
	/// </summary>
	public class TeleBetweenPoints : MonoBehaviour
	{
		[Serializable]
		public class Trigger
		{
			public Vector2 position, size;
		}

		public Trigger trigger;
		public Transform toPoint;
		public Transform cameraPoint;
		[Tooltip("nazwa strefy (LimitUnit) do ktorej przechodzi kamera")]
		public string zone;

		protected States state;

		private Vector2 TriggerPosition
		{
			// The trigger offset is relative to this object; an object at (10,0) with offset (1,2)
			// gives a centre of (11,2).
			get { return (Vector2)transform.position + trigger.position; }
		}

		protected Guy[] GuyInTelepo
		{
			get
			{
				// Corners come from half the size: size (4,2) around (11,2) spans (9,1) to (13,3).
				Vector2 min = TriggerPosition - (trigger.size * 0.5f);
				Vector2 max = TriggerPosition + (trigger.size * 0.5f);
				Collider2D[] cols = Physics2D.OverlapAreaAll(min, max, LayersManager.LAYER_MASK_PLAYER);
				List<Guy> guys = new List<Guy>();
				foreach (Collider2D it in cols)
				{
					if (it.tag == "Player")
					{
						Guy guy = it.GetComponent<Guy>();
						// Colliders with no Guy component, and dead guys, are skipped.
						if (!guy || guy.isDie)
							continue;

						guys.Add(guy);
					}
				}
				return guys.ToArray();
			}
		}

		protected Guy[] GuysLive
		{
			get
			{
				List<Guy> guys = new List<Guy>();
				foreach (GameObject gObj in GameObject.FindGameObjectsWithTag("Player"))
				{
					Guy guy = gObj.GetComponent<Guy>();
					if (guy && !guy.isDie)
						guys.Add(guy);
				}
				return guys.ToArray();
			}
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(TriggerPosition, trigger.size);
		}

		public void Start()
		{
			state = new States(StIdle);
		}

		public void Update()
		{
			if (state)
				state.Update();
		}

		protected virtual IEnumerator<bool> StIdle()
		{
			while (true)
			{
				Guy[] guys = GuyInTelepo;
				if (guys.Length > 0)
				{
					state.SetStorage("guy", guys[0]);
					state.SetState(StTeleport);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StTeleport()
		{
			Guy entered = (Guy)state.GetStorageAndClean("guy");
			Guy[] guys = GuysLive;
			foreach (Guy guy in guys)
				guy.teleEnteredCheckpoint = this;

			yield return true;

			Vector2 to = toPoint.position;
			Vector2 cameraTo = cameraPoint.position;
			foreach (Guy guy in guys)
			{
				guy.transform.position = to;
				// Velocity is zeroed so the player carries no momentum out of the teleport.
				guy.body.velocity = Vector2.zero;
				guy.OnTeleported();
			}
			SavePointData.MoveToCameraPositon(cameraTo, zone, null);

			// The entering player's grenade throw count, or 0 if it has no grenade, is stored in
			// the checkpoint.
			Grenade grenade = entered.GetComponentInChildren<Grenade>();
			SavePointData.MakeCheckpoint(to, cameraTo, name, zone, FindObjectsOfType<BgMove>()
				, grenade != null ? grenade.currentThrowCount : 0, true);

			yield return true;

			foreach (Guy guy in guys)
				guy.teleEnteredCheckpoint = null;
			state.SetState(StIdle);
		}
	}
}
