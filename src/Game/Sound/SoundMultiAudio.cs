/*
 * AudioUnit pairs a clip with a pitch range. Each PlaySound picks one unit at random, sets the
 * source pitch within that unit's range and plays the clip one-shot at the FX volume held by the
 * Preferency singleton. Awake caches the AudioSource that every other method uses, and Unity runs
 * Awake before OnEnable, so the cached source is ready when playOnEnabled triggers. SetTimeScale
 * and ReturnToLastPitch save and restore the pitch around a temporary change.
 */
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Sound
{
    [System.Serializable]
    public class AudioUnit
    {
        public AudioClip clip;

        public float pinchMin = 1f,
            pinchMax = 1f;
    }
    
    public class SoundMultiAudio : MonoBehaviour
    {
        public AudioUnit[] clips;
        public bool playOnEnabled;

        private AudioSource audioSource;
        public void OnEnable()
        {
            if (this.playOnEnabled)
            {
                PlaySound();
            }
        }

        public void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void PlaySound()
        {
            // An empty clips array plays nothing.
            if (clips.Length > 0)
            {
                AudioUnit unit = clips[Utils.RandomRange(0, clips.Length - 1)];
                audioSource.pitch = Utils.RandomRange(unit.pinchMin, unit.pinchMax);
                audioSource.PlayOneShot(unit.clip, SingleDontDestroy<Preferency>.instance.volumeFX);			
            }
        }

        float lastPitchValue;

        public void SetTimeScale(float val)
        {
            // Only one pitch is saved. Calling SetTimeScale twice before ReturnToLastPitch
            // overwrites the original with the first scaled value.
            this.lastPitchValue = audioSource.pitch;
            audioSource.pitch = val;
        }

        public void ReturnToLastPitch()
        {
            audioSource.pitch = this.lastPitchValue;
        }
    }
}
