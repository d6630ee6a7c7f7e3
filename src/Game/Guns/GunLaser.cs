/*
 * Continuous laser gun. While the holder shoots, it redraws the beam from the active side part
 * every frame, hides the previous side when the facing changes, and still fires a bullet every
 * repeatTime seconds. The fire sound loops through a coroutine from the first shooting frame until
 * shooting stops. The side parts place and toggle three child effects (fxStart, fxStop, fxEnd)
 * through OnFxPosition. The hit mask comes from the NormalBullet on the bullet prefab.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Game.Guns
{
    public class GunLaser : Gun
    {
        protected GunDirectionPart lastDirectionPart;

        public float distanceRay = 2f;
        protected bool showLaserBeam;

        public int layerMask { get; protected set; }

        /// <summary>
        /// Calls Awake to rebuild the side references in the editor, then, only when a holder is
        /// set, draws a horizontal ray of length distanceRay from the first shoot point toward the
        /// facing side.
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            Awake();
            var currentDirectionPart = directionPart;
            if (currentDirectionPart != null && unitArms != null) {
                Gizmos.color = Color.white;
                Gizmos.DrawRay(currentDirectionPart.shotPointFirst, (unitArms.Direction.x < 0? Vector3.left:Vector3.right) * distanceRay);
            }
        }

        #region fx
        protected GameObject fxLaserStart;
        protected GameObject fxLaserStop;
        protected GameObject fxLaserEndNoHit;
        protected bool isSoundLoop;
        protected Coroutine soundLoop;
        
        public void OnFxPosition(Vector3 fxPosStart, Vector3 fxPosStop, Vector3 fxPosEnd, bool fxShowStart, bool fxShowStop, bool fxShowEnd)
        {
            fxLaserStart.SetActive(fxShowStart);
            fxLaserStop.SetActive(fxShowStop);
            fxLaserEndNoHit.SetActive(fxShowEnd);
            fxLaserStart.transform.position = fxPosStart;
            fxLaserStop.transform.position = fxPosStop;
            fxLaserEndNoHit.transform.position = fxPosEnd;
        }
            
        #endregion

        #region events

        public void OnLaserHide()
        {
            directionPart.OnHideLaser(this);
        }

        public void OnLaserHideAll()
        {
            gunLeftSide.OnHideLaser(this);
            gunRightSide.OnHideLaser(this);
        }

        protected void OnLaserShow()
        {
            directionPart.OnDrawLaser(this);
        }

        #endregion

        #region native
        /// <summary>
        /// InitFx runs the base Awake first, so the sides and sound lists exist before the mask is
        /// read from the prefab's NormalBullet layers.
        /// </summary>
        public override void Awake()
        {
            InitFx();
            var normalBullet = bullet.GetComponent<Bullets.NormalBullet>();
            layerMask = LayersManager.GetLayerMask(normalBullet.layers);
        }

        public override void Update()
        {
            if (alwaysShoot || (unitArms != null && unitArms.isShoots)) {
                var currentDirectionPart = directionPart;
                // When the facing flips, the beam on the previously used side is hidden so only
                // one beam shows.
                if (currentDirectionPart != lastDirectionPart && lastDirectionPart != null) {
                    lastDirectionPart.OnHideLaser(this);
                }

                currentDirectionPart.OnDrawLaser(this);
                lastDirectionPart = currentDirectionPart;
                   
                if (Time.time > currentWaitTime) {
                    currentWaitTime = Time.time + repeatTime;
                    DirectionPartShot(currentDirectionPart);
                }

                // The looping fire sound starts once per burst, since DirectionPartShot here plays
                // no sound per shot.
                if (!showLaserBeam) {
                    showLaserBeam = true;
                    PlaySound(GunLaser.SoundType.fire);
                }
            } else {
                // While not shooting, the beam is hidden on the current and last side every frame,
                // but the sound is stopped only on the change from shooting.
                directionPart.OnHideLaser(this);

                if (lastDirectionPart != null) {
                    lastDirectionPart.OnHideLaser(this);
                }

                if (showLaserBeam) { 
                    showLaserBeam = false;
                    PlaySoundStop();
                }
            }
        }

        protected virtual void InitFx()
        {
            base.Awake();
            fxLaserStart = transform.Find("fxStart").gameObject;
            fxLaserStop = transform.Find("fxStop").gameObject;
            fxLaserEndNoHit = transform.Find("fxEnd").gameObject;

            // fxEnd keeps its scene state until the first OnFxPosition call.
            fxLaserStart.SetActive(false);
            fxLaserStop.SetActive(false);
        }

        #endregion

        protected override void DirectionPartShot(GunDirectionPart currentDirectionPart)
        {
            currentDirectionPart.Shoot(bullet, bulletShell, randomlyShoot, rotateBullet, this);
        }

        protected override void PlaySound(SoundType soundType)
        {
            // Fire starts a looping coroutine; catch and throw use the base one-shot behaviour.
            if (soundType == SoundType.fire) {
                var soundsUnit = unitSounds[(int)soundType];
                if (soundsUnit.Count > 0) {
                    var soundUnit = soundsUnit[Utils.RandomRange(0, soundsUnit.Count - 1)];
                    soundLoop = StartCoroutine(PlaySoundLoop(soundUnit));

                }
            } else {
                base.PlaySound(soundType);
            }
        }

        protected virtual IEnumerator PlaySoundLoop(SoundUnitGun soundGun)
        {
            if (soundGun == null || soundGun.clip == null) {
                yield break;
            }
            isSoundLoop = true;
            // The pitch is drawn once per loop, not once per repeat.
            source.pitch = Utils.RandomRange(soundGun.pinchMin, soundGun.pinchMax);

            do
            {
                source.PlayOneShot(soundGun.clip, SingleDontDestroy<Inputs.MusicSound.Preferency>.instance.volumeFX);
                // Waiting 99% of the clip length overlaps plays slightly; a 2 s clip repeats every
                // 1.98 s.
                yield return new WaitForSeconds(soundGun.clip.length * 0.99f);

            } while(isSoundLoop);
        }

        protected override void PlaySoundStop()
        {
            // Clears the loop flag, stops the coroutine and then the AudioSource, which cuts off
            // the clip that is playing.
            isSoundLoop = false;
            if (soundLoop != null) StopCoroutine(soundLoop);
            base.PlaySoundStop();
        }
    }
}
