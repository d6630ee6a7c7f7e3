/*
 * Player character. Each Update reads input, advances a coroutine state machine (start, idle,
 * jump, fall, climb, resurrect, shop, teleport, die) and picks an animation. FixedUpdate turns the
 * speeds the states leave in moveSpeed and jumpSpeed, plus any one-shot jumpVelocity, into the
 * body's velocity after a ground check. Input comes from a multiplayer Container when one is set,
 * and otherwise from the touch pad, every keyboard profile and the pad profile together. Hits pass
 * a helmet and blinking invulnerability before Die; the die state then reloads the level, respawns
 * at a free point in versus, or waits for a co-op revive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Calretro.Game.Camera;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Gui.Shop;
using Calretro.Game.Hit;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Respawn;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.SavePoint.Xml;
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Climb;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Player.Helmet;
using Calretro.Game.Units.Player.Property;
using Calretro.Game.Units.Player.Resurrect;
using Calretro.Game.Units.Player.Shoes;
using Calretro.Game.Units.Teleports;

namespace Calretro.Game.Units.Player
{
	public class Guy : UnitBase
	{
		/// <summary>
		/// Resource path of the PlayerProperty XML that Awake deserializes; every hold's speeds and
		/// jump values come from it.
		/// </summary>
		[Tooltip("PlayerProperty XML in Resources")]
		public string propertyName = "Player/player";
		public int id;
		/// <summary>
		/// Two probe points relative to the guy, plus a radius, all given to CheckGround in
		/// FixedUpdate.
		/// </summary>
		public Feet feet = new Feet(new Vector2(-0.25f, -0.5f), new Vector2(0.25f, -0.5f), 0.1f);
		/// <summary>
		/// Shown at the death spot for timeDie seconds by ShowDie; nothing is shown when null.
		/// </summary>
		public GameObject diePrefab;
		public float timeDie = 4f;
		[Tooltip("time from death to the level reload, or to the respawn in versus")]
		public float timeRespawn = 2f;
		/// <summary>
		/// blinkTime follows a revive and hitBlinkTime follows a helmet hit. Visibility flips every
		/// blinkFrameTime, so 2 s at 0.1 s is about 20 flips, and hits are ignored meanwhile.
		/// </summary>
		public float blinkTime = 2f;
		public float hitBlinkTime = 1f;
		public float blinkFrameTime = 0.1f;
		[Tooltip("how long it walks out of the shop")]
		public float shopExitTime = 0.5f;

		/// <summary>
		/// The current state coroutine; Update advances it only when it tests true.
		/// </summary>
		States state;
		Renderer render;
		Grenade grenade;
		Knife knife;
		Shoe shoe;
		GuySoundsFx sounds;
		/// <summary>
		/// climbLeft and climbRight stay null without a climb child; climb is the side picked in
		/// StFall and then used by StClimb.
		/// </summary>
		ClimbHold climbLeft, climbRight, climb;
		Coroutine blinking;
		/// <summary>
		/// moveSpeed and jumpSpeed are written by the states and read by FixedUpdate. gravityScale
		/// is the body's value from Awake, restored while in the air. lockMoveTime is the time
		/// until which movement is locked.
		/// </summary>
		float gravityScale, moveSpeed, jumpSpeed, jumpForce, lockMoveTime;
		/// <summary>
		/// isJumpPress is true only on the first frame jump is held; isThrown keeps an external
		/// push's horizontal speed until landing or new input.
		/// </summary>
		bool isJumpSustain, isJumpPress, isJumpHeld, isThrown, isShop, isShopExit, _isLockJump;
		Vector2 _jumpVelocity;
		/// <summary>
		/// cashCount is the last value sent to the HUD; cashCarried is added to this level's coins.
		/// </summary>
		int cashCount, cashCarried;

		public TwoManager mgGuns { get; private set; }
		public GuyAnim mgAnims { get; private set; }
		public HelmetsManager mgHelmet { get; private set; }
		public JetPack mgJet { get; private set; }
		public Resurrector mgResurrect { get; private set; }
		/// <summary>
		/// When set, input comes only from its control, the touch pad is ignored, and the game is
		/// treated as multiplayer.
		/// </summary>
		public Container mgMultiContainer { get; set; }
		public PlayerProperty Properties { get; private set; }

		/// <summary>
		/// Blocks horizontal input whose sign matches (int)oXLock: with a value of 1, input 1
		/// becomes 0 and input -1 passes.
		/// </summary>
		public SideDirect? oXLock { get; set; }
		public TeleBetweenLevels teleEnteredExit { get; set; }
		public TeleBetweenPoints teleEnteredCheckpoint { get; set; }
		/// <summary>
		/// While true, idle turns into the resurrect state, which ends when this goes false.
		/// </summary>
		public bool isTryResurrectSomeone { get; set; }
		public bool isDie { get; private set; }
		public bool isBlinking { get; private set; }
		public bool IsStillJump { get; private set; }

		/// <summary>
		/// Also requires zero horizontal speed, so walking in the idle state does not count as
		/// idle.
		/// </summary>
		public bool isIdle { get { return state == StIdle && moveSpeed == 0f; } }
		public bool isStIdleOrRes { get { return isIdle || state == StResurrect; } }
		public bool IsClimb { get { return state == StClimb; } }
		public bool isStuffBoots { get { return shoe.IsActive; } }
		public bool isStuffGrenade { get { return grenade.isActive && grenade.isThrowCount; } }
		public bool isStuffHelmet { get { return mgHelmet.IsActive; } }

		#region Input

		public bool IsControlFire { get { return !isControlLock && IsInput(pc => pc.IsShoot, vPad != null && vPad.isShoot); } }
		/// <summary>
		/// Unlike fire and throw, jump still reads in the shop while alive.
		/// </summary>
		public bool IsControlJump { get { return (!isControlLock || isShop && !isDie) && IsInput(pc => pc.IsJump, vPad != null && vPad.isJump); } }
		public bool IsControlThrow { get { return !isControlLock && IsInput(pc => pc.IsThrow, vPad != null && vPad.isThrow); } }
		/// <summary>
		/// Up and down ignore the control lock.
		/// </summary>
		public bool IsControlUp { get { return IsInput(pc => pc.IsUp, vPad != null && vPad.isUp); } }
		public bool IsControlDown { get { return IsInput(pc => pc.IsDown, vPad != null && vPad.isDown); } }
		// the touch pad's "down" is its throw button
		public bool IsControlDownBesideVPad { get { return IsInput(pc => pc.IsDown, false); } }

		/// <summary>
		/// Sums the touch pad, every keyboard profile and the pad profile, then clamps: keyboard -1
		/// with pad 1 gives 0, and keyboard 1 with pad 0.7 gives 1. A container's direction is
		/// returned as is.
		/// </summary>
		public Vector3 ControlHorizontal
		{
			get
			{
				if (mgMultiContainer != null)
					return mgMultiContainer.control.HorizontalDirection;

				float x = vPad != null ? vPad.horizontalDirection.x : 0f;
				InputControl ic = InputControl.instance;
				if (ic != null)
				{
					foreach (PropertyControl pc in ic.keyboardAll)
						x += pc.HorizontalDirection.x;
					if (ic.joypad)
						x += ic.joypad.HorizontalDirection.x;
				}
				return Vector3.right * Mathf.Clamp(x, -1f, 1f);
			}
		}

		VControl vPad { get { return mgMultiContainer == null ? VControl.instance : null; } }

		/// <summary>
		/// While dead, in the shop or entering a teleport, fire and throw are off and IsStateChange
		/// leaves the current state.
		/// </summary>
		bool isControlLock { get { return isDie || isShop || teleEnteredExit != null || teleEnteredCheckpoint != null; } }

		/// <summary>
		/// OnTriggsMoveLock(0.5) at time 10 blocks movement, and jumps from idle or climb, until
		/// 10.5.
		/// </summary>
		bool isMoveLock { get { return Time.time < lockMoveTime; } }

		Vector3 MoveInput
		{
			get
			{
				if (isMoveLock)
					return Vector3.zero;
				Vector3 h = ControlHorizontal;
				if (oXLock.HasValue && h.x * (int)oXLock.Value > 0f)
					h.x = 0f;
				return h;
			}
		}

		/// <summary>
		/// isVPad short-circuits to true; with a container, only its control is asked.
		/// </summary>
		bool IsInput(Func<PropertyControl, bool> key, bool isVPad)
		{
			if (mgMultiContainer != null)
				return key(mgMultiContainer.control);

			InputControl ic = InputControl.instance;
			return isVPad || (ic != null && (ic.keyboardAll.Exists(pc => key(pc)) || (ic.joypad && key(ic.joypad))));
		}

		#endregion

		#region UnitBase

		/// <summary>
		/// Directions with zero x are ignored, so the guy keeps facing his last side while
		/// standing.
		/// </summary>
		public override Vector3 Direction
		{
			get { return base.Direction; }
			set
			{
				if (value.x != 0f)
					base.Direction = value;
			}
		}

		public override Vector2 jumpVelocity
		{
			// Reading consumes the value: FixedUpdate reads it once, and later reads give zero
			// until it is set again.
			get
			{
				Vector2 v = _jumpVelocity;
				_jumpVelocity = Vector2.zero;
				return v;
			}
			set
			{
				_jumpVelocity = value;
				// A positive y sets isJumped, which FixedUpdate clears once nothing drives the guy
				// upward.
				if (value.y > 0f)
					isJumped = true;
			}
		}

		// a spring locks the jump while the guy stands on it
		public override bool isLockJump
		{
			get
			{
				// The lock is dropped whenever _lift is null, so it holds only while _lift is set.
				if (_lift == null)
					_isLockJump = false;
				return _isLockJump;
			}
			set { _isLockJump = value; }
		}

		/// <summary>
		/// Needs fire input, at least one active gun, and the guy not climbing.
		/// </summary>
		public override bool isShoots { get { return IsControlFire && mgGuns.anyActiveCount > 0 && !IsClimb; } }

		public override void OnHit(HitMessage hitMsg)
		{
			// Hits are ignored while dead or blinking, which gives invulnerability after a revive
			// or a helmet hit.
			if (isDie || isBlinking)
				return;

			// The helmet takes the hit in place of death.
			if (mgHelmet.IsActive)
			{
				mgHelmet.OnHit();
				Blink(hitBlinkTime);
			}
			else
				Die(hitMsg);
		}

		/// <summary>
		/// Kills even through a helmet or blinking.
		/// </summary>
		public override void OnInstancKill(HitMessage hitMsg)
		{
			if (!isDie)
				Die(hitMsg);
		}

		#endregion

		#region Messages

		public void OnBoxHitMe()
		{
			// No ParentSender is set, so nobody is credited with the kill.
			OnHit(new HitMessage().SetHit(HitType.Crush).SetSpeed(Vector2.down));
		}

		public bool OnTakeShoes()
		{
			shoe.IsActive = true;
			return true;
		}

		public bool OnTakeGrenades()
		{
			// Refused only when grenades are active and the count has already reached throwCount.
			if (grenade.isActive && grenade.currentThrowCount >= grenade.throwCount)
				return false;
			grenade.OnTakeGreanades();
			return true;
		}

		public bool OnTakeHelmet()
		{
			// A helmet already worn refuses a new one; otherwise a random one is chosen.
			if (mgHelmet.IsActive)
				return false;
			mgHelmet.Active = mgHelmet.FindRandom;
			return true;
		}

		// this guy's shot, knife or boots killed that one
		public void OnBulletHItSomething(Guy shotGuy)
		{
			// Called on the killer with the victim as argument, and only versus counts kills.
			// Reaching the maximum locks all multiplayer control and shows the winner.
			if (!isVersus)
				return;

			GUIMPlayer player = mpPlayer;
			player.killsCounter++;
			if (player.isKillsMax)
			{
				MultiPlayerControl.isLock = true;
				GUIMPManager.instance.OnShowWinner();
			}
		}

		public void OnCoOpResurrect(Vector3 position)
		{
			if (isDie)
				Revive(position);
		}

		/// <summary>
		/// Restores a saved guy: position, each gun with a non-empty name, helmet, shoes, and a jet
		/// taken from the BoxJetPack nearest the saved jet position with its fuel. Grenades wait
		/// one frame in TakeGrenades.
		/// </summary>
		public void OnResulection(Vector2 position, DataGuyProperty guyData, int grenades)
		{
			tform.position = position;
			if (!string.IsNullOrEmpty(guyData.gunA))
				mgGuns.ActiveGunNameA = guyData.gunA;
			if (!string.IsNullOrEmpty(guyData.gunB))
				mgGuns.ActiveGunNameB = guyData.gunB;
			if (!string.IsNullOrEmpty(guyData.gunBig))
				mgGuns.ActiveGunNameBig = guyData.gunBig;
			if (guyData.isHelmet)
				mgHelmet.Active = mgHelmet.FindRandom;
			if (guyData.isShoes)
				shoe.IsActive = true;
			if (guyData.isJet)
			{
				BoxJetPack box = FindObjectsOfType<BoxJetPack>().OrderBy(b => Vector2.Distance(b.transform.position, guyData.jetBoxPos)).FirstOrDefault();
				if (box != null)
					box.OnTrigger(GetComponent<Collider2D>(), guyData.jetCount);
			}
			StartCoroutine(TakeGrenades(grenades));
		}

		public DataGuyProperty data
		{
			get
			{
				// Snapshot for saving; the jet position is zero when no jet is worn.
				BoxJetPack jet = mgJet.GetJet;
				return new DataGuyProperty(mgGuns.ActiveGunNameA, mgGuns.ActiveGunNameB, mgGuns.ActiveGunNameBig, jet != null, mgHelmet.IsActive, shoe.IsActive,
					mgJet.fuelCount, jet != null ? (Vector2)jet.transform.position : Vector2.zero, name, id);
			}
		}

		public void OnShopIn()
		{
			isShop = true;
		}

		public void OnShopButtonExit()
		{
			isShopExit = true;
		}

		/// <summary>
		/// Adds to the current time, so a later, shorter lock can cut an earlier one short.
		/// </summary>
		public void OnTriggsMoveLock(float time)
		{
			lockMoveTime = Time.time + time;
		}

		#endregion

		#region Monobehaviour

		public override void Awake()
		{
			base.Awake();
			// Cached before anything changes the body's gravity, since FixedUpdate and Revive
			// restore this value.
			gravityScale = body.gravityScale;
			render = GetComponent<Renderer>();
			mgAnims = GetComponent<GuyAnim>();
			mgGuns = GetComponentInChildren<TwoManager>();
			mgHelmet = GetComponentInChildren<HelmetsManager>();
			mgJet = GetComponentInChildren<JetPack>();
			mgResurrect = GetComponentInChildren<Resurrector>();
			grenade = GetComponentInChildren<Grenade>();
			knife = GetComponentInChildren<Knife>();
			shoe = GetComponentInChildren<Shoe>();
			sounds = GetComponent<GuySoundsFx>();

			// Climb holds need a child named climb; without it the guy never grabs ledges.
			Transform climbs = tform.Find("climb");
			if (climbs != null)
			{
				climbLeft = ClimbHold.BuildLeft(climbs, this);
				climbRight = ClimbHold.BuildRight(climbs, this);
			}

			Properties = new XmlSerializer(typeof(PlayerProperty)).Deserialize(new StringReader(Resources.Load<TextAsset>(propertyName).text)) as PlayerProperty;
			// Starts with the empty hold; StStart switches to a gun hold if a gun is already
			// active.
			Properties.SelectProperty = PlayerProperty.HOLD_NAME_NOTHING;
			Properties.ChangeProperty += mgAnims.ReportWhenProfChange;
			// Each animation change is passed on to the guns, helmet and jet.
			mgAnims.ChangeAnimEvet += mgGuns.SetAnim;
			mgAnims.ChangeAnimEvet += mgHelmet.SetAnim;
			mgAnims.ChangeAnimEvet += mgJet.SetAnim;
		}

		public override void Start()
		{
			base.Start();
			state = new States(StStart, true);
			// co-op: the cash brought from the level before, shown by the co-op HUD
			if (mgMultiContainer != null && GUIManager.instance is GUI.CoOp.GameUI.UIPlayersManager)
				cashCarried = ((GUI.CoOp.GameUI.UIPlayersManager)GUIManager.instance).cashCount;
			// In single play, -1 forces the first Update to send the cash; in multiplayer it
			// starts at the current value, so only changes are sent.
			cashCount = mgMultiContainer == null ? -1 : Cash;

			if (GUIManager.instance != null)
				GUIManager.instance.GuySayHello(this);
			if (CameraLookPlayer.instance != null)
				CameraLookPlayer.instance.OnNewPlayerAdd(this);
			if (isVersus)
			{
				mpPlayer.playerId = id;
				mpPlayer.gameObject.SetActive(true);
			}
		}

		public void Update()
		{
			bool jump = IsControlJump;
			// Example: jump held for three frames gives isJumpPress true, false, false. It is
			// computed before the state runs, so states see this frame's press.
			isJumpPress = jump && !isJumpHeld;
			isJumpHeld = jump;

			if (state)
				state.Update();

			SetAnim();

			int cash = Cash;
			if (cash != cashCount && GUIManager.instance != null)
				GUIManager.instance.SetCachCount(this, cashCount = cash);
		}

		public void FixedUpdate()
		{
			// Die has already stopped the body and switched off gravity.
			if (isDie)
				return;

			if (IsClimb)
			{
				IsGrounded = false;
				// No gravity and zero velocity keep him fixed on the ledge.
				body.gravityScale = 0f;
				velocity = Vector2.zero;
				return;
			}

			// Reading jumpVelocity here consumes it for this step.
			Vector2 v = velocity, bend = Vector2.zero, jv = jumpVelocity;
			// isJumped is cleared only when no sustained jump, no upward speed and no new push
			// remain.
			if (isJumped && jumpSpeed <= 0f && v.y <= 0f && jv.y <= .01f)
				isJumped = false;

			IsGrounded = CheckGround(tform.position, feet.leftPosition, feet.rightPosition, feet.radius, Mathf.Abs(moveSpeed), ref bend);
			// While grounded, gravity is off and the vertical speed is zeroed; in the air, the
			// cached scale applies.
			body.gravityScale = IsGrounded ? 0f : gravityScale;
			if (IsGrounded)
			{
				v.y = 0f;
				isThrown = false;
			}

			// After a push, x keeps the push's speed until there is input or he lands.
			if (!isThrown || moveSpeed != 0f)
				v.x = moveSpeed;
			// When CheckGround returns a bend direction, the speed is applied along it: bend (0.8,
			// 0.6) at speed 5 gives (4, 3).
			if (IsGrounded && moveSpeed != 0f && bend != Vector2.zero)
				v = bend * Mathf.Abs(moveSpeed);
			// A sustained jump sets the vertical speed on every step.
			if (jumpSpeed > 0f)
				v.y = jumpSpeed;
			// A push overrides everything: jv (3, 8) sets velocity (3, 8) and isThrown, so x stays
			// 3 without input until landing.
			if (jv.y > .01f)
			{
				v = jv;
				isThrown = true;
			}
			velocity = v;
		}

		#endregion

		#region Helpers

		bool isVersus { get { return mgMultiContainer != null && GUIMPManager.instance != null; } }

		/// <summary>
		/// Valid only when isVersus holds; indexed by the container's player number.
		/// </summary>
		GUIMPlayer mpPlayer { get { return GUIMPManager.instance[mgMultiContainer.playerNumber]; } }

		/// <summary>
		/// Example: 5 coins in this level and 12 carried shows 17.
		/// </summary>
		int Cash { get { return (MapManager.instance != null ? MapManager.instance.currentCollectedCoins : 0) + cashCarried; } }

		PropertyJump jumpProperty { get { return Properties.CurrentProperty.jump; } }

		bool Visible
		{
			get { return render != null && render.enabled; }
			set
			{
				if (render != null)
					render.enabled = value;
			}
		}

		void Move()
		{
			float x = MoveInput.x;
			if (x != 0f)
				Direction = Vector3.right * x;
			// Example: input -0.5 with speedMove 4 gives speed -2 and faces left.
			moveSpeed = x * Properties.CurrentProperty.speedMove;
		}

		void PlayFx(GuySoundsFx.SoundType type, GuySoundsFx.SoundType withGun)
		{
			if (sounds != null)
				sounds.PlayFx(mgGuns.anyActiveCount > 0 ? withGun : type);
		}

		void StartJump(float force, bool isSustain)
		{
			jumpForce = force;
			isJumpSustain = isSustain;
			// StJump reads jumpForce and isJumpSustain when it starts, so they are set first.
			state.SetState(StJump);
		}

		// a state left for death, a teleport or the shop
		bool IsStateChange()
		{
			// Priority is death, then a teleport, then the shop; any of them also ends a jump in
			// progress.
			if (isDie)
				state.SetState(StDie);
			else if (teleEnteredExit != null || teleEnteredCheckpoint != null)
				state.SetState(StTele);
			else if (isShop)
				state.SetState(StShop);
			else
				return false;

			jumpSpeed = 0f;
			IsStillJump = false;
			return true;
		}

		void SetAnim()
		{
			// Priority runs from knife down to idle; the animator is called only on a change, and
			// never while dead.
			GuyAnim.States anim = knife.isAttack ? GuyAnim.States.knife : grenade.isThrow ? GuyAnim.States.grenade : IsClimb ? GuyAnim.States.climbHold
				: state == StJump ? GuyAnim.States.jump : !IsGrounded ? GuyAnim.States.fall : moveSpeed != 0f ? GuyAnim.States.move : GuyAnim.States.idle;
			if (isDie || mgAnims.CurrentState == anim)
				return;

			switch (anim)
			{
			case GuyAnim.States.knife: mgAnims.SetAnimKnife(); break;
			case GuyAnim.States.grenade: mgAnims.SetAnimGrenade(); break;
			case GuyAnim.States.climbHold: mgAnims.SetAnimClimbHold(); break;
			case GuyAnim.States.jump: mgAnims.SetAnimJump(); break;
			case GuyAnim.States.fall: mgAnims.SetAnimFall(); break;
			case GuyAnim.States.move: mgAnims.SetAnimMove(); break;
			default: mgAnims.SetAnimIdle(); break;
			}
		}

		void Die(HitMessage hitMsg)
		{
			isDie = true;
			// Only another Guy is credited; a guy killed by his own shot is not.
			Guy killer = hitMsg != null && hitMsg.ParentSender != null ? hitMsg.ParentSender.GetComponent<Guy>() : null;
			if (killer != null && killer != this)
				killer.OnBulletHItSomething(this);
			if (isVersus)
				mpPlayer.deathCounter++;

			// Guns, helmet, shoes and jet are dropped before the guy is hidden.
			mgGuns.OnThrowAll();
			mgHelmet.OnHit();
			if (shoe.IsActive)
				shoe.IsActive = false;
			if (mgJet.GetJet != null)
				mgJet.wantThrowJet = true;

			IsActive = false;
			// Collisions are off and the body is stopped, so the hidden body stays in place.
			enabledAllCollisions = false;
			body.velocity = Vector2.zero;
			body.gravityScale = 0f;
			Visible = false;
			// Started on PoolManager.Instance, which must exist, so the effect runs on the pool's
			// object rather than this one.
			if (diePrefab != null)
				PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefab, tform.position, Quaternion.identity, timeDie, hitMsg)));

			if (GUIManager.instance != null)
				GUIManager.instance.GuyDie(this);
			if (CameraLookPlayer.instance != null)
				CameraLookPlayer.instance.OnRemovePlayer(this);
		}

		void Revive(Vector3 position)
		{
			tform.position = position;
			// Once isDie is false, the die state's wait ends and the guy returns to idle.
			isDie = false;
			OnResurrection();
			body.velocity = Vector2.zero;
			body.gravityScale = gravityScale;
			Visible = true;
			// The blink gives blinkTime of hit immunity after coming back.
			Blink(blinkTime);
			if (CameraLookPlayer.instance != null)
				CameraLookPlayer.instance.OnAddPlayer(this);
		}

		void Blink(float time)
		{
			// A new blink replaces the running one instead of stacking.
			if (blinking != null)
				StopCoroutine(blinking);
			blinking = StartCoroutine(Blinking(time));
		}

		IEnumerator Blinking(float time)
		{
			isBlinking = true;
			// Stops early if the guy dies.
			for (float end = Time.time + time; Time.time < end && !isDie; )
			{
				Visible = !Visible;
				yield return new WaitForSeconds(blinkFrameTime);
			}
			// Ends visible unless dead, whatever the last flip left.
			Visible = !isDie;
			isBlinking = false;
			blinking = null;
		}

		// after Grenade.Start, which empties the count
		IEnumerator TakeGrenades(int count)
		{
			// Waits one frame.
			yield return null;
			if (count > 0)
				grenade.OnTakeGrenades(count);
		}

		#endregion

		#region States

		/// <summary>
		/// A big gun hold wins over the second gun, which wins over the first; idle starts one
		/// frame later.
		/// </summary>
		IEnumerator<bool> StStart()
		{
			// a gun given at the start (GunsManager.firstActiveGunIndex) sets the hold
			if (Properties.IsNothing && mgGuns.anyActiveCount > 0)
				Properties.SelectProperty = mgGuns.ActiveGunNameBig != null ? PlayerProperty.HOLD_NAME_SUPER_GUN
					: mgGuns.ActiveGunNameB != null ? PlayerProperty.HOLD_NAME_GUN_SECOND : PlayerProperty.HOLD_NAME_GUN;
			yield return true;
			state.SetState(StIdle);
		}

		IEnumerator<bool> StIdle()
		{
			while (true)
			{
				// Order matters: a state change beats falling, which beats jumping, which beats
				// resurrecting.
				if (IsStateChange())
					yield break;
				if (!IsGrounded)
				{
					state.SetState(StFall);
					break;
				}
				// Needs a fresh press, no move lock and no spring lock.
				if (isJumpPress && !isMoveLock && !isLockJump)
				{
					StartJump(jumpProperty.force, true);
					break;
				}
				if (isTryResurrectSomeone)
				{
					state.SetState(StResurrect);
					break;
				}
				Move();
				yield return true;
			}
		}

		IEnumerator<bool> StResurrect()
		{
			// Stands still until isTryResurrectSomeone goes false.
			moveSpeed = 0f;
			while (isTryResurrectSomeone)
			{
				if (IsStateChange())
					yield break;
				yield return true;
			}
			state.SetState(StIdle);
		}

		IEnumerator<bool> StJump()
		{
			// The latest time a held jump keeps pushing.
			float time = Time.time + jumpProperty.maxTime;
			PlayFx(GuySoundsFx.SoundType.jump, GuySoundsFx.SoundType.jumpWithGun);
			isJumped = true;
			IsStillJump = true;
			// Sets the launch speed at once and keeps the horizontal speed.
			velocity = new Vector2(body.velocity.x, jumpForce);
			jumpSpeed = isJumpSustain ? jumpForce : 0f;
			do
			{
				if (IsStateChange())
					yield break;
				// A jet restarts the jump with the jet force.
				if (mgJet.IsJet)
				{
					StartJump(jumpProperty.jetJump, true);
					yield break;
				}
				Move();
				yield return true;
			}
			while (isJumpSustain && IsControlJump && Time.time < time && !mgHelmet.isHitSomething);

			// Holding ends when jump is released, maxTime passes or the helmet hits something; an
			// unsustained jump runs its loop only once.
			jumpSpeed = 0f;
			IsStillJump = false;
			state.SetState(StFall);
		}

		IEnumerator<bool> StFall()
		{
			while (true)
			{
				if (IsStateChange())
					yield break;
				Move();
				// Landing is checked first; shoes and ledges are checked only while moving down.
				if (IsGrounded)
				{
					PlayFx(GuySoundsFx.SoundType.fall, GuySoundsFx.SoundType.fallWithGun);
					state.SetState(StIdle);
					break;
				}
				if (mgJet.IsJet)
				{
					StartJump(jumpProperty.jetJump, true);
					break;
				}
				if (body.velocity.y < 0f)
				{
					if (shoe.IsActive && shoe.IsHitSomething())
					{
						// Shoes bounce with their own height and sustain rule.
						StartJump(shoe.oyHight, shoe.isJumpMore);
						break;
					}
					// Checks the ledge on the facing side; holding down prevents the grab.
					climb = Direction.x < 0f ? climbLeft : climbRight;
					if (climb != null && !IsControlDown && climb.IsHold(tform.position))
					{
						state.SetState(StClimb);
						break;
					}
				}
				yield return true;
			}
		}

		IEnumerator<bool> StClimb()
		{
			moveSpeed = 0f;
			isThrown = false;
			// Snaps to the grip position.
			tform.position = climb.GetHoldPosition(tform.position);
			float time = Time.time + Properties.CurrentProperty.timeStayOnGrip;
			while (true)
			{
				if (IsStateChange())
				{
					// Leaving the grip for death, a teleport or the shop releases the hold first.
					climb.Throw(this);
					yield break;
				}
				// holds at least timeStayOnGrip, then jumps up or lets go
				if (Time.time > time && isJumpPress && !isMoveLock)
				{
					climb.Jump(this);
					// The jump off a ledge uses edgeGrip and is not sustained.
					StartJump(jumpProperty.edgeGrip, false);
					break;
				}
				if (Time.time > time && IsControlDown)
				{
					climb.Throw(this);
					state.SetState(StFall);
					break;
				}
				yield return true;
			}
		}

		IEnumerator<bool> StShop()
		{
			moveSpeed = 0f;
			// Stands until the exit button is pressed or the guy dies.
			while (!isShopExit && !isDie)
				yield return true;

			// walks out of the shop
			isShopExit = false;
			// Walks out in the direction he faces; a dead guy stays still.
			moveSpeed = isDie ? 0f : Direction.x * Properties.CurrentProperty.speedMove;
			for (float time = Time.time + shopExitTime; Time.time < time && !isDie; )
				yield return true;

			moveSpeed = 0f;
			isShop = false;
			// Tells the shop UI he has left before switching state.
			UIShopManager.instance.OnGuyOutShop(this);
			state.SetState(isDie ? StDie : StIdle);
		}

		IEnumerator<bool> StTele()
		{
			while (!isDie && (teleEnteredExit != null || teleEnteredCheckpoint != null))
			{
				// level exit: walks out as the exit says
				if (teleEnteredExit != null)
					Direction = Vector3.right * (int)teleEnteredExit.fadeGuyDirect;
				// Checkpoint teleports keep him still.
				moveSpeed = teleEnteredExit != null ? Direction.x * Properties.CurrentProperty.speedMove : 0f;
				yield return true;
			}
			moveSpeed = 0f;
			state.SetState(isDie ? StDie : StIdle);
		}

		IEnumerator<bool> StDie()
		{
			moveSpeed = 0f;
			// Waits timeRespawn in every mode.
			for (float time = Time.time + timeRespawn; Time.time < time; )
				yield return true;

			// Single play fades out, then reloads the level.
			if (mgMultiContainer == null)
			{
				Animator fade = GUIManager.instance != null ? GUIManager.instance.FadeStart() : null;
				if (fade != null)
				{
					fade.SetBool("Guy_Die", true);
					// Waits for the fade animator to reach Fade_wait before loading.
					while (!fade.GetCurrentAnimatorStateInfo(0).IsName("Fade_wait"))
						yield return true;
				}
				FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
				// Keeps this state running so no other state starts before the load.
				while (true)
					yield return true;
			}

			if (isVersus)
			{
				RespawnPoint point;
				// Tries again each frame until a point is free, then faces that point's direction.
				while ((point = Respawn.Respawn.instance.RandomPoint()) == null)
					yield return true;
				Direction = point.direction;
				Revive(point.position);
			}

			// co-op: waits for a cloner (OnCoOpResurrect)
			while (isDie)
				yield return true;
			// After a versus revive isDie is already false, so this goes straight to idle.
			state.SetState(StIdle);
		}

		#endregion
	}
}
