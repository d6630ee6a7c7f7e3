/*
 * A level-exit trigger driven by a state machine stepped once per frame. It waits for a living Guy
 * inside its area, starts the completion fade, then waits for the fade or the completion UI to
 * reach its wait phase. In the exit state the level is marked finished. When no completion UI
 * exists, jump loads the next scene and back loads the menu. The co-op variant passes the shared
 * cash and the next scene on through a container and loads directly, and the quiet variant waits
 * for the exit phase plus two seconds and then goes to the menu.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Units.Player;
using Calretro.Game.Unit;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.Music;
using Calretro.Game.SaveDatas.Map;
using System.Collections.Generic;
using Calretro.Game.State;
using UnityEngine.UI;
using Calretro.Game.Fx;
using Calretro.Game.Gui.MobileGUI.Level.Completed;
using Calretro.Game.Gui.SingleScene.Pause;
using Calretro.Game.SaveDatas.SavePoint.Xml;
using Calretro.Game.ContainerMulti;

namespace Calretro.Game.Units.Teleports
{
	public class TeleBetweenLevels : MonoBehaviour 
	{
		public string nextSceneName;
		public string menuSceneName = "menu_main";
		public UnitBase.SideDirect fadeGuyDirect = UnitBase.SideDirect.left;
		public Vector2 area;
		public Animator fade;
		public bool isExitContinue;

		protected States state;
		protected Transform tform;
		protected Guy currentGuy;

		protected bool IsGuy
		{
			get
			{
				// OverlapArea returns a single collider. As a side effect this sets currentGuy,
				// which StWaitFade relies on, and a dead Guy does not trigger the exit.
				Vector2 positon = tform.position, extend = area * 0.5f;
				Collider2D col = Physics2D.OverlapArea(positon - extend, positon + extend, LayersManager.LAYER_MASK_PLAYER);
				
				if(col)
				{
					currentGuy = col.GetComponent<Guy>();
					return currentGuy != null && !currentGuy.isDie;
				}
				return false;
			}
		}

		protected bool isExit
		{
			get
			{
				// When a completion UI exists it decides the phases; otherwise the name of the
				// fade animator's current layer-0 state does.
				if(CompletedUI.instance != null)
					return CompletedUI.instance.isExit;

				return fade.GetCurrentAnimatorStateInfo(0).IsName ("Fade_complete_out");
			}
		}

		protected bool isWaitFor
		{
			get
			{
				if(CompletedUI.instance != null)
					return CompletedUI.instance.isWaitFor;

				return fade.GetCurrentAnimatorStateInfo(0).IsName ("Fade_complete_wait");
			}
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(transform.position, area);
		}

		protected void OnFadeStart()
		{
			if(CompletedUI.instance != null)
				CompletedUI.instance.OnFadeStart();
			else
				fade.SetBool ("Guy_Completed", true);
		}

		protected void OnFadeDone()
		{
			if(CompletedUI.instance != null)
				CompletedUI.instance.OnFadeDone();
			else
				fade.SetBool ("Guy_Completed", false);
		}
		
		public void Awake()
		{
			tform = transform;
			state = new States(StIdle);
		}
		
		public void Update()
		{
			if(state)
				state.Update();
		}

		protected virtual IEnumerator<bool> StIdle()
		{
			while(true)
			{				
				if(IsGuy)
				{
					state.SetState(StWaitFade);
					break;
				}

				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StWaitFade()
		{
			OnFadeStart();
			currentGuy.teleEnteredExit = this;
		
			// po to tu jest żeby nie dało się wejść w pauzę uss
			if(UIPauseLevel.instance != null) UIPauseLevel.instance.lockPause = true;

			// sound, koniec muzy w danym levelu
			if(MusicManager.instance != null)
				MusicManager.instance.OnLevelMusicEnd();
			
			while(true)
			{
				if(isWaitFor)
				{
					state.SetState(StExit);
					break;
				}

				yield return true;
			}
		}


		protected virtual IEnumerator<bool> StExit()
		{
			MapManager.instance.FinishLevel();

			PropertyControl joy = InputControl.instance.joypad;
			PropertyControl key = InputControl.instance.keyboardFirst;
			
			// When a completion UI is present neither branch can fire, so this state only yields.
			while(true)
			{
				// bez CompletedUI: skok - następny level, powrót - menu
				if(CompletedUI.instance == null && ((joy && joy.IsJumpPressDown) || (key && key.IsJumpPressDown)))
				{
					state.SetState(StExitAndLoadNextLevel);
					break;
				}
				if(CompletedUI.instance == null && ((joy && joy.IsBackPressDown) || (key && key.IsBackPressDown)))
				{
					state.SetState(StExitAndLoadMenu);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StExitAndLoadNextLevel()
		{
			// medodk do spamiętania levelu jeżeli guy przejdzie poziom ale nie wejdzie do następnego
			// to go spamiętaj bo może trzeba zrobić polic continue 
			if(isExitContinue)
			{
				while(true)
				{
					// Retried every frame until saving reports success, so the scene load waits on
					// it.
					if(SavePoint.SavePointOnlyLevel(nextSceneName))
						break;
					
					yield return true;
				}
			}

			FxLoaderView.LoadScene(nextSceneName);

			// Keeps this state alive, with no further transitions, while the scene loads.
			while(true)
			{
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StExitAndLoadMenu()
		{
			// medodk do spamiętania levelu jeżeli guy przejdzie poziom ale nie wejdzie do następnego
			// to go spamiętaj bo może trzeba zrobić polic continue 
			if(isExitContinue)
			{
				while(true)
				{
					if(SavePoint.SavePointOnlyLevel(nextSceneName))
						break;

					yield return true;
				}
			}

			FxLoaderView.LoadScene(menuSceneName);
			
			while(true)
			{
				yield return true;
			}
		}
	}

	public class TeleBetweenLevelsCoOp : TeleBetweenLevels
	{
		// the shared cash goes on to the next level, read there by the co-op HUD
		protected override IEnumerator<bool> StExit()
		{
			// Requires the GUI manager to be the co-op players manager. These assignments run as
			// soon as StExit is called to build the state, while the body of base.StExit, being an
			// iterator, runs only when it is stepped.
			ContainerMulitPlayer.instance.container = ((GUI.CoOp.GameUI.UIPlayersManager)Gui.GUIManager.instance).cashCount;
			ContainerMulitPlayer.instance.nextSceneName = nextSceneName;
			return base.StExit();
		}

		protected override IEnumerator<bool> StExitAndLoadNextLevel()
		{
			// Skips the save-point step of the base version.
			TeleBtwQuietCoOpStarter.OnDestroyStarter();
			ContainerMulitPlayer.instance.SetMultiLevel(nextSceneName);
			FxLoaderView.LoadScene(nextSceneName);

			while(true)
			{
				yield return true;
			}
		}
	}

	public class TeleBetweenLevelsQuiet : TeleBetweenLevels
	{
		protected override IEnumerator<bool> StExit ()
		{
			OnFadeDone();
			
			// sound, koniec muzy w danym levelu
			if(MusicManager.instance != null)
				MusicManager.instance.OnLevelMusicEnd();
			
			do
			{
				yield return true;
			}
			while(!isExit);

			// For example, if the exit phase is reached at 10 s, the menu loads on the first step
			// at or after 12 s; no input is read in this state.
			float time = 2 + Time.time;

			do
			{
				yield return true;
			} 
			while(Time.time < time);

			state.SetState(StExitAndLoadMenu);
		}
	}
}
