/*
 * Switches on once target is inactive by its own activeSelf flag; while target is active, isInside
 * is cleared and a switcher starts the timed switch-off.
 */
using UnityEngine;

namespace Calretro.Game.Fx
{
	public class FxTriggerTarget : FxTriggerBase
	{
		public GameObject target;

		protected override void SearchUnit()
		{
			if (!this.target.activeSelf)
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
