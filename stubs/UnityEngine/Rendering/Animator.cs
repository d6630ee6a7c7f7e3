// Stand-in for UnityEngine.Animator and its state/parameter types (Unity engine, not rebuilt). Unity takes states and
// transitions from the controller asset; here the host gives each Animator a small table instead (SetStateTable,
// AddTimedTransition, AddParameter) and the scripts' IsName questions are answered from it. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        internal float Default { get { return type == AnimatorControllerParameterType.Float ? defaultFloat : type == AnimatorControllerParameterType.Int ? defaultInt : defaultBool ? 1f : 0f; } }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        readonly float time, stateLength;
        internal AnimatorStateInfo(string state, float time, float length) { this.state = state; this.time = time; stateLength = length; }
        /// <summary>True for the state's name, also written as "Base Layer.name".</summary>
        public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
        public float normalizedTime { get { return stateLength > 0 ? time / stateLength : 0f; } }
        public float length { get { return stateLength; } }
    }

    public sealed class Animator : Behaviour, IEngineComponent
    {
        // The host's table: the stand-in for the controller asset, shared with Instantiate'd copies as the asset is.
        sealed class Controller
        {
            public string first = "";
            public (string parameter, object value, string state)[] rules = new (string, object, string)[0];
            public readonly List<(string from, float seconds, string to)> timed = new List<(string, float, string)>();
            public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        }

        static readonly List<Animator> live = new List<Animator>();
        static Animator() { Engine.ResetHooks += () => live.Clear(); }
        public Animator() { live.Add(this); }

        Controller controller;
        // Runtime state, reset when the object turns off (as Unity does) and in an Instantiate'd copy.
        int stateOf;   // instance id of the animator this state belongs to
        List<AnimatorControllerParameter> pars;
        Dictionary<string, float> values, seen;
        string state;
        float stateTime;

        public float speed { get; set; } = 1f;
        /// <summary>UnscaledTime keeps the animator going while Time.timeScale is 0 (pause menus use it in Unity).</summary>
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return isActiveAndEnabled; } }

        // ---- the host's door (no such members in Unity) ----

        /// <summary>
        /// Gives the animator its states: it starts in firstState; whenever a parameter changes, it enters the state of
        /// the last rule naming a changed parameter whose value is now the rule's (a trigger rule has value true and
        /// uses the trigger up). Parameters named in rules are declared with the rule value's type (bool, int, float).
        /// </summary>
        public void SetStateTable(string firstState, params (string parameter, object value, string state)[] rules)
        {
            var old = controller;
            controller = new Controller { first = firstState ?? "", rules = rules ?? new (string, object, string)[0] };
            if (old != null) { controller.timed.AddRange(old.timed); controller.parameters.AddRange(old.parameters); }
            foreach (var r in controller.rules)
                if (!controller.parameters.Any(p => p.name == r.parameter))
                    controller.parameters.Add(NewParameter(r.parameter, r.value is int ? AnimatorControllerParameterType.Int : r.value is float || r.value is double ? AnimatorControllerParameterType.Float : AnimatorControllerParameterType.Bool, 0f));
            ResetState();
        }

        /// <summary>After `seconds` of animator time in state `from`, the animator goes on to state `to`.</summary>
        public void AddTimedTransition(string from, float seconds, string to)
        {
            if (controller == null) SetStateTable("");
            controller.timed.Add((from, seconds, to));
        }

        /// <summary>Declares (or re-declares) a parameter of the controller, e.g. a Trigger, with its default value.</summary>
        public void AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            if (controller == null) SetStateTable("");
            controller.parameters.RemoveAll(p => p.name == name);
            controller.parameters.Add(NewParameter(name, type, defaultValue));
            ResetState();
        }

        /// <summary>Called by the engine once a frame, after Update and the coroutines: parameter and timed transitions.</summary>
        internal static void Tick(float deltaTime)
        {
            live.RemoveAll(a => a.destroyed);
            foreach (var a in live.ToArray())
                if (a.isActiveAndEnabled) a.Step((a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime) * a.speed);
        }

        // ---- Unity's members ----

        public AnimatorControllerParameter[] parameters { get { Own(); return pars.ToArray(); } }
        public int parameterCount { get { Own(); return pars.Count; } }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string name) { return Get(name); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Own();
            if (layerIndex != 0) return new AnimatorStateInfo(null, 0f, 0f);
            return new AnimatorStateInfo(state, stateTime, StateLength(state));
        }

        // ---- workings ----

        static AnimatorControllerParameter NewParameter(string name, AnimatorControllerParameterType type, float value)
        {
            return new AnimatorControllerParameter { name = name, type = type, defaultFloat = value, defaultInt = (int)value, defaultBool = value != 0f };
        }

        void Own() { if (stateOf != GetInstanceID()) ResetState(); }

        void ResetState()
        {
            stateOf = GetInstanceID();
            pars = controller == null ? new List<AnimatorControllerParameter>() : controller.parameters.ToList();
            values = pars.ToDictionary(p => p.name, p => p.Default);
            seen = new Dictionary<string, float>(values);
            state = controller?.first ?? "";
            stateTime = 0f;
        }

        // A parameter the table did not declare is created on first use (Unity's controller would have it).
        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            Own();
            if (name == null) return;
            if (!values.ContainsKey(name)) { pars.Add(NewParameter(name, type, 0f)); seen[name] = 0f; }
            values[name] = value;
        }

        float Get(string name) { Own(); return name != null && values.TryGetValue(name, out var v) ? v : 0f; }

        float StateLength(string s)
        {
            if (controller != null) foreach (var t in controller.timed) if (t.from == s) return t.seconds;
            return 1f;
        }

        static float AsFloat(object v)
        {
            if (v is bool b) return b ? 1f : 0f;
            return v == null ? 0f : Convert.ToSingle(v);
        }

        void Step(float dt)
        {
            Own();
            if (dt <= 0f || controller == null) return;
            int taken = -1;
            var rules = controller.rules;
            for (int i = rules.Length - 1; i >= 0 && taken < 0; i--)
            {
                var r = rules[i];
                if (r.parameter == null || !values.TryGetValue(r.parameter, out var v)) continue;
                bool trigger = pars.Any(p => p.name == r.parameter && p.type == AnimatorControllerParameterType.Trigger);
                bool changed = !seen.TryGetValue(r.parameter, out var was) || was != v || (trigger && v != 0f);
                if (changed && v == AsFloat(r.value)) taken = i;
            }
            foreach (var kv in values) seen[kv.Key] = kv.Value;
            if (taken >= 0)
            {
                var r = rules[taken];
                if (pars.Any(p => p.name == r.parameter && p.type == AnimatorControllerParameterType.Trigger)) values[r.parameter] = seen[r.parameter] = 0f;
                if (r.state != state) { state = r.state; stateTime = 0f; return; }
            }
            stateTime += dt;
            for (int n = 0; n < 32; n++)
            {
                var t = controller.timed.FirstOrDefault(x => x.from == state);
                if (t.from == null || stateTime < t.seconds) break;
                stateTime -= t.seconds;
                state = t.to;
            }
        }

        void IEngineComponent.OnActive(bool active) { if (!active) ResetState(); }
    }
}
