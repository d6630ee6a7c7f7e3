/*
 * Runs a state machine that an owner advances by calling Update once per frame. Each state is a
 * method returning IEnumerator<bool>, and the machine steps it once per Update. A state ends when
 * its enumerator finishes or yields false, and control then passes to the state queued with
 * SetState, or to none. When no state is running, SetState starts the new state at once. Two
 * dictionaries, markers and storage, let states pass flags and objects, and reading a missing key
 * inserts a default value. Equality compares the current state method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.State
{
    public class States
	{
		public delegate IEnumerator<bool> StateMethod();

		IEnumerator<bool> enumState;
		StateMethod newState;
		StateMethod currentState;

		public bool isTimeScale = true;

		public States(StateMethod method, bool isTimeScale = true, bool immedeateStart = false)
		{
			this.isTimeScale = isTimeScale;
			// enumState is still null here, so the state is created at once. As a C# iterator, its
			// body does not run until the first MoveNext in Update.
			SetState(method);
		}

		Dictionary<string, bool> markerBool = new Dictionary<string, bool>();
        
		public void SetMarkerBool(string key, bool val = true)
		{
			try {
				markerBool[key] = val;
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				markerBool.Add(key, val);
			}
		}

		/// <summary>
		/// A missing key returns false and is inserted as false, so the key exists after the read.
		/// </summary>
		public bool GetMarkerBool(string key)
		{
			bool val = false;
			try {
				val = markerBool[key];
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				markerBool.Add(key, false);
			}
			return val;
		}
		
		/// <summary>
		/// Works as a one-shot flag. After SetMarkerBool("k"), the first call returns true and the
		/// next returns false.
		/// </summary>
		public bool GetMarkerBoolAndClean(string key)
		{
			bool val = false;
			try {
				val = markerBool[key];
				markerBool[key] = false;
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				markerBool.Add(key, false);
			}
			return val;
		}

		Dictionary<string, object> storage = new Dictionary<string, object>();
        
		public void SetStorage(string key, object obj)
		{
			try {
				storage[key] = obj;
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				storage.Add(key, obj);
			}
		}

		/// <summary>
		/// A missing key returns null and is inserted with null, in the same way as GetMarkerBool.
		/// </summary>
		public object GetStorage(string key)
		{
			object obj = null;
			try {
				obj = storage[key];
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				storage.Add(key, null);
			}
			return obj;
		}
		
		public object GetStorageAndClean(string key)
		{
			object obj = null;
			try {
				obj = storage[key];
				storage[key] = null;
			}
			catch(System.Collections.Generic.KeyNotFoundException) {
				storage.Add(key, null);
			}
			return obj;
		}

		/// <summary>
		/// Becomes false once a state ends with nothing queued, until SetState is called again.
		/// </summary>
		public bool isCurrentStateActive { get { return (currentState != null && enumState != null); } }

		/// <summary>
		/// While a state runs, this only queues the new one and replaces any state queued earlier.
		/// The running state is not interrupted; it must end or yield false first.
		/// </summary>
		public void SetState(StateMethod newState)
		{
			this.newState = newState;
			if (enumState == null) {
				enumState = this.newState();
				currentState = newState;
				this.newState = null;
			}
		}

		/// <summary>
		/// Lets a States value be tested as a null check, as Equals does with !s2.
		/// </summary>
		public static implicit operator bool(States s)
		{
			return !System.Object.Equals(s, null);
		}
		
		/// <summary>
		/// If either side is null, == returns false and != returns true, so the two operators
		/// always give opposite answers.
		/// </summary>
		public static bool operator == (States s, States.StateMethod m)
		{
			if (m == null || (object)s == null)
				return false;
			return s.currentState == m;
		}

		public static bool operator != (States s, States.StateMethod m)
		{
			if ((object)s == null || m == null)
				return true;
			return s.currentState != m;
		}

		public void Update()
		{
			// When isTimeScale is set, a paused or near-paused game (timeScale below 0.005)
			// freezes the machine.
			if (isTimeScale && Time.timeScale < 0.005f) return;
			
			if (enumState != null)
			{
				// Yielding true keeps the state running. For example, a state that yields true,
				// true, false runs for three Updates and hands over during the third.
				if (!enumState.MoveNext() || !enumState.Current)
				{
					// The handover happens within the same Update, but the new state's first step
					// waits for the next Update.
					enumState = (this.newState != null) ? this.newState() : null;
					currentState = this.newState;
					this.newState = null;
				}
			}
		}

		public void CleanStorage()
		{
			this.storage.Clear();
		}

		public void CleanMarker()
		{
			this.markerBool.Clear();
		}

		public void CleanUnitInStorage(string key)
		{
			this.storage.Remove(key);
		}

		public void CleanUnitMarker(string key)
		{
			this.markerBool.Remove(key);
		}
		
		/// <summary>
		/// Two machines are equal when they run the same state method, so two idle machines compare
		/// equal.
		/// </summary>
		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;
			var s2 = obj as States;
			if (!s2)
				return false;
			return this.currentState == s2.currentState;
		}

		public bool Equals (States s)
		{
			if (!s)
				return false;
			return this.currentState == s.currentState;
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		public override string ToString ()
		{
			return string.Format ("[States] current state: ({0})", currentState != null ? this.currentState.Method.Name : "null"
			);
		}
    }
}
