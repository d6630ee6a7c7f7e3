/*
 * Stomping boots for a Guy. While active, IsHitSomething probes below the Guy and deals a
 * death-touch hit to each unit it finds. Each hit spends one of a limited count unless isInfinity
 * is set. The IsActive setter switches the effects, the GUI state and the Guy's material, and
 * refills the hit count whenever it is set to true. Pooled effects are pulled for a set time and
 * then pushed back.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Unit;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;
using System.Collections.Generic;
using Calretro.Game.Units.Enemys.Box;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Player.Shoes
{
	public class Shoe : MonoBehaviour 
	{
		[System.Serializable]
		public struct Effect
		{
			public GameObject particle;
			public float time;
			public Vector2 position;
		}

		[System.Serializable]
		public struct HitShow
		{
			public GameObject hit;
			public float time;
			public Vector2 offsetPosition;
		}

		public int hitPower;
		public int hitCount = 10;
		[Tooltip("if is true then is infinity jumps")]
		public bool isInfinity;
		public float oyHight = 6;
		public Vector2 size;
		public string[] layers;
		public Effect effect;
		public Material shoeMaterial;
		public GameObject outObject;
		public HitShow hitShow;

		int layerMask;
		Transform tform;
		int currentHitCount;
		Guy guy;
		GameObject fx;
		bool isInitiate;
		bool _isActive;

		public bool isJumpMore
		{
			get; private set;
		}

		public bool IsActive
		{ 
			get 
			{ 
				return _isActive; 
			}
			set
			{
				// Records that activity has been set, so Start does not overwrite a value assigned
				// before it runs.
				isInitiate = true;
				if(_isActive && !value)
				{
					PoolManager.Instance.StartCoroutine(OutEfect());
					fx.SetActive(false);
					if(GUIManager.instance != null)
						GUIManager.instance.SetShoesShow(guy, false);
				}
				else if(!_isActive && value)
				{
					fx.SetActive(true);
					if(GUIManager.instance != null)
						GUIManager.instance.SetShoes(guy, true, hitCount);
				}

				_isActive = value;

				// Setting true again while already active still refills the hit count, so a repeat
				// pickup restores full hits.
				if(_isActive)
				{
					guy.mgAnims.currentMaterial = shoeMaterial; 
					OnLoadHitCount();
				}
				else
					guy.mgAnims.currentMaterial = null; 
			}
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(transform.position, size);
		}

		public void OnLoadHitCount()
		{
			currentHitCount = hitCount;

			if(!isInfinity && GUIManager.instance != null)
				GUIManager.instance.SetShoesJumpCount(guy, currentHitCount);
		}

		public void Awake()
		{
			tform = transform;
			fx = tform.Find("fx").gameObject;
			guy = tform.parent.GetComponent<Guy>();
			layerMask = LayersManager.GetLayerMask(layers);
		}

		public void Start()
		{
			if(!isInitiate)
				IsActive = false;
		}

		public bool IsHitSomething()
		{
			// The probe box sits below the Guy by its own height plus his vertical speed converted
			// to an offset, so a faster fall probes further down.
			Vector2 extend = size * 0.5f, position = transform.position + Vector3.down * (size.y + Mathf.Abs(UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y)));
			bool result = false;
			Collider2D [] hits = Physics2D.OverlapAreaAll(position - extend , position + extend, layerMask);
			List<UnitBase> allHits = new List<UnitBase>(5);

			for(int i = 0, count = hits.Length; i < count; i++)
				if(hits[i] != null) 
				{
					if(hits[i].gameObject == guy.gameObject)
						continue;

					UnitBase currentUnitHit = hits[i].GetComponent<UnitBase>();
					Box box = currentUnitHit as Box;
					EnemyStatic enemyStatic = currentUnitHit as EnemyStatic;

					// One exempt box or static enemy ends the call with false at once. Hits
					// already dealt earlier in the loop stay, and isJumpMore keeps its old value.
					if((box && box.notAffect.shoes) || (enemyStatic && enemyStatic.ignoreBoots))
						return false;	

					// A unit with several colliders in the area is hit only once per call, and
					// colliders without a UnitBase are skipped.
					if(currentUnitHit && !allHits.Exists(x=>x == currentUnitHit))
					{
						Guy shotGuy = currentUnitHit as Guy;
						if(shotGuy != null && !shotGuy.mgHelmet.IsActive && !shotGuy.isBlinking)
							guy.OnBulletHItSomething(shotGuy);

						HitMessage hm = new HitMessage(Vector2.zero, Vector2.zero, hitPower, gameObject, 0, HitType.Deathtouch);
						hm.unitObject = this;
						currentUnitHit.OnHit(hm);

						allHits.Add(currentUnitHit);
					}
					else
						continue;

					if(effect.particle)
						StartCoroutine(ShowEfect());

					if(hitShow.hit != null)
						StartCoroutine(ShowHit(tform.position + (Vector3)hitShow.offsetPosition));

					// Each unit hit costs one; for example, with hitCount 10, stomping two units
					// in one call leaves 8, and reaching zero deactivates the boots.
					if(!isInfinity)
						if(--currentHitCount <= 0)
							IsActive = false;

					if(!isInfinity && GUIManager.instance != null)
						GUIManager.instance.SetShoesJumpCount(guy, currentHitCount);

					// isJumpMore records whether jump was held during a hit, and a call with no
					// hits clears it.
					if(guy.IsControlJump)
						isJumpMore = true;

					result = true;
				}

			if(!result)
				isJumpMore = false;

			return result;
		}

		IEnumerator ShowEfect()
		{
			GameObject go = PoolManager.Instance.Pull(effect.particle, (Vector2)transform.position + effect.position, Quaternion.identity);
			yield return new WaitForSeconds(effect.time);
			PoolManager.Instance.Push(go);
		}

		IEnumerator OutEfect()
		{
			GameObject go = PoolManager.Instance.Pull(outObject, (Vector2)transform.position, Quaternion.identity);
			yield return new WaitForSeconds(4);
			PoolManager.Instance.Push(go);
		}

		IEnumerator ShowHit(Vector2 position)
		{
			GameObject go = PoolManager.Instance.Pull(hitShow.hit, position, Quaternion.identity);
			yield return new WaitForSeconds(hitShow.time);
			PoolManager.Instance.Push(go);
		}
	}
}
