/*
 * Switches on once every object in targets is inactive by its own activeSelf flag; while any of
 * them stays active, the trigger reports empty. An empty targets array counts as all inactive,
 * because activeCount starts at zero.
 */
using UnityEngine;


namespace Calretro.Game.Fx
{
	public class TriggerTargets : FxTriggerBase
	{
		public GameObject[] targets;

		protected override void SearchUnit()
		{
			int activeCount = this.targets.Length;

			foreach (GameObject target in this.targets)
			{
				if (!target.activeSelf)
				{
					activeCount--;
				}
			}
			if (activeCount < 1)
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
