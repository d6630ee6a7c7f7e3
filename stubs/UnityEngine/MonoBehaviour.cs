// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine, not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal float waitUntil = -1;
        internal Coroutine waitFor;
        internal bool done, fixedWait;
        internal IEnumerator routine;

        // Runs until the next yield that waits; false once finished.
        internal bool Step(bool fixedStep)
        {
            if (done) return false;
            if (fixedWait && !fixedStep) return true;
            if (!fixedWait && fixedStep) return true;
            if (waitUntil >= 0 && Time.time < waitUntil) return true;
            if (waitFor != null && !waitFor.done) return true;
            fixedWait = false; waitUntil = -1; waitFor = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return true; }
                if (y is WaitForFixedUpdate) { fixedWait = true; return true; }
                if (y is Coroutine c) { if (!c.done) { waitFor = c; return true; } continue; }
                if (y is IEnumerator e) { stack.Push(e); if (e is CustomYieldInstruction ci && !ci.keepWaiting) { stack.Pop(); continue; } return true; }
                // WaitForEndOfFrame, null and any other value not handled above all resume on the
                // next non-fixed Step. Unity instead resumes WaitForEndOfFrame later in the same
                // frame, after rendering, and only null waits for the next frame.
                return true;
            }
            done = true;
            return false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, float[]>> invokes = new List<KeyValuePair<string, float[]>>();
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            c.stack.Push(routine);
            if (go == null || !go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); c.done = true; return c; }
            coroutines.Add(c);
            c.Step(false);
            if (c.done) coroutines.Remove(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutine(r);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray()) if (c.routine == routine) { c.done = true; coroutines.Remove(c); }
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true; coroutines.Remove(routine);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines.ToArray())
                if (c.routine.GetType().Name.Contains("<" + methodName + ">")) { c.done = true; coroutines.Remove(c); }
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<string, float[]>(methodName, new[] { Time.time + time, -1f })); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new KeyValuePair<string, float[]>(methodName, new[] { Time.time + time, repeatRate })); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.Key == methodName); }
        public bool IsInvoking(string methodName) { return invokes.Exists(i => i.Key == methodName); }
        public bool IsInvoking() { return invokes.Count > 0; }

        public static void print(object message) { Debug.Log(message); }
    }
}
