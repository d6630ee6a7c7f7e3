/*
 * Base enemy that tracks energy, flashes its sprites when hit and hands death to DestroyMe. OnHit
 * subtracts the hit power, shows an optional pooled hit prefab and starts HitBlink. HitBlink
 * either flashes the flash-shader materials collected at Start for hitTime, or calls DestroyMe
 * once the energy is gone. Instant kills and HitDestroy set the energy to zero first and then take
 * the same OnHit path. Energy is refilled from energy on every enable and on resurrection, so an
 * enemy reused from the pool starts full.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Unit;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Calretro.Game.Units.Enemys
{
	public class Enemy : UnitBase
	{


		public static readonly float SHADER_SELFILUM_ON = 1.0f;
		public static readonly float SHADER_FLASHAMOUNT_ON = 0.33f;
		public static readonly Color SHADER_COLOR_ON = new Color(1.0f, 0.98f, 0.73f, 1);

		public static readonly float SHADER_SELFILUM_OFF = 0.0f;
		public static readonly float SHADER_FLASHAMOUNT_OFF = 0.0f;
		public static readonly Color SHADER_COLOR_OFF = new Color(1, 1, 1, 1);

		public static readonly string FX_BOX = "fx_box";

		public bool indestructible = false;

		public int energy = 10;
		public float hitTime = 1;

		[Tooltip("when we get hit a bullet then we place prefab hit")]
		public GameObject hit;

		[Tooltip("is the time of appearance of the object hit")]
		public float hitShowTime = 2;

		[Tooltip("true - nie używamy fix flash")]
		public bool isDontUseFlash;

		protected Material[] hitMaterials = new Material[] { };

		protected int currentEnergy;

		public virtual void OnEnable()
		{
			currentEnergy = energy;
		}

		public override void OnHit(HitMessage hitMsg)
		{
			// indestructible only skips this subtraction, because OnInstancKill and HitDestroy
			// still kill by setting the energy to zero. Example: with energy 10 and Power 4 the
			// enemy has 6, then 2, then -2, and the third hit destroys it.
			if (!indestructible && hitMsg != null)
			{ currentEnergy = currentEnergy - hitMsg.Power; }

			if (hitMsg != null && hit != null)
			{ PoolManager.Instance.StartCoroutine(ShowHitParticle(hitMsg)); }

			StartCoroutine(HitBlink());
		}

		public override void OnResurrection()
		{
			currentEnergy = energy;
			base.OnResurrection();
		}

		public override void OnInstancKill(HitMessage hitMsg)
		{
			currentEnergy = 0;
			OnHit(hitMsg);
		}

		public bool IsEnergy { get { return currentEnergy > 0; } }

		private bool HitMaterial
		{
			set
			{
				// Writes the three shader properties on every collected material. With no
				// materials, or with isDontUseFlash set, blinking changes nothing on screen.
				if (!isDontUseFlash && hitMaterials.Length > 0)
				{
					var i = 0;
					var L = hitMaterials.Length;
					for (i = 0; i < L; i++)
					{
						hitMaterials[i].SetFloat("_SelfIllum", value ? SHADER_SELFILUM_ON : SHADER_SELFILUM_OFF);
						hitMaterials[i].SetFloat("_FlashAmount", value ? SHADER_FLASHAMOUNT_ON : SHADER_FLASHAMOUNT_OFF);
						hitMaterials[i].SetColor("_Color", value ? SHADER_COLOR_ON : SHADER_COLOR_OFF);
					}
				}
			}
		}

		public override void Start()
		{
			base.Start();
			TakeHitMaterials();
		}

		private void TakeHitMaterials()
		{
			var allMaterials = new LinkedList<Material>();

			TakeMaterial(transform, allMaterials);
			FindMaterial(transform, allMaterials);

			// When no flash material is found, the empty array stays in place.
			if (allMaterials.Count > 0)
			{
				hitMaterials = new Material[allMaterials.Count];
				var i = 0;

				foreach (var m in allMaterials)
				{
					hitMaterials[i++] = m;
				}
				allMaterials.Clear();
			}
		}

		private void FindMaterial(Transform currentTransform, LinkedList<Material> allMaterials)
		{
			foreach (Transform t in currentTransform)
			{
				// The fx_box child and its whole subtree are skipped, because the recursive call
				// comes after this check inside the loop.
				if (t.name == FX_BOX) continue;
				TakeMaterial(t, allMaterials);
				if (t.childCount > 0)
				{
					FindMaterial(t, allMaterials);
				}
			}
		}

		private void TakeMaterial(Transform t, LinkedList<Material> allMaterials)
		{
			Renderer rend = t.GetComponent<Renderer>();
			Material mat;
			// Renderer.material gives this renderer its own material instance, so the flash
			// changes only this enemy. Only materials using the flash shader are kept.
			if (rend != null && rend.material != null)
			{
				mat = rend.material;
				if (mat.shader.name == "Sprites/Diffuse Flash")
				{
					allMaterials.AddLast(mat);
				}
			}
		}


		protected void HitDestroy()
		{
			currentEnergy = 0;
			// A null message skips the energy change and the hit prefab, but HitBlink still runs
			// and destroys the enemy because the energy is zero.
			OnHit(null);
		}

		protected virtual IEnumerator HitBlink()
		{
			if (IsEnergy)
			{
				HitMaterial = true;
				yield return new WaitForSeconds(hitTime);
			}
			else
			{
				// DestroyMe runs inside the OnHit call itself, because a coroutine runs
				// synchronously until its first yield.
				DestroyMe();
			}
			HitMaterial = false;
		}

		protected virtual IEnumerator ShowHitParticle(HitMessage msg)
		{
			if (!hit) yield break;

			var currentHit = PoolManager.Instance.Pull(hit, msg.Point,
			(msg.Speed.x <= 0) ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT);
			yield return new WaitForSeconds(hitShowTime);

			PoolManager.Instance.Push(currentHit);
		}

	} //-- end of the class
}
