/*
 * Runs the player's jetpack as a state machine of coroutines ticked from Update. It is idle with
 * the sprite hidden until a box supplies fuel, active while grounded, jet while airborne, and
 * throw when fuel runs out or a throw is requested. Fuel comes from the BoxJetPack assigned
 * through GetJet; each jet spends one unit through the IsJet setter, and the GUI hears of each
 * fuel change when it exists. Throwing launches a pooled jetpack, clears GetJet and returns to
 * idle. Update keeps the pack on the side of the player opposite the facing direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Sound;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Anim;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Gui;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;

namespace Calretro.Game.Units.Player
{
    public class JetPack : MonoBehaviour
    {
        public AudioClip catchSound;
        private SpriteRenderer sprite;
        public float throwedLiveTime = 7.5f;
        private Guy guy;
        private Transform smokePosition;
        private States state;
        private AudioSource source;
        private BoxJetPack _jetPackBox;
        private bool _isJet;
        private int _fuelCount;
        private AnimMoveSprite spriteAnim;

        public bool IsJet
        {
            // Read-and-reset flag. Setting it to any value spends one fuel unit.
            get { bool returnedValue = _isJet; _isJet = false; return returnedValue; }
            set { this.fuelCount--; _isJet = value; }
        }

		public bool isNoRespawn
		{
			get; set;
		}

        public BoxJetPack GetJet
        {
            get { return _jetPackBox; }
            set
            {
                // Releasing a box calls OnCloseAgain on it unless it was marked no-respawn, then
                // clears that mark.
                if (_jetPackBox != null)
                {
					if(!isNoRespawn)
						this._jetPackBox.OnCloseAgain();
                    this._jetPackBox = null;
					this.isNoRespawn = false;
                }

                this._jetPackBox = value;

                // A new box supplies the fuel, cancels any pending throw and passes on its
                // no-respawn mark. Assigning null sets fuel to 0.
                if (_jetPackBox != null)
                {
                    this.fuelCount = this._jetPackBox.fuelCount;
                    this.wantThrowJet = false;
					this.isNoRespawn = this._jetPackBox.isNoRespawn;
                }
                else this.fuelCount = 0;
            }
        }

        public bool IsActive { get { return state != StateIdle; } }

		public int fuelCount
		{
            get { return _fuelCount; }
            set
            {
                _fuelCount = value;
                if (GUIManager.instance != null)
                    GUIManager.instance.SetFuelCount(guy, this._fuelCount);
            }
		}
		private bool IsGetJet { get { return fuelCount > 0; } }
		public bool wantThrowJet { get; set; }

        public void Awake()
        {
			this.guy = this.transform.parent.GetComponent<Guy>();
            smokePosition = transform.Find("point_smoke");
            sprite = transform.Find("i_jetpack").GetComponent<SpriteRenderer>();
			this.wantThrowJet = false;
			this.isNoRespawn = false;
            source = GetComponent<AudioSource>();
            this.state = new States(this.StateIdle, true);

            // The optional animated sprite is initialised here with default idle on. SetAnim later
            // copies the guy's clip onto it.
            this.spriteAnim = transform.GetComponent<AnimMoveSprite>();
            if (this.spriteAnim != null)
            {
                this.spriteAnim.isDefoultIdle = true;
                this.spriteAnim.Awake();
            }
        }
        
        public void Update()
        {
            if (this.state) this.state.Update();

            var localPositon = transform.localPosition;
            // Facing left (x < 0) puts the pack at positive local x, and facing right puts it at
            // negative local x. StateThrow reads this sign for the throw direction and spin.
            localPositon.x = this.guy.Direction.x < 0 
                ? Mathf.Abs(localPositon.x) 
                : -Mathf.Abs(localPositon.x);
            transform.localPosition = localPositon;
        }

        public void SetAnim(Guy guy)
        {
            if (this.spriteAnim != null)
                this.spriteAnim.SetAnimationClipAndTime(guy.mgAnims.CurrentClipName, guy.mgAnims.CurrentClipTime, guy.mgAnims.CurrentClipIndex);
        }

        private IEnumerator Smoke()
        {
            // StartCoroutine runs this up to its first yield at once. The smoke is therefore
            // pulled while GetJet is still set, before a following StateThrow clears it.
            var smoke = PoolManager.Instance.Pull(this.GetJet.smoke, smokePosition.position, Quaternion.identity);
            smoke.GetComponent<FxFollow>().someObject = this.transform;
            smoke.GetComponent<FxFollow>().offsetPosition = smokePosition.localPosition;
            yield return new WaitForSeconds(2f);
            PoolManager.Instance.Push(smoke);
        }

        #region States
        protected virtual IEnumerator<bool> StateIdle()
        {
            sprite.enabled = false;

            while (true)
            {
				if(this.IsGetJet)
				{
					this.state.SetState(this.StateActive);
					break;
				}
                yield return true;
            }
            // Runs once, right after the switch to StateActive, so the catch sound plays when fuel
            // arrives.
            if(this.catchSound != null) this.source.PlayOneShot(this.catchSound, Preferency.instance.volumeFX);
        }

        protected virtual IEnumerator<bool> StateActive()
        {
            sprite.enabled = true;
            while (true)
            {
                // Checks run in priority order: teleport, no fuel, climbing, airborne, then a
                // throw request.
                if (this.guy.teleEnteredCheckpoint != null || this.guy.teleEnteredExit != null)
                {
                    this.state.SetState(this.StTeleport);
                    break;
                }

                if (!this.IsGetJet) 
                {
                    this.state.SetState(this.StateThrow);
                    break;
                }

                if (guy.IsClimb)
                {
                    this.state.SetState(this.StGuyWasClimb);
                    break;
                }

                if (!this.guy.IsGrounded)
                {
                    this.state.SetState(this.StateJet);
                    break;
                }

                if (this.wantThrowJet){
                    this.state.SetState(this.StateThrow);
                    break;
                }

				yield return true;
            }
        }

        protected virtual IEnumerator<bool> StGuyWasClimb()
        {
            do
                yield return true;
            while (guy.IsClimb);

            // After climbing ends, the pack waits 0.2 s more before it becomes active again.
            var time = Time.time + 0.2f;
            do
                yield return true;
            while (Time.time < time);

            this.state.SetState(this.StateActive);
        }

        protected virtual IEnumerator<bool> StTeleport()
        {
            do
                yield return true;
            while (this.guy.teleEnteredCheckpoint != null || this.guy.teleEnteredExit != null);

            this.state.SetState(this.StateActive);
        }

        protected virtual IEnumerator<bool> StateJet()
        {
            // Waits first for the jump control to be released, so the press that left the ground
            // does not fire the jet.
            do
                yield return true;
            while (this.guy.IsControlJump);

            while (true)
            {
                if (this.guy.teleEnteredCheckpoint != null || this.guy.teleEnteredExit != null)
                {
                    this.state.SetState(this.StTeleport);
                    break;
                }

                if (this.guy.IsGrounded)
                {
                    this.state.SetState(this.StateActive);
                    break;
                }

                if (this.wantThrowJet)
                {
                    this.state.SetState(this.StateThrow);
                    yield break;
                }

                if (this.guy.IsClimb)
                {
                    this.state.SetState(this.StGuyWasClimb);
                    yield break;
                }

                // A later press fires the jet. Example: a box with fuelCount 3 allows three jets,
                // going 3 to 2 to 1 to 0. After the third jet no fuel remains and the pack is
                // thrown.
                if (this.guy.IsControlJump)
                {
                    this.IsJet = true;
                    this.StartCoroutine(this.Smoke());

					if(!this.IsGetJet) 
					{
						this.state.SetState(this.StateThrow);
					}
					else
					{
						this.state.SetState(this.StateActive);
					}
                    break;
                }

                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StateThrow()
        {
            GameObject throwJet = null;
			// Retries each frame until the pool returns an object.
			do{
                throwJet = PoolManager.Instance.Pull(this.GetJet.throwJet, this.transform.position, Quaternion.identity);
				yield return true;
			} while (throwJet == null);

			var bodyJet = throwJet.GetComponent<Rigidbody2D>();
			bodyJet.position = transform.position;
			// Example: local x -0.3 (facing right) and jetThrow 5 give velocity (-1.5, 5) and
			// angular velocity +500.
			bodyJet.velocity = new Vector2(transform.localPosition.x, 1) * this.guy.Properties.CurrentProperty.jump.jetThrow;
			bodyJet.angularVelocity = (transform.localPosition.x < 0 ? 1f : -1f) * 250f * 2;
			bodyJet.WakeUp();

			// Clearing GetJet sets fuel to 0 and releases the box, so StateIdle waits for a new
			// box.
			this.GetJet = null;
			yield return true;
            this.state.SetState(this.StateIdle);
        }
        #endregion
    }
}
