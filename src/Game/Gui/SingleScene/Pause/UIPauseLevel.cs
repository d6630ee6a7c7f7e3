/*
 * Pause controller, reached through its static instance and run as a coroutine state machine. Idle
 * waits for Start or Escape while pausing is allowed; show freezes game time and sound and waits
 * for the Pause_on animation; pause then waits for one of three flags. The flags are raised
 * through OnShowContinue, OnShowExit and OnShowRestore, which the pause stripe calls. Continue
 * plays back to idle and restores time and pitch, while exit and restore play the exit animation,
 * restore time and sound, then load the menu or the current level.
 */
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Fx;
using Calretro.Game.Inputs;
using Calretro.Game.Music;
using Calretro.Game.Sound;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using States = Calretro.Game.State.States;
using Calretro.Game.Gui;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Inputs.VControl;

namespace Calretro.Game.Gui.SingleScene.Pause
{
	public class UIPauseLevel : SingleTemp<UIPauseLevel>
	{
		
		//================================================= Fields =================================================//

		public string menuLevelName = "menu_main";

		protected Animator anim;
		protected States state;
		protected SoundVolume[] soundVolume;
		protected SoundMultiAudio[] soundMultiVolume;

		/// <summary>
		/// These flags are read and cleared only inside StPause, so a flag raised earlier waits
		/// until the next pause reaches that state.
		/// </summary>
		protected bool msgContinue = false;
		protected bool msgExit = false;
		protected bool msgRestart = false;

		
		//================================================== Public =================================================//

		public bool isPauseOn{ get {return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_on");}}

		public bool isIdle{ get {return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_idle");}}
		
		public bool isExit{ get {return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_exit_end");}}

		public bool lockPause{ get;set;}

		
		//================================================= Protected =================================================//

		protected bool isPlayersLive{
			get{	
				
				// Scans every Player-tagged object on each read. In StIdle it is evaluated only on
				// frames where a pause key was pressed, because the input test comes first in the
				// && chain.
				GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
				Guy guy = null;				
				foreach(GameObject g in players)
				{
					guy = g.GetComponent<Guy>();	
					if(guy != null && !guy.isDie)
					{
						return true;	
					}
				}
				return false;
			}
		}

		protected bool isFadeStartEnd
		{
			get{				
				// GUIManager is checked first, and the multiplayer GUI's "UIMP_DM_Start" animator
				// decides only in its absence. With neither present, pausing stays blocked.
				if(GUIManager.instance != null)
				{
					return GUIManager.instance.FadeStart().GetCurrentAnimatorStateInfo(0).IsName("Fade_end");
				}else if(GUIMPManager.instance != null)
				{
					return GUIMPManager.instance.FadeStart("UIMP_DM_Start").GetCurrentAnimatorStateInfo(0).IsName("Start_counter");
				}
				return false;
			}
		}
		
		protected bool isFxTimeActive{get{return FxTimeSlow.instance != null;}}

		
		//=================================================== Public ==================================================//

		public void OnShowContinue()
		{
			msgContinue = true;
		}

		public void OnShowExit()
		{
			msgExit = true;
		}

		public void OnShowRestore()
		{
			msgRestart = true;
		}
		
		public override void Awake ()
		{		
			base.Awake ();
			anim = GetComponent<Animator>();
		}
		
		public void Start()
		{
			state = new States(StIdle, false);
		}
		
		public virtual void Update()
		{
			if(state){state.Update();}

		}
		
		protected void PauseSoundOn(float timeScale)
		{
			// The found objects are kept in the arrays so that PauseSoundOff restores pitch on
			// exactly these, and sound objects created during the pause are not in them.
			// PauseSoundOff must follow this call, because it iterates the arrays and then clears
			// them.
			soundVolume = GameObject.FindObjectsOfType<SoundVolume>();
			soundMultiVolume = GameObject.FindObjectsOfType<SoundMultiAudio>();

			foreach(SoundVolume s in soundVolume)
			{
				s.SetTimeScale(timeScale);
			}
			foreach(SoundMultiAudio s in soundMultiVolume)
			{
				s.SetTimeScale(timeScale);
			}

		}
		
		protected void PauseSoundOff()
		{
			foreach(SoundVolume s in soundVolume)
			{
				s.ReturnToLastPitch();
			}
			foreach(SoundMultiAudio s in soundMultiVolume)
			{
				s.ReturnToLastPitch();
			}
			
			soundVolume = null;
			soundMultiVolume = null;
			
		}
		
		
		//================================================= States ==================================================//
		
		protected virtual IEnumerator<bool> StIdle()
		{
			if(VControl.instance != null){VControl.instance.OnHideOff();}
			while(true)
			{
				if( (InputControl.instance.controlHandling.JoyStartPress || Input.GetKeyDown(KeyCode.Escape)) && 
				    !lockPause &&
				    isPlayersLive &&
				    isFadeStartEnd && 
				    !isFxTimeActive)
				{					
					state.SetState(StShow);
					break;
				}
				yield return true;
			}
			
		}
		
		protected IEnumerator<bool> StShow()
		{
			if(VControl.instance != null){VControl.instance.OnHideOn();}
			anim.SetBool("pause", true);
			
			// Update keeps running at timeScale 0, so this state machine still advances while
			// gameplay is frozen.
			Time.timeScale = 0f;
			
			PauseSoundOn(0);
		
			do{yield return true;}while(!isPauseOn);
			state.SetState(StPause);
			
		}
		
		protected virtual IEnumerator<bool> StPause()
		{
			while(true)
			{
				if(msgContinue)
				{
					msgContinue = false;
					state.SetState(StPressContinue);
					break;
				}else if(msgExit)
				{
					msgExit = false;
					state.SetState(StPressExit);
					break;
				}else if(msgRestart)
				{
					msgRestart = false;
					state.SetState(StPressRestore);
					break;
				}
				yield return true;
			}
		}
		
		protected IEnumerator<bool> StPressContinue()
		{
			anim.SetBool("pause", false);
			do{yield return true;}while(!isIdle);
			// Code after SetState still runs before this iterator step returns, so time and sound
			// are restored in the same frame that the idle state is requested.
			state.SetState(StIdle);			
			Time.timeScale = 1f;
			PauseSoundOff();
		}
		
		protected IEnumerator<bool> StPressExit()
		{
			anim.SetBool("isExit", true);
			if(MusicManager.instance != null){MusicManager.instance.OnLevelMusicEnd();}
			do{yield return true;}while(!isExit);			
			if(VControl.instance != null){VControl.instance.OnHideOff();}
			// Time.timeScale is global and persists across scene loads, so it is reset before
			// loading. The endless yield then keeps this state in place until the scene unloads.
			Time.timeScale = 1f;
			PauseSoundOff();			
			FxLoaderView.LoadScene(menuLevelName);
			while(true){yield return true;}
			
		}
		
		protected IEnumerator<bool> StPressRestore()
		{
			anim.SetBool("isExit", true);
			do{yield return true;}while(!isExit);
			if(VControl.instance != null){VControl.instance.OnHideOff();}
			Time.timeScale = 1f;
			PauseSoundOff();			
			FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
			while(true){yield return true;}
			
		}
		
	}
	
}
