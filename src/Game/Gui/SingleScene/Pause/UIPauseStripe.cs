/*
 * Drives the pause menu's horizontal selector of Continue, Exit and an optional Reset page,
 * reading the joypad and the first keyboard together, and reports the choice to the UIPauseLevel
 * on the parent object. Its own state machine waits for the parent's pause animation, idles on a
 * page, animates a page change, and on selection calls the parent's OnShow methods. Exit first
 * asks for confirmation through the Choose child. Page changes are timed with unscaled time
 * because the parent sets timeScale to 0 while paused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Calretro.Game.Fx;
using Calretro.Game.Inputs;
using Calretro.Game.Music;
using Calretro.Game.Sound;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using States = Calretro.Game.State.States;

namespace Calretro.Game.Gui.SingleScene.Pause
{
	public class UIPauseStripe : MonoBehaviour
	{
				
		//================================================ Fields =================================================//
			
		public AudioSource audioClick;
				
		public float sizeOnChange = 1.2f;
		public Color colorOnChange = Color.red;
		public float timeOnChange = 0.25f;

		GameObject txtContinue;
		GameObject txtExit;
		GameObject txtReset;

		GameObject buttonLeft;
		GameObject buttonRight;

		Image buttonLeftImg;
		Image buttonRightImg;

		UIPauseLevel parent;
		States state;
		PropertyControl joy;
		PropertyControl key;
		/// <summary>
		/// Normal arrow color, read from the left arrow in Awake and used to restore both arrows.
		/// </summary>
		Color backupColor;

		UIPauseChoose choose;
		
		/// <summary>
		/// Direction of the page change in progress. It is set just before a change state starts,
		/// read there with .Value, and cleared before returning to an idle page.
		/// </summary>
		Vector2? msgDir;
		
		//================================================== Public =================================================//

		public bool isMovePress{

			get{
				return (joy!=null && joy.IsMove) || (key!=null && key.IsMove);
			}
		}
		

		public float moveDirection{
			
			get{
				// Both devices are summed, so joypad 0.5 with keyboard -1 gives -0.5 and counts as
				// a move to the left.
				return (joy!=null ? joy.HorizontalDirection.x : 0) + (key!=null ? key.HorizontalDirection.x : 0);
			}
		}
		
		public bool isPressA{
			
			get{
				// A accepts on jump or Return and B on shoot or Escape; each idle page decides
				// whether a press resumes or confirms.
				return (joy!=null && joy.IsJumpPressDown) || Input.GetKeyDown(KeyCode.Return) || (key!=null && key.IsJumpPressDown);
			}
		}
		
		public bool isPressB{
			
			get{
				
				return (joy!=null && joy.IsShootPressDown) || Input.GetKeyDown(KeyCode.Escape) || (key!=null && key.IsShootPressDown);
			}
		}



		public void OnShowArrowLeft(float size, Color color){
			
			ButtonSizeAndColor(buttonLeft, buttonLeftImg, size, color);
		}
		
		public void OnShowArrowLeftNormal(){
			
			ButtonSizeAndColor(buttonLeft, buttonLeftImg, 1f, backupColor);
		}
		
		public void OnShowArrowRight(float size, Color color){
			
			ButtonSizeAndColor(buttonRight, buttonRightImg, size, color);
		}
		public void OnShowArrowRightNormal(){
			
			ButtonSizeAndColor(buttonRight, buttonRightImg, 1f, backupColor);
		}
		
		void OnShowArrow(Vector2 dir)
		{
			if(dir.x < 0){
				
				OnShowArrowLeft(sizeOnChange, colorOnChange);
				
			}else{
				
				OnShowArrowRight(sizeOnChange, colorOnChange);
			}
		}
		
		void OnHideArrow(Vector2 dir)
		{
			if(dir.x < 0){
				
				OnShowArrowLeftNormal();

			}else{
				
				OnShowArrowRightNormal();
				
			}
		}


		
		public void Awake()
		{
		
			// L, R, continue, exit and Choose are required children. Only reset may be missing,
			// and without it there is no third page.
			buttonLeft = transform.Find("L").gameObject;
			buttonRight = transform.Find("R").gameObject;
			
			buttonLeftImg = buttonLeft.GetComponent<Image>();
			buttonRightImg = buttonRight.GetComponent<Image>();

			backupColor = buttonLeftImg.color;

			txtContinue = transform.Find("continue").gameObject;
			txtExit = transform.Find("exit").gameObject;
			Transform t = transform.Find("reset");
			if(t!=null){

				txtReset = t.gameObject;
			}

			parent = transform.parent.GetComponent<UIPauseLevel>();
			choose = transform.Find("Choose").GetComponent<UIPauseChoose>();
		}
		public void Start()
		{
			
			state = new States(StWaitForPause, false);
			
		}
		
		public void Update()
		{
			if(state){state.Update();}
			
		}

		void ButtonSizeAndColor(GameObject button, Image imgButton, float size, Color color)
		{
			button.transform.localScale = Vector3.one*size;
			imgButton.color = color;
		}



		//============================================= States =============================================//
		
		
		IEnumerator<bool> StWaitForPause()
		{
			// The input devices are read again each time the stripe waits for a pause, and the
			// page always restarts on Continue.
			joy = InputControl.instance.joypad;
			key = InputControl.instance.keyboardFirst;

			txtContinue.SetActive(true);
			txtExit.SetActive(false);
			if(txtReset!=null){

				txtReset.SetActive(false);
			}

			do{yield return true;}while(!parent.isPauseOn);
			state.SetState(StIdleContinue);
			
		}
		
		IEnumerator<bool> StIdleContinue()
		{
			buttonLeft.SetActive(false);
			buttonRight.SetActive(true);

			while(true)
			{
				
				// Moving right goes to Exit, and either A or B resumes, so Escape on this page
				// unpauses.
				if(moveDirection > 0)
				{
					msgDir = Vector2.right;
					state.SetState(StChangeToExit);
					break;

				}else if(isPressA || isPressB)
				{
					state.SetState(StPressContinue);
					break;
				}
				yield return true;
			}
		}
		
		IEnumerator<bool> StIdleExit()
		{
			
			buttonLeft.SetActive(true);
			buttonRight.SetActive(true);
			while(true)
			{
				
				// Here B resumes instead of acting, and moving right does nothing when there is no
				// reset page.
				if(moveDirection < 0)
				{
					msgDir = Vector2.left;
					state.SetState(StChangeToContinue);
					break;
					
				}else if(moveDirection > 0 && txtReset!=null)
				{
					msgDir = Vector2.right;
					state.SetState(StChangeToReset);
					break;
					
				}else if(isPressA)
				{
					state.SetState(StPressExit);
					break;
				
				}else if(isPressB)
				{
					state.SetState(StPressContinue);
					break;
				}
				yield return true;
			}
		}

		IEnumerator<bool> StIdleReset()
		{
			buttonLeft.SetActive(true);
			buttonRight.SetActive(false);

			while(true)
			{
				if(moveDirection < 0)
				{
					msgDir = Vector2.left;
					state.SetState(StChangeToExit);
					break;

				}else if(isPressA || isPressB)
				{
					state.SetState(StPressReset);
					break;
				}
				yield return true;
			}
		}
		
		IEnumerator<bool> StChangeToContinue()
		{
			
			txtContinue.SetActive(true);
			txtExit.SetActive(false);
			if(txtReset!=null){

				txtReset.SetActive(false);
			}

			
			// The arrow is highlighted for timeOnChange unscaled seconds. The state then waits
			// until movement is released, so a held stick moves only one page.
			float time = Time.unscaledTime+timeOnChange;
			
			OnShowArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(Time.unscaledTime < time);
			
			OnHideArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(isMovePress);
			
			msgDir = null;
			
			state.SetState(StIdleContinue);
		}
		
		IEnumerator<bool> StChangeToExit()
		{
			txtExit.SetActive(true);
			txtContinue.SetActive(false);
			if(txtReset!=null){

				txtReset.SetActive(false);
			}
			
			float time = Time.unscaledTime+timeOnChange;
			
			OnShowArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(Time.unscaledTime < time);
			
			OnHideArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(isMovePress);
			
			msgDir = null;
			
			state.SetState(StIdleExit);
		}
		
		
		IEnumerator<bool> StChangeToReset()
		{
			if(txtReset!=null){

				txtReset.SetActive(true);
			}
			txtExit.SetActive(false);
			txtContinue.SetActive(false);
			
			
			float time = Time.unscaledTime+timeOnChange;
			
			OnShowArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(Time.unscaledTime < time);
			
			OnHideArrow(msgDir.Value);
			
			do
			{
				yield return true;
			}while(isMovePress);
			
			msgDir = null;
			
			state.SetState(StIdleReset);
		}

		IEnumerator<bool> StPressContinue()
		{
			parent.OnShowContinue();
			// Returns to StWaitForPause only once the parent animator is back in Pause_idle, which
			// resets the page to Continue.
			do{yield return true;}while(!parent.isIdle);
			state.SetState(StWaitForPause);
		}
		
		IEnumerator<bool> StPressExit()
		{
			choose.isShow = true;
			// Polls the confirmation each frame. A no result returns to the Exit page, and isShow
			// is cleared after the loop on either answer.
			while(true)
			{
				if(choose.usedResult == UIPauseChoose.UsedResult.yes)
				{
					state.SetState(StGoExit);
					break;
					
				}else if(choose.usedResult == UIPauseChoose.UsedResult.no)
				{
					state.SetState(StIdleExit);
					break;

				}
				yield return true;
			}
			choose.isShow = false;
		}
		
		IEnumerator<bool> StGoExit()
		{
			parent.OnShowExit();
			// Nothing more happens here while the parent plays its exit animation and loads the
			// scene.
			while(true)
			{
				yield return true;
			}
		}

		IEnumerator<bool> StPressReset()
		{
			parent.OnShowRestore();			
			while(true)
			{
				yield return true;
			}
		}
		
	}
}
