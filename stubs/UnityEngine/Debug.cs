// Stand-in for UnityEngine.Debug (Unity engine, not rebuilt): logs print to the console; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; the host may point it elsewhere.</summary>
        public static Action<string> Output = s => Console.WriteLine(s);
        /// <summary>
        /// Fixed at true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Output(message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Output("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Output("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Output("Exception: " + e); }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the ray or line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void Break() { }
    }
}
