/*
 * Shows numbered child objects one per second, from the highest index down to 0, then calls the
 * callback given to StartCountdown. StopCountdown hides them all and drops the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
	public class Countdown : MonoBehaviour
	{
		Action endEvent;
		float time;
		int activeCount;
		List<GameObject> counts = new List<GameObject>();

		public bool isActive {
			get; private set;
		}

		public void Awake()
		{
			Transform t = null;
			// Only children named 0, 1, 2 and so on, up to childCount minus 1, are collected in
			// numeric order and hidden.
			for(int i = 0, imax = transform.childCount; i < imax; ++i) {
				t = transform.Find(i.ToString());
				if(t != null) {
					counts.Add(t.gameObject);
					t.gameObject.SetActive(false);
				}
			}
		}

		public void Update()
		{
			// Ticks at most once per second; StartCountdown sets time to 0 so the first tick comes
			// on the next Update.
			if(Time.time > time) {
				time = Time.time + 1;
				if(isActive) {
					// With children 0, 1 and 2, ticks show 2, then 1, then 0, each tick hiding the
					// higher numbers. The callback fires on the tick that shows 0, which stays
					// visible.
					for(int i = activeCount; i < counts.Count; ++i)
						counts[i].SetActive(false);
					counts[activeCount--].SetActive(true);
					if(activeCount < 0) {
						if(endEvent != null) endEvent();
						isActive = false;
					}
				}
			}
		}

		public void StartCountdown(Action endEvent)
		{
			activeCount = counts.Count - 1;
			time = 0;
			isActive = true;
			this.endEvent = endEvent;
		}

		public void StopCountdown()
		{
			isActive = false;
			this.endEvent = null;
			foreach(var c in counts)
				c.SetActive(false);
		}

	}
}
