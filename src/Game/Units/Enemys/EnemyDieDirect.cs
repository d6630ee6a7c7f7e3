/*
 * Enemy that, on death, spawns a die effect chosen by the type of the last hit and turned to match
 * the hit or the enemy's facing. OnHit stores the message before the base runs, because the base
 * can reach DestroyMe in the same call. DestroyMe picks the prefab for the hit type, starts its
 * timed display on the pool manager and then calls the base DestroyMe. The hit particle also uses
 * the hit direction when DieDirection is set.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Unit;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Calretro.Game.Units.Enemys
{
	public class EnemyDieDirect : Enemy
	{
		protected static readonly Vector3 SCALE_LEFT = new Vector3(-1f, 1, 1);
		protected static readonly Vector3 SCALE_RIGHT = new Vector3(1f, 1, 1);

		[Tooltip("when we die place the this prefab")]
		public GameObject diePrefabNormal;

		[Tooltip("when we die place the this prefab")]
		public GameObject diePrefabExplo;

		[Tooltip("is the time of appearance of the object die")]
		public float timeDie = 4;

		[Tooltip("if it is true then prefab die normal/explo have give direction")]
		public bool DieDirection = true;

		public GameObject diePrefabFire;

		public GameObject diePrefabTouch;

		public GameObject diePrefabCrush;

		public GameObject diePrefabTransform;

		public GameObject diePrefabCut;

		[Tooltip("change direction of the axis for DieDirection")]
		public bool changeZtoY = false;

		protected HitMessage hitMsg;

		// -------------------------------------

		protected virtual Quaternion HitDirection
		{
			get
			{
				// With changeZtoY only the sign of the hit speed's x matters. Zero or a negative
				// value gives the left rotation, and a positive value gives the right one.
				if (changeZtoY)
				{ return (hitMsg.Speed.x <= 0) ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT; }

				// Turns the unit's current up axis onto the hit direction. For an unrotated unit
				// and a speed of (1, 0) this is a -90° turn about z.
				var up = transform.rotation * Vector3.up;
				return Quaternion.FromToRotation(up, hitMsg.Speed.normalized);
			}
		}

		protected virtual Quaternion EnemyDirection
		{
			get
			{
				if (changeZtoY)
				{ return (Direction.x <= 0) ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT; }

				var up = transform.rotation * Vector3.up;
				return Quaternion.FromToRotation(up, Direction);
			}
		}

		// -------------------------------------


		public override void OnHit(HitMessage hitMsg)
		{
			// This must come before the base call. Base OnHit can run HitBlink and DestroyMe at
			// once, and both the die branch and HitDirection read this field.
			this.hitMsg = hitMsg;
			base.OnHit(hitMsg);
		}

		public override void DestroyMe()
		{
			// A null message, as HitDestroy sends, or HitType.None uses the normal prefab with no
			// rotation. If the prefab for the chosen type is missing, nothing is spawned and no
			// other prefab is used in its place.
			if (hitMsg == null || hitMsg.Hit == HitType.None)
			{
				if (diePrefabNormal != null)
				{ PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabNormal, transform.position, Quaternion.identity, timeDie, hitMsg))); }
			}
			else if (hitMsg.Hit == HitType.Fire)
			{
				if (diePrefabFire != null)
				{
					var rotation = DieDirection ? HitDirection : Quaternion.identity;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabFire, transform.position, rotation, timeDie, hitMsg)));
				}
			}
			else if (hitMsg.Hit == HitType.Deathtouch)
			{
				if (diePrefabTouch != null)
				{
					var rotation = DieDirection ? HitDirection : Quaternion.identity;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabTouch, transform.position, rotation, timeDie, hitMsg)));
				}
			}
			else if (hitMsg.Hit == HitType.Crush)
			{
				if (diePrefabCrush != null)
				{
					// Crush always uses the enemy's own facing and ignores DieDirection.
					var rotation = EnemyDirection;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabCrush, transform.position, rotation, timeDie, hitMsg)));
				}
			}
			else if (hitMsg.Hit == HitType.Transform)
			{
				if (diePrefabTransform != null)
				{
					// Transform effects are always placed without rotation.
					var rotation = Quaternion.identity;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabTransform, transform.position, rotation, timeDie, hitMsg)));
				}
			}
			else if (hitMsg.Hit == HitType.Cut)
			{
				if (diePrefabCut != null)
				{
					var rotation = DieDirection ? HitDirection : Quaternion.identity;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabCut, transform.position, rotation, timeDie, hitMsg)));
				}
			}
			else
			{
				// Any other hit type falls through to the explosion prefab.
				if (diePrefabExplo != null)
				{
					var rotation = DieDirection ? HitDirection : Quaternion.identity;
					PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabExplo, transform.position, rotation, timeDie, hitMsg)));
				}
			}

			// The base teardown runs whichever prefab, if any, was shown.
			base.DestroyMe();
		}

		protected override IEnumerator ShowHitParticle(HitMessage msg)
		{
			if (hit == null) yield break;

			// hitMsg is already set here, because OnHit stores it before the base starts this
			// coroutine.
			var currentHit = PoolManager.Instance.Pull(hit, msg.Point, (DieDirection) ? HitDirection : Quaternion.identity);
			yield return new WaitForSeconds(hitShowTime);


			PoolManager.Instance.Push(currentHit);
		}

	} //-- end of the class
}
