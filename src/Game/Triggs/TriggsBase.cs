/*
 * Runs a coroutine state machine updated each LateUpdate. It stays idle until isFindSomeone
 * reports someone, then moves to the inside state until nobody is found. When isLocked is set, it
 * moves instead to a lock-out state that has no exit. Subclasses supply the detection and can
 * override the states.
 */
using System.Collections.Generic;
using Calretro.Game.State;
using UnityEngine;

namespace Calretro.Game.Triggs
{
	public abstract class TriggsBase : MonoBehaviour
	{
		public bool isLocked;
		protected States states;
		protected GameObject msgFindSomeone;
		protected abstract bool isFindSomeone { get;}

		public void Start()
		{
			this.states = new States(this.StIdle, true);
		}

		public void LateUpdate()
		{
			if (this.states)
			{
				this.states.Update();
			}
		}

		protected virtual IEnumerator<bool> StIdle()
		{
			while (true)
			{
				if (this.isFindSomeone)
				{
					if (this.isLocked)
					{
						// isLocked is read only at the moment someone is detected.
						this.states.SetState(this.StLockOut);
						break;
					}
					this.states.SetState(this.StInside);
					break;
				}
				else
					yield return true;
			}
		}

		protected virtual IEnumerator<bool> StInside()
		{
			while (true)
			{
				if (!this.isFindSomeone)
				{
					this.states.SetState(this.StIdle);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StLockOut()
		{
			while (true)
			{
				yield return true;
			}
		}
	}
}
