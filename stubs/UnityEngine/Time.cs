// Stand-in for UnityEngine.Time (Unity engine, not rebuilt): scaled and unscaled clocks driven by the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, frameDelta, fixedTimeValue;
        static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get { return inFixed ? fixedTimeValue : frameTime; } }
        public static float fixedTime { get { return fixedTimeValue; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In this stub the value only moves when the host begins a frame, unlike Unity, where it
        /// reads the real clock and keeps advancing within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return frameTime; } }
        public static int frameCount { get; private set; }

        internal static void ResetClock()
        {
            frameTime = frameDelta = fixedTimeValue = 0; inFixed = false;
            timeScale = 1f; fixedDeltaTime = 0.02f; unscaledTime = unscaledDeltaTime = 0; frameCount = 0;
        }
        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            frameDelta = dt * timeScale; frameTime += frameDelta;
        }
        internal static void BeginFixed() { fixedTimeValue += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
    }
}
