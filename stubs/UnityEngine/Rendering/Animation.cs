// Stand-in for Unity's legacy Animation component and AnimationClip (Unity engine, not rebuilt): nothing moves, but
// a clip plays for its length of game time (or for good if it loops) and plays by itself when its object turns on.
namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Starts true here; in Unity a clip made at run time starts non-legacy and an Animation
        /// won't play it.
        /// </summary>
        public bool legacy { get; set; } = true;

        /// <summary>The host's way to make a clip (Unity builds clips from assets): its name, length in seconds and wrap mode.</summary>
        public static AnimationClip Create(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            return new AnimationClip { name = name, length = length, wrapMode = wrapMode };
        }
    }

    public sealed class Animation : Behaviour, IEngineComponent
    {
        bool playing;
        float start;
        int playedBy;   // instance id of the component that started it (an Instantiate'd copy starts still)

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        bool Loops { get { var w = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }

        public bool isPlaying
        {
            get { return playing && playedBy == GetInstanceID() && clip != null && isActiveAndEnabled && (Loops || Time.time - start < clip.length); }
        }

        public bool Play()
        {
            if (clip == null || !isActiveAndEnabled) return false;
            playing = true; start = Time.time; playedBy = GetInstanceID();
            return true;
        }
        public void Stop() { playing = false; }

        void IEngineComponent.OnActive(bool active)
        {
            if (!active) Stop();
            else if (playAutomatically && !isPlaying) Play();
        }
    }
}
