/*
 * Handles the player's knife stab as a state machine ticked every Update. A start step reads
 * whether the knife is unlocked. Idle then waits for fire while no gun is active and the guy is
 * not climbing. Stab strikes during a frame window of the guy's "attack" clip, and stab-end waits
 * for fire to be released. A strike sends OnHit with a deathtouch HitMessage to each collider in a
 * circle on the facing side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Calretro.Game.State;
using Calretro.Game.Hit;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Sound;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Units.Player
{
    public class Knife : MonoBehaviour
    {
        [Serializable]
        public class AnimationHit
        {
            public int start;
            public int end;
        }

        States states;
        private Transform hitPointLeft;
        private Transform hitPointRight;
        private int layers;
        public int powerHit = 1;
        public float energyHit = 2f;
        public float hitRaidus = 0.25f;
        public AnimationHit animHit;
        public string[] layersHit;
        public AudioClip hitSound;
        private AudioSource source;

        public bool isActive { get; set; }
        public bool isAttack { get { return states == StStab; } }
        private Guy guy;

        public void OnDrawGizmos()
        {
            // The points are looked up on each draw, so the gizmos show even without Awake having
            // run.
            var hitPointLeft = transform.Find("left");
            var hitPointRight = transform.Find("right");
            
            Gizmos.color = Color.red;
            if (hitPointLeft != null) 
                Gizmos.DrawWireSphere(hitPointLeft.position, this.hitRaidus);
            if (hitPointRight != null)
                Gizmos.DrawWireSphere(hitPointRight.position, this.hitRaidus);
        }

        public void Awake()
        {
            this.hitPointLeft = transform.Find("left");
            this.hitPointRight = transform.Find("right");
            this.layers = LayersManager.GetLayerMask(this.layersHit);
            this.isActive = false;
            this.source = GetComponent<AudioSource>();
        }

        public void Start()
        {
            guy = transform.parent.GetComponent<Guy>();
            states = new States(StStart, true);
        }

        public void Update()
        {
            states.Update();
        }

        /// <summary>
        /// Проверка на столкновение с врагом
        /// </summary>
        /// <returns></returns>
        private bool TryHit()
        {
            GameObject guy = this.guy.gameObject;
            // Facing left uses the left point; zero or positive x uses the right one.
            Transform HitPoint = this.guy.Direction.x < 0 ? this.hitPointLeft : this.hitPointRight;

            Collider2D[] results = Physics2D.OverlapCircleAll(HitPoint.position, this.hitRaidus, this.layers);

            bool result = false;

            // The guy's own collider is skipped. Any other collider counts as a hit even without
            // an OnHit receiver, because DontRequireReceiver suppresses the missing-method error.
            for (int i = 0, end = results.Length; i < end; i++)
                if (results[i] != null && results[i].gameObject != guy)
                {
                    result = true;
                    results[i].SendMessage("OnHit", new HitMessage(this.guy.Direction.normalized, HitPoint.position, this.powerHit, this.guy.gameObject, this.energyHit, HitType.Deathtouch)
                        .SetParentSender(this.guy.gameObject), SendMessageOptions.DontRequireReceiver);
                }
            
            return result;
        }

        #region States

        private IEnumerator<bool> StStart()
        {
			// Without an UnlockKnifeAndGrenade instance, isActive keeps its current value.
			if(UnlockKnifeAndGrenade.instance != null)
				isActive = UnlockKnifeAndGrenade.instance.isKnife;
            yield return true;
            // The switch to idle happens on the following tick, after one yield.
            states.SetState(StIdle);
        }
        
        /// <summary>
        /// Монитерит, когда пора ударить
        /// </summary>
        /// <returns></returns>
        private IEnumerator<bool> StIdle()
        {
            // The knife works only with no gun active (anyActiveCount below 1). Dying leads
            // through StStabEnd, so idle resumes only after the guy is alive and fire is released.
            TwoManager gunsManager = this.guy.mgGuns;
            while (true)
            {
                // Если умерли, то выходим в конец
                if (this.guy.isDie)
                {
                    this.states.SetState(this.StStabEnd);
                    break;
                }

                // Если можно ударить и мы нажали огь, то воткнуть нож
                if (this.isActive && gunsManager.anyActiveCount < 1 && this.guy.IsControlFire && !this.guy.IsClimb)
                {
					this.states.SetState(this.StStab);
                    break;
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StStab()
        {
            // The sound plays once on entry, whether or not anything is struck.
            if (this.hitSound != null)
                this.source.PlayOneShot(this.hitSound, Preferency.instance.volumeFX);

            // oneHit stops further TryHit calls once one succeeds. Example: with animHit start 2
            // and end 4, frames 2, 3 and 4 each try until something is hit.
            bool oneHit = false;
			while (true)
			{
				// Если у нас в руках оружие
                if (!this.guy.Properties.IsNothing)
				{
					states.SetState(StStabEnd);
					break;
				}

                // если конец проигрывания анимации, то выходим обратно
				if(this.guy.mgAnims.CurrentClipName == "attack" && this.guy.mgAnims.isEndAnimation)
				{
					// Ends when the "attack" clip, which GuyAnim.SetAnimKnife restarts at time
					// zero, reports its end. On any other clip the stab only waits.
					states.SetState(StStabEnd);
					break;
				}

                // Смотрим, дошла ли анимация до удара или нет
                int currentAnimationCage = this.guy.mgAnims.CurrentClipIndex;

                // Нож вонзился в тело противника!
                if (!oneHit && this.guy.mgAnims.CurrentClipName == "attack" && currentAnimationCage >= this.animHit.start && currentAnimationCage <= this.animHit.end)
                    if (TryHit())
                        oneHit = true;

				yield return true;
			}
        }

        private IEnumerator<bool> StStabEnd()
        {
            // Holding fire keeps the knife here, so one press gives one stab.
            while (this.guy.isDie || this.guy.IsControlFire)
                yield return true;

            states.SetState(StIdle);
        }

        #endregion
    }
}
