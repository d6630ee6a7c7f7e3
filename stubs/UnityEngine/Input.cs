// Stand-in for UnityEngine.Input and the OnGUI Event (Unity engine, not rebuilt). The host presses and releases
// keys and named buttons, sets axes, touches and joystick names; Down/Up hold for the frame in which they changed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<string> heldB = new HashSet<string>(), downB = new HashSet<string>(), upB = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touches = new List<Touch>();
        static string[] joysticks = new string[0];

        // The host's door (no such members in Unity).
        public static void Press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        public static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        public static void PressButton(string name) { if (heldB.Add(name)) downB.Add(name); }
        public static void ReleaseButton(string name) { if (heldB.Remove(name)) upB.Add(name); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetJoystickNames(params string[] names) { joysticks = names; }
        public static void SetTouches(params Vector2[] positions) { touches.Clear(); for (int i = 0; i < positions.Length; i++) touches.Add(new Touch { fingerId = i, position = positions[i] }); }
        internal static IEnumerable<KeyCode> KeysDownThisFrame() { return down.ToArray(); }
        internal static void EndFrame() { down.Clear(); up.Clear(); downB.Clear(); upB.Clear(); }
        internal static void ResetState() { held.Clear(); EndFrame(); heldB.Clear(); axes.Clear(); touches.Clear(); joysticks = new string[0]; }

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetButton(string name) { return heldB.Contains(name); }
        public static bool GetButtonDown(string name) { return downB.Contains(name); }
        public static bool GetButtonUp(string name) { return upB.Contains(name); }
        /// <summary>
        /// An axis that was never set reads 0 here, and GetAxisRaw returns the same stored value;
        /// Unity throws for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
        public static bool anyKey { get { return held.Count > 0 || heldB.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0 || downB.Count > 0; } }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get; set; }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        keyDown = 4, keyUp = 5, repaint = 7, layout = 8 }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type;
        public KeyCode keyCode;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        /// <summary>
        /// A used event becomes Layout here; Unity sets its type to EventType.Used, which this enum
        /// lacks.
        /// </summary>
        public void Use() { type = EventType.Layout; }
    }
}
