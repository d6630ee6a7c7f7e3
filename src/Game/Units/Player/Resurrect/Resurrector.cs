/*
 * Gives a player a one-shot cloner. Taking a resurrect pickup arms it, and holding a control while
 * idle, when someone is dying, drops a pooled cloner unit after timeUsed seconds. A state machine
 * runs idle, loaded, used and back to idle, updating the GUI cloner state and the Guy's
 * isTryResurrectSomeone flag along the way. After timeShowClonerUnit seconds the GUI is asked to
 * find a Guy to resurrect at the drop point.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;
using System.Collections.Generic;

namespace Calretro.Game.Units.Player.Resurrect
{
	public class Resurrector : MonoBehaviour 
	{
		enum Views
		{
			none,
			loaded,
			used,
		}
		Views views 
		{
			set
			{
				switch(value)
				{
				case Views.loaded :
					StartCoroutine (ShowLodaded());
					break;
				case Views.used:
					viewUsed.SetActive(true);
					break;
				default :
					viewUsed.SetActive (false);
					break;
				}
			}
		}
		
		[Tooltip("czas ile trzeba przytrzymać w dół - żeby pojawił się cloner")]
		public float timeUsed = 2;
		[Tooltip("czas w którym pojawia sie Kapsuła od momentu zrzucenia clonera")]
		public float timeShowClonerUnit = 1;
		public GameObject clonerUnit;
		public float timeShowGet = 1;
		
		GameObject viewLoaded;
		GameObject viewUsed;
		
		States state;
		Guy guy;

		public bool isActive
		{
			get{ return state != StIdle; }
		}

		public bool isLoaded
		{
			get{ return state == StLoaded; }
		}

		/// <summary>
		/// Sets a marker that StIdle reads and clears on its next step, so several calls made
		/// before then arm the cloner only once.
		/// </summary>
		public void OnTakeResurrect()
		{
			state.SetMarkerBool("take", true);
		}
		
		public void Awake()
		{		
			viewLoaded = transform.Find("views/loaded").gameObject;
			viewUsed = transform.Find("views/used").gameObject;
		}
		
		public void Start()
		{
			guy = transform.parent.GetComponent<Guy>();
			state = new States (StIdle);
		}
		
		public void Update()
		{
			if(state)
				state.Update();
		}
		
		IEnumerator ShowLodaded()
		{
			viewUsed.SetActive(false);
			viewLoaded.SetActive(true);
			yield return new WaitForSeconds(timeShowGet);
			viewLoaded.SetActive(false);
		}
		
		IEnumerator ShowClonerUnit()
		{
			// Captured before the wait, so the GUI gets the drop spot even if this object, which
			// follows its parent, moves in the meantime.
			Vector3 pos = transform.position;
			GameObject currentCloneUnit = PoolManager.Instance.Pull(clonerUnit,transform.position,Quaternion.identity);
			
			yield return new WaitForSeconds(timeShowClonerUnit);
			
			if(currentCloneUnit != null && GUIManager.instance != null)
				GUIManager.instance.GuyFindToResurrect(pos);
		}
		
		IEnumerator<bool> StIdle()
		{
			if(GUIManager.instance != null)
				GUIManager.instance.SetClonerActive(guy, false);
			
			while(true)
			{
				if(state.GetMarkerBoolAndClean("take"))
				{
					state.SetState(StLoaded);
					break;
				}
				
				yield return true;
			}
		}
		
		IEnumerator<bool> StLoaded()
		{
			views = Views.loaded;
			if(GUIManager.instance != null)
				GUIManager.instance.SetClonerActive(guy, true);
			
			float time = timeUsed;	
			while(true)
			{
				// The timer counts down only while all three conditions hold, and any break resets
				// it to the full timeUsed. For example, holding 1.5 of 2 s and then releasing
				// starts over at 2. The decrement comes before the check, so the switch happens in
				// the frame where time crosses zero.
				if(guy.IsControlDown && guy.isStIdleOrRes && (GUIManager.instance == null || GUIManager.instance.isSomeoneDies))
				{
					time -= Time.deltaTime;	
					guy.isTryResurrectSomeone = true;
					views = Views.used;
					if(time < 0)
					{
						state.SetState(StUsed);
						break;
					}
				}
				else
				{ 
					time = timeUsed;
					guy.isTryResurrectSomeone = false;
					views = Views.none;
				}
				
				yield return true;
			}
		}
		
		IEnumerator<bool> StUsed()
		{
			StartCoroutine(ShowClonerUnit());
			guy.isTryResurrectSomeone = false;
			views = Views.none;

			yield return true;
			state.SetState (StIdle);
		}
	}
}
