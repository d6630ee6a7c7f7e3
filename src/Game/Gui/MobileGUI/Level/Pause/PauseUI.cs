/*
 * Adds button flags and three states to the level pause screen. Idle waits for the pause button,
 * joypad start or Escape, and opens the screen only when the base allows it. Pause clears the
 * selection, keeps selecting the stripe's C button until it holds, and waits for a choice. Restart
 * plays the exit animation, restores time scale, stops the pause sound and reloads the current
 * level. FastRestart does the reload after a die fade instead.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.EventSystems;
using Calretro.Game.Gui.SingleScene.Pause;
using UnityEngine.SceneManagement;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;

namespace Calretro.Game.Gui.MobileGUI.Level.Pause
{
	public class PauseUI : UIPauseLevel
	{
		bool msgExite;
		bool msgContinues;
		bool msgRestarts;
		bool msgIsPause;

		public void OnButtonMenu()
		{
			msgExite = true;
		}

		public void OnButtonContinue()
		{
			msgContinues = true;
		}

		public void OnButtonRestart()
		{
			msgRestarts = true;
		}

		public void OnButtonPause()
		{
			msgIsPause = true;
		}

		public void OnFastButtonRestart(Animator fadeDie)
		{
			StartCoroutine(FastRestart(fadeDie));
		}

		protected override IEnumerator<bool> StIdle()
		{
			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			var ch = SingleDontDestroy<InputControl>.instance.controlHandling;

			while(true)
			{
				// The flag is cleared even when pausing is refused, so a rejected press is not
				// replayed later.
				if(msgIsPause || (ch != null && ch.JoyStartPress) || Input.GetKeyDown(KeyCode.Escape))
				{
					msgIsPause = false;
					if(!lockPause && isPlayersLive && isFadeStartEnd){
						state.SetState(StShow);
						break;
					}
				}
				yield return true;
			}
		}

		
		protected override IEnumerator<bool> StPause()
		{
			GameObject button = transform.Find("stripe").Find("C").gameObject;
			EventSystem evt = EventSystem.current;
			
			bool isFirst = false;
			// Clears the selection each frame until the event system reports nothing selected.
			do
			{
				evt.SetSelectedGameObject(null);
				yield return true;
			}
			while(evt.currentSelectedGameObject != null);
			
			while(true)
			{
				if(msgContinues)
				{
					msgContinues = false;
					state.SetState(StPressContinue);
					break;
				}
				if(msgExite)
				{
					msgExite = false;
					state.SetState(StPressExit);
					break;
				}
				if(msgRestarts)
				{
					msgRestarts = false;
					state.SetState(StPressRestart);
					break;
				}
				
				// Forces the selection onto C every frame until it has held once. After that, the
				// player can move the selection freely.
				if(!isFirst && evt.currentSelectedGameObject != button)
				{
					evt.SetSelectedGameObject(button);
				}
				else if(evt.currentSelectedGameObject == button)
				{
					isFirst = true;
				}
				
				yield return true;
			}
		}
		
		protected IEnumerator<bool> StPressRestart()
		{
			anim.SetBool("isExit", true);
			
			do
			{
				yield return true;
			}
			while(!isExit);
			
			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			// Time scale goes back to 1 before the reload.
			Time.timeScale = 1f;
			PauseSoundOff();

			FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
			
			while(true){
				
				yield return true;
			}
		}
		
		protected IEnumerator FastRestart(Animator fadeDie)
		{
			fadeDie.SetBool("Guy_Die", true);
			
			while(true)
			{
				// Checks every 0.05 s for the die animator to reach Fade_wait.
				yield return new WaitForSeconds(.05f);
				if(fadeDie.GetCurrentAnimatorStateInfo(0).IsName("Fade_wait")) break;
			}
			
			if(SingleTemp<Inputs.VControl.VControl>.instance != null)
				SingleTemp<Inputs.VControl.VControl>.instance.OnHideOff();

			FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
			
			while(true){
				yield return true;
			}
		}

	}
}
