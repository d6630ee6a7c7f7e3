using System.Runtime.CompilerServices;
using UnityEngine;


namespace Calretro.Game.Fx
{
	public class TriggerTargets : FxTriggerBase
	{
		public GameObject[] targets;

		public TriggerTargets()
		{
		}

		protected override void SearchUnit()
		{
			int num = this.targets.Length;
			GameObject[] array = this.targets;

			foreach (GameObject gameObject in array)
			{
				if (!gameObject.activeSelf)
				{
					num--;
				}
			}
			if (num < 1)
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
