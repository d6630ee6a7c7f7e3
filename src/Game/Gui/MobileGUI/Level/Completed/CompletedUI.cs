/*
 * Runs the level-completed screen as a state machine stepped from Update. The idle state waits for
 * the animator's wait state. The choice state then waits for the menu or continue button, or
 * controller B or A. The chosen state clears the completed flag, waits for the exit animation
 * state and loads the menu or next scene. Scene names come from the TeleBetweenLevels component on
 * the object named exitName. The button handlers only set flags that the choice state consumes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using Calretro.Game.Fx;
using Calretro.Game.Adverts;
using Calretro.Game.Units.Teleports;

namespace Calretro.Game.Gui.MobileGUI.Level.Completed
{
	public class CompletedUI : SingleTemp<CompletedUI>
	{
		protected bool msgMenu;
		protected bool msgNext;

		Animator anim;
		State.States states;
		[Tooltip("nazwa obiektu z exit - przenoszącego do następnej planszy")]
		public string exitName = "Exit";
		string sceneNameMenu;
		string sceneNameNextLevel;

		public bool isExit { get { return anim.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_out"); } }
		public bool isWaitFor {get{ return anim.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_wait"); } }

		public void OnButtonMenu()
		{
			msgMenu = true;
		}
		
		public void OnButtonContinue()
		{
			msgNext = true;
		}
		
		public void OnFadeStart()
		{
			anim.SetBool("Guy_Completed", true);
		}
		
		public void OnFadeDone()
		{
			anim.SetBool("Guy_Completed", false);
		}
		
		public void OnEnable()
		{
			// A new state machine is made on each enable, so the screen always restarts from
			// StIdle.
			states = new States(StIdle, true);
		}

		public void Start()
		{
			anim = GetComponent<Animator>();
		}

		public void Update()
		{
			if(states) states.Update();
		}

		IEnumerator<bool> StIdle()
		{
			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			// If no object has this name, the scene names keep their earlier values.
			var exit = GameObject.Find(exitName);
			if(exit != null) 
			{
				var teleBetw = exit.GetComponent<TeleBetweenLevels>();
				sceneNameMenu = teleBetw.menuSceneName;
				sceneNameNextLevel = teleBetw.nextSceneName;
			}

			while(true)
			{
				if(isWaitFor) 
				{
					states.SetState(StWaitForChoice);
					break;
				}

				yield return true;
			}

			// Runs in the same step as the switch to StWaitForChoice, after the loop breaks.
			if(SingleDontDestroy<AdvertAdmob>.instance != null)
				SingleDontDestroy<AdvertAdmob>.instance.ShowInterstitial();
		}

		protected IEnumerator<bool> StWaitForChoice()
		{
			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOn();

			Inputs.ControllerHandling ch = null;
			if(SingleDontDestroy<Inputs.InputControl>.instance != null)
				ch = SingleDontDestroy<Inputs.InputControl>.instance.controlHandling;

			while(true)
			{
				// Menu is checked first, so if both choices arrive in one frame the menu wins.
				if(msgMenu || (ch != null && ch.IsButton("B")))
				{
					msgMenu = false;
					states.SetState(StGotoMenu);
					break;
				}
				else
				if(msgNext || (ch != null && ch.IsButton("A")))
				{
					msgNext = false;
					states.SetState(StGotoNextLevel);
					break;
				}

				yield return true;
			}
		}

		protected IEnumerator<bool> StGotoMenu()
		{
			// Clearing Guy_Completed comes first, and the loop then yields each frame until layer
			// 0 is in Fade_complete_out.
			OnFadeDone();

			do
			{
				yield return true;
			}while(!isExit);


			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			FxLoaderView.LoadScene(sceneNameMenu);

			// Yields forever so the state never finishes while the scene loads.
			while(true)
			{
				yield return true;
			}

		}

		protected IEnumerator<bool> StGotoNextLevel()
		{
			OnFadeDone();
			
			do
			{
				yield return true;
			}while(!isExit);

			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			FxLoaderView.LoadScene(sceneNameNextLevel);

			while(true)
			{
				yield return true;
			}

		}
	}
}
