// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine, not rebuilt): no sound is made, but a source
// keeps its settings and knows whether its clip (or a one-shot) is still playing. As in Unity, the audio clock is
// real time (Time.unscaledTime): Time.timeScale does not slow it; pitch does.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>Unity's way to make a clip from code; the host uses it for the game's clips (lengthSamples / frequency = seconds).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour, IEngineComponent
    {
        // Playback of the clip: started at audio time `start` (minus what was already heard), or frozen at `pausedAt`.
        bool playing, paused;
        float start, pausedAt = -1, oneShotsEnd = -1;
        int playedBy;   // instance id of the source that started it (an Instantiate'd copy starts silent)

        public AudioClip clip { get; set; }
        float vol = 1f;
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        float Rate { get { return Math.Abs(pitch) < 1e-4f ? 1e-4f : Math.Abs(pitch); } }
        void Claim() { if (playedBy != GetInstanceID()) { playing = paused = false; oneShotsEnd = -1; playedBy = GetInstanceID(); } }

        public bool isPlaying
        {
            get
            {
                Claim();
                if (!isActiveAndEnabled || paused) return false;
                if (oneShotsEnd >= 0 && Time.unscaledTime < oneShotsEnd) return true;
                return playing && clip != null && (loop || time < clip.length);
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                Claim();
                if (!playing || clip == null) return 0f;
                float t = ((paused ? pausedAt : Time.unscaledTime) - start) * Rate;
                return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length);
            }
            set { Claim(); if (playing) start = (paused ? pausedAt : Time.unscaledTime) - value / Rate; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            Claim();
            if (clip == null) return;
            playing = true; paused = false; start = Time.unscaledTime;
        }
        public void Stop() { Claim(); playing = paused = false; oneShotsEnd = -1; }
        public void Pause()
        {
            Claim();
            if (paused) return;
            paused = true; pausedAt = Time.unscaledTime;
        }
        public void UnPause()
        {
            Claim();
            if (!paused) return;
            paused = false;
            float d = Time.unscaledTime - pausedAt;
            start += d;
            if (oneShotsEnd >= 0) oneShotsEnd += d;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Claim();
            oneShotsEnd = Math.Max(oneShotsEnd, Time.unscaledTime + clip.length / Rate);
        }

        void IEngineComponent.OnActive(bool active)
        {
            if (!active) { Stop(); return; }
            if (playOnAwake && clip != null && !isPlaying) Play();
        }
    }
}
