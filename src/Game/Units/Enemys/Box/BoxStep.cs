/*
 * Spawns pooled prefabs around a box when something steps or lands on it, and can destroy the box
 * after a delay. The step callbacks only raise a flag. LateUpdate polls that flag every quarter
 * second and, when nothing spawned earlier is still out, starts one timed coroutine per configured
 * prefab plus the optional destroy timer. The shared counter unitsShowCount and the isUnitInside
 * flag block another trigger until every timed prefab is back in the pool. While gravity is off,
 * the box instantly kills the non-player units it moves into.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Unit;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Calretro.Game.Units.Enemys.Box
{
	public class BoxStep : BoxCrush
	{

		[System.Serializable]
		public class InOutUnit
		{
			public GameObject unit;
			[Tooltip("  pozycja względem obiektu")]
			public Vector2 unitPosition;

			[Tooltip("  po jakim czasie po stanieciu na objekt ma pojawic sie prefab")]
			public float timeToShow;

			[Tooltip("  kiedy zero to trwa w nieskonczonoœæ")]
			public float timeStay;
		}


		[Tooltip("  BOXSTEP - sprawdzamy Enemys czy weszly na boxa ")]
		public bool additionallEnemyUnits;

		[Tooltip("  BOXSTEP - sprawdzamy czy Box-Units spadly na boxa ")]
		public bool additionallEnemyBox;

		[Range(0, 60)]
		[Tooltip("  BOXSTEP - jesli 0 glowny objekt nie jest niszczony ")]
		public float destroyTimeWhenStep;
		[Tooltip("  BOXSTEP - co ma sie pojawiac po stanieciu na objekt ")]
		public InOutUnit[] units;

		protected static readonly float TIME_CHECK = 0.25f;

		protected float timeCheck;
		protected bool isUnitStep;
		protected bool isUnitInside;
		protected int unitsShowCount;

		protected bool isDestroyTickTime;

		// ---------------------------------------------------------------------

		public override void OnStepUnit(UnitBase ub)
		{
			base.OnStepUnit(ub);

			var enemy = ub as Enemy;

			// Enemies count as stepping only when additionallEnemyUnits is set, and the base
			// handler has already run either way.
			if (enemy != null && !additionallEnemyUnits) return;

			isUnitStep = true;
		}

		public override void OnStepBox(Box box)
		{
			if (!additionallEnemyBox) return;
			isUnitStep = true;
		}

		public override void LateUpdate()
		{
			if (Time.time > timeCheck)
			{
				// Example: if the time is 5.1 the next poll is due after 5.35, so a step is
				// noticed at most a quarter second late.
				timeCheck = Time.time + TIME_CHECK;
				CheckUnitInside();
			}
		}

		/// <summary>
		/// Spawning needs a step since the last poll, no spawned prefab still out, no destroy timer
		/// pending and a zero count. The flag is cleared on every poll, so only steps reported
		/// since the previous poll count.
		/// </summary>
		protected void CheckUnitInside()
		{
			if (!isUnitInside && isUnitStep && !isDestroyTickTime && unitsShowCount < 1)
			{
				ActiveUnitsList();

				if (destroyTimeWhenStep > 0)
				{
					StartCoroutine(TimeToDestroyMe());
				}

			}

			isUnitStep = false;
		}

		protected void ActiveUnitsList()
		{
			foreach (var ios in units)
			{
				// Entries with no prefab are skipped and add nothing to the count.
				if (ios.unit == null) continue;
				StartCoroutine(UnitShowTime(ios));
			}
		}

		protected IEnumerator TimeToDestroyMe()
		{
			isDestroyTickTime = true;
			yield return new WaitForSeconds(destroyTimeWhenStep);
			HitDestroy();
		}

		protected IEnumerator UnitShowTime(InOutUnit ioUnit)
		{
			// The count rises before the delay, so later polls are blocked while a prefab is still
			// waiting to appear.
			unitsShowCount++;
			isUnitInside = true;
			yield return new WaitForSeconds(Mathf.Abs(ioUnit.timeToShow));
			var go = PoolManager.Instance.Pull(ioUnit.unit, (Vector2)tform.position + ioUnit.unitPosition, tform.localRotation);

			// A timeStay of zero or less leaves the prefab in the world and never lowers
			// unitsShowCount, so this box never spawns again.
			if (ioUnit.timeStay <= 0) yield break;

			yield return new WaitForSeconds(ioUnit.timeStay);
			PoolManager.Instance.Push(go);
			// Example: two prefabs raise the count to 2. The first return leaves 1 and keeps
			// isUnitInside true, and the second reaches 0 and re-arms the box.
			isUnitInside = (--unitsShowCount) > 0;
		}

		// ---------------------------------------------------------------------

		protected override IEnumerator<bool> StFall()
		{
			return MethodFall();
		}

		protected override IEnumerator<bool> StNoGravity()
		{
			var lastPosition = tform.position;
			while (true)
			{
				// Probes along the distance moved since the previous tick. Ground layers are
				// ignored, and any other non-player unit that is hit gets an Explosion hit whose
				// speed is that unit's own direction.
				var go = CheckGround(tform.position - lastPosition, true);
				if (go != null && go.layer != LayersManager.LAYER_INDEX_GROUND && go.layer != LayersManager.LAYER_INDEX_GROUND_NO_EDGE)
				{
					var unit = go.GetComponent<UnitBase>();
					if (unit != null && go.layer != LayersManager.LAYER_INDEX_PLAYER)
					{ unit.OnInstancKill(new HitMessage().SetHit(HitType.Explosion).SetSpeed(unit.Direction)); }
				}
				lastPosition = tform.position;
				yield return true;
			}
		}

	} //-- end of the class
}
