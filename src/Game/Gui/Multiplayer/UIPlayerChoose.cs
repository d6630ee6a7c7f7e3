/*
 * Drives one player's character-select panel as a state machine whose routines are stepped each
 * frame by States.Update. The panel has no control until UIPlayersManager calls SetActive. After
 * that, left and right step through the ChoosePlayersList carousel, jump or OnDone locks the
 * choice, and the cancel input undoes a locked choice or, from idle, releases the control. Locks
 * and releases go to the parent UIPlayersManager, which relays them to every panel so the others
 * remove or restore that character.
 */
using System;
using System.Collections.Generic;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Multiplayer
{
	public class UIPlayerChoose : MonoBehaviour
	{
		static readonly string CHILD_CHOOSE = "choose";
		static readonly string CHILD_ARROW_R = "arrowR";
		static readonly string CHILD_ARROW_L = "arrowL";
		static readonly string CHILD_SELECTED = "selected";

		public int playerIndex;
		public AudioSource audioSource;
		public float selectedSize = 1.2f;
		public Color selectedColor = Color.red;
		public float selectedTime = 0.15f;
		GameObject arrowLeft, arrowRight;
		Image arrowLeftColor, arrowRightColor;
		GameObject selected;
		ChoosePlayersList chooseList;
		State.States states;
		bool makeDone, isStillSelected;

		public bool isActive {
			// A panel is active only while it has a control and its current unit is shown;
			// StDeactivate clears both.
			get { return chooseList.active && multiControl != null; }
		}

		public bool isDone {
			get { return states == StDone; }
		}

		public MultiPlayerControl multiControl {
			get; private set;
		}

		public Container container {
			// Built anew on each read from the current control, the chosen unit's number and this
			// panel's index.
			get { return new Container(multiControl, chooseList.selected.id, playerIndex); }
		}

		public void OnAnotherPlayerChoose(ChoosePlayerUnit unit)
		{
			chooseList.OnChoose(unit);
		}

		public void OnPlayerUnChoose(ChoosePlayerUnit unit)
		{
			chooseList.OnUnChoose(unit);
		}

		public void OnDone()
		{
			// Read by StIdle on its next step, which then moves to StDone just as a jump press
			// would.
			makeDone = true;
		}

		public void Awake()
		{
			selected = transform.Find(CHILD_SELECTED).gameObject;
			arrowLeft = transform.Find(CHILD_ARROW_L).gameObject;
			arrowRight = transform.Find(CHILD_ARROW_R).gameObject;
			arrowLeftColor = arrowLeft.GetComponent<Image>();
			arrowRightColor = arrowRight.GetComponent<Image>();
			chooseList = new ChoosePlayersList(transform.Find(CHILD_CHOOSE));
			multiControl = null;
			// Starts in StIdle, which finds no control and switches to StNoControl, hiding the
			// arrows and the selection.
			states = new State.States(StIdle, true);
		}

		public void Update()
		{
			if(states)
				states.Update();
		}

		public void SetActive(MultiPlayerControl mpc)
		{
			multiControl = mpc;
			// Shows the current unit and both arrows; StNoControl sees the control on its next
			// step and returns to StIdle.
			chooseList.active = true;
			arrowLeft.SetActive(true);
			arrowRight.SetActive(true);
		}

		void ShowChoose()
		{
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
			selected.SetActive(true);
			// The child of selected whose name is the unit's number is shown; HideChoose hides
			// that child by looking it up again from the current unit.
			selected.transform.Find(chooseList.selected.id.ToString()).gameObject.SetActive(true);
		}

		void HideChoose()
		{
			selected.transform.Find(chooseList.selected.id.ToString()).gameObject.SetActive(false);
			selected.SetActive(false);
			arrowLeft.SetActive(true);
			arrowRight.SetActive(true);
		}

		System.Collections.IEnumerator ShowGoAnother(Transform directionGo, Image colorDirection)
		{
			// isStillSelected stays true for selectedTime seconds, and the choose states wait for
			// it, so a new flash never starts before this one restores the arrow's scale and
			// color.
			isStillSelected = true;
			if(audioSource != null)
				audioSource.Play();
			var backupColor = colorDirection.color;
			colorDirection.color = selectedColor;
			directionGo.localScale = Vector3.one * selectedSize;
			yield return new WaitForSeconds(selectedTime);
			directionGo.localScale = Vector3.one;
			colorDirection.color = backupColor;
			isStillSelected = false;
		}

		System.Collections.Generic.IEnumerator<bool> StNoControl()
		{
			selected.SetActive(false);
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);

			// Waits frame by frame until SetActive supplies a control.
			while(true) {
				if(multiControl != null) {
					states.SetState(StIdle);
					break;
				}
				yield return true;
			}

			do {
				yield return true;
			} while(multiControl.IsJump);
		}

		System.Collections.Generic.IEnumerator<bool> StIdle()
		{
			while(true) {
				if(multiControl == null) {
					states.SetState(StNoControl);
					break;
				}
				// Checks run in priority order: movement, then lock, then cancel. Cancel is the
				// back button on a joypad control or shoot on a keyboard control.
				var dir = multiControl.HorizontalDirection;
				if(dir.x < 0) {
					states.SetState(StChooseLeft);
					break;
				}else if(dir.x > 0) {
					states.SetState(StChooseRight);
					break;
				}else if(multiControl.IsJump || makeDone) {
					states.SetState(StDone);
					break;
				}else if(multiControl.Type == PropertyControl.ControlType.joy && multiControl.IsBack
					|| multiControl.Type == PropertyControl.ControlType.key && multiControl.IsShoot) {
					states.SetState(StDeactivate);
					break;
				}
				yield return true;
			}
		}

		System.Collections.Generic.IEnumerator<bool> StChooseLeft()
		{
			StartCoroutine(ShowGoAnother(arrowLeft.transform, arrowLeftColor));
			// Moves one step per press: the state returns to StIdle only after the direction is
			// back at 0 and the arrow flash has ended, plus one more frame.
			chooseList.OnListMoveLeft();
			while(true) {
				var dir = multiControl.HorizontalDirection;
				if(dir.x == 0 && !isStillSelected)
					break;
				yield return true;
			}
			yield return true;
			states.SetState(StIdle);
		}

		System.Collections.Generic.IEnumerator<bool> StChooseRight()
		{
			StartCoroutine(ShowGoAnother(arrowRight.transform, arrowRightColor));
			chooseList.OnListMoveRight();
			while(true) {
				var dir = multiControl.HorizontalDirection;
				if(dir.x == 0 && !isStillSelected)
					break;
				yield return true;
			}
			yield return true;
			states.SetState(StIdle);
		}

		System.Collections.Generic.IEnumerator<bool> StBack()
		{// wait for back btn released
			// Both loops wait until the cancel input is released, so StIdle does not read the same
			// press as a request to deactivate.
			do {
				do {
					yield return true;
				}while(multiControl.Type == PropertyControl.ControlType.joy && multiControl.IsBack);
			}while(multiControl.Type == PropertyControl.ControlType.key && multiControl.IsShoot);

			// The manager relays the release to every panel and rechecks the countdown. This panel
			// ignores the relay because its own unit was never moved into its taken list.
			transform.parent.GetComponent<UIPlayersManager>().OnPlayerUnSelected(chooseList.selected);
			chooseList.selected.playerIndexData = -1;
			HideChoose();
			states.SetState(StIdle);
		}

		System.Collections.Generic.IEnumerator<bool> StDone()
		{
			makeDone = false;
			// The manager relays the pick to every panel. The others move that unit out of their
			// open lists, while this panel keeps it because the reference is its own.
			ShowChoose();
			chooseList.selected.playerIndexData = playerIndex;
			transform.parent.GetComponent<UIPlayersManager>().OnPlayerSelected(chooseList.selected);
			while(true) {
				if(multiControl.Type == PropertyControl.ControlType.joy && multiControl.IsBack
					|| multiControl.Type == PropertyControl.ControlType.key && multiControl.IsShoot) {
					states.SetState(StBack);
					break;
				}
				yield return true;
			}
		}

		System.Collections.Generic.IEnumerator<bool> StDeactivate()
		{
			// Clearing the control makes isActive false before the manager rechecks the countdown,
			// and StIdle then passes straight on to StNoControl.
			multiControl = null;
			chooseList.active = false;
			transform.parent.GetComponent<UIPlayersManager>().OnPlayerDeactivate(this);
			yield return true;
			states.SetState(StIdle);
		}

	}
}
