// The host's part of the Unity stand-in (no such class exists in Unity): what Unity's player does around the
// scripts. It keeps the world, runs frames (fixed steps and physics, Update, coroutines, invokes, LateUpdate,
// OnGUI, deferred destroys, scene loads), loads scenes through builders the host registers, and is the door
// for the host's keys, buttons, axes and joystick names (see Input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static bool building;
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pendingScene;
        internal static string currentScene = "";
        internal static int currentSceneIndex;
        static float fixedAccum;

        /// <summary>Every exception a script threw inside a message, coroutine or invoke (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Seconds of unscaled time one frame lasts.</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Forgets the whole world: objects, scenes, time, input, saved prefs stay on disk.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            Objects.Clear(); Behaviours.Clear(); destroys.Clear(); Errors.Clear();
            sceneNames.Clear(); builders.Clear();
            pendingScene = null; currentScene = ""; currentSceneIndex = 0; fixedAccum = 0;
            building = false;
            Time.ResetClock();
            Input.ResetState();
            PlayerPrefs.Forget();
            Steamworks.SteamAPI.ResetStandIn();
            ResetHooks?.Invoke();
        }
        internal static event Action ResetHooks;
        internal static event Action<float> PhysicsStep;

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            builders[name] = build;
        }
        internal static bool HasScene(string name) { return builders.ContainsKey(name); }
        internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }
        internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }

        /// <summary>Builds objects as a scene's content: their Awake/OnEnable run once the action has set them up.</summary>
        public static void Build(Action build)
        {
            bool was = building;
            building = true;
            try { build(); } finally { building = was; }
            if (!was) ActivatePending();
        }

        static void ActivatePending()
        {
            foreach (var go in Objects.ToArray())
                if (go.pending && go.transform.parent == null && !go.destroyed) go.Activate();
        }

        /// <summary>Loads a scene now, as the player does for the first scene.</summary>
        public static void LoadScene(string name)
        {
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder registered.");
            foreach (var go in Objects.ToArray())
                if (go.transform.parent == null && !go.keep && !go.destroyed) DestroyNow(go);
            currentScene = name;
            currentSceneIndex = sceneNames.IndexOf(name);
            Build(builders[name]);
            foreach (var mb in Behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnLevelWasLoaded", currentSceneIndex);
        }
        internal static void LoadSceneLater(string name) { pendingScene = name; }

        public static void Frame()
        {
            // Each frame is given the fixed length FrameTime, whereas Unity measures the real time
            // the previous frame took.
            Time.BeginFrame(FrameTime);
            RunStarts();
            fixedAccum += Time.deltaTime;
            while (Time.timeScale > 0 && fixedAccum >= Time.fixedDeltaTime * 0.999f)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.BeginFixed();
                ForAll("FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
                StepCoroutines(true);
                Time.EndFixed();
                RunStarts();
            }
            RunStarts();
            ForAll("Update");
            RunInvokes();
            StepCoroutines(false);
            Animator.Tick(Time.deltaTime);
            ForAll("LateUpdate");
            RunGui();
            Steamworks.SteamAPI.RunCallbacks();
            RunDestroys();
            Input.EndFrame();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
        }
        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunSeconds(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameTime)); }
        /// <summary>Runs frames until the condition holds or the frame count runs out; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        static void RunStarts()
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                // an object destroyed in its Awake gets no Start
                if (destroys.Any(d => d.Value < 0 && (d.Key == mb || d.Key == mb.go))) continue;
                mb.started = true;
                var r = Call(mb, "Start", null);
                if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
            }
        }

        static void ForAll(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message, null);
        }

        static void RunInvokes()
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb.destroyed || !mb.go.activeInHierarchy || mb.invokes.Count == 0) continue;
                foreach (var inv in mb.invokes.ToArray())
                {
                    if (Time.time < inv.Value[0]) continue;
                    if (inv.Value[1] >= 0) inv.Value[0] += Math.Max(inv.Value[1], 0.0001f); else mb.invokes.Remove(inv);
                    Call(mb, inv.Key, null);
                }
            }
        }

        static void StepCoroutines(bool fixedStep)
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb.destroyed || mb.coroutines.Count == 0) continue;
                foreach (var c in mb.coroutines.ToArray())
                {
                    if (c.done) { mb.coroutines.Remove(c); continue; }
                    try { if (!c.Step(fixedStep)) mb.coroutines.Remove(c); }
                    catch (Exception e) { c.done = true; mb.coroutines.Remove(c); Report(e); }
                }
            }
        }

        static void RunGui()
        {
            var keys = Input.KeysDownThisFrame();
            // OnGUI gets one KeyDown event for each key pressed this frame, then one Repaint.
            // Unity also sends a Layout event before each event, plus mouse and key-up events, and
            // none of those happen here.
            if (!Behaviours.Any(b => FindMethod(b.GetType(), "OnGUI") != null)) return;
            foreach (var k in keys)
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = k };
                ForAll("OnGUI");
            }
            Event.current = new Event { type = EventType.Repaint };
            ForAll("OnGUI");
        }

        internal static void DestroyLater(Object o, float delay)
        {
            destroys.Add(new KeyValuePair<Object, float>(o, delay > 0 ? Time.time + delay : -1));
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.Value >= 0 && Time.time < d.Value) continue;
                destroys.Remove(d);
                if (!d.Key.destroyed) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go.activeInHierarchy && !go.pending) Disable(go);
                var all = Hierarchy(go).ToList();
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) DestroyComponent(c, false);
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in all) { g.destroyed = true; Objects.Remove(g); }
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, true);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool disable)
        {
            if (c is MonoBehaviour mb)
            {
                if (disable && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy", null);
                Behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var c in root.transform.children.ToArray())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        internal static void Enable(GameObject go)
        {
            if (!go.activeInHierarchy || go.pending) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                EnableComponent(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (go.activeInHierarchy) Enable(child.gameObject);
        }

        internal static void EnableComponent(Component c)
        {
            if (c.destroyed) return;
            if (!(c is MonoBehaviour mb)) { (c as IEngineComponent)?.OnActive(true); return; }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Behaviours.Add(mb);
                Call(mb, "Awake", null);
            }
            if (!mb.enableCalled && mb.isActiveAndEnabled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void Disable(GameObject go)
        {
            foreach (var g in Hierarchy(go).ToArray())
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
                    }
                    else (c as IEngineComponent)?.OnActive(false);
                }
        }

        internal static void DisableComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
            else (c as IEngineComponent)?.OnActive(false);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            return Invoke(mb, m, arg);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            try
            {
                if (ps.Length == 0) return m.Invoke(mb, null);
                if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return null;
                return m.Invoke(mb, new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // SendMessage and the physics messages: every script of the object that has the method gets it.
        internal static bool Send(GameObject go, string name, object arg, bool includeDisabled)
        {
            bool got = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || (!includeDisabled && !mb.enabled)) continue;
                var m = FindMethod(mb.GetType(), name);
                if (m == null) continue;
                got = true;
                var r = Invoke(mb, m, arg);
                if (r is IEnumerator e && name.StartsWith("On") && m.ReturnType == typeof(IEnumerator)) mb.StartCoroutine(e);
            }
            return got;
        }
    }

    // Engine components (colliders, bodies, renderers...) that care when their object turns on or off.
    internal interface IEngineComponent { void OnActive(bool active); }
}
