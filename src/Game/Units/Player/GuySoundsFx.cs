/*
 * Plays the player's jump and fall sounds. Start sorts the inspector-configured sound units into
 * one list per SoundType. PlayFx picks a random unit from the list for the requested type, gives
 * the shared AudioSource a random pitch from that unit's range and plays its clip once at the FX
 * volume. PlayFx relies on the lists that Start builds.
 */
using UnityEngine;
using System;
using Calretro.Game.Sound;
using Calretro.Game.Inputs.MusicSound;
using System.Collections.Generic;

namespace Calretro.Game.Units.Player
{
    public class GuySoundsFx : MonoBehaviour
    {
        public enum SoundType
        {
            jump,
            jumpWithGun,
            fall,
            fallWithGun
        }

        [Serializable]
        public class AudioUnitGuy : AudioUnit
        {
            public SoundType type = SoundType.fall;
        }

        public AudioUnitGuy[] soundUnits;

        private AudioSource audioSource;
        /// <summary>
        /// Indexed by the SoundType ordinal, so its length of 4 must match the number of enum
        /// members.
        /// </summary>
        private List<AudioUnitGuy>[] clips = new List<AudioUnitGuy>[4];

        public void Awake()
        {
            this.audioSource = GetComponent<AudioSource>();
        }

        public void Start()
        {
            clips[(int)SoundType.jump] = new List<AudioUnitGuy>();
            clips[(int)SoundType.jumpWithGun] = new List<AudioUnitGuy>();
            clips[(int)SoundType.fall] = new List<AudioUnitGuy>();
            clips[(int)SoundType.fallWithGun] = new List<AudioUnitGuy>();

            foreach(AudioUnitGuy unit in this.soundUnits)
                clips[(int)unit.type].Add(unit);
        }

        public void PlayFx(SoundType type)
        {
            List<AudioUnitGuy> clipsForType = clips[(int)type];
            // A type with no configured units plays nothing.
            if (clipsForType.Count <= 0) return;

            AudioUnitGuy clip = clipsForType[Utils.RandomRange(0, clipsForType.Count - 1)];
            audioSource.pitch = Utils.RandomRange(clip.pinchMin, clip.pinchMax);
            audioSource.PlayOneShot(clip.clip, Preferency.instance.volumeFX);
        }
    }
}
