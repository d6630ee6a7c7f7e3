/*
 * Plays randomized enemy sound effects through the AudioSource on the same object. Awake caches
 * that source, and Start sorts the inspector-assigned audios into lists by SoundType. PlayFx then
 * picks a random entry of the requested type, sets a random pitch and plays the clip at the global
 * effects volume, so Start must run first.
 */
using System;
using System.Collections.Generic;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
    public class EnemySoundFX : MonoBehaviour
    {
        public enum SoundType
        {
            attack,
        }

        public AudioEnemy[] audios;
        
        /// <summary>
        /// Indexed by the integer value of SoundType; Start creates index 0 and adds each entry
        /// from audios by its type.
        /// </summary>
        List<AudioEnemy>[] clips = new List<AudioEnemy>[4];
        AudioSource audioSource;

        [Serializable]
        public class AudioEnemy : Calretro.Game.Sound.AudioUnit
        {
            public SoundType type;
        }
        
        public void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void Start()
        {
            clips[0] = new List<AudioEnemy>();
            foreach (var audio in audios)
            {
                clips[(int)audio.type].Add(audio);
            }
        }

        public void PlayFx(SoundType type)
        {
            // An empty list for this type makes the call play nothing.
            List<AudioEnemy> currentList = clips[(int) type];
            int clipsCount = currentList.Count;
            if (clipsCount > 0)
            {
                int clip = Utils.RandomRange(0, clipsCount - 1);

                var audio = currentList[clip];
                // Pitch is re-randomized on every play within the chosen entry's own range, and
                // PlayOneShot lets overlapping effects share one AudioSource.
                audioSource.pitch = Utils.RandomRange(audio.pinchMin, audio.pinchMax);
                audioSource.PlayOneShot(audio.clip, Preferency.instance.volumeFX);
            }
        }
    }
}
