// Plain stand-in for Steamworks.NET (no Steam client), written from the game's calls.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly Queue<Action> s_pending = new Queue<Action>();
        internal static event Action s_forget;

        /// <summary>
        /// Queued values come only from here, whereas Steamworks.NET gets them from the Steam
        /// client.
        /// </summary>
        internal static void Enqueue<T>(T value) => s_pending.Enqueue(() => Callback<T>.Dispatch(value));

        /// <summary>Raises the callbacks queued so far (ones queued while dispatching wait for the next call).</summary>
        public static void RunCallbacks()
        {
            for (int n = s_pending.Count; n > 0 && s_pending.Count > 0; n--)
                s_pending.Dequeue()();
        }

        /// <summary>Stand-in only (tests/host): forgets kept achievements, registered and queued callbacks.</summary>
        public static void ResetStandIn()
        {
            s_pending.Clear();
            s_forget?.Invoke();
            SteamUserStats.ResetState();
        }
    }

    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> s_registered = new List<Callback<T>>();
        static Callback() { SteamAPI.s_forget += () => s_registered.Clear(); }
        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func)
        {
            m_Func = func ?? throw new ArgumentNullException(nameof(func));
            s_registered.Add(this);
        }

        /// <summary>Registers <paramref name="func"/> to be invoked by SteamAPI.RunCallbacks for each queued T.</summary>
        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);

        public void Dispose() => s_registered.Remove(this);

        internal static void Dispatch(T value)
        {
            // Steamworks.NET's dispatcher logs a callback's exception and goes on
            foreach (Callback<T> cb in s_registered.ToArray())
                try { cb.m_Func(value); } catch (Exception e) { UnityEngine.Engine.Report(e); }
        }
    }
}
