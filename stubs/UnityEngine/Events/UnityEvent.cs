// Stand-in for UnityEngine.Events (Unity engine, not rebuilt): UnityAction delegates and UnityEvent listener lists.
// Listeners the Inspector would wire are added by the host with AddListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        // Listeners run in the order added; an exception goes to the caller, as in Unity.
        protected void Call(Action<Delegate> call) { foreach (var l in listeners.ToArray()) call(l); }

        // An Instantiate'd component gets its own event holding the same listeners (the copier shares references).
        internal T CopyTo<T>(T copy) where T : UnityEventBase { copy.listeners.AddRange(listeners); return copy; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { Call(l => ((UnityAction)l)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { Call(l => ((UnityAction<T0>)l)(arg0)); }
    }
}
