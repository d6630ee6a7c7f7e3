/*
 * Plays the AudioSource's own clip each time the object is re-enabled, but skips the first enable
 * that follows Awake. Volume both applies the FX volume from Preferency to the source and returns
 * it, so the source volume and the one-shot volume stay equal.
 */
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Sound
{
    public class SoundVolume : MonoBehaviour
    {
        AudioSource audioSource;
        public float pinchMin = 1f,
            pinchMax = 1f;

        /// <summary>
        /// Set in Awake and consumed by the first OnEnable, so a sound plays only on the second and
        /// later enables.
        /// </summary>
        bool firstLockSound;

        public void OnEnable()
        {
            Volume();
            // Unity calls Awake before the first OnEnable, so the flag is already true here on the
            // first activation.
            if (this.firstLockSound)
            {
                this.firstLockSound = false;
            }
            else
            {
                PlaySound();
            }
        }
		
        public void Awake()
        {
            this.firstLockSound = true;
            audioSource = GetComponent<AudioSource>();
            Volume();
        }
		
        float lastPitchValue;
        
        public void SetTimeScale(float val)
        {
            this.lastPitchValue = audioSource.pitch;
            audioSource.pitch = val;
        }

        public void ReturnToLastPitch()
        {
            audioSource.pitch = this.lastPitchValue;
        }
        
        public void PlaySound()
        {
            audioSource.PlayOneShot(audioSource.clip, Volume());
            audioSource.pitch = Utils.RandomRange(pinchMin, pinchMax);
        }

        float Volume()
        {
            // Without a Preferency instance the volume is 0, which silences the source instead of
            // failing.
            var val = SingleDontDestroy<Preferency>.instance != null ? SingleDontDestroy<Preferency>.instance.volumeFX : 0f;
            audioSource.volume = val;
            return val;
        }
    }
}
