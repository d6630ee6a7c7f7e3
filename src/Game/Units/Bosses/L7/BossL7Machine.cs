/*
 * Drives a 2D boss through a chain of behaviour states, each written as an iterator that
 * FixedUpdate advances through States.Update and that hands control on by calling states.SetState.
 * A state moves the boss only by writing offsetMove; FixedUpdate adds that and the engine's own
 * offset to the Rigidbody2D position, tilts the body from the horizontal step, then zeroes
 * offsetMove, so a state must write it again on each step it wants motion. The boss waits for an
 * activator, closes its lower part, sweeps sideways while its turret lives, then wanders inside a
 * rectangle and branches into attacks that end back in the wander or, when interrupted, in the
 * exhaust sequence. Two shared flags steer this: msgExhaustDestroy, raised by OnExhaustDestroy,
 * diverts movement states into the exhaust sequence, and msgCannonAttack, cleared by the guns
 * manager's callback, blocks new attacks while the triple cannon runs. After the exhaust drop, if
 * all holders are destroyed, the boss is replaced by destroyPrefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.State;
using Calretro.Game.Units.Bosses.L7.Guns;

namespace Calretro.Game.Units.Bosses.L7
{
	public class BossL7Machine : MonoBehaviour
	{
		/// <summary>
		/// Per-step damping multiplier for stopping motion; after 100 steps a speed keeps
		/// 0.985^100, about 22 percent of its value.
		/// </summary>
		public static readonly float STOP_MOVE_SLOW_RATIO = 0.985f;
		private static readonly float OFFSET_ZONE_RANDOM_SMOOTH_MOVE = 0.6f;
		/// <summary>
		/// Fraction of full speed kept as a floor while easing into a target: within range the
		/// speed is lerped from 0.2 times speed up to speed.
		/// </summary>
		private static readonly float MIN_OX_SPEED_FREE_MOVE_ZONE = 0.2f;
		/// <summary>
		/// The two rotations are lerped by a random value to give a bounce direction a random turn
		/// between -30 and +30 degrees about z.
		/// </summary>
		private static readonly Quaternion ROT_LEFT = Quaternion.Euler(0, 0, -30);
		private static readonly Quaternion ROT_RIGHT = Quaternion.Euler(0, 0, 30);
		/// <summary>
		/// Distance inside the random-move zone edges at which StRandomMove forces the direction
		/// back inward.
		/// </summary>
		private static readonly float RANDOM_MOVE_BORDER = 0.8f;

		[Serializable]
		public struct Exhaust
		{
			public float oyPosition;
			public float speedMove;
			public float waitBottomTime;
			public float waitActiveTime;
		}

		[Serializable]
		public struct FreeMoveZone
		{
			public Vector2 position;
			public Vector2 size;
			public float speed;
			public float dxSteepSlowDis;
			public float dxSpeedUp;
			public float yPositionActivateRaise;
			public float yPositionUpStopRaise;

			public float tippAngle;
		}

		[Serializable]
		public struct RaiseMove
		{
			public float gravityScale;
			public float gravitySpeddMax;
			public float riseUpSpeed;
			public float timeToStayTop;
		}

		[Serializable]
		public struct RandomSmoothMove
		{
			public float speedMin;
			public float speedMax;
			public float agnleMin;
			public float angleMax;
			public float currentSpeedTimeMin;
			[TooltipAttribute("czas po którym wylosuje nową prędkość")]
			public float currentSpeedTimeMax;
			public float currentAngleTimeMin;
			public float currentAngleTimeMax;
			[TooltipAttribute("czas po jakim zmieni na nowa predkosc")]
			public float changeSpeed;
			[TooltipAttribute("predkosc zmiany kierunku")]
			public float changeAngle;
			[TooltipAttribute("czas ruchu min i max")]
			public float timeMoveMin;
			public float timeMoveMax;
			public Rect area;
		}

		[Serializable]
		public struct AttackParams
		{
			/// <summary>
			/// Values map through SelectAttack: 1 triple cannon, 2 energy balls, 3 laser, 4 laser
			/// shock, 5 lift up; 0 or less picks at random in RandomSelectAttack.
			/// </summary>
			[TooltipAttribute("bronie liczone od 1 - 5. dwie ostatnie od typ drogi ataku. 0 to random attack")]
			public int selectGun;
			public AttackLaser laser;
			public AttackEnergyBall energyBalls;
			public AttackTripcannon tripleCannon;
			public AttackLiftUp liftUp;
			public AttackLaserShock laserShock;
		}

		[Serializable]
		public struct AttackTripcannon
		{
			[TooltipAttribute("czas liczony od wybrania ataku")]
			public float timeFrom;
			[TooltipAttribute("czas trwania attaku")]
			public float timeTo;
		}

		[Serializable]
		public struct AttackLaser
		{
			public Vector2 positionLineA;
			public Vector2 positionLineB;
			public float speed;
			public float speedAttack;
			public float waitTime;
			public float timeAttackMin;
			public float timeAttackMax;
			public float angleMax;
			public float angleMin;
			public float angleSpeed;
			public float angleSpeedMin;
			public float angleWaitUp;
			public float angleWaitUpMin;
		}

		[Serializable]
		public struct AttackEnergyBall
		{
			public Vector2 positionA;
			public Vector2 positionB;
			public float speed;
			public float speedToA;
			public float timeWaitEnd;
		}

		[Serializable]
		public struct AttackLiftUp
		{
			public float oYPosition;
			public float xFrom;
			public float xTo;
			public float speed;
			public float time;
		}

		[Serializable]
		public struct AttackLaserShock
		{
			[TooltipAttribute("obszar w ktorym ma sie zatrzymac")]
			public Rect zone;
			[TooltipAttribute("czas do rozpoczecia ataku")]
			public float timeFrom;
			[TooltipAttribute("czas trwania ataku")]
			public float timeTo;
			[TooltipAttribute("losowy czas +- do czasu poczatku")]
			public float timeFromRandom;
			[TooltipAttribute("losowy czas +- do czasu trwania")]
			public float timeToRandom;
			public float speed;
		}

		private enum Direction
		{
			left,
			right
		}

		public GameObject bossActivator;
		public GameObject destroyPrefab;
		public FreeMoveZone freeMoveZone;
		public RaiseMove raiseMove;
		public RandomSmoothMove randomSmoothMove;
		public Exhaust exhaust;
		public AttackParams attack;

		private Transform tm;
		private Rigidbody2D rb;
		private States states;
		private BossL7GunsManager guns;
		private BossL7Engine engine;
		private Animator animDown;
		private BossL7Holders holders;

		private float currentSpeedLaserMove;
		private float currentSpeedUpLaserMove;
		/// <summary>
		/// Target point shared by the laser states; each laser state assigns it before reading
		/// Value.
		/// </summary>
		private Vector2? currentLaserLinePosition;

		/// <summary>
		/// Rigidbody position at the end of the previous FixedUpdate, used to measure the
		/// horizontal step that drives the tilt.
		/// </summary>
		private Vector2 lastPosition;

		/// <summary>
		/// Per-step displacement written by the active state and consumed and reset by FixedUpdate.
		/// </summary>
		private Vector2 offsetMove;

		public float angleMoveMax = 3;
		public float angleTurrentMoveMax = 2;
		private float currentAngleMove;
		/// <summary>
		/// Starts at 0, which no random pick equals, so the first random attack is never rejected
		/// as a repeat.
		/// </summary>
		private int lastSelectedAttack;

		/// <summary>
		/// Set from outside through OnExhaustDestroy and cleared only in StExhaustActiveAgain;
		/// movement states poll it to divert into the exhaust sequence.
		/// </summary>
		private bool msgExhaustDestroy;
		/// <summary>
		/// True from choosing the triple cannon until the guns manager's end callback; while true
		/// StRandomMove picks no other attack.
		/// </summary>
		private bool msgCannonAttack;

		/// <summary>
		/// World-space left and right ends of the free-move zone at the zone's centre height;
		/// MoveZoneFreeDx uses only their x.
		/// </summary>
		private Vector2 positionLeft { get => (Vector2)tm.parent.position + freeMoveZone.position - new Vector2(freeMoveZone.size.x * 0.5f, 0); }
		private Vector2 positionRight { get => (Vector2)tm.parent.position + freeMoveZone.position + new Vector2(freeMoveZone.size.x * 0.5f, 0); }

		/// <summary>
		/// The time helpers return absolute deadlines, Time.time plus a random interval, so callers
		/// compare them directly against Time.time.
		/// </summary>
		private float speedRandomTime { get => Utils.RandomRange(randomSmoothMove.currentSpeedTimeMin, randomSmoothMove.currentSpeedTimeMax) + Time.time; }
		private float speedRandomValue { get => Utils.RandomRange(randomSmoothMove.speedMin, randomSmoothMove.speedMax); }
		private float angleRandomTime { get => Utils.RandomRange(randomSmoothMove.currentAngleTimeMin, randomSmoothMove.currentAngleTimeMax) + Time.time; }
		private Quaternion angleRandomValue
		{
			get
			{
				// Takes the magnitude drawn between agnleMin and angleMax, then a rotation
				// anywhere in plus or minus that magnitude; with min 10 and max 40 a draw of 25
				// gives a turn between -25 and +25 degrees, so small turns below the minimum are
				// still possible.
				float angle = Mathf.Abs(Utils.RandomRange(randomSmoothMove.agnleMin, randomSmoothMove.angleMax));
				return Quaternion.Euler(0, 0, Utils.RandomRange(-angle, angle));
			}
		}
		private float randomTimeAttack { get => Utils.RandomRange(randomSmoothMove.timeMoveMin, randomSmoothMove.timeMoveMax) + Time.time; }

		#region Animation	
		/// <summary>
		/// Both flags query only layer 0 of the lower-part animator and are polled by the state
		/// iterators to wait for animation states.
		/// </summary>
		public bool isAnimDownStart { get => animDown.GetCurrentAnimatorStateInfo(0).IsName("downpart_start"); }
		public bool isAnimDownClosed { get => animDown.GetCurrentAnimatorStateInfo(0).IsName("downpart_closed"); }
		#endregion

		public void OnDrawGizmos()
		{
			// Editor-only preview of the configured lines and areas; most are drawn relative to
			// the parent position plus the free-move zone offset, the random-move area relative to
			// the parent alone.
			Vector2 origin = (Vector2)transform.parent.position + freeMoveZone.position;

			Gizmos.color = Color.blue;
			Gizmos.DrawLine(
				origin + new Vector2(-freeMoveZone.size.x * 0.5f, freeMoveZone.yPositionActivateRaise),
				origin + new Vector2(freeMoveZone.size.x * 0.5f, freeMoveZone.yPositionActivateRaise));

			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(
				origin + new Vector2(-freeMoveZone.size.x * 0.5f, freeMoveZone.yPositionUpStopRaise),
				origin + new Vector2(freeMoveZone.size.x * 0.5f, freeMoveZone.yPositionUpStopRaise));

			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(origin, freeMoveZone.size);

			Gizmos.color = Color.white;
			Gizmos.DrawLine(
				origin + attack.laser.positionLineA,
				origin + attack.laser.positionLineB);

			Gizmos.color = Color.green;
			Gizmos.DrawLine(
				origin + attack.energyBalls.positionA,
				origin + attack.energyBalls.positionB);

			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(
				origin + new Vector2(-freeMoveZone.size.x * 0.5f, exhaust.oyPosition),
				origin + new Vector2(freeMoveZone.size.x * 0.5f, exhaust.oyPosition));

			Gizmos.color = Color.white;
			Gizmos.DrawLine(
				origin + new Vector2(attack.liftUp.xFrom, attack.liftUp.oYPosition),
				origin + new Vector2(attack.liftUp.xTo, attack.liftUp.oYPosition));

			origin = (Vector2)transform.parent.position + freeMoveZone.position + attack.laserShock.zone.center - attack.laserShock.zone.size * 0.5f;
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(origin, attack.laserShock.zone.size);

			origin = (Vector2)transform.parent.position + randomSmoothMove.area.center - randomSmoothMove.area.size * 0.5f;
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(origin, randomSmoothMove.area.size);
		}

		public void OnExhaustDestroy()
		{
			// Only records the event; the running state acts on it at its next poll.
			msgExhaustDestroy = true;
		}

		public void Start()
		{
			tm = transform;
			rb = GetComponent<Rigidbody2D>();
			// The machine begins waiting for the activator; the true argument is passed to States
			// as given.
			states = new States(StWaitForActive, true);
			// Child lookups by path require the prefab hierarchy to contain down, down/guns,
			// down/engine and down/holders with these components.
			guns = tm.Find("down/guns").GetComponent<BossL7GunsManager>();
			engine = tm.Find("down/engine").GetComponent<BossL7Engine>();
			animDown = tm.Find("down").GetComponent<Animator>();
			holders = tm.Find("down/holders").GetComponent<BossL7Holders>();

			offsetMove = Vector2.zero;
			lastPosition = rb.position;

			// Clearing the flag here ends the cannon phase in StRandomMove and lets it select a
			// new attack.
			guns.evtTripleCannonEnd = () =>
			{
				msgCannonAttack = false;
			};
		}

		public void FixedUpdate()
		{
			// Position is read before the state step so the state's offset is applied on top of
			// where the body was, not where the state left it.
			Vector2 position = rb.position;

			if (states)
				states.Update();

			// Both offsets are displacements for this step; the engine contributes its own
			// movement independently of the state.
			position = position + engine.offsetMove + offsetMove;
			rb.position = position;

			if (states == StTurrentFreeMove)
			{
				// The step is scaled by 10 and negated so moving right tilts the body clockwise; a
				// 0.05 step with angleTurrentMoveMax 2 targets -1 degree, smoothed over about 1.5
				// seconds.
				float dx = (rb.position.x - lastPosition.x) * 10;
				rb.rotation = Mathf.SmoothDamp(rb.rotation, dx * -angleTurrentMoveMax, ref currentAngleMove, 1.5f);
			}
			else if (states == StRandomMove)
			{
				float dx = (rb.position.x - lastPosition.x) * 10;
				rb.rotation = Mathf.SmoothDamp(rb.rotation, dx * -angleMoveMax, ref currentAngleMove, 1.5f);
			}
			else
				rb.rotation = Mathf.SmoothDamp(rb.rotation, 0, ref currentAngleMove, 1.5f);

			// Resetting here means a state that yields without writing offsetMove leaves only the
			// engine offset acting on the next step.
			offsetMove = Vector2.zero;
			lastPosition = rb.position;
		}

		/// <summary>
		/// Advances one free-move step along x and returns only that dx; the ref arguments are the
		/// caller's locals, so direction, speeds and target persist across steps. The effective
		/// speed is currentSpeed minus currentSpeedUp, which starts close to currentSpeed and
		/// shrinks by freeMoveZone.dxSpeedUp each step, giving a gradual start after each turn.
		/// </summary>
		private Vector2 MoveZoneFreeDx(Vector2 position, ref Direction dir, ref float currentSpeed,
			ref float currentSpeedUp, ref float maxCurrentSpeed, ref Vector2 movePosition)
		{
			float dx = (currentSpeed - currentSpeedUp) * Time.fixedDeltaTime;
			position.x += dx;

			// Signed distance to the current end: moving left it turns positive once the body
			// passes left of the target by more than 0.1.
			var dis = movePosition.x - position.x;
			if (dir == Direction.left)
			{
				if (dis > 0.1f)
				{
					if (dir == Direction.left)
					{
						// Turning resets the ramp: currentSpeedUp at 99 percent of speed means the
						// first step after turning moves at 1 percent of full speed.
						dir = Direction.right;
						movePosition = positionRight;
						maxCurrentSpeed = freeMoveZone.speed;
						currentSpeed = maxCurrentSpeed;
						currentSpeedUp = currentSpeed * 0.99f;
					}
				}
				else if (dis < 0 && Mathf.Abs(dis) < freeMoveZone.dxSteepSlowDis)
				{
					// Near the end the speed is lerped on distance / 2, clamped by Lerp; with
					// speed -4 and a distance of 1 it becomes Lerp(-0.8, -4, 0.5) = -2.4.
					currentSpeed = Mathf.Lerp(maxCurrentSpeed * MIN_OX_SPEED_FREE_MOVE_ZONE, maxCurrentSpeed, Mathf.Abs(dis) / 2);
				}
			}
			else
			{
				// Moving right the turn happens once the body is within 0.1 of the right end or
				// beyond it.
				if (dis < 0.1f)
				{
					dir = Direction.left;
					movePosition = positionLeft;

					// Leftward motion is expressed as a negative speed so the same dx formula
					// covers both directions.
					maxCurrentSpeed = -freeMoveZone.speed;
					currentSpeed = maxCurrentSpeed;
					currentSpeedUp = currentSpeed * 0.99f;
				}
				else if (dis > 0 && Mathf.Abs(dis) < freeMoveZone.dxSteepSlowDis)
				{
					currentSpeed = Mathf.Lerp(maxCurrentSpeed * MIN_OX_SPEED_FREE_MOVE_ZONE, maxCurrentSpeed, Mathf.Abs(dis) / 2);
				}
			}

			// Applied after the step so the gap between the two speeds grows on later steps when
			// dxSpeedUp is below 1.
			currentSpeedUp = currentSpeedUp * freeMoveZone.dxSpeedUp;
			return new Vector2(dx, 0);
		}

		/// <summary>
		/// Returns true only when it switched to another state; the triple cannon (1) just raises
		/// msgCannonAttack and returns false so the caller keeps wandering, and unknown values do
		/// nothing.
		/// </summary>
		private bool SelectAttack(int selectGun)
		{
			switch (selectGun)
			{
				case 1:
					msgCannonAttack = true;
					break;
				case 2:
					states.SetState(StAttackEnergyBallsMoveToPointA);
					return true;
				case 3:
					states.SetState(StAttackLaserMoveToPoint);
					return true;
				case 4:
					states.SetState(StLaserShockToPosition);
					return true;
				case 5:
					states.SetState(StLiftUpToPosition);
					return true;
			}

			return false;
		}

		private bool RandomSelectAttack()
		{
			// A fixed choice in the inspector bypasses the repeat check and is retried on each
			// call.
			if (attack.selectGun > 0)
				return SelectAttack(attack.selectGun);
			else
			{
				// The scaled random value gives integers from 0 up to 4; for example a draw of 100
				// gives 3. Clamping folds 0 into 1.
				int selectGun = (int)(Utils.RandomRange(1f, 150f) / 33f);
				if (holders.isDestroyOne)
					selectGun = Mathf.Clamp(selectGun, 1, 2) + 3;
				else
					selectGun = Mathf.Clamp(selectGun, 1, 3);

				// A repeat of the previous pick returns false and nothing starts; since the
				// deadline has passed, the caller tries again on the next step.
				if (selectGun != lastSelectedAttack)
				{
					lastSelectedAttack = selectGun;
					return SelectAttack(selectGun);
				}
				return false;
			}
		}

		protected IEnumerator<bool> StWaitForActive()
		{
			// Keeps the engine's exhaust locked while the boss is idle.
			engine.lockExhaust = true;

			while (true)
			{
				if (bossActivator != null && bossActivator.activeSelf)
				{
					states.SetState(StClosedPartDown);
					break;
				}
				yield return true;
			}
		}

		protected IEnumerator<bool> StClosedPartDown()
		{
			engine.lockExhaust = false;
			animDown.SetBool("bossActive", true);
			// The do-while yields at least once so the animator gets a step to react to the bool
			// before its state is checked.
			do { yield return true; } while (!isAnimDownClosed);
			states.SetState(StFirstStartMove);
		}

		protected IEnumerator<bool> StFirstStartMove()
		{
			engine.enabledEngine = true;

			// Waits for the engine to report its first movement before the sideways sweep begins.
			do { yield return true; } while (!engine.isFirstMove);
			
			states.SetState(StTurrentFreeMove);
		}

		protected IEnumerator<bool> StTurrentFreeMove()
		{
			// Starts heading right at full speed with currentSpeedUp at 98 percent, so motion
			// ramps up from 2 percent of speed.
			Vector2 movePosition = positionRight;
			var dir = Direction.right;
			float currentSpeed = freeMoveZone.speed;
			float maxCurrentSpeed = currentSpeed;
			float currentSpeedUp = currentSpeed * 0.98f;

			// The sweep lasts until the turret is destroyed or the exhaust event arrives.
			guns.OnShowTurrent();

			while (true)
			{
				if (guns.isTurrentDestroy || msgExhaustDestroy)
					break;

				// Passes the transform position; only the returned x step is used as this step's
				// offset.
				offsetMove = MoveZoneFreeDx(tm.position, ref dir, ref currentSpeed, ref currentSpeedUp, ref maxCurrentSpeed, ref movePosition);
				yield return true;
			}
			engine.enabledEngine = false;

			do
			{
				// Coasts out using the last speeds, both scaled by the damping ratio each step.
				offsetMove = new Vector2((currentSpeed - currentSpeedUp) * Time.fixedDeltaTime, 0);

				currentSpeed *= STOP_MOVE_SLOW_RATIO;
				currentSpeedUp *= STOP_MOVE_SLOW_RATIO;

				yield return true;
			}
			while (Mathf.Abs(offsetMove.x) > 0.01f);
			offsetMove = Vector2.zero;

			// The exhaust event takes priority over starting the wander.
			if (msgExhaustDestroy)
				states.SetState(StExhaustMovePosition);
			else
				states.SetState(StRandomMove);
		}

		protected IEnumerator<bool> StRandomMove()
		{
			// The direction starts as a random rotation of the x axis projected onto the plane, so
			// its length can be below 1; offsetMove later normalises it.
			Vector2 myCurrentPosition = Vector2.zero;
			Vector2 currentSpeedDirection = (UnityEngine.Random.rotation * Vector3.right).normalized;
			var nextSpeedDirection = currentSpeedDirection;
			float currentSpeed = speedRandomValue;
			float nextSpeed = currentSpeed;
			float currentSpeedTime = speedRandomTime;
			float currentAngleTime = angleRandomTime;
			// Multiplies the direction smoothing time; 1 is normal, smaller values after a bounce
			// make the turn faster.
			float smoothChangeAngleSpeed = 1;
			Vector2 valueSmoothAngle = Vector2.zero;
			float valueSmoothSpeed = 0;

			// The triple cannon window is timed from when the cannon is chosen, not from entering
			// this state.
			float timeStartTriple = attack.tripleCannon.timeFrom + Time.time;
			float timeEndTriple = timeStartTriple + attack.tripleCannon.timeTo;

			float currentTimeAttack = randomTimeAttack;

			// The area's position is treated as its centre relative to the parent, giving a
			// world-space rectangle.
			var zone = new Rect((Vector2)tm.parent.position + randomSmoothMove.area.position - randomSmoothMove.area.size * 0.5f, randomSmoothMove.area.size);

			offsetMove = Vector2.zero;
			engine.lockExhaust = false;

			while (true)
			{
				if (msgExhaustDestroy)
				{
					states.SetState(StExhaustMovePosition);
					break;
				}
				// Attacks are only considered once the random deadline has passed and no cannon
				// phase is running; a true result means another state was set.
				if (!msgCannonAttack && Time.time > currentTimeAttack && RandomSelectAttack())
					break;
				// Until the cannon is chosen the window keeps sliding to now + timeFrom, so it
				// freezes at the moment of selection; with timeFrom 2 and timeTo 5 the cannon
				// shows from 2 to 7 seconds after that.
				if (!msgCannonAttack)
				{
					timeStartTriple = attack.tripleCannon.timeFrom + Time.time;
					timeEndTriple = timeStartTriple + attack.tripleCannon.timeTo;
				}

				myCurrentPosition = tm.position;
				// Near a side edge the x component is forced inward, then the direction gets a
				// random turn of up to 30 degrees, the angle timer restarts and speed drops to
				// speedMin.
				if (myCurrentPosition.x <= zone.xMin + RANDOM_MOVE_BORDER)
				{
					nextSpeedDirection.x = Mathf.Abs(nextSpeedDirection.x);
					nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, UnityEngine.Random.value) * nextSpeedDirection;
					currentAngleTime = angleRandomTime;
					// With speedMin 2 the factor is 1 / 4, so the smoothing time for this turn is
					// a quarter of changeAngle.
					smoothChangeAngleSpeed = 1 / (randomSmoothMove.speedMin * 2);
					nextSpeed = randomSmoothMove.speedMin;
				}
				else if (myCurrentPosition.x >= zone.xMax - RANDOM_MOVE_BORDER)
				{
					nextSpeedDirection.x = -Mathf.Abs(nextSpeedDirection.x);
					nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, UnityEngine.Random.value) * nextSpeedDirection;
					currentAngleTime = angleRandomTime;
					smoothChangeAngleSpeed = 1 / (randomSmoothMove.speedMin * 2);
					nextSpeed = randomSmoothMove.speedMin;
				}

				// The y checks run independently of the x checks, so in a corner both components
				// are turned inward on the same step.
				if (myCurrentPosition.y >= zone.yMax - RANDOM_MOVE_BORDER)
				{
					nextSpeedDirection.y = -Mathf.Abs(nextSpeedDirection.y);
					nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, UnityEngine.Random.value) * nextSpeedDirection;
					currentAngleTime = angleRandomTime;
					smoothChangeAngleSpeed = 1 / (randomSmoothMove.speedMin * 2);
					nextSpeed = randomSmoothMove.speedMin;
				}
				else if (myCurrentPosition.y <= zone.yMin + RANDOM_MOVE_BORDER)
				{
					nextSpeedDirection.y = Mathf.Abs(nextSpeedDirection.y);
					nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, UnityEngine.Random.value) * nextSpeedDirection;
					currentAngleTime = angleRandomTime;
					smoothChangeAngleSpeed = 1 / (randomSmoothMove.speedMin * 2);
					nextSpeed = randomSmoothMove.speedMin;
				}

				// Expired timers draw a fresh target speed or a new direction rotated from the
				// current one; the angle change restores the normal smoothing time.
				if (Time.time > currentSpeedTime)
				{
					currentSpeedTime = speedRandomTime;
					nextSpeed = speedRandomValue;
				}

				if (Time.time > currentAngleTime)
				{
					currentAngleTime = angleRandomTime;
					nextSpeedDirection = angleRandomValue * currentSpeedDirection;
					smoothChangeAngleSpeed = 1;
				}

				// While the cannon shows, the attack deadline keeps moving forward, so the next
				// attack waits a full random interval after the cannon phase.
				var showCannon = msgCannonAttack && Time.time > timeStartTriple && Time.time < timeEndTriple;
				if (showCannon)
					currentTimeAttack = randomTimeAttack;

				guns.showTriplecannon = showCannon;

				// Speed and direction ease toward their targets rather than jumping, which keeps
				// the path smooth.
				currentSpeed = Mathf.SmoothDamp(currentSpeed, nextSpeed, ref valueSmoothSpeed, randomSmoothMove.changeSpeed);
				currentSpeedDirection = Vector2.SmoothDamp(
					currentSpeedDirection,
					nextSpeedDirection,
					ref valueSmoothAngle,
					randomSmoothMove.changeAngle * smoothChangeAngleSpeed,
					float.PositiveInfinity,
					Time.deltaTime);

				// Direction is normalised here, so only currentSpeed sets the step length.
				offsetMove = currentSpeedDirection.normalized * (currentSpeed * Time.fixedDeltaTime);

				yield return true;
			}
			// Runs on every exit from the wander, whether to an attack or to the exhaust sequence.
			engine.lockExhaust = true;
		}

		#region Attacks
		private IEnumerator<bool> StAttackLaserMoveToPoint()
		{
			// The target is a random point on the laser line, offset from the free-move zone
			// origin.
			Vector2 location = (Vector2)transform.parent.position + freeMoveZone.position;
			currentSpeedLaserMove = attack.laser.speed;
			// The effective speed is speed minus a speed-up term that shrinks by 2 percent per
			// step, so after n steps it is speed times 1 - 0.98^(n+1).
			currentSpeedUpLaserMove = currentSpeedLaserMove * 0.98f;
			currentLaserLinePosition = location + Vector2.Lerp(attack.laser.positionLineA, attack.laser.positionLineB, Utils.RandomRange(0f, 1f));

			while (true)
			{
				Vector2 position = tm.position;
				if ((currentLaserLinePosition.Value - position).magnitude < 0.1f)
				{
					states.SetState(StAttackLaserWaitForGun);
					break;
				}
				
				if (msgExhaustDestroy)
				{
					states.SetState(StExhaustMovePosition);
					break;
				}

				Vector2 offset = (currentLaserLinePosition.Value - position);
				Vector2 move = offset.normalized * (currentSpeedLaserMove - currentSpeedUpLaserMove) * Time.fixedDeltaTime;

				// Within 2 units the base speed is lerped down toward 20 percent in proportion to
				// the remaining distance.
				if (offset.magnitude < 2)
					currentSpeedLaserMove = Mathf.Lerp(attack.laser.speed * MIN_OX_SPEED_FREE_MOVE_ZONE, attack.laser.speed, offset.magnitude / 2);

				currentSpeedUpLaserMove *= 0.98f;

				offsetMove = move;
				yield return true;
			}
		}

		private IEnumerator<bool> StAttackLaserWaitForGun()
		{
			guns.showLaser = true;

			// Gives the guns time to show the laser before firing starts.
			float time = Time.time + attack.laser.waitTime;
			do { yield return true; } while (Time.time < time);

			states.SetState(StAttackLaserMoveBetween);
		}

		private IEnumerator<bool> StAttackLaserMoveBetween()
		{
			// Fires for a random duration while shuttling between the line ends, picking the first
			// end at random.
			guns.laserShot = true;

			float time = Time.time + Utils.RandomRange(attack.laser.timeAttackMin, attack.laser.timeAttackMax);
			if (Utils.RandomRange(0, 100) < 50)
				currentLaserLinePosition = (Vector2)transform.parent.position + freeMoveZone.position + attack.laser.positionLineA;
			else
				currentLaserLinePosition = (Vector2)transform.parent.position + freeMoveZone.position + attack.laser.positionLineB;

			bool firstAngleMove = true;
			float timeAngle = 0;
			// This local shadows the field of the same name, so FixedUpdate's tilt smoothing is
			// not affected by it.
			float currentAngleMove = -90;
			float currentAngleRight = Utils.RandomRange(attack.laser.angleMin, attack.laser.angleMax);
			float currentAngleSpeed = Utils.RandomRange(attack.laser.angleSpeedMin, attack.laser.angleSpeed);
			float currentAngleWaitUp = Utils.RandomRange(attack.laser.angleWaitUpMin, attack.laser.angleWaitUp);

			Vector2 location = (Vector2)transform.parent.position + freeMoveZone.position;
			Vector2 pointA = location + attack.laser.positionLineA;
			Vector2 pointB = location + attack.laser.positionLineB;

			currentSpeedLaserMove = attack.laser.speedAttack;

			do
			{
				if (msgExhaustDestroy)
					break;
				
				offsetMove = (currentLaserLinePosition.Value - (Vector2)tm.position).normalized * (currentSpeedLaserMove * Time.fixedDeltaTime);
				
				// On reaching either end within 0.1 the target switches to the other end.
				if ((pointA - (Vector2)tm.position).magnitude < 0.1f)
					currentLaserLinePosition = pointB;
				else if ((pointB - (Vector2)tm.position).magnitude < 0.1f)
					currentLaserLinePosition = pointA;

				if (firstAngleMove)
				{
					// The first sweep raises the angle from -90 toward 0; since rotation is
					// cos(angle) times currentAngleRight, the tilt grows from level to the full
					// right angle.
					currentAngleMove += Time.fixedDeltaTime * currentAngleSpeed;
					if (currentAngleMove > -1)
					{
						currentAngleMove = 0;
						firstAngleMove = false;
					}
				}
				else
				{
					timeAngle += Time.fixedDeltaTime * currentAngleSpeed;
					// PingPong over 180 + 2 * waitUp minus waitUp, clamped to 0..180, holds at
					// each extreme; with waitUp 20 the value rests at 0 for the first 20 units,
					// sweeps to 180 and rests for the last 20.
					currentAngleMove = Mathf.Clamp(Mathf.PingPong(timeAngle, 180 + currentAngleWaitUp * 2) - currentAngleWaitUp, 0, 180);

					// When the sweep passes just below 90 degrees the body is nearly level, so a
					// new swing amplitude is drawn there.
					var dis = 90 - currentAngleMove;
					if (dis > 0 && dis < 1)
						currentAngleRight = Utils.RandomRange(attack.laser.angleMin, attack.laser.angleMax);
				}
				// Sets rotation directly, overriding the physics rotation for this step.
				rb.rotation = Mathf.Cos(currentAngleMove * Mathf.Deg2Rad) * currentAngleRight;
				yield return true;
			}
			while (Time.time < time);

			states.SetState(StAttackLaserEnd);
		}

		private IEnumerator<bool> StAttackLaserEnd()
		{
			float dRotation = 0;
			do
			{
				offsetMove = offsetMove * STOP_MOVE_SLOW_RATIO;
				// The body rotation is damped back to level before the laser is turned off.
				rb.rotation = Mathf.SmoothDamp(rb.rotation, 0, ref dRotation, 0.5f);
				yield return true;
			}
			while (offsetMove.magnitude > 0.001f || Mathf.Abs(rb.rotation) > 0.01f);
			// Snaps both to exact zero so later states start level and still.
			offsetMove = Vector2.zero;
			rb.rotation = 0;
			guns.laserShot = false;
			guns.showLaser = false;

			if (msgExhaustDestroy)
				states.SetState(StExhaustMovePosition);
			else
				states.SetState(StRandomMove);
		}

		#region Ball Attack
		private IEnumerator<bool> StAttackEnergyBallsMoveToPointA()
		{
			// Same eased approach as the laser move: starts at 2 percent of speed and slows within
			// 2 units of the point.
			float currentSpeed = attack.energyBalls.speedToA;
			float currentSpeedUp = currentSpeed * 0.98f;
			Vector2 position = (Vector2)transform.parent.position + freeMoveZone.position;
			Vector2 pointA = position + attack.energyBalls.positionA;

			while (true)
			{
				position = tm.position;
				if ((pointA - position).magnitude < 0.1f)
				{
					states.SetState(StAttackEnergyBallsGunsActive);
					break;
				}

				if (msgExhaustDestroy)
				{
					states.SetState(StExhaustMovePosition);
					break;
				}

				Vector2 offset = (pointA - position);
				Vector2 move = offset.normalized * (currentSpeed - currentSpeedUp) * Time.fixedDeltaTime;

				if (offset.magnitude < 2)
					currentSpeed = Mathf.Lerp(attack.energyBalls.speedToA * MIN_OX_SPEED_FREE_MOVE_ZONE, attack.energyBalls.speedToA, offset.magnitude / 2);

				currentSpeedUp *= 0.98f;

				offsetMove = move;
				yield return true;
			}
		}

		private IEnumerator<bool> StAttackEnergyBallsGunsActive()
		{
			guns.showEnergyBalls = true;
			// Waits for the guns animation to report on before moving and shooting.
			do { yield return true; } while (!guns.isAnimGunsOn);

			states.SetState(StAttackEnergyBallsMoveToPointB);
		}

		private IEnumerator<bool> StAttackEnergyBallsMoveToPointB()
		{
			Vector2 position = (Vector2)transform.parent.position + freeMoveZone.position;
			Vector2 pointB = position + attack.energyBalls.positionB;

			// Moves at constant speed toward point B while shooting; this loop does not poll
			// msgExhaustDestroy.
			guns.energyBallsShot = true;
			while (true)
			{
				position = tm.position;
				if ((pointB - position).magnitude < 0.1f)
				{
					states.SetState(StAttackEnergyBallsEnd);
					break;
				}

				Vector2 offset = (pointB - position);
				Vector2 move = offset.normalized * attack.energyBalls.speed * Time.fixedDeltaTime;

				offsetMove = move;
				yield return true;
			}
		}

		protected IEnumerator<bool> StAttackEnergyBallsEnd()
		{
			guns.energyBallsShot = false;
			guns.showEnergyBalls = false;
			// Turns the guns off, waits for their off animation, then a fixed pause before
			// wandering again.
			do { yield return true; } while (!guns.isAnimGunsOff);

			float time = Time.time + attack.energyBalls.timeWaitEnd;
			do { yield return true; } while (Time.time < time);

			states.SetState(StRandomMove);
		}
		#endregion

		#region exhaust
		protected IEnumerator<bool> StExhaustMovePosition()
		{
			// Keeps the current local x and drops to the exhaust height relative to the free-move
			// zone origin.
			Vector2 location = (Vector2)transform.parent.position + freeMoveZone.position + new Vector2(tm.localPosition.x, exhaust.oyPosition);
			Vector2 move = Vector2.zero, offset = Vector2.zero;
			float currentSpeed = exhaust.speedMove;
			float currentSpeedUp = currentSpeed * 0.98f;
			animDown.SetBool("open", true);

			while (true)
			{
				Vector2 position = tm.position;

				// Only the y coordinate ends the move, so the boss stops once it is at or below
				// the target height.
				if (position.y <= location.y)
				{
					states.SetState(StExhaustWaitBottom);
					break;
				}

				offset = (location - position);
				// Eases in like the other moves but without slowing near the target.
				move = offset.normalized * (currentSpeed - currentSpeedUp) * Time.fixedDeltaTime;

				currentSpeedUp *= 0.98f;

				offsetMove = move;

				yield return true;
			}
		}

		protected IEnumerator<bool> StExhaustWaitBottom()
		{
			// While resting at the bottom the holders are checked each step; all destroyed ends
			// the fight.
			float time = Time.time + exhaust.waitBottomTime;

			do
			{
				if (holders.isDestroyAll)
				{
					states.SetState(StDestroyBoss);
					yield break;
				}
				yield return true;
			}
			while (Time.time < time);

			states.SetState(StExhaustActiveAgain);
		}

		protected IEnumerator<bool> StExhaustActiveAgain()
		{
			engine.OnExhausResurrection();
			engine.OnRestartFirstMove();
			// Clears the event so later states stop diverting into the exhaust sequence.
			msgExhaustDestroy = false;
			animDown.SetBool("open", false);
			engine.lockExhaust = false;

			float time = Time.time + exhaust.waitActiveTime;
			// The holders can still be finished during this wait as well.
			do
			{
				if (holders.isDestroyAll)
				{
					states.SetState(StDestroyBoss);
					yield break;
				}
				yield return true;
			}
			while (Time.time < time);

			states.SetState(StExhaustEnableEngine);
		}

		protected IEnumerator<bool> StExhaustEnableEngine()
		{
			engine.enabledEngine = true;
			// Runs the engine until its first movement, then switches it off again before
			// wandering.
			do { yield return true; } while (!engine.isFirstMove);
			engine.enabledEngine = false;

			states.SetState(StRandomMove);
		}

		#endregion

		#region STRATEGY LIFT UP
		protected IEnumerator<bool> StLiftUpToPosition()
		{
			// Picks a random x between xFrom and xTo at the fixed lift-up height, relative to the
			// free-move zone origin.
			Vector2 location = (Vector2)transform.parent.position + freeMoveZone.position +
				new Vector2(Utils.RandomRange(attack.liftUp.xFrom, attack.liftUp.xTo), attack.liftUp.oYPosition);
			Vector2 move = Vector2.zero, offset = Vector2.zero;
			float currentSpeed = attack.liftUp.speed;
			float currentSpeedUp = currentSpeed * 0.98f;

			while (true)
			{
				Vector2 position = tm.position;
				var distance = (position - location).magnitude;
				// Arrival needs 0.05, tighter than the 0.1 used by the laser and energy ball
				// moves.
				if (distance < 0.05f)
				{
					states.SetState(StLiftUpPrepareToAttack);
					break;
				}

				if (msgExhaustDestroy)
				{
					states.SetState(StExhaustMovePosition);
					break;
				}

				if (distance < 1)
					currentSpeed = Mathf.Lerp(attack.liftUp.speed * MIN_OX_SPEED_FREE_MOVE_ZONE, attack.liftUp.speed, offset.magnitude / 2);

				offset = (location - position);
				move = offset.normalized * (currentSpeed - currentSpeedUp) * Time.fixedDeltaTime;

				currentSpeedUp *= 0.98f;

				offsetMove = move;

				yield return true;
			}
		}

		protected IEnumerator<bool> StLiftUpPrepareToAttack()
		{
			// The lift-up is shown for a fixed time, then hidden; the state waits for the guns to
			// report it hidden.
			float time = Time.time + attack.liftUp.time;
			guns.showLiftUp = true;

			do { yield return true; } while (Time.time < time);

			guns.showLiftUp = false;

			do { yield return true; } while (!guns.isLiftUpHide);

			states.SetState(StRandomMove);
		}
		#endregion
		#region STRATEGY LASER SHOOT STOP ZONE
		protected IEnumerator<bool> StLaserShockToPosition()
		{
			Vector2 size = attack.laserShock.zone.size * 0.5f;
			// The zone's position is treated as its centre; a random point within half its size in
			// each axis becomes the target.
			Vector2 location = (Vector2)transform.parent.position + freeMoveZone.position + attack.laserShock.zone.position +
				new Vector2(Utils.RandomRange(-size.x, size.x), Utils.RandomRange(-size.y, size.y));
			Vector2 move = Vector2.zero, offset = Vector2.zero;
			float currentSpeed = attack.laserShock.speed;
			float currentSpeedUp = currentSpeed * 0.98f;

			while (true)
			{
				Vector2 position = tm.position;
				var distance = (position - location).magnitude;
				if (distance < 0.05f)
				{
					states.SetState(StLaserShockAttack);
					break;
				}

				if (msgExhaustDestroy)
				{
					states.SetState(StExhaustMovePosition);
					break;
				}

				if (distance < 1)
					currentSpeed = Mathf.Lerp(attack.laserShock.speed * MIN_OX_SPEED_FREE_MOVE_ZONE, attack.laserShock.speed, offset.magnitude / 2);

				offset = (location - position);
				move = offset.normalized * (currentSpeed - currentSpeedUp) * Time.fixedDeltaTime;

				currentSpeedUp *= 0.98f;

				offsetMove = move;

				yield return true;
			}
		}

		protected IEnumerator<bool> StLaserShockAttack()
		{
			guns.showLaserShock = true;
			// The hold time counts only from when the guns report the shock actually firing.
			do { yield return true; } while (!guns.isLaserShockActiveShot);

			// With timeTo 3 and timeToRandom 1 the attack holds between 2 and 4 seconds.
			float time = Time.time + attack.laserShock.timeTo + Utils.RandomRange(-attack.laserShock.timeToRandom, attack.laserShock.timeToRandom);
			do { yield return true; } while (Time.time < time);

			guns.showLaserShock = false;
			do { yield return true; } while (!guns.isLaserShockIdle);

			states.SetState(StRandomMove);
		}
		#endregion

		#region STRATEGY DEAD
		protected IEnumerator<bool> StDestroyBoss()
		{
			// Spawns the destruction prefab at the boss's pose, then deactivates the boss.
			Instantiate(destroyPrefab, tm.position, tm.rotation);

			gameObject.SetActive(false);

			// Yields forever so this state is never left.
			while (true)
				yield return true;
		}
		#endregion
		#endregion
	}
}
