/*
 * Flying enemy that waits until the guy is detected, then flies straight at him while bobbing on a
 * sine wave and trailing pooled smoke. It destroys itself on contact or when its live time runs
 * out. FixedUpdate applies the wave and the horizontal motion and then steps the state machine,
 * which goes through StateIdle, StateMove and StDie and affects motion only through speedMove.
 * Setting Direction also flips the sprite. On death the smoke stops and is returned after a delay,
 * and the stored hit message is replaced with one that carries the flight direction.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Fx;
using Calretro.Game.Hit;
using Calretro.Game.State;
using Calretro.Game.Unit;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyRocketman : EnemyTargets
	{
		[System.Serializable]
		public struct Wave
		{
			public float range;
			public float speed;

			public Wave(float r, float s)
			{
				range = r;
				speed = s;
			}
		}

		[System.Serializable]
		public struct Smoke
		{
			public GameObject prefab;
			public Vector2 position;

			public Smoke(GameObject s, Vector2 p)
			{
				prefab = s;
				position = p;
			}
		}

		[Tooltip("it is unit per second")]
		public float speed = 1;

		public Wave wave = new Wave(1, 1);

		public Smoke smoke;

		public float liveTime = 2f;

		protected States state;
		protected float speedMove;

		public override Vector3 Direction
		{
			get { return base.Direction; }
			set
			{
				base.Direction = value;
				SpriteScale = value;
			}
		}

		protected Vector3 SpriteScale
		{
			set { Sprite.localScale = ((value.x < 0) ? EnemyWalk.SPRITE_SCALE_LEFT : EnemyWalk.SPRITE_SCALE_RIGHT); }
		}

		private Vector3 scaleLeft;
		private Vector3 scaleRight;

		private float waveDegre;
		private float startPositionY;
		private float currentLiveTime;

		private GameObject currentSmoke;

		protected Transform _sprite;

		protected Transform Sprite
		{
			// Finds the child named sprite on first use and caches it.
			get { return (_sprite) ? _sprite : _sprite = transform.Find("sprite"); }
		}

		public GameObject groundOrUnitsInObstacleZone
		{
			get
			{
				var cp = obstaclePosition;
				var unit =
					Physics2D.OverlapArea(
						cp + obstacleZone.size * -0.5f,
						cp + obstacleZone.size * 0.5f,
						LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
				// OverlapArea returns a single collider, and a trigger result counts as nothing
				// found. The area is obstacleZone.size centred on obstaclePosition.
				return unit && !unit.isTrigger ? unit.gameObject : null;
			}
		}

		public virtual void OnValidate()
		{
			var spriteScale = Sprite.localScale.x * -1;
			var direct = Direction.x;
			// The sprite's x scale, with its sign flipped, is compared against Direction.x. When
			// they match nothing changes; otherwise the scale is reset from the direction setting.
			if ((spriteScale < 0 && direct < 0) || (spriteScale > 0 && direct > 0)) return;

			SpriteScale = (direction == SideDirect.left) ? Vector3.left : Vector3.right;
		}


		public override void OnDrawGizmos()
		{
			base.OnDrawGizmos();
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position + (Vector3)smoke.position, 0.1f);
		}

		public override void Start()
		{
			base.Start();
			startPositionY = tform.position.y;
			state = new States(StateIdle, true);
		}

		public void FixedUpdate()
		{
			// wave.speed is in degrees per second, and the modulo keeps the angle below 360.
			// Example: with speed 90 and range 1, the rocket is one unit above its start height
			// after one second.
			waveDegre = (waveDegre + Time.deltaTime * wave.speed) % 360f;
			var pos = (Vector2)tform.position;
			pos.y = startPositionY + wave.range * Mathf.Sin(Mathf.Deg2Rad * waveDegre);
			// Height is set absolutely from startPositionY, so only the x translation adds up over
			// time.
			tform.position = pos;

			tform.Translate((speedMove * Time.deltaTime) * Direction.x, 0, 0);

			if (state) { state.Update(); }
		}

		public override void DestroyMe()
		{
			PoolManager.Instance.StartCoroutine(DestroySmoke());
			// Replaces whatever hit killed the rocket, so the die effect is chosen from a message
			// whose speed is the flight direction.
			hitMsg = new HitMessage().SetSpeed(Direction);
			base.DestroyMe();
		}

		private void AddSmoke()
		{
			currentSmoke = PoolManager.Instance.Pull(smoke.prefab, (Vector2)tform.position + smoke.position, Quaternion.identity);
			var component = currentSmoke.GetComponent<FxFollow>();
			component.someObject = transform;
			component.offsetPosition = smoke.position;
			// A pooled smoke instance is cleared and re-enabled so that particles from its earlier
			// use don't show.
			if (component.GetComponent<ParticleSystem>())
			{
				component.GetComponent<ParticleSystem>().Clear();
				component.GetComponent<ParticleSystem>().enableEmission = true;
			}
		}

		private IEnumerator DestroySmoke()
		{
			if (currentSmoke != null)
			{
				var component = currentSmoke.GetComponent<ParticleSystem>();
				if (component != null) { component.enableEmission = false; }
			}

			// Emission is already off, so this wait lets the emitted particles fade before the
			// object goes back to the pool.
			yield return new WaitForSeconds(3f);

			if (currentSmoke != null) { PoolManager.Instance.Push(currentSmoke); }
		}

		protected virtual IEnumerator<bool> StateIdle()
		{
			currentLiveTime = liveTime;
			while (true)
			{
				if (guyOnDetectionArea)
				{
					state.SetState(StateMove);
					break;
				}
				speedMove = 0;
				yield return true;
			}
			// Reached only on the transition to StateMove, in the same step as SetState, so facing
			// the guy and starting the smoke each happen once.
			DirectToGuy();
			AddSmoke();
		}


		protected virtual IEnumerator<bool> StateMove()
		{
			while (true)
			{
				if (groundOrUnitsInObstacleZone || isGuyInObstacleZone)
				{
					state.SetState(StDie);
					break;
				}

				// Live time is reset in StateIdle and counts down only while moving. With liveTime
				// 2 the rocket dies after about two seconds of flight.
				if ((currentLiveTime -= Time.deltaTime) < 0)
				{
					state.SetState(StDie);
					break;
				}

				speedMove = speed;
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StDie()
		{
			// DestroyMe runs once on entry, and after that the loop only holds speedMove at zero.
			DestroyMe();
			while (true)
			{
				speedMove = 0;
				yield return true;
			}
		}

	} //-- end of the class
}
