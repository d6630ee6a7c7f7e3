/*
 * Lets an idle player kill their own Guy by holding a control down. A state machine is stepped
 * once per frame from Update and moves through idle, a short wait, loaded and used. Releasing the
 * control, or the Guy no longer being idle, sends it back to idle. The views setter switches the
 * on-screen indicators as states change. The used state spawns an optional unit, kills the parent
 * Guy, and waits for the death to end before arming again.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Unit;
using Calretro.Game.State;
using System.Collections.Generic;
using Calretro.Game.Hit;


namespace Calretro.Game.Units.Player
{
	public class NiceSuicide : MonoBehaviour
	{
		enum Views
		{
			none,
			loaded,
			used,
		}
		/// <summary>
		/// Write-only. loaded starts a timed flash of the loaded view, used shows the used view,
		/// and none hides only the used view, leaving the loaded view to its coroutine.
		/// </summary>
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
		
		[Tooltip("czas ile trzeba przytrzymać w dół - żeby pojawiła się ta śmierć")]
		public float timeUsed = 2;
		[Tooltip ("poczekaj z paskiem loaded")]
		public float waitForLoaded = 0.35f;
		public GameObject unitToShow;
		public float showTimeGet = 1;
		
		GameObject viewLoaded;
		GameObject viewUsed;
		
		States state;
		Guy guy;
		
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
			yield return new WaitForSeconds(showTimeGet);
			viewLoaded.SetActive(false);
		}
		
		IEnumerator<bool> StIdle()
		{
			views = Views.none;
			while(true)
			{
				if(guy.IsControlDownBesideVPad && guy.isIdle)
				{
					state.SetState(StWaitForLoaded);
					break;
				}
				yield return true;
			}
			// This runs in the same step as the switch above, because break leaves the loop before
			// the next yield, so the loaded flash starts as the wait begins.
			views = Views.loaded;
		}
		
		IEnumerator<bool> StWaitForLoaded()
		{
			float time = waitForLoaded;
			while(true)
			{
				// The check comes before the decrement, so the switch lands one frame after time
				// drops below zero; with the defaults the hold takes about 0.35 s plus 2 s,
				// roughly 2.35 s in all.
				if(time < 0)
				{
					state.SetState(StLoaded);
					break;
				}
				else if(!guy.IsControlDownBesideVPad || !guy.isIdle)
				{
					state.SetState(StIdle);
					break;
				}
				time -= Time.deltaTime;	
				yield return true;
			}
		}
		
		IEnumerator<bool> StLoaded()
		{
			float time = timeUsed;	
			views = Views.used;
			while(true)
			{
				if(time < 0)
				{
					state.SetState(StUsed);
					break;
				}
				else if(!guy.IsControlDownBesideVPad ||!guy.isIdle)
				{
					state.SetState(StIdle);
					break;
				}
				
				time -= Time.deltaTime;	
				yield return true;
			}
		}
		
		IEnumerator<bool> StUsed()
		{
			if(unitToShow != null)
				Instantiate(unitToShow, transform.position,Quaternion.identity);
			
			guy.OnInstancKill(new HitMessage().SetHit(HitType.Deathtouch).SetSpeed(guy.Direction * -1));
			
			while(guy.isDie)
			{			
				yield return true;
			}
			state.SetState(StIdle);
		}
	}
}
